/*
 * Holds one company's details, the type returned by GetCompany on both the repository and the
 * handler. Its properties are named after source columns and hold plain mutable values with no
 * validation.
 */
namespace Admin.Models
{
    public class Company
    {
        public string ORGNR { get; set; }
        public string NAMN { get; set; }
        public string POSTADR { get; set; }
        public string POSTNR { get; set; }
        public string ORT { get; set; }
        public string TEL { get; set; }
        public string EPOST { get; set; }
        public string WWW { get; set; }
        public string MOMSREGNR { get; set; }
        public string BGIRO { get; set; }
        public string PGIRO { get; set; }
        public string SATE { get; set; }
        public string EANLOC { get; set; }
        /// <summary>
        /// EJ_FSKATT is a bool, so it reads as false whenever it is not set.
        /// </summary>
        public bool EJ_FSKATT { get; set; }
        public string PRG_TYPE { get; set; }
        public string SWIFT_ADR { get; set; }
        public string IBAN_NR { get; set; }
        public string BA_NAME { get; set; }
        public string BA_KONTONR { get; set; }
        public string MOMSPERIOD { get; set; }
        /// <summary>
        /// FKTNR, ORDNR and OFFNR are ints, so any value held here cannot keep leading zeros or
        /// letters.
        /// </summary>
        public int FKTNR { get; set; }
        public int ORDNR { get; set; }
        public int OFFNR { get; set; }
        public string VO_COMPID { get; set; }
        /// <summary>
        /// The H_ values from here on are ints, apart from the bool H_SKVHUS, so fractional source
        /// values cannot be held without conversion.
        /// </summary>
        public int H_ROT_MAX { get; set; }
        public int H_ROT_PROC { get; set; }
        public int H_PROCENT { get; set; }
        public int H_MAXRED { get; set; }
        public int H_NORM_RR { get; set; }
        public bool H_SKVHUS { get; set; }
    }
}
