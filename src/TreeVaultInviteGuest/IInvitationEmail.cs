/*
 * Invitation email content: editable subject, salutation, signature and personal message,
 * UpdateSender taking an IPerson, a read-only SenderName, and asynchronous HTML rendering that
 * takes a cancellation token.
 */
using MyFamily.Shared.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    public interface IInvitationEmail
    {
        Task<string> GetHTMLAsync(CancellationToken ct);
        void UpdateSender(IPerson sender);
        string SenderName { get; }
        string Subject { get; set; }
        string Salutation { get; set; }
        string Signature { get; set; }
        string PersonalMessage { get; set; }
    }
}
