// Stands in for Smartpay's SDK, which can't be had here: see README.md.
namespace Smartpay.Eftpos.SDK
{
    using System;

    public class PrintEventArgs : EventArgs
    {
        public PrintEventArgs(string receipt)
        {
            this.Receipt = receipt;
        }

        public string Receipt { get; }
    }
}
