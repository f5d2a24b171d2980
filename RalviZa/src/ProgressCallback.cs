/*
 * Mutable progress snapshot: a running percentage value plus a header and detail text combined for
 * display.
 */
namespace RalviZa
{
    public class ProgressCallback
    {
        public double Value;

        public ProgressCallback(int startValue)
        {
            Value = startValue;
        }

        public string Text
        {
            get
            {
                // Header "Upload" with Details "file 2" gives "Upload: file 2"; with neither set,
                // Details is returned as is, possibly null.
                if (!string.IsNullOrEmpty(Details) && !string.IsNullOrEmpty(Header))
                {
                    return Header + ": " + Details;
                }

                if (!string.IsNullOrEmpty(Header))
                {
                    return Header;
                }

                return Details;
            }
        }

        public string Header { get; set; }
        public string Details { get; set; }

        // A report carries a copy, so the worker's later changes don't reach a report not yet shown.
        public ProgressCallback Copy() => (ProgressCallback)MemberwiseClone();

        public void AddValue(double value)
        {
            Value += value;
        }
    }
}
