namespace TeachDesktop.Core.Layout
{
    /// <summary>
    /// Immutable: every value is fixed by the constructor and none is checked.
    /// </summary>
    public sealed class ScreenWorkArea
    {
        public ScreenWorkArea(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; }

        public double Top { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
