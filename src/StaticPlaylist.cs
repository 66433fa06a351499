/*
 * Declares an empty generic playlist type and a details type holding only private state: start and
 * end times, a repeat interval, an optional finished time, an interrupt flag and one content item.
 */
using System;

using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Modules.ClientInterface.Content;

namespace Lorvalor.Client.Modules.ClientInterface
{
    public class StaticPlaylist<T> where T : IContentSettings
    {
    }

    public class StaticItemDetails<T>
        where T : IContentSettings
    {
        private DateTime? endIteration; //already finished date;
        private DateTime endTime;
        private bool interruptCurrentContent;
        private IContentStructureSettings<T> item;

        private TimeSpan repeatInterval;
        private DateTime startTime;
    }
}
