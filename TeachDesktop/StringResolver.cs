using System.Globalization;

namespace TeachDesktop
{
    /// <summary>
    /// Stand-in for the program's string table. The strings behind the ids are not part of this
    /// source, so each id gives a placeholder made of its digits.
    /// </summary>
    public static class StringResolver
    {
        public static string Resolve(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
