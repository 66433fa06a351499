/*
 * Holds one lazily created instance per closed type T, whose dictionary maps schedule Ids to the
 * ScheduleControllers that ContentStructureConverter reuses for durable schedules. The instance is
 * built on the first read of Instance.
 */
using System;
using System.Collections.Generic;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Modules.ClientInterface.Schedule;

namespace Lorvalor.Client.Modules.ClientInterface.Content
{
    public class ContentStructureStorage<T> where T : IContentSettings, IEquatable<T>
    {
        private static ContentStructureStorage<T> _instance;

        private Dictionary<string, ScheduleController<T>> _scheduleControllers;
        public Dictionary<string, ScheduleController<T>> ScheduleControllers
        {
            get { return _scheduleControllers;}
        }


        public static ContentStructureStorage<T> Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ContentStructureStorage<T>();
                }
                return _instance;
            }
        }


        private ContentStructureStorage()
        {    
            _scheduleControllers = new Dictionary<string, ScheduleController<T>>();
        }


        public void Reset()
        {
            _scheduleControllers.Clear();
            // After Reset, ScheduleControllers returns a new dictionary, while a reference taken
            // earlier still points to the old, now empty one.
            _scheduleControllers = new Dictionary<string, ScheduleController<T>>();
        }

    }
}
