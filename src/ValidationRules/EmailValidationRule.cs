using FTM.Shared;

namespace FTM.UI.Common.ValidationRules
{
    /// <summary>
    /// The rule an e-mail address typed for a guest must keep: name@domain.tld, with no blanks or
    /// separators.
    /// </summary>
    public static class EmailValidationRule
    {
        public static bool IsEmailAddressValid(string email)
        {
            return Utils.IsValidMail(email);
        }
    }
}
