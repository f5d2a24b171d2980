/*
 * Holds an immutable name and description pair, both set only through the constructor.
 */
namespace SelrazoClient.Data
{
    public class FileMeta
    {
        public string Name { get; }

        public string Description { get; }

        public FileMeta(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}
