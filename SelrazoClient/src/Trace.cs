/*
 * Appends timestamped lines to a log file named after the product, in a folder under the roaming
 * application data directory. Each Write opens, appends and closes the file, and any failure while
 * writing the file is swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using SelrazoClient.Models.Exceptions;

namespace SelrazoClient
{
    public class Trace
    {
        public void Write(string? message, string title = null)
        {
            try
            {
                using (TextWriter w = new StreamWriter(GetTraceFileName(), true))
                {
                    // The timestamp uses DateTime.Now's current-culture format; a title, when
                    // given, is separated from the message by a colon.
                    if (title == null)
                    {
                        w.WriteLine(string.Format("{0} {1}", DateTime.Now, message));
                    }
                    else
                    {
                        w.WriteLine(string.Format("{0} {1}: {2}", DateTime.Now, title, message));
                    }
                }
            }

            catch
            {
            }
        }

        public string GetTraceFileDirectory()
        {
            var directoryName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "branelia");

            if (!Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);

            return directoryName;
        }

        private string GetTraceFileName()
        {
            var progName = App.GetProductName();
            return Path.Combine(GetTraceFileDirectory(), progName + ".log");
        }

        public void OpenFile()
        {
            Process.Start(GetTraceFileName());
        }

        public void Write(ApiResponseException exception)
        {
            Write("Error: " + exception.ErrorResponse.ErrorMessage);
        }

        public void Write(Exception exception)
        {
            Write(exception.Message);
            // Stack traces are written as a separate entry only when detailed logging is on, which
            // needs App.OptionsManager already created.
            if (App.OptionsManager.IsDetailedLogging)
                Write(exception.StackTrace);
        }
    }
}
