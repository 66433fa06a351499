/*
 * Default selector returns null, so TransitionPresenter falls back to its Transition property.
 */
using System.Windows;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule.Transition
{
    public class TransitionSelector : DependencyObject
    {
        public virtual Transition SelectTransition(object oldContent, object newContent)
        {
            return null;
        }
    }
}
