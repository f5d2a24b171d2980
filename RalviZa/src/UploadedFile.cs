/*
 * One file to upload: compressed bytes held in memory, with metadata serialized by
 * System.Text.Json.
 */
namespace RalviZa
{
    using System;
    using System.Text.Json.Serialization;

    public class UploadedFile
    {
        public UploadedFile(string fileName, byte[] compressedData, string description)
        {
            // Each construction gets a fresh Id; Filesize is the compressed length, and null data
            // throws NullReferenceException.
            this.Id = Guid.NewGuid();
            this.Filename = fileName;
            this.Filesize = compressedData.Length;
            this.Data = compressedData;
            this.Description = description;
        }

        public Guid Id { get; set; }
        public string Filename { get; set; }
        public int Filesize { get; set; }
        public string Version { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Excluded from JSON serialization, as is Description.
        /// </summary>
        [JsonIgnore]
        public byte[] Data { get; set; }

        [JsonIgnore]
        public string Description { get; set; }
    }
}
