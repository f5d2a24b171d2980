/*
 * Holds one supplier record as returned by GetSuppliers, with properties named after source
 * columns and no behaviour. Unlike Customer it has no LEV-prefixed delivery fields and no IsPerson
 * flag.
 */
namespace Admin.Models
{
    public class Supplier
    {
        public string LEVNR { get; set; }
        public string ORGNR { get; set; }
        public string REF { get; set; }
        public string ANTECK_1 { get; set; }
        public string ANTECK_2 { get; set; }
        public string ANTECK_3 { get; set; }
        public string ANTECK_4 { get; set; }
        public string REF_SIGN { get; set; }
        public string UTLBETALN { get; set; }
        public string VALUTAKOD { get; set; }
        public string EPOST { get; set; }
        public string POSTADR { get; set; }
        public string POSTADR2 { get; set; }
        public string ORT { get; set; }
        /// <summary>
        /// Spelled LANDSKOD here, while Customer uses LANDKOD; any name-based mapping must use the
        /// exact spelling.
        /// </summary>
        public string LANDSKOD { get; set; }
        public string POSTNR { get; set; }
        public string NAMN { get; set; }
        public string MBTEL { get; set; }
        public string TEL { get; set; }
        public string AUTOGIRO { get; set; }
        public string BGIRO { get; set; }
        public string PGIRO { get; set; }
        public string WWW { get; set; }
        /// <summary>
        /// BG_AVGKOD is the only int in this class; every other property is a string.
        /// </summary>
        public int BG_AVGKOD { get; set; }
        public string RIKSBKOD { get; set; }
        public string OCRLEV { get; set; }
        public string SWIFTADR { get; set; }
        public string BANKKOD { get; set; }
        public string MBANKNAMN { get; set; }
        public string TEXT { get; set; }
        public string BETKOD { get; set; }

        /// <summary>
        /// These four match Customer's KONTAKT properties by name and string type.
        /// </summary>
        public string KONTAKTSIGN { get; set; }
        public string KONTAKTEPOST { get; set; }
        public string KONTAKTMBTEL { get; set; }
        public string KONTAKTTEL { get; set; }
    }
}
