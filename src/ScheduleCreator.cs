/*
 * Maps schedule settings to playlist objects through one lazily created shared instance whose
 * getter takes no lock. GetPlaylist picks the playlist class by the settings' runtime type, and
 * GetLocalMediaPlatylist builds a local media playlist from a single medium's parameters and local
 * path.
 */
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Configuration.Types.Settings;
using Lorvalor.Client.Common.Interfaces;
using Lorvalor.Client.Modules.ClientInterface.Content;
using Lorvalor.Client.Modules.ClientInterface.Schedule;

namespace Lorvalor.Client.Modules.ClientInterface
{
    public class ScheduleCreator
    {
        private static ScheduleCreator instance;

        public static ScheduleCreator Instance
        {
            get
            {
                if (instance == null)
                    instance = new ScheduleCreator();
                return instance;
            }
        }

        private ScheduleCreator()
        {
        }

        public ISchedule<T> GetPlaylist<T>(ScheduleSettings<T> settings)
            where T : IContentSettings
        {
            ISchedule<T> retVal = null;
            // Types are tested in the order shuffle, sequence, dynamic; the first match wins, and
            // null or any other settings type returns null.
            if (settings is ShufflePlaylistSettings<T>)
            {
                retVal = new ShufflePlaylist<T>(settings as ShufflePlaylistSettings<T>);
            }
            else if (settings is SequencePlaylistSettings<T>)
            {
                retVal = new SequencePlaylist<T>(settings as SequencePlaylistSettings<T>);
            }
            else if (settings is DynamicPlaylistSettings<T>)
            {
                retVal = new DynamicPlaylist<T>(settings as DynamicPlaylistSettings<T>);
            }

            return retVal;
        }

        public ISchedule<MediumSettings> GetLocalMediaPlatylist(SimpleContent<MediumSettings> settings, INiceLogger logger)
        {
            // The medium's parameters yield a typed contract; settings and settings.Item are
            // dereferenced without checks, so a null in either throws here.
            var contractSettings = 
                settings.Item.Parameters.EmitContract<LocalMediaPlaylistSettingsContract>(logger);
            // Id, name and length come from the content wrapper, and the path from the LocalPath
            // of the item's UriPath.
            return new LocalMediaPlaylist(new LocalMediaPlaylistSettings<MediumSettings>(settings.Id, settings.Name, settings.Item.UriPath.LocalPath,
                settings.Length, contractSettings), logger);
        }
    }
}
