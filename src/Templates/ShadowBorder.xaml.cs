/*
 * Wraps any UI element as the child of the content border declared in the ShadowBorder markup.
 */
using System.Windows;
using System.Windows.Media.Effects;

namespace Lorvalor.Client.Modules.ClientInterface.Templates
{
    /// <summary>
    /// Interaction logic for ShadowBorder.xaml
    /// </summary>
    public partial class ShadowBorder
    {
        public ShadowBorder(UIElement element)
        {
            // Must run first, since it creates the named content element used next.
            this.InitializeComponent();
            this.content.Child = element;
        }
    }
}
