/*
 * Holds a start and end DateTime together with AAR_ID and KPTYP strings.
 */
using System;

namespace Admin.Models
{
    public class FinancialYear
    {
        public DateTime BOERJAN { get; set; }
        public DateTime SLUT { get; set; }
        public string AAR_ID { get; set; }
        public string KPTYP { get; set; }
    }
}
