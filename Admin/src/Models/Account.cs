/*
 * Row model for the accounts query: its property names match the selected columns, and the account
 * and year dates carry DataGridName labels.
 */
using System;

namespace Admin.Models
{
    public class Account
    {
        [DataGridName("Konto")]
        public string KONTO { get; set; }
        public string MOMSKOD { get; set; }
        public string TXT { get; set; }
        public string RESENH { get; set; }
        public string PROJEKT { get; set; }
        [DataGridName("Bokföringsår start")]
        public DateTime BOERJAN { get; set; }
        [DataGridName("Bokföringsår slut")]
        public DateTime SLUT { get; set; }
    }
}
