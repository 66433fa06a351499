using Lorvalor.Client.Configuration.Interfaces;
using Lorvalor.Client.Modules.Interfaces.Base.Interfaces;

namespace Lorvalor.Client.Modules.Interfaces.Base.Content
{
    /// <summary>
    /// Content made ready to play, with the structure it was made from.
    /// </summary>
    public class PreparedContent<T> where T : IContentSettings
    {
        public IContentStructure<T> ContentDetails { get; }

        public IContent Content { get; }

        /// <summary>
        /// Shown over Content for the whole of its playing.
        /// </summary>
        public IContent StaticContent { get; }

        /// <summary>
        /// Content that was kept from an earlier play, as a durable playlist is.
        /// </summary>
        public bool TakenFromCache { get; }

        public bool Nonstop { get; }

        public PreparedContent(IContentStructure<T> details, IContent content, IContent staticContent, ILogger logger, bool takenFromCache, bool nonstop)
        {
            ContentDetails = details;
            Content = content;
            StaticContent = staticContent;
            TakenFromCache = takenFromCache;
            Nonstop = nonstop;
        }
    }
}
