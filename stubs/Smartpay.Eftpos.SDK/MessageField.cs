// Stands in for Smartpay's SDK, which can't be had here: see README.md.
namespace Smartpay.Eftpos.SDK
{
    public enum MessageField
    {
        Result,
        Status,
        TransactionResult,
        AmountCash,
        AmountSurcharge,
        AmountTip,
        AmountTotal,
        AcquirerRef,
        AuthId,
        RequestId,
        Type,
        AccountType,
        CardPan,
        CardType,
        Receipt,
        Text
    }
}
