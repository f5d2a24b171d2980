/*
 * Exposes a database instance and name as read-only strings.
 */
namespace Admin
{
    public interface IFtgIniHandler
    {
        string DBInstance { get; }
        string DBName { get; }
    }
}
