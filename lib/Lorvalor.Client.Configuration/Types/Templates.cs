/*
 * Settings of a screen template: a layout of regions, each placed in percent of the template's
 * size and holding its own content structure, with optional borders and background. Brushes form a
 * small class family under BrushSettings, with solid, linear and radial gradient, and module
 * kinds, so a background can be any of them. UsedContent walks down through each region's
 * structure and gathers every content item the template plays.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Content;

namespace Lorvalor.Client.Configuration.Types.Templates
{
    /// <summary>
    /// A screen layout of regions, each with content of its own.
    /// </summary>
    public class TemplateSettings<T> : IContentStructureSettings<T> where T : IContentSettings
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<string> Tags { get; set; }

        public List<MediaPlan> MediaPlan { get; set; }

        public PlayLength Length { get; set; }

        public double Transparency { get; set; }

        /// <summary>
        /// Volume starts at 1 and Transparency at 0, so a template built without setting them plays
        /// at full sound with no transparency.
        /// </summary>
        public double Volume { get; set; } = 1;

        public BrushSettings Background { get; set; }

        public StaticContentSettings<T> StaticContent { get; set; }

        public List<TemplateRegionSettings<T>> Regions { get; set; } = new List<TemplateRegionSettings<T>>();

        /// <summary>
        /// Every region must have Content set, or reading this throws. Items are gathered in region
        /// order and duplicates are kept: regions holding 1 and 3 items give a list of 4.
        /// </summary>
        public List<T> UsedContent => Regions.SelectMany(r => r.Content.UsedContent).ToList();
    }

    /// <summary>
    /// A region of a template, placed in percent of the template's size; higher Z lies on top.
    /// </summary>
    public class TemplateRegionSettings<T> where T : IContentSettings
    {
        /// <summary>
        /// The region name; GlobalSettings.HiddenContentMuting looks for a region named
        /// hiddenPlayer.
        /// </summary>
        public string Name { get; set; }

        public int Z { get; set; }

        public double XPercent { get; set; }

        public double YPercent { get; set; }

        public double WidthPercent { get; set; }

        public double HeightPercent { get; set; }

        public BorderSettings Borders { get; set; }

        public BrushSettings Background { get; set; }

        public double Transparency { get; set; }

        public IContentStructureSettings<T> Content { get; set; }
    }

    /// <summary>
    /// Each side has its own BorderSide, while one brush paints all four sides.
    /// </summary>
    public class BorderSettings
    {
        public BorderSide Left { get; }

        public BorderSide Right { get; }

        public BorderSide Top { get; }

        public BorderSide Bottom { get; }

        public BrushSettings BorderBrush { get; }

        public BorderSettings(BorderSide left, BorderSide right, BorderSide top, BorderSide bottom, BrushSettings borderBrush)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            BorderBrush = borderBrush;
        }
    }

    public class BorderSide
    {
        /// <summary>
        /// Thickness is fixed at construction; Margin, Padding and CornerRadius may be set later
        /// and are 0 until then.
        /// </summary>
        public double Thickness { get; }

        public double Margin { get; set; }

        public double Padding { get; set; }

        public double CornerRadius { get; set; }

        public BorderSide(double thickness)
        {
            Thickness = thickness;
        }
    }

    public class ColorSettings
    {
        /// <summary>
        /// A WPF colour value, wrapped so brush settings can refer to it as an object.
        /// </summary>
        public Color Color { get; set; }
    }

    /// <summary>
    /// Transparency belongs to every brush kind; the subclasses add what each kind needs.
    /// </summary>
    public abstract class BrushSettings
    {
        public double Transparency { get; set; }
    }

    public class SolidColorBrushSettings : BrushSettings
    {
        public ColorSettings Color { get; set; }
    }

    /// <summary>
    /// Gradient colours by their offset, 0 to 1, from Start to End.
    /// </summary>
    public class LinearGradientBrushSettings : BrushSettings
    {
        /// <summary>
        /// Keyed by offset, so each offset holds one colour; a second colour at the same offset
        /// replaces the first through the indexer or throws through Add.
        /// </summary>
        public Dictionary<double, ColorSettings> GradientColorPoints { get; set; } = new Dictionary<double, ColorSettings>();

        /// <summary>
        /// Start and End are WPF points between which the offsets run from 0 to 1.
        /// </summary>
        public Point Start { get; set; }

        public Point End { get; set; }
    }

    public class RadialGradientBrushSettings : BrushSettings
    {
        /// <summary>
        /// Offsets work as in the linear gradient, spreading out from Center.
        /// </summary>
        public Dictionary<double, ColorSettings> GradientColorPoints { get; set; } = new Dictionary<double, ColorSettings>();

        public Point Center { get; set; }
    }

    /// <summary>
    /// The display of a named module as a brush.
    /// </summary>
    public class ModuleBrushSettings : BrushSettings
    {
        /// <summary>
        /// The module is found by this name alone.
        /// </summary>
        public string ModuleName { get; set; }
    }
}
