/*
 * Row model pairing RESENH and NAMN with a start and end date. DataGridName attributes supply
 * display headers for three of its four properties.
 */
using System;

namespace Admin.Models
{
    public class CostCenterItem
    {
        [DataGridName("Resultatenhet")]
        public string RESENH { get; set; }
        public string NAMN { get; set; }
        [DataGridName("Bokföringsår start")]
        public DateTime BOERJAN { get; set; }
        [DataGridName("Bokföringsår slut")]
        public DateTime SLUT { get; set; }
    }
}
