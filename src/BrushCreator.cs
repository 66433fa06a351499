/*
 * Turns brush settings into WPF brushes by matching the settings' runtime type: solid, linear
 * gradient, radial gradient, or a module whose visual comes from an externally set handler. Every
 * brush gets an Opacity of one minus its Transparency. Null settings, an unmatched type, or a
 * module request with no handler yield a null brush. One lock-guarded instance is shared, so a
 * handler set once serves every caller.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Lorvalor.Client.Configuration.Types.Templates;

namespace Lorvalor.Client.Modules.ClientInterface
{
    public class BrushCreator
    {
        private static readonly object INSTANCE_LOCK = new object();
        private static BrushCreator _instance;

        public static BrushCreator Instance
        {
            get
            {
                lock (INSTANCE_LOCK)
                {
                    return _instance ?? (_instance = new BrushCreator());
                }
            }
        }

        private BrushCreator()
        {
        }

        /// <summary>
        /// Receives the module name and the target size and returns the element a VisualBrush
        /// paints; until it is set, module brushes come back null.
        /// </summary>
        public Func<string, Size, UIElement> NamedMediaModuleDisplayRequestHandler { get; set; }

        public Brush CreateBrush(BrushSettings settings, Size size)
        {
            switch (settings)
            {
                case SolidColorBrushSettings s:
                    return new SolidColorBrush(s.Color.Color)
                    {
                        Opacity = 1.0 - s.Transparency
                    };
                case LinearGradientBrushSettings s:
                    // Each key/value pair becomes one stop: the key is its offset and the value's
                    // Color its colour.
                    return new LinearGradientBrush(new GradientStopCollection(s.GradientColorPoints.Select(kv => new GradientStop(kv.Value.Color, kv.Key))),
                        s.Start, s.End)
                    {
                        Opacity = 1.0 - s.Transparency
                    };
                case RadialGradientBrushSettings s:
                    // Origin and centre are the same point, giving a symmetric radial gradient.
                    return new RadialGradientBrush()
                    {
                        Center = s.Center,
                        GradientOrigin = s.Center,
                        GradientStops = new GradientStopCollection(s.GradientColorPoints.Select(kv => new GradientStop(kv.Value.Color, kv.Key))),
                        Opacity = 1.0 - s.Transparency
                    };
                case ModuleBrushSettings s:
                    if (NamedMediaModuleDisplayRequestHandler == null) return null;
                    return new VisualBrush(NamedMediaModuleDisplayRequestHandler(s.ModuleName, size))
                    {
                        Opacity = 1.0 - s.Transparency
                    };
                default:
                    return null;
            }
        }
    }
}
