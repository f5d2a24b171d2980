// Stand-in for the accounting program's own driver (SPCSAdm_Bureau.AdminDriver), which only
// exists where that program is installed. It does what AdminHandler asks of it from its
// arguments alone: a backup is a zip of the company's data folder, and a SIE file is a small
// type 4 file that names the company folder and the financial year that ends on the date asked.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SPCSAdm_Bureau
{
    public static class AdminDriver
    {
        public static void BackupCompany(out int errorCode, out string errorText, string backupFile, int backupNumber,
            bool showDialog, string password, string dataPath, bool compress, int windowHandle)
        {
            errorCode = 0;
            errorText = string.Empty;
            if (File.Exists(backupFile)) File.Delete(backupFile);
            ZipFile.CreateFromDirectory(dataPath, backupFile);
        }

        public static void GetSieFile(out int errorCode, out string errorText, string password, string dataPath,
            int sieType, DateTime yearEnd, string sieFile, int windowHandle)
        {
            errorCode = 0;
            errorText = string.Empty;
            var yearStart = yearEnd.AddDays(1).AddYears(-1);
            var text = new StringBuilder()
                .AppendLine("#FLAGGA 0")
                .AppendLine("#SIETYP " + sieType)
                .AppendLine("#FNAMN \"" + new DirectoryInfo(dataPath).Name + "\"")
                .AppendLine("#RAR 0 " + yearStart.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + " " + yearEnd.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            File.WriteAllText(sieFile, text.ToString());
        }
    }
}
