/*
 * Loads an INI-style file once at construction and answers key lookups in its DataSource section.
 * The constructor detects the file's encoding, then reads all lines with it. Each read of
 * DBInstance or DBName rescans those stored lines through GetValue.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Admin
{
    public class FtgIniHandler : IFtgIniHandler
    {
        string[] _fileContent;

        public FtgIniHandler(string ftgIniPath)
        {
            if(!File.Exists(ftgIniPath))
            {
                throw new Exception("Hittar inte filen FTG.INI på sökvägen " + ftgIniPath);
            }

            // DetectFileEncoding opens and reads the whole file before this second read. It
            // returns an encoding name, which is turned back into an Encoding here.
            var encoding = Encoding.GetEncoding(DetectFileEncoding(ftgIniPath));
            _fileContent = File.ReadAllLines(ftgIniPath, encoding);
        }

        public string DBInstance
        {
            get
            {
                // TrimStart removes every leading colon, so a value of "::abc" becomes "abc".
                return GetValue("DataSource", "DBInstance").TrimStart(':');
            }
        }

        public string DBName
        {
            get
            {
                return GetValue("DataSource", "DBName");
            }
        }

        /// <summary>
        /// Reads the whole file with a UTF-8 decoder that throws on invalid bytes. If the read
        /// completes, it returns the reader's current encoding name, which a byte order mark can
        /// switch to another Unicode encoding. If decoding throws, ISO-8859-1 is assumed.
        /// </summary>
        private string DetectFileEncoding(string filePath)
        {
            Encoding utf8Encoding = Encoding.GetEncoding("utf-8",
                new EncoderExceptionFallback(),
                new DecoderExceptionFallback());

            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (var reader = new StreamReader(fileStream, utf8Encoding, true, 1024, true))
            {
                string encoding;
                try
                {
                    while (!reader.EndOfStream)
                    {
                        reader.ReadLine();
                    }

                    encoding = reader.CurrentEncoding.BodyName;

                } catch
                {
                    encoding = "ISO-8859-1";
                }

                // rewind reader
                fileStream.Seek(0, SeekOrigin.Begin);

                return encoding;
            }
        }

        /// <summary>
        /// Scans lines in order, tracking the latest whole-line [section] header (the section is
        /// empty before the first one). The first non-header line in the requested section that
        /// contains key= returns everything after the equals sign. Returns null when no such line
        /// exists.
        /// </summary>
        private string GetValue(string group, string key)
        {
            Regex regex = new Regex(key + @"=(.*)");
            Regex groupRegex = new Regex(@"^\[(.*)\]$");
            string currentGroup = "";

            foreach (string row in _fileContent)
            {
                var groupMatch = groupRegex.Match(row);
                if (groupMatch.Success)
                {
                    currentGroup = groupMatch.Groups[1].Value;
                } else
                {
                    var match = regex.Match(row);
                    if (group == currentGroup && match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                }
            }
            return null;
        }
    }
}
