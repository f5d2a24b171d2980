/*
 * Holds a generated backup's bytes and its file name.
 */
namespace Admin
{
    public class BackupFile
    {
        public byte[] Data { get; set; }
        public string FileName { get; set; }
    }
}
