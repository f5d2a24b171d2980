/*
 * String extensions that round-trip text through Base64 using UTF-8 bytes; invalid Base64 makes
 * Convert throw FormatException.
 */
namespace RalviZa
{
    using System;
    using System.Text;

    public static class CommonHelper
    {
        public static string ToBase64String(this string message)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(message));
        }

        public static string FromBase64String(this string message)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(message));
        }


    }
}
