using System.IO;

namespace Zenvovex.Models
{
    /// <summary>
    /// A named attachment whose stream is held, not copied; the caller owns and disposes it.
    /// </summary>
    public class Attachment
    {
        public string Name { get; set; }

        public Stream Content { get; set; }

        /// <summary>
        /// Attachment type. See http://en.wikipedia.org/wiki/Internet_media_type
        /// For example in "text/plain", "text" is type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// "Plain" is sub type in "text/plain".
        /// </summary>
        public string SubType { get; set; }
    }
}
