// Stands in for Smartpay's SDK, which can't be had here: see README.md.
// The wire format, shared with the terminal stand-in: a line a message, Name=value fields joined by '&', values URI-escaped.
namespace Smartpay.Eftpos.SDK
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class Wire
    {
        public static string Format(IDictionary<string, string> fields)
        {
            return string.Join("&", fields.Select(field => field.Key + "=" + Uri.EscapeDataString(field.Value)));
        }

        public static Dictionary<string, string> Parse(string line)
        {
            return line.Split('&').Select(field => field.Split('=')).ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1]));
        }
    }
}
