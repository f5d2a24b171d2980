using System.Dynamic;

namespace SelrazoClient.Data
{
    /// <summary>
    /// Holds one exported file's metadata together with its JSON text.
    /// </summary>
    public class SourceObject
    {
        public FileMeta FileMeta { get; set; } = null!;

        /// <summary>
        /// Actual JSON contents as a string.
        /// </summary>
        public string Json { get; set; } = null!;
    }
}
