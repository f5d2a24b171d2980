/*
 * Pairs a LEVSAETT string with a TEXT string as a plain data holder.
 */
namespace Admin.Models
{
    public class DeliveryMethod
    {
        public string LEVSAETT { get; set; }
        public string TEXT { get; set; }
    }
}
