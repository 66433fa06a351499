/*
 * Fades the outgoing border to fully transparent over Duration, then calls EndTransition to finish
 * the swap; with no outgoing border there is nothing to fade, so it ends at once.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule.Transition
{
    public class FadeTransition : Transition
    {
        #region Dependency property - Duration

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(Duration), typeof(FadeTransition),
            new UIPropertyMetadata(Duration.Automatic));

        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }


        #endregion           

        /// <summary>
        /// Gives IsNewContentTopmost a false default for the fade.
        /// </summary>
        static FadeTransition()
        {
            IsNewContentTopmostProperty
              .OverrideMetadata(typeof (FadeTransition),
              new FrameworkPropertyMetadata(false));
        }

        protected internal override void BeginTransition(TransitionPresenter transitionElement, TransitionBorder oldContent, TransitionBorder newContent)
        {
            if (oldContent == null)
            {
                EndTransition(transitionElement, oldContent, newContent);
                return;
            }

            // Animates from the current opacity to 0; the Automatic default resolves to one second
            // for a DoubleAnimation.
            var animation = new DoubleAnimation(0, Duration);

            // The lambda captures this call's arguments, so completion ends this particular
            // transition.
            animation.Completed += (i, k) => EndTransition(transitionElement, oldContent, newContent);

            oldContent.BeginAnimation(OpacityProperty, animation);
        }
    }
}
