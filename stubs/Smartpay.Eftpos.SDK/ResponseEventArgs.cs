// Stands in for Smartpay's SDK, which can't be had here: see README.md.
namespace Smartpay.Eftpos.SDK
{
    using System;

    public class ResponseEventArgs : EventArgs
    {
        public ResponseEventArgs(Message response)
        {
            this.Response = response;
        }

        public Message Response { get; }
    }
}
