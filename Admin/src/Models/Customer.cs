/*
 * Holds one customer record as returned by the repository's GetCustomers. Properties are named
 * after source columns, plus IsPerson. It is a plain mutable holder with no validation.
 */
namespace Admin.Models
{
    public class Customer
    {
        public string KUNDNR { get; set; }
        public string ORGNR { get; set; }
        public string REF { get; set; }
        public string TEL { get; set; }
        public string EPOST { get; set; }
        /// <summary>
        /// WSKUND is a bool while WEBSHOPREF is an int, so the two are set independently.
        /// </summary>
        public bool WSKUND { get; set; }
        public int WEBSHOPREF { get; set; }
        public bool BYGGTJANST { get; set; }
        public string LANDKOD { get; set; }
        public string ANTECK_1 { get; set; }
        public string ANTECK_2 { get; set; }
        public string ANTECK_3 { get; set; }
        public string ANTECK_4 { get; set; }
        public string REF_SIGN { get; set; }
        public string VALUTAKOD { get; set; }
        public string EANLOC { get; set; }
        public string POSTADR { get; set; }
        public string POSTADR2 { get; set; }
        public string ORT { get; set; }
        public string POSTNR { get; set; }
        /// <summary>
        /// The LEV-prefixed group holds a second address set, separate from POSTADR, ORT and POSTNR
        /// above.
        /// </summary>
        public string LEVNAMN { get; set; }
        public string LEVADR { get; set; }
        public string LEVADR2 { get; set; }
        public string LEVORT { get; set; }
        public string LEVLANDKOD { get; set; }
        public string LEVPOSTNR { get; set; }
        /// <summary>
        /// LEVSAETT and LEVVILLK share names and string type with the key properties of
        /// DeliveryMethod and DeliveryTerm.
        /// </summary>
        public string LEVSAETT { get; set; }
        public string LEVVILLK { get; set; }
        public string NAMN { get; set; }
        public string MBTEL { get; set; }
        public string BETVILLK { get; set; }
        public string MOMSREGNR { get; set; }
        public string EREDIREF { get; set; }
        public string TEXT { get; set; }
        public string BETKOD { get; set; }
        public string KONTAKTSIGN { get; set; }
        public string KONTAKTEPOST { get; set; }
        public string KONTAKTMBTEL { get; set; }
        public string KONTAKTTEL { get; set; }
        /// <summary>
        /// MEDLEM, INAKTIV and FKTRBT are ints, not bools, so code reading them must decide which
        /// numbers count.
        /// </summary>
        public int MEDLEM { get; set; }
        public string FOERNAMN { get; set; }
        public int INAKTIV { get; set; }
        public int FKTRBT { get; set; }
        public string KOPPLID { get; set; }
        public string KUNDKAT { get; set; }
        /// <summary>
        /// PRISL is a string, as is PriceList.PrisL, so the two can be compared without conversion.
        /// </summary>
        public string PRISL { get; set; }
        /// <summary>
        /// Not named after a source column like the others, and false until set.
        /// </summary>
        public bool IsPerson { get; set; }
    }
}
