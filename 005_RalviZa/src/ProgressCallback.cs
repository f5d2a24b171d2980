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

        public void AddValue(double value)
        {
            Value += value;
        }
    }
}
