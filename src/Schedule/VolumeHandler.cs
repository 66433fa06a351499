/*
 * Signature for volume changes, carrying only whether sound is muted.
 */
namespace Lorvalor.Client.Modules.ClientInterface.Schedule
{
    public delegate void VolumeHandler(bool mute);
}
