// Stands in for Smartpay's SDK, which can't be had here: see README.md.
namespace Smartpay.Eftpos.SDK.Logging
{
    using System;

    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(LogEventLevel level, string text)
        {
            this.Level = level;
            this.Text = text;
        }

        public LogEventLevel Level { get; }

        public string Text { get; }
    }
}
