using System.IO;

namespace RalviZa
{
    public static class AdminHelper
    {
        public static string GetAdminFtgIniPath(string adminDataPath)
        {
            // A source without an admin data folder (payroll) has no FTG.INI.
            if (adminDataPath == null)
            {
                return null;
            }
            var adminFtgIniPath = Path.Combine(adminDataPath, "FTG.INI");
            if (File.Exists(adminFtgIniPath) == false)
            {
                return null;
            }
            return adminFtgIniPath;
        }

    }

}
