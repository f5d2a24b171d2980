/*
 * Checks the update service for the newest version of this program for a product and channel, and
 * installs it when the user chooses. The check compares the published version with the running
 * assembly's version. The download streams the installer into the program's temporary folder,
 * reports its progress, and then starts the installer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using RalviZa;

namespace SelrazoClient.Services.VismaUpdate
{
    /// <summary>
    /// Asks the update service for the newest version of the program, and downloads and starts its
    /// installer.
    /// </summary>
    public class VismaUpdateService
    {
        /// <summary>
        /// The initializer reads App.OptionsManager, so this class can only be constructed after
        /// App.Start has run.
        /// </summary>
        private readonly IApiRequestHandler _apiRequestHandler = new ApiRequestHandler(App.OptionsManager.UpdateBaseUri);

        public bool NewerVersionIsAvailable(string channel, string prodId, out string link, out string newVersion)
        {
            // The call blocks on .Result until the reply arrives. A null prodId is sent as an
            // empty value.
            var latest = _apiRequestHandler.GetObject<LatestVersion>($"latest?prodId={Uri.EscapeDataString(prodId ?? string.Empty)}&channel={channel}", HttpMethod.Get).Result;
            link = latest.Link;
            newVersion = latest.Version;
            return Version.Parse(latest.Version) > App.CurrentVersion();
        }

        /// <summary>
        /// Downloads the installer to the program's temporary folder, reporting the share that has
        /// arrived, then starts it.
        /// </summary>
        public async Task DownloadAndInstallFile(string link, string newVersion, IProgress<ProgressCallback> progress)
        {
            var progressCallback = new ProgressCallback(0) { Header = "Laddar ner version " + newVersion };
            Directory.CreateDirectory(App.TempPath());
            // The file keeps the name in the link's path, so an existing file with that name is
            // overwritten.
            var installer = Path.Combine(App.TempPath(), Path.GetFileName(new Uri(link).LocalPath));

            using (var client = new HttpClient())
            using (var response = await client.GetAsync(link, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                // When the server sends no length, progress is reported as 0 until the download
                // ends.
                var length = response.Content.Headers.ContentLength ?? 0;
                using (var source = await response.Content.ReadAsStreamAsync())
                using (var target = File.Create(installer))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read);
                        // The share is the bytes written divided by the total length; for example,
                        // 40960 of 163840 bytes gives 25.
                        progressCallback.Value = length > 0 ? 100.0 * target.Length / length : 0;
                        progress.Report(progressCallback);
                    }
                }
            }

            // Starts only after the using blocks have closed the file, so the installer is
            // complete on disk.
            Process.Start(installer);
        }
    }

    public class LatestVersion
    {
        public string Version { get; set; }
        public string Link { get; set; }
    }
}
