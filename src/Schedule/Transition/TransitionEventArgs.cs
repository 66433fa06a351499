/*
 * Carries one transition's presenter and its outgoing and incoming borders to completion handlers;
 * TransitionPresenter removes OldContent, which is null on a first transition, and raises
 * NewContent's z-index.
 */
using System;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule.Transition
{
    public class TransitionEventArgs : EventArgs
    {
        public TransitionPresenter TransitionElement { get; private set; }
        public TransitionBorder OldContent { get; private set; }
        public TransitionBorder NewContent { get; private set; }

        public TransitionEventArgs(TransitionPresenter transitionElement, TransitionBorder oldContent, TransitionBorder newContent)
        {
            TransitionElement = transitionElement;
            OldContent = oldContent;
            NewContent = newContent;
        }
    }
}
