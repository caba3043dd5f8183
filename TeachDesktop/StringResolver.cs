namespace TeachDesktop
{
    /// <summary>
    /// The string table under the name these files use; it forwards to the StringTable stand-in.
    /// </summary>
    public static class StringResolver
    {
        public static string Resolve(int id)
        {
            return StringTable.aeb(id);
        }
    }
}
