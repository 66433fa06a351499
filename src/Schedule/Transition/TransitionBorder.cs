/*
 * A plain Border subclass; TransitionPresenter wraps each content element in one.
 */
using System.Windows.Controls;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule.Transition
{
    public class TransitionBorder : Border
    {
    }
}
