/*
 * Migration states; the values are ordered, and Migration compares them with >=.
 */
namespace RalviZa
{
    public enum ClientMigrationStatus
    {
        New = 0,
        FilesUploaded = 10,
        ReuploadFiles = 15,
        Ongoing = 20,
        Error = 30,
        CouldNotUploadTimeout = 35,
        Done = 40
    }
}
