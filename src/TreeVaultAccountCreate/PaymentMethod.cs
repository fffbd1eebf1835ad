/*
 * Payment method choices; CreditCard is zero and so the default.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate
{
    public enum PaymentMethod
    {
        CreditCard,
        PayPal,
        Amazon
    }
}
