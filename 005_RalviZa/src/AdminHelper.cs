using System.IO;

namespace RalviZa
{
    public static class AdminHelper
    {
        public static string GetAdminFtgIniPath(string adminDataPath)
        {
            var adminFtgIniPath = Path.Combine(adminDataPath, "FTG.INI");
            if (File.Exists(adminFtgIniPath) == false)
            {
                return null;
            }
            return adminFtgIniPath;
        }

    }

}
