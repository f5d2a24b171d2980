/*
 * Declares an empty options class whose only member is a parameterless constructor.
 */
namespace SelrazoClient
{
    public class VismaConnectOptions
    {
        public VismaConnectOptions()
        {

        }
    }
}
