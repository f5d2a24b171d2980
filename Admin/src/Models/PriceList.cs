/*
 * Holds one row that combines price list settings with a single article price, via ARTNR, PRIS,
 * PrisId and AENDRDAT, as plain mutable properties.
 */
using System;

namespace Admin.Models
{
    public class PriceList
    {
        public string PrisL { get; set; }
        public string BENAEMN { get; set; }
        public string VALUTAKOD { get; set; }
        public string SPRAAKKOD { get; set; }
        /// <summary>
        /// INKLMOMS is a bool here but an int on Article.
        /// </summary>
        public bool INKLMOMS { get; set; }
        public string ANM { get; set; }
        public bool WSPRISL { get; set; }
        public bool WSNORMAL { get; set; }
        /// <summary>
        /// The four AVRUND values are separate decimal properties.
        /// </summary>
        public decimal AVRUND1 { get; set; }
        public decimal AVRUND2 { get; set; }
        public decimal AVRUND3 { get; set; }
        public decimal AVRUND4 { get; set; }
        /// <summary>
        /// WEBSHOP is a string here but a bool on Article.
        /// </summary>
        public string WEBSHOP { get; set; }
        public int PrisId { get; set; }
        public decimal PRIS { get; set; }
        public bool GRUND { get; set; }
        public string ARTNR { get; set; }
        public DateTime AENDRDAT { get; set; }
    }
}
