/*
 * Base of the transitions that TransitionPresenter runs between two borders: BeginTransition starts
 * the change, and the transition calls EndTransition when it is over, which raises
 * TransitionCompleted for the presenter.
 */
using System;
using System.Windows;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule.Transition
{
    public abstract class Transition : UIElement
    {
        public static readonly DependencyProperty IsNewContentTopmostProperty =
            DependencyProperty.Register("IsNewContentTopmost", typeof(bool), typeof(Transition),
            new UIPropertyMetadata(true));

        public event EventHandler<TransitionEventArgs> TransitionCompleted;

        protected internal abstract void BeginTransition(TransitionPresenter transitionElement, TransitionBorder oldContent, TransitionBorder newContent);

        protected void EndTransition(TransitionPresenter transitionElement, TransitionBorder oldContent, TransitionBorder newContent)
        {
            TransitionCompleted?.Invoke(this, new TransitionEventArgs(transitionElement, oldContent, newContent));
        }
    }
}
