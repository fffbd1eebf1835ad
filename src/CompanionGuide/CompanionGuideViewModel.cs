using FTM.Shared;
using FTM.Shared.ViewModels;
using InstallerLib.Registration;
using MyFamily.Shared.LocationConfiguration;

using SharedFTMSecure;

using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;



namespace FTM.UI.Common.CompanionGuide
{
    /// <summary>
    /// Offers the companion guide. It closes itself with OpenOnScreen, without showing the offer,
    /// when DoNotShowAgain is already set or the lookup finds the registered email.
    /// </summary>
    public class CompanionGuideViewModel : ViewModelBase, IDialogViewModel
    {
        /// <summary>
        /// The lookup watches this token. OnDialogClosed cancels, disposes and nulls it, so a
        /// lookup still running when the dialog closes ends as cancelled.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Gets or sets a value indicating whether to open as always. Xml path: 'StartPage/DoNotShowAgain'.
        /// </summary>
        public bool DoNotShowAgain
        {
            get => Get<bool>();
            set => Set(value);
        }

       
        private bool _isShowContent = false;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is show content.
        /// </summary>
        public bool IsShowContent
        {
            get => _isShowContent;
            set
            {
                if (_isShowContent != value)
                {
                    _isShowContent = value;
                    RaisePropertyChanged(nameof(IsShowContent));
                    // IsShowLoading is derived from IsShowContent, so both bindings must be told
                    // of the change.
                    RaisePropertyChanged(nameof(IsShowLoading));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is show loading.
        /// </summary>
        public bool IsShowLoading => !IsShowContent;

        /// <summary>
        /// Gets the result.
        /// </summary>
        public CompanionGuideActions Result
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the go to store command.
        /// </summary>
        public RelayCommand GoToStoreCommand
        {
            get => Get<RelayCommand>() ?? CreateCommand(() => { Result = CompanionGuideActions.GoToStore; CloseRequest?.Invoke(this, true); });
        }

        /// <summary>
        /// Gets the open on screen command.
        /// </summary>
        public RelayCommand OpenOnScreenCommand
        {
            get => Get<RelayCommand>() ?? CreateCommand(() => { Result = CompanionGuideActions.OpenOnScreen; CloseRequest?.Invoke(this, true); });
        }

        /// <summary>
        /// Occurs when [close request].
        /// </summary>
        public event EventHandler<bool?> CloseRequest;

        /// <summary>
        /// Occurs when [invoke in UI thread request].
        /// </summary>
        public event EventHandler<System.Action> InvokeInUIThreadRequest;
        

        /// <inheritdoc />
        public IntPtr OwnerHandle
        {
            get;
            set;
        }

        /// <inheritdoc />
        public IntPtr Handle
        {
            get;
            set;
        }

        /// <inheritdoc />
        public void OnDialogClosed()
        {
            // Cancel comes before Dispose so the pending lookup sees the request. The null guards
            // make a second close a no-op.
            cts?.Cancel();
            cts?.Dispose();
            cts = null;

            // Saves the flag even when the lookup set it rather than the user, so the next start
            // skips the offer.
            FTM.Shared.Settings.Default.DoNotShowCompanionGuideOffer = DoNotShowAgain;
            FTM.Shared.Settings.Default.Save();
        }

        /// <inheritdoc />
        public void OnDialogShown()
        {
            CheckUpdateCGLookup();
        }

        /// <summary>
        /// Started without awaiting from OnDialogShown. Everything after the await runs once the
        /// lookup finishes or gives up.
        /// </summary>
        private async void CheckUpdateCGLookup()
        {
            var ct = cts.Token;

            try
            {
                await UpdateCGLookup(ct);
            }
            catch (OperationCanceledException)
            {
                // The task was cancelled before it started; handled below as a close.
            }

            // The dialog was closed while the lookup ran, so no action is reported and the close
            // result is false.
            if (ct.IsCancellationRequested)
            {
                Result = CompanionGuideActions.None;
                CloseRequest?.Invoke(this, false);

                return;
            }

            // True either from the bound setting or from a successful lookup. In both cases the
            // offer is skipped.
            if (DoNotShowAgain)
            {
                Result = CompanionGuideActions.OpenOnScreen;
                CloseRequest?.Invoke(this, true);
            }
            else
            {
                // Swaps the loading view for the offer content.
                IsShowContent = true;
            }
        }

        private Task UpdateCGLookup(CancellationToken token = default)
        {
            // Runs the lookup off the UI thread. The token only stops the task from starting if it
            // is already cancelled.
            return Task.Run(async () =>
            {
                if (await CheckForCGLookupImpl(token))
                {
                    DoNotShowAgain = true;
                }
            }, token);
        }

        private async Task<bool> CheckForCGLookupImpl(CancellationToken token = default(CancellationToken))
        {
            // figure out if already registered and therefore CG Lookup too
            // if not registered, skip it
            if (token.IsCancellationRequested)
            {
                // cancel occured; short circuit
                return false;
            }

            Dictionary<string, string> InfoDict = RegistrationTools.GetRegistrationInfo();
            string emailUnsecured = null;

            // With no registration info, no "t_email" entry, or a blank email, no request is sent
            // and the offer is shown.
            if ((InfoDict == null) || (!InfoDict.TryGetValue("t_email", out emailUnsecured)) || (string.IsNullOrWhiteSpace(emailUnsecured)))
            {
                return false;
            }

            try
            {
                string emailSecured = HashUtil.GetSHA256Hash(emailUnsecured.Trim().ToLowerInvariant());
                if (token.IsCancellationRequested)
                {
                    // cancel occured; short circuit
                    return false;
                }

                return await CheckHTTPForCGLookupImpl(emailSecured, token);
            }
            catch
            {
                // Any failure counts as "not found", so the offer is shown rather than an error.
                return false;
                // let's eat all exceptions here as there's no recourse for failure in this case, inc App_No_Network.
                // these would be transient failures, ie. device not on network, or server timeout.
            }
        }

        private async Task<bool> CheckHTTPForCGLookupImpl(string emailSecured, CancellationToken token = default(CancellationToken))
        {
            try
            {
                string endpoint = LocationProvider.Current.CloudCGLookupURL.AbsoluteUri;

                HttpWebRequest httpWebRequest = PrepareRequest(endpoint);
                byte[] emailSecuredBytes = Encoding.UTF8.GetBytes(emailSecured);
                // ContentLength must be set before the request stream is opened, and it must equal
                // the UTF-8 byte count written below.
                httpWebRequest.ContentLength = emailSecuredBytes.LongLength;

                if (token.IsCancellationRequested)
                {
                    // cancel occured; short circuit
                    return false;
                }

                using (var writeStream = await httpWebRequest.GetRequestStreamAsync(token))
                {
                    await writeStream.WriteAsync(emailSecuredBytes, 0, emailSecuredBytes.Length, token); 
                } 
                

                if (token.IsCancellationRequested)
                {
                    // cancel occured; short circuit
                    return false;
                }

                using (HttpWebResponse httpWebResponse = await httpWebRequest.GetResponseAsync(token))
                {
                    if (token.IsCancellationRequested)
                    {
                        // cancel occured; short circuit
                        return false;
                    }

                    // Only 200 OK means the user is known. Any other status, or any exception,
                    // returns false.
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                }

            }
            catch
            {
                // let's eat all exceptions here as there's no recourse for failure in this case, inc App_No_Network.
                // these would be transient failures, ie. device not on network, or server timeout.
            }

            return false;
        }

        #region CGLookup Helper(s)

        /// <summary>
        /// Prepare new `HttpWebRequest`
        /// </summary>
        /// <param name="endPoint">endpoint url to send</param>
        /// <returns>new `HttpWebRequest`</returns>
        protected HttpWebRequest PrepareRequest(string endPoint)
        {
            // Builds a one-shot POST with no 100-Continue round trip and no kept-alive connection.
            // The default system proxy is used.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new Uri(endPoint));
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            webRequest.ServicePoint.Expect100Continue = false;
            webRequest.KeepAlive = false;
            webRequest.AddUserAgentHeader();
            webRequest.Proxy = WebRequest.DefaultWebProxy;

            // The validation callback is attached per request and only for HTTPS endpoints.
            if (webRequest.RequestUri?.Scheme == Uri.UriSchemeHttps)
            {
                webRequest.ServerCertificateValidationCallback += this.ValidateCertCallback;
            }

            return webRequest;
        }

        private bool ValidateCertCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // The decision is left to CertificateHelper. Its out value is discarded.
            return WebServiceProxies.API3.CertificateHelper.ValidateSSLCertificate(sender, certificate, chain, sslPolicyErrors, out _);
        } 




        #endregion




    }
}
