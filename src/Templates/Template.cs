/*
 * Builds a template's display: a background Border holding a Canvas with one TemplateRegion per
 * configured region, kept in place as the canvas resizes. Most properties read through to the
 * template settings; Transparency comes back from the border's opacity, and UsedContent gathers
 * content from the regions and the static content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Configuration.Types.Settings;
using Lorvalor.Client.Configuration.Types.Templates;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;

namespace Lorvalor.Client.Modules.ClientInterface.Templates
{
    public class Template<T> : DependencyObject, 
        IContentStructure<T>
        where T : IContentSettings
    {
        public Template(TemplateSettings<T> templateSettings, Size containerSize, ILogger logger)
		{
            // Checked first, so a null settings throws ArgumentNullException before anything is
            // built.
            if (templateSettings == null) throw new ArgumentNullException("templateSettings");
            this.VerifyAccess();

		    this.TemplateSettings = templateSettings;
            this.Display = null;
			this.ContainerSize = containerSize;
            this.Regions = new List<TemplateRegion<T>>();

		    this.StaticContent = templateSettings.StaticContent;

            // Null border settings give a Border with only background and opacity.
            this.Display = BorderCreator.Instance.GetBorder(null, TemplateSettings.Background, this.ContainerSize, TemplateSettings.Transparency, logger);
		    var canvas = new Canvas();
		    this.Display.Child = canvas;

            // create template regions
            foreach (var cr in this.TemplateSettings.Regions.OrderBy(k => k.Z).ToArray())
            {
                // Regions are built in ascending Z, with OrderBy keeping settings order for equal
                // Z; the Canvas draws later children on top, so higher Z appears in front.
                TemplateRegion<T> reg = new TemplateRegion<T>(cr, this.ContainerSize, logger);
                canvas.Children.Add(reg.Display);
                this.Regions.Add(reg);
            }

            // Regions are first sized from containerSize; after that each canvas size change
            // repositions all of them with the new size.
            canvas.SizeChanged += this.MainCanvasOnSizeChanged;
		}

	    private void MainCanvasOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
	    {
            foreach (var region in Regions)
            {
                region.ChangeLocation(new Size(sizeChangedEventArgs.NewSize.Width, sizeChangedEventArgs.NewSize.Height));
            }
	    }

        public List<TemplateRegion<T>> Regions { get; }

	    public StaticContentSettings<T> StaticContent { get; }

        private TemplateSettings<T> TemplateSettings { get; }

        public string Id => this.TemplateSettings.Id;

        public string Name => this.TemplateSettings.Name;

        public List<string> Tags => this.TemplateSettings.Tags;

        public List<MediaPlan> MediaPlan => this.TemplateSettings.MediaPlan;

        public PlayLength Length => this.TemplateSettings.Length;

        /// <summary>
        /// A transparency of 0.3 gives opacity 0.7 and reads back as 0.3; a Border from a failed
        /// GetBorder reads as 0.
        /// </summary>
        public double Transparency => (1 - Display.Opacity);
	    
        public double Volume => this.TemplateSettings.Volume;

        public Border Display { get; }

	    public Size ContainerSize { get; }

        public List<T> UsedContent
        {
            get
            {
                // A new list on each call, flattening every region's content; duplicates are kept.
                var cnt = Regions.Select(tr => tr.RegionContent.UsedContent).SelectMany(x => x).ToList();
                if (this.StaticContent?.Content != null)
                {
                    cnt.AddRange(this.StaticContent.Content.UsedContent);
                }

                return cnt;
            }
        }

        /// <summary>
        /// not used 
        /// </summary>
        public string MimeType => throw new NotSupportedException(); //no static uri for templates

        /// <summary>
        /// not used 
        /// </summary>
        public Uri MediumUri => throw new NotSupportedException(); //no static uri for templates
    }
}
