using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    /// <summary>
    /// The invitation e-mail that the customise window edits and the HTML preview shows: a plain
    /// HTML template whose tags document_name, owner_name and guest_email are filled with the
    /// tree's name, the sender's name and the guest's address, and whose salutation, message and
    /// signature are the user's ("Dear guest_email," gives "Dear ann@example.org,").
    /// </summary>
    public class InvitationEmail : IInvitationEmail
    {
        public const string Template =
            "<html><body>" +
            "<p>salutation_text guest_email,</p>" +
            "<p>owner_name has invited you to view the family tree document_name.</p>" +
            "<p>personal_message</p>" +
            "<p>signature_text</p>" +
            "</body></html>";

        private readonly string _treeName;
        private readonly string _guestEmail;

        public InvitationEmail(string treeName, string guestEmail, IPerson sender)
        {
            _treeName = treeName;
            _guestEmail = guestEmail;
            Subject = string.Format(GlobalStrings.SendInvitationEmail_DefaultSubjectFormat, treeName);
            Salutation = "Dear";
            UpdateSender(sender);
        }

        public string SenderName { get; private set; }

        public string Subject { get; set; }

        public string Salutation { get; set; }

        public string Signature { get; set; }

        public string PersonalMessage { get; set; }

        /// <summary>The sender's name becomes the signature.</summary>
        public void UpdateSender(IPerson sender)
        {
            SenderName = sender?.Name?.ToString("R", null) ?? string.Empty;
            Signature = SenderName;
        }

        public Task<string> GetHTMLAsync(CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            string html = Template
                .Replace("salutation_text", WebUtility.HtmlEncode(Salutation ?? string.Empty))
                .Replace("personal_message", WebUtility.HtmlEncode(PersonalMessage ?? string.Empty))
                .Replace("signature_text", WebUtility.HtmlEncode(Signature ?? string.Empty))
                .Replace("document_name", WebUtility.HtmlEncode(_treeName ?? string.Empty))
                .Replace("owner_name", WebUtility.HtmlEncode(SenderName))
                .Replace("guest_email", WebUtility.HtmlEncode(_guestEmail ?? string.Empty));
            return Task.FromResult(html);
        }
    }
}
