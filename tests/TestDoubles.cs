/*
 * Supplies test objects: Item carries content settings whose equality rests on Id alone, and
 * Content wraps a new Item in SimpleContentSettings. Logger gathers every exception handed to it
 * into Errors, so tests can check what was reported.
 */
using System;
using System.Collections.Generic;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;
using LogType = Lorvalor.Client.Configuration.Types.Log.LogCriteria.Type;

namespace Lorvalor.Client.Modules.ClientInterface.Tests
{
    public class Item : IContentSettings, IEquatable<Item>
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public PlayLength Length { get; set; }

        /// <summary>
        /// Name and Length are ignored, so two items with the same Id compare equal; a null
        /// argument gives false.
        /// </summary>
        public bool Equals(Item other) => other != null && other.Id == Id;

        /// <summary>
        /// Name is set to the same text as Id, and the plan is passed through unchanged, null
        /// included.
        /// </summary>
        public static SimpleContentSettings<Item> Content(string id, List<MediaPlan> plan = null) =>
            new SimpleContentSettings<Item>(new Item { Id = id, Name = id }, null, plan, 0, 1, "", null);
    }

    public class Logger : ILogger
    {
        public List<Exception> Errors { get; } = new List<Exception>();

        public void Error(object sender, Exception ex) => Errors.Add(ex);
        /// <summary>
        /// The message is dropped; only the exception is kept.
        /// </summary>
        public void Error(object sender, Exception ex, string message) => Errors.Add(ex);
        public void LogClientMsg(object sender, LogType type, Exception ex) => Errors.Add(ex);
        /// <summary>
        /// Messages without an exception are discarded, so Errors holds exceptions only.
        /// </summary>
        public void LogClientMsg(object sender, LogType type, string message) { }
    }
}
