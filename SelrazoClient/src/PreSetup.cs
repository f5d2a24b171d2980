/*
 * Looks up two programs by their App Paths registry entries and, for each one found, makes sure
 * its .config file has an appSettings entry that turns on the migrate command. Run handles each
 * program separately and discards any exception, so a missing or unreadable config for one program
 * does not stop the other. Run returns nothing to its caller.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System;
using System.Xml.XPath;

namespace SelrazoClient
{
    public class PreSetup
    {
        const string MigrateCommandConfigValue = @"<add key=""Visma.Bureau.ShowMigrateCommand"" value=""true""/>";

        const string Advisor = "AdvisorConnect.exe";
        const string Bureau = "Bureau.exe";

        public void Run()
        {
            var programQuery = new List<string>(new[] { Advisor, Bureau });

            foreach (var program in programQuery)
            {
                try
                {
                    if (IsProgramInstalled(program, out var path))
                    {
                        ModifyConfigfile(path, program);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void ModifyConfigfile(string path, string exeFileName)
        {
            // The config is expected beside the executable, named like "Bureau.exe.config".
            var configPath = Path.Combine(path, exeFileName + ".config");
            XDocument xdoc;
            // The stream is closed before Save runs, so the same file can then be overwritten.
            using (var fileStream = File.OpenRead(configPath))
                xdoc = XDocument.Load(fileStream);
            var xDocRoot = xdoc.Root;

            if (xDocRoot is null)
                return;

            // An existing entry is left as it is whatever its value, so running again adds no
            // duplicate.
            var migrationExists = xDocRoot.XPathSelectElement("/configuration/appSettings/add[@key='Visma.Bureau.ShowMigrateCommand']");

            if (migrationExists is null)
            {
                App.Trace.Write($"MigrateCommand not found. Adding it to config file for {exeFileName}.");
                var appSettings = xDocRoot.XPathSelectElement("/configuration/appSettings");
                // Without an appSettings section nothing is added.
                appSettings?.Add(XElement.Parse(MigrateCommandConfigValue));
                xdoc.Save(configPath);
            }
        }

        private bool IsProgramInstalled(string exeFileName, out string path)
        {
            path = GetAppPath(exeFileName);
            // An empty path counts as not installed, like a missing registry entry.
            return !string.IsNullOrEmpty(path);
        }

        /// <summary>
        /// Returns null when the program has no App Paths entry under the local machine hive. An
        /// entry without a Path value gives the folder of its default value, the program's file.
        /// </summary>
        private string GetAppPath(string exefileName)
        {
            //Fetch key for filename
            string keyPath = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\{exefileName}";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    var path = key.GetValue("Path") ?? Path.GetDirectoryName(key.GetValue("") as string);
                    return path?.ToString();
                }
            }

            return null;
        }
    }
}
