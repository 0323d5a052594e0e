// Stands in for Smartpay's SDK, which can't be had here: see README.md.
namespace Smartpay.Eftpos.SDK
{
    using System;
    using Logging;

    public interface ISimplePaymentProvider
    {
        event EventHandler<LogEventArgs> OnLog;

        event EventHandler<PrintEventArgs> OnPrint;

        event EventHandler<ResponseEventArgs> OnResponse;

        void Purchase(uint amount);

        void PurchasePlusCash(uint purchase, uint cash);

        void Refund(uint amount);

        void ReprintReceipt();

        void Logon(string posVersion);

        void GetTransactionResult();
    }
}
