/*
 * Converts a region's percentage position and size into absolute units of its parent and carries
 * them in a small mutable rectangle type.
 */
using System.Windows;

using Lorvalor.Client.Configuration.Types;

namespace Lorvalor.Client.Modules.ClientInterface.Templates
{
    public static class PositionTranslator
    {
        internal static Rectangle GetAbsolutePosition(Size parentSize, double xPercent, double yPercent, double widthPercent, double heightPercent)
        {
            // Each value is a percentage of the matching parent dimension: for a 1920×1080 parent,
            // x 25 gives 480 and height 50 gives 540; values outside 0–100 are not clamped.
            var x = (parentSize.Width * xPercent) / 100;
            var y = (parentSize.Height * yPercent) / 100;
            var width = (parentSize.Width * widthPercent) / 100;
            var height = (parentSize.Height * heightPercent) / 100;
            
            return new Rectangle(x, y, width, height);
        }
    }

    class Rectangle
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public Size Size => new Size(Width, Height);
        public Point Position => new Point(X, Y);

        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
