/*
 * Builds WPF Border elements for templates and regions through one lazily created, lock-guarded
 * shared instance. GetBorder paints the background via the BrushCreator singleton, turns
 * transparency into opacity, fills missing sides with zero sides and maps the four sides onto
 * margin, padding, corner radius and thickness. Exceptions are logged and answered with a plain
 * Border, but the thread check runs before the try and is not caught.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Lorvalor.Client.Common.Interfaces;
using Lorvalor.Client.Configuration.Types.Templates;

namespace Lorvalor.Client.Modules.ClientInterface
{
    public class BorderCreator : DependencyObject
    {
        private static readonly object INSTANCE_LOCK = new object();
        private static BorderCreator _instance;

        public static BorderCreator Instance
        {
            get
            {
                lock (INSTANCE_LOCK)
                {
                    return _instance ?? (_instance = new BorderCreator());
                }
            }
        }

        private BorderCreator()
        {
        }

        /// <summary>
        /// Creates a Border for a template or region
        /// </summary>
        public Border GetBorder(BorderSettings settings, BrushSettings background, Size contentSize, double transparency, INiceLogger logger)
        {
            // As a DependencyObject the singleton belongs to the thread that first read Instance;
            // calls from any other thread throw here, outside the catch.
            this.VerifyAccess();
            try
            {
                Border retVal = new Border();
                retVal.Background = BrushCreator.Instance.CreateBrush(background, contentSize);
                // A transparency of 0.25 gives an Opacity of 0.75.
                retVal.Opacity = 1.0 - transparency;

                if (settings == null) return retVal;

                retVal.BorderBrush = BrushCreator.Instance.CreateBrush(settings.BorderBrush, contentSize);
                // A missing side is swapped for BorderSide(0) in a rebuilt local BorderSettings,
                // so the lines below can read every side without null checks.
                if (settings.Left == null) settings = new BorderSettings(new BorderSide(0), settings.Right, settings.Top, settings.Bottom, settings.BorderBrush);
                if (settings.Right == null) settings = new BorderSettings(settings.Left, new BorderSide(0), settings.Top, settings.Bottom, settings.BorderBrush);
                if (settings.Top == null) settings = new BorderSettings(settings.Left, settings.Right, new BorderSide(0), settings.Bottom, settings.BorderBrush);
                if (settings.Bottom == null) settings = new BorderSettings(settings.Left, settings.Right, settings.Top, new BorderSide(0), settings.BorderBrush);

                retVal.Margin = new Thickness(settings.Left.Margin, settings.Top.Margin, settings.Right.Margin, settings.Bottom.Margin);
                retVal.Padding = new Thickness(settings.Left.Padding, settings.Top.Padding, settings.Right.Padding, settings.Bottom.Padding);
                // CornerRadius runs clockwise from top-left: Left sets the top-left corner, Top
                // the top-right, Right the bottom-right and Bottom the bottom-left.
                retVal.CornerRadius = new CornerRadius(settings.Left.CornerRadius, settings.Top.CornerRadius, settings.Right.CornerRadius, settings.Bottom.CornerRadius);
                retVal.BorderThickness = new Thickness(settings.Left.Thickness, settings.Top.Thickness, settings.Right.Thickness, settings.Bottom.Thickness);

                return retVal;
            }
            catch (Exception ex)
            {
                if (logger != null) logger.Error(this, ex);
            }

            return new Border();
        }
    }
}
