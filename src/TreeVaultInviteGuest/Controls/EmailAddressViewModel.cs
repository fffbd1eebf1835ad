using System.Text;
using FTM.Shared.ViewModels;
using MyFamily.Shared.Contacts;
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;

namespace FTM.UI.Common.TreeVaultInviteGuest.Controls
{
    public class EmailAddressViewModel : ViewModelBase, IEmailAddressViewModel
    {

        public EmailAddressViewModel() { }

        public EmailAddressViewModel(string email)
        {
            if (email == null) return;

            if (email.StartsWith("\u0001"))
            {
                var split = email.IndexOf("\u0002");
                if (split > 0)
                {
                    Name = WebUtility.UrlDecode(email.Substring(1, split - 1));
                    Email = email.Substring(split + 1, email.Length - split - 1);
                    return;
                }
            }
            Email = email;
        }

        public string Email
        {
            get => Get<string>();
            set
            {
                Set(value);
                RaisePropertyChanged(nameof(Formatted));
            }
        }

        public string Name
        {
            get => Get<string>();
            set {
                Set(value);
                RaisePropertyChanged(nameof(Formatted));
            }
        }

        public string Formatted
        {
            get
            {
                var sb = new StringBuilder();
                if (string.IsNullOrEmpty(Name))
                {
                    sb.Append(!string.IsNullOrEmpty(Email) ? Email : Phone);
                }
                else
                {
                    sb.Append(Name);
                    if (!string.IsNullOrEmpty(Email))
                    {
                        sb.Append(" <" + Email + ">");
                    }
                    else if (!string.IsNullOrEmpty(Phone))
                    {
                        sb.Append(" <" + Phone + ">");
                    }
                }

                return sb.ToString();
            }
        }

        public bool IsEditMode
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string Phone
        {
            get => Get<string>();
            set => Set(value);
        }

        public IContact Contact { get => Get<IContact>(); set => Set(value); }

        /// <summary>
        /// Produces the encoded form that the string constructor parses; without a name it returns
        /// the bare email.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return '\u0001' + WebUtility.UrlEncode(Name) + '\u0002' + Email;
            }

            return Email;
        }
    }
}
