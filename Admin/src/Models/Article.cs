/*
 * Holds one article row as plain mutable properties named after source columns, with no behaviour
 * or validation.
 */
namespace Admin.Models
{
    public class Article
    {
        public string ARTNR { get; set; }
        public string BENAEMN { get; set; }
        public string ENHKOD { get; set; }
        public decimal KLK_FRAKT { get; set; }
        public decimal KLK_INPRIS { get; set; }
        public decimal KLK_OEVR { get; set; }
        public string ENBENA { get; set; }
        public string KONTKOD { get; set; }
        public decimal ILAGER { get; set; }
        public string H_TYPID { get; set; }
        /// <summary>
        /// A single PRIS with its VALUTAKOD is held per article, while the repository's GetArticles
        /// takes a price list argument.
        /// </summary>
        public decimal PRIS { get; set; }
        public string VALUTAKOD { get; set; }
        /// <summary>
        /// INKLMOMS is an int here but a bool on PriceList, so moving a value between them needs an
        /// explicit conversion.
        /// </summary>
        public int INKLMOMS { get; set; }
        public string KNTBENAEMN { get; set; }
        public string KNTFOERS { get; set; }
        public string ENBENAEMN { get; set; }
        public decimal MOMS { get; set; }
        public string PRMKNTFOERS { get; set; }
        /// <summary>
        /// LAGERVARA and WEBSHOP are bools and default to false when a source leaves them unset.
        /// </summary>
        public bool LAGERVARA { get; set; }
        public string LAGERPL { get; set; }
        public string STRECKKOD { get; set; }
        public string ARTGRP { get; set; }
        public string TYP { get; set; }
        public bool WEBSHOP { get; set; }
    }
}
