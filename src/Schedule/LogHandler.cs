/*
 * Signature for reporting an ended item by its type and name.
 */
namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public delegate void LogHandler(string itemType, string name);
}
