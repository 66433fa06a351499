/*
 * Holder exposing a single settable logical item.
 */
namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public interface ILogicalCompositeItem
    {
        ILogical Item { get; set; }
    }
}
