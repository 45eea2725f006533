using System;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;

using Forensic.Common;
using Newtonsoft.Json;
using System.Net;
using System.IO;

namespace ForensicMobile
{
    public partial class ConfirmPage : ContentPage
    {
        public ConfirmPage()
        {
            InitializeComponent();

            // The constructor clears any pages stacked on this page's navigation, so the confirm
            // screen starts from the root; the pop is started but not awaited.
            if (Navigation.NavigationStack.Count > 0)
            {
                Navigation.PopToRootAsync();
            }
        }

        private void sendConfirm_Clicked(object sender, EventArgs e)
        {
            string confirmCode = confirmEntry.Text;

            // Null or whitespace-only input sends nothing; for example "  " trims to an empty
            // string and no request is made.
            if (confirmCode != null && confirmCode.Trim() != String.Empty)
            {
                postConfirm(confirmCode);
            }
        }

        private async void postConfirm(string code)
        {
            try
            {
                // The code is encrypted before it is sent and travels in the Password field of an
                // otherwise empty Customer.
                string encodedCode = PasswordProvider.Encrypt(code);
                Customer c = new Customer() { Password = encodedCode };

                Utils u = new Utils();
                // The handler is attached before the request begins, so the completion event has a
                // listener when it fires.
                u.RequestCompleted += this.onEndGetRequest;

                // The loading page is pushed on the UI thread, and the API request starts only in
                // the continuation after that push, so the modal is already on the stack when a
                // later reply handler pops it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // show loading page
                    await Navigation.PushModalAsync(new LoadingPage("Please, wait", "Loading...")).ContinueWith((t) =>
                    {
                        u.BeginCustomerApiRequest(ApiBaseCall.CONFIRM, ApiMethod.POST, c);
                    });
                });
            }
            catch (Exception ex)
            {
                await HideLoadingAndShowException(ex);
            }
        }

        private void onEndGetRequest(object sender, RequestEventsArgs e)
        {

            // This starts reading the reply asynchronously and passes the request itself as state,
            // so onEndPostConfirm can finish the call.
            e.HttpRequest.BeginGetResponse(onEndPostConfirm, e.HttpRequest);

        }

        private void onEndPostConfirm(IAsyncResult result)
        {
            try
            {
                HttpWebRequest request = result.AsyncState as HttpWebRequest;

                // A reply that is not an HttpWebResponse is treated as a connection error.
                if (request.EndGetResponse(result) is HttpWebResponse response)
                {
                    // Read to the end: a chunked reply reports no length, and a reply may come in
                    // several reads.
                    string jsonResponse;
                    using (response)
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        jsonResponse = reader.ReadToEnd();
                    }

                    ApiResult<string> apiResult = JsonConvert.DeserializeObject<ApiResult<string>>(jsonResponse);

                    // Any message type other than ERROR counts as success, and the result's Object
                    // is taken as the token.
                    if (apiResult.ApiMessageType != ApiMessageType.ERROR)
                    {
                        string token = apiResult.Object;

                        IDbManager dbm = DependencyService.Get<IDbManager>();
                        UserData user = dbm.GetUserData();

                        user.Token = token;
                        // The token and the Attivo state are saved together through IDbManager
                        // before the page changes.
                        user.Stato = (int)UserStato.Attivo;

                        dbm.SetUserData(user);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HideLoadingAndNavigate(user);
                        });
                    }
                    else
                    {
                        // Exceptions thrown here and in the else branch fall into the catch below,
                        // which moves to the UI thread to close the loading page and show the
                        // alert.
                        throw new Exception(apiResult.Message);
                    }
                }
                else
                {
                    throw new Exception("Connection error");
                }
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    HideLoadingAndShowException(ex);
                });
            }
        }

        /// <summary>
        /// The loading modal is popped first; the main page is replaced afterwards inside
        /// BeginInvokeOnMainThread because the continuation may not run on the UI thread.
        /// </summary>
        private async Task HideLoadingAndNavigate(UserData data)
        {

            // hide loading page
            await Navigation.PopModalAsync().ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application app = Parent as Application;
                    app.MainPage = new AppMasterPage(data);
                });

            });

        }

        /// <summary>
        /// The alert text is fixed, so the exception passed in is not shown to the user.
        /// </summary>
        private async Task HideLoadingAndShowException(Exception ex)
        {
            // hide loading page
            await Navigation.PopModalAsync().ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error", "There was an error during confirm process. Please, retry", "OK");
                });
            });
        }
    }
}
