using System.Windows;

using Lorvalor.Client.Configuration.Types;

namespace Lorvalor.Client.Modules.ClientInterface.Templates
{
    public static class PositionTranslator
    {
        internal static Rectangle GetAbsolutePosition(Size parentSize, double xPercent, double yPercent, double widthPercent, double heightPercent)
        {
            var xx = (parentSize.Width * xPercent) / 100;
            var yy = (parentSize.Height * yPercent) / 100;
            var ww = (parentSize.Width * widthPercent) / 100;
            var hh = (parentSize.Height * heightPercent) / 100;
            
            return new Rectangle(xx, yy, ww, hh);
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
