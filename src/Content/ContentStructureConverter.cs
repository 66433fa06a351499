/*
 * Turns content structure settings into a PreparedContent by dispatching on the settings' runtime
 * type: plain simple content, a simple medium with a special MIME type that becomes a local
 * playlist, a template, or a schedule. Each leaf is built through the same content-preparing
 * delegate, which is handed on to nested converters and to the template and schedule controllers.
 * Static content is converted first by a nested converter, and its result is attached to whatever
 * the main branch returns. Schedule controllers for durable schedules are cached by schedule Id in
 * ContentStructureStorage and reused on later calls until ClearStorage empties that cache.
 */
using System;
using System.Windows;
using Lorvalor.Client.Common.Attributes;
using Lorvalor.Client.Common.Attributes.Enums;
using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Configuration.Types.Content;
using Lorvalor.Client.Configuration.Types.Log;
using Lorvalor.Client.Configuration.Types.Schedule;
using Lorvalor.Client.Configuration.Types.Settings;
using Lorvalor.Client.Configuration.Types.Templates;
using Lorvalor.Client.Modules.ClientInterface.Schedule;
using Lorvalor.Client.Modules.ClientInterface.Templates;
using Lorvalor.Client.Modules.Interfaces.Base.Content;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;
using Lorvalor.Client.Common.Shared.Ui;

namespace Lorvalor.Client.Modules.ClientInterface.Content
{
    public class ContentStructureConverter<T> where T : IContentSettings, IEquatable<T>
    {
        /// <summary>
        /// Builds an IContent from a structure and the container size, and is shared with every
        /// controller this converter creates.
        /// </summary>
        private readonly Func<ContentInputs<T>, IContent> _prepareContent;
        public ILogger Logger { get; private set; }


        public ContentStructureConverter(Func<ContentInputs<T>, IContent> getContentReadyMethod, ILogger logger)
        {
            _prepareContent = getContentReadyMethod;
            Logger = logger;
        }


        /// <summary>
        /// Pokud se z nejakeho duvodu nezdari vytvoreni pomoci ContentStructureComposite, vraci null
        /// Typicky u nezndamych typu dat (MimeType). Jinak by probehla vyjimka.
        /// Pokud je jako vstup null vraci se content null => vraceni viditelneho nejakeho nahradniho obsahu
        /// </summary>
        /// <param name="containerSize">Velikost celeho vizualniho prostoru</param>
        /// <param name="nonstop">Pokud je true tak obsah jede porad dokola (nonstop mod)</param>
        [Revised(RevisionCondition.MeetsM12,Author.VK,"2016-07-20")]
        public PreparedContent<T> Convert(IContentStructureSettings<T> sett, Size containerSize, bool nonstop = false)
        {
            if (sett == null)
            {
                // The delegate still runs with a null structure, so it can supply a substitute
                // content. The result has no structure and no static content.
                var cont = _prepareContent(new ContentInputs<T>(null, containerSize));

                return new PreparedContent<T>(null, cont, null, Logger, false, nonstop);
            }

            IContent staticContent = null;
            if (sett.StaticContent!=null)
            {
                // A fresh converter with the same delegate, logger, size and nonstop flag handles
                // the static part. Only its Content is kept, so if that conversion returns null
                // the main content is still built without static content.
                ContentStructureConverter<T> converter = new ContentStructureConverter<T>(_prepareContent, Logger);
                var preparedStaticContent = converter.Convert(sett.StaticContent.Content, containerSize, nonstop);
                if (preparedStaticContent != null)
                {
                    staticContent = preparedStaticContent.Content;
                }
            }

            
            if (sett is SimpleContentSettings<T>)
            {
                var simple = new SimpleContent<T>((SimpleContentSettings<T>)sett);
                var med = simple.Item as MediumSettings;

                // This MIME type turns a single medium into a local media playlist. If no
                // ISchedule<T> comes back, preparedContent stays null and null is returned.
                if (med != null && med.MimeType == "application/x-lorvalor-local-1")
                {

                    PreparedContent<T> preparedContent = null;

                    Application.Current.Dispatcher.CheckedInvoke(() =>
                    {
                        var sch = ScheduleCreator.Instance.GetLocalMediaPlatylist(simple as SimpleContent<MediumSettings>, Logger) as ISchedule<T>;
                        if (sch != null)
                        {
                            preparedContent = Convert_PreparedContentFromSchedule(sch, containerSize, staticContent, nonstop);
                        }
                    });

                    return preparedContent;
                }
                else
                {
                    // Any other simple content goes straight through the delegate, and its
                    // isExisting flag is always false.
                    var cont = _prepareContent(new ContentInputs<T>(simple, containerSize));

                    return new PreparedContent<T>(simple, cont, staticContent, Logger, false, nonstop);
                }
            }

            if (sett is TemplateSettings<T>)
            {
                Template<T> tpl = null;
                TemplateController<T> tplControl = null;

                // tpl and tplControl are captured locals that are assigned inside the dispatcher
                // call and read after it.
                Application.Current.Dispatcher.CheckedInvoke(() =>
                {
                    tpl = new Template<T>((TemplateSettings<T>)sett, containerSize, Logger);
                    tplControl = new TemplateController<T>(tpl, _prepareContent, Logger);
                });

                return new PreparedContent<T>(tpl, tplControl, staticContent, Logger,false,nonstop);
            }

            if (sett is ScheduleSettings<T>)
            {
                PreparedContent<T> preparedContent = null;

                Application.Current.Dispatcher.CheckedInvoke(() =>
                {
                    var sched = ScheduleCreator.Instance.GetPlaylist((ScheduleSettings<T>) sett);
                    preparedContent = Convert_PreparedContentFromSchedule(sched, containerSize, staticContent, nonstop);
                });

                return preparedContent;
                
            }

            // Unknown settings types are logged with their full type name. Callers therefore get
            // null here, in addition to the local-playlist case above.
            Logger.LogClientMsg(this,LogCriteria.Type.Error,"Neexistujici typ obsahu ContentStructureSettings - " +sett.GetType().FullName);

            return null;
        }


        public void ClearStorage()
        {
            // Drops every cached durable schedule controller for this T, so the next conversion of
            // a durable schedule creates a new one.
            ContentStructureStorage<T>.Instance.Reset();
        }


        /// <summary>
        /// A durable schedule gets one controller per Id. A cached controller that reports
        /// IsUnloaded is removed and replaced, and non-durable schedules always get an uncached
        /// controller. For example, with durable Id "A", the first call creates and stores a
        /// controller with isExisting false. The second call reuses it with isExisting true. Once
        /// that controller is unloaded, the next call replaces it.
        /// </summary>
        private PreparedContent<T> Convert_PreparedContentFromSchedule(ISchedule<T> sched, Size containerSize,
            IContent staticContent, bool nonstop)
        {
            ScheduleController<T> schControl;

            bool isExisting = false;

            if (sched.Durable)
            {
                if (ContentStructureStorage<T>.Instance.ScheduleControllers.ContainsKey(sched.Id)
                    && ContentStructureStorage<T>.Instance.ScheduleControllers[sched.Id].IsUnloaded)
                {
                    ContentStructureStorage<T>.Instance.ScheduleControllers.Remove(sched.Id);
                }

                if (ContentStructureStorage<T>.Instance.ScheduleControllers.ContainsKey(sched.Id))
                {
                    schControl = ContentStructureStorage<T>.Instance.ScheduleControllers[sched.Id];
                    isExisting = true;
                }
                else
                {
                    schControl = new ScheduleController<T>(sched, _prepareContent, Logger, containerSize);
                    ContentStructureStorage<T>.Instance.ScheduleControllers.Add(sched.Id, schControl);
                }
            }
            else{
                schControl = new ScheduleController<T>(sched, _prepareContent, Logger, containerSize);
            }

            return new PreparedContent<T>(sched, schControl, staticContent, Logger, isExisting, nonstop);
        }
    }
}
