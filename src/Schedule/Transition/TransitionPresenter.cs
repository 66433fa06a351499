/*
 * Shows content in a Grid as one active border plus at most one staged border. SetFollowingContent
 * stages the next element off-screen, Advance moves it into place and starts a transition, and the
 * completion handler removes the old border and raises TransitionCompleted; so the order is stage,
 * advance, then wait for the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule.Transition
{
    public class TransitionPresenter : Grid
    {
        TransitionBorder _activeContent;
        TransitionBorder _followingContent;
        Transition _transition;

        public event EventHandler TransitionCompleted;

        public TransitionSelector TransitionSelector { get; set; }

        public TransitionPresenter()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        public void SetFollowingContent(UIElement contentDisplay)
        {
            // Only one element can be staged; later calls are ignored until Advance takes it.
            if (_followingContent != null)
                return;

            // The cast throws for elements that aren't FrameworkElements; the 10000 and -10000
            // side margins move the border out of view at full width, so it can lay out before it
            // is shown.
            var transitionBorder = new TransitionBorder
            {
                Child = (FrameworkElement)contentDisplay,
                Background = Brushes.Black,
                Margin = new Thickness(10000, 0, -10000, 0)
            };

            Children.Add(transitionBorder);

            _followingContent = transitionBorder;
        }

        public void Advance()
        {
            if (_followingContent == null)
                return;

            var tmpFollowingContent = _followingContent;
            // Cleared first so the next item can be staged while this one is still transitioning
            // in.
            _followingContent = null;

            tmpFollowingContent.Margin = new Thickness(0);
            BeginTransition(tmpFollowingContent);
        }

        public void Reset()
        {
            if (_followingContent != null)
                _followingContent.Child = null;
            if (_activeContent != null)
                _activeContent.Child = null;

            Children.Clear();

            _followingContent = null;
            _activeContent = null;
        }

        void BeginTransition(TransitionBorder followingElement)
        {
            // A non-null selector result wins over the Transition property.
            Transition transition = ((TransitionSelector != null) ? TransitionSelector.SelectTransition(_activeContent, followingElement) : null) ?? Transition;

            if (transition == null)
                throw new ArgumentNullException("Transition && TransitionSelector");

            // A transition from the selector reports its end here too; each is subscribed once.
            transition.TransitionCompleted -= TransitionOnTransitionCompleted;
            transition.TransitionCompleted += TransitionOnTransitionCompleted;
            transition.BeginTransition(this, _activeContent, followingElement);

            _activeContent = followingElement;
        }

        void TransitionOnTransitionCompleted(object sender, TransitionEventArgs transitionEventArgs)
        {
            var oldContent = transitionEventArgs.OldContent;
            if (oldContent != null)
            {
                Children.Remove(oldContent);
                oldContent.Child = null;
            }

            var newContent = transitionEventArgs.NewContent;
            // Raises the shown border above z-index 0, so the next staged border, added later,
            // sits beneath it once moved into place and a fade of this one reveals it.
            if (newContent != null)
                SetZIndex(newContent, 10);

            TransitionCompleted?.Invoke(this, EventArgs.Empty);
        }

        public Transition Transition
        {
            get { return _transition; }
            set
            {
                if (_transition != null)
                    _transition.TransitionCompleted -= TransitionOnTransitionCompleted;

                if (value != null)
                    value.TransitionCompleted += TransitionOnTransitionCompleted;

                _transition = value;
            }
        }
    }
}
