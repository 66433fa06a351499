/*
 * A logical item that creates its visual counterpart under a given parent.
 */
using Lorvalor.Client.Configuration.Interfaces;

namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public interface ILogical
    {
        IVisual CreateVisualInstance(ILogical parent);
    }
}
