/*
 * Immutable error text with the time it was recorded, collected in Migration.Errors.
 */
namespace RalviZa
{
    using System;

    public class ErrorMessage
    {
        public ErrorMessage(string message, DateTime dateTime)
        {
            Message = message;
            DateTime = dateTime;
        }

        public string Message { get; }
        public DateTime DateTime { get; }
    }
}
