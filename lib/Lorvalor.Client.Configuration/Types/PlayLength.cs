using System;

namespace Lorvalor.Client.Configuration.Types
{
    /// <summary>
    /// Tells when playing content ends.
    /// </summary>
    public class PlayLength
    {
        public enum ContentEndedType
        {
            /// <summary>After Count ended signals of the content, one where Count is not given.</summary>
            Count,
            /// <summary>After Length of playing time.</summary>
            LengthDefined,
            /// <summary>When the content is ready: all of its parts have ended.</summary>
            WHEN_READY,
            /// <summary>When the content is ready or at Date, whichever comes first.</summary>
            READY_OR_DATE
        }

        public ContentEndedType EndType { get; }

        public TimeSpan? Length { get; }

        public int? Count { get; }

        public DateTime? Date { get; }

        public PlayLength()
            : this(ContentEndedType.WHEN_READY)
        {
        }

        public PlayLength(ContentEndedType endType)
            : this(endType, null, null, null)
        {
        }

        public PlayLength(ContentEndedType endType, TimeSpan? length, int? count, DateTime? date)
        {
            EndType = endType;
            Length = length;
            Count = count;
            Date = date;
        }
    }
}
