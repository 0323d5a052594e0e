// Stands in for Smartpay's SDK, which can't be had here: see README.md.
namespace Smartpay.Eftpos.SDK.Logging
{
    public enum LogEventLevel
    {
        Debug,
        Error
    }
}
