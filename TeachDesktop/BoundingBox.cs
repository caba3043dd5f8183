namespace TeachDesktop
{
    public sealed class BoundingBox
    {
        private readonly double left;
        private readonly double top;
        private readonly double width;
        private readonly double height;

        /// <summary>
        /// Newtonsoft.Json matches the JSON keys to these parameter names. The box is immutable
        /// after construction.
        /// </summary>
        [global::Newtonsoft.Json.JsonConstructorAttribute]
        public BoundingBox(double left, double top, double width, double height)
        {
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
        }

        public double Left => this.left;

        public double Top => this.top;

        public double Width => this.width;

        public double Height => this.height;
    }
}
