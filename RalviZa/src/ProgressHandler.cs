/*
 * Owns one ProgressCallback and reports a copy of it to an IProgress after each change, so text
 * and value can be set step by step and published together.
 */
using System;

namespace RalviZa
{
    public class ProgressHandler
    {
        public readonly double Step;
        private readonly IProgress<ProgressCallback> _progress;
        private readonly ProgressCallback _progressCallback;


        public ProgressHandler(int migrationsCount, IProgress<ProgressCallback> progress)
        {
            // Share of 100 per migration, e.g. 4 migrations give 25; zero gives infinity because
            // the division is done in doubles.
            Step = 100.0 / migrationsCount;
            _progress = progress;
            _progressCallback = new ProgressCallback(0);
        }

        public void Report(double value)
        {
            _progressCallback.AddValue(value);
            _progress.Report(_progressCallback.Copy());
        }

        public void Report()
        {
            _progress.Report(_progressCallback.Copy());
        }

        public void SetHeader(string header)
        {
            // Clearing details keeps an old detail line from showing under a new header.
            _progressCallback.Details = null;
            _progressCallback.Header = header;
        }

        public void SetDetails(string details)
        {
            _progressCallback.Details = details;
        }

        public void Report(string details)
        {
            SetDetails(details);
            Report();
        }
    }
}
