/*
 * Asynchronous invitation template loading that takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    public interface IInvitationEmailTemplateProvider
    {
        Task<string> LoadTemplateAsync(CancellationToken ct);
    }
}
