/*
 * Holds a SIE file's raw bytes with a Guid Id and a start and end date.
 */
using System;

namespace Admin.Models
{
    public class SieFile
    {
        public Guid Id { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public byte[] FileContent { get; set; }
    }
}
