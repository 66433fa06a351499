using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lorvalor.Client.Common.Interfaces;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Templates;
using Lorvalor.Client.Modules.Events;
using Lorvalor.Client.Modules.Events.Events;

namespace Lorvalor.Client.Modules.ClientInterface.Templates
{
    /// <summary>
    /// This class makes up the area in which the content rests
    /// </summary>
    public class TemplateRegion<T> : DependencyObject where T : IContentSettings // Has to be a dependency object because of WPF data binding
    {
        private readonly bool _displayBorders;
        private readonly INiceLogger _logger;
        private readonly Border _regionBorder;
        private readonly TemplateRegionSettings<T> _settings;
        private Rectangle _rectangle;

        /// <summary>
        ///     Creates a new instance of <see cref="TemplateRegion{T}" />
        /// </summary>
        /// <param name="settings">The settings of the region</param>
        /// <param name="templateSize">The size of the template which this region is a part of</param>
        /// <param name="logger">Logger for logging</param>
        public TemplateRegion(TemplateRegionSettings<T> settings, Size templateSize, INiceLogger logger)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            this.VerifyAccess();

            _settings = settings;
            _logger = logger;

            if (settings.Borders != null)
            {
                _displayBorders = settings.Borders.Bottom.Thickness != 0 || settings.Borders.Left.Thickness != 0 ||
                                  settings.Borders.Right.Thickness != 0 || settings.Borders.Top.Thickness != 0;
            }


            //Step one, calculate size and store
            Rectangle r = GetAbsoluteSize(templateSize);


            //Step two, create border
            Border b = BorderCreator.Instance.GetBorder(_settings.Borders, _settings.Background, r.Size,
                _settings.Transparency, _logger);
            //Step three, apply brush to border
            Brush brush = BrushCreator.Instance.CreateBrush(_settings.Background, r.Size);


            //Step four, load content and start sending events
            _regionBorder = b;
            _regionBorder.Background = brush;

            //Step five apply positioning and expose to property
            ApplyRegionSize(r);

            _rectangle = r;
            Display = b;
        }

        /// <summary>
        /// This is a reference to the area in which the content will be positioned
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public Border Display { get; }

        public Size Size
        {
            get { return Rectangle.Size; }
        }


        internal Rectangle Rectangle
        {
            get { return _rectangle; }
            set
            {
                this.VerifyAccess();
                ApplyRegionSize(value);
                _rectangle = value;
            }
        }

        public IContentStructureSettings<T> RegionContent
        {
            get { return _settings.Content; }
        }

        /// <summary>
        /// This is the content inside the border
        /// </summary>
        public UIElement Content
        {
            get
            {
                UIElement returnValue = null;
                if (Display?.Child != null)
                    returnValue = Display.Child;

                return returnValue;
            }
            set
            {
                this.VerifyAccess();
                if (Display != null)
                    Display.Child = _displayBorders ? new ShadowBorder(value) : value;
            }
        }

        public string Name
        {
            get { return _settings.Name; }
        }

        private void ApplyRegionSize(Rectangle size)
        {
            try
            {
                Canvas.SetLeft(_regionBorder, size.X);
                Canvas.SetTop(_regionBorder, size.Y);
                _regionBorder.Width = size.Width;
                _regionBorder.Height = size.Height;
                Panel.SetZIndex(_regionBorder, _settings.Z);
            }
            catch (Exception exception)
            {
                _logger?.Error(this, exception);
            }
        }

        private Rectangle GetAbsoluteSize(Size templateSize)
        {
            return PositionTranslator.GetAbsolutePosition(templateSize, _settings.XPercent, _settings.YPercent,
                _settings.WidthPercent, _settings.HeightPercent);
        }

        /// <summary>
        /// Changes the location of the region, as well as it's size
        /// </summary>
        /// <param name="templateSize"></param>
        public void ChangeLocation(Size templateSize)
        {
            var newSize = GetAbsoluteSize(templateSize);
            Rectangle = newSize;
        }
    }

    internal static class TemplateRegionsVisibility
    {
        public static event EventHandler Changed;

        // Contains all regions and their associated visibility, TemplateRegion being its name, Bool the value.
        private static readonly Dictionary<string,bool> VISIBILITIES;

        static TemplateRegionsVisibility()
        {
            VISIBILITIES = new Dictionary<string, bool>();
            EventBus.Instance.SubscribeToEvent<TemplateRegionVisibilityEvent>(SubscribingModules.All, ChangeVisibility);
        }

        private static void ChangeVisibility(TemplateRegionVisibilityEvent templateRegionVisibilityEvent)
        {
            var key = templateRegionVisibilityEvent.BlockName;
            var value = templateRegionVisibilityEvent.IsVisible;

            lock (VISIBILITIES)
            {
                if (!VISIBILITIES.ContainsKey(key))
                    VISIBILITIES.Add(key, value);
                else
                    VISIBILITIES[key] = value;
            }

            OnChanged();
        }

        private static void OnChanged()
        {
            Changed?.Invoke(null, EventArgs.Empty);
        }

        public static bool IsVisible<T>(TemplateRegion<T> templateRegion) where T : IContentSettings
        {
            var name = templateRegion.Name;
            lock (VISIBILITIES)
            {
                if (!VISIBILITIES.ContainsKey(name))
                    return true;

                return VISIBILITIES[name];
            }
        }
    }

}
