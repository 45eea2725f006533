/*
 * Registers a customer from a form bound to a new Customer. A click checks the fields, sends the
 * customer through Utils as a POST and shows a modal loading page. When Utils raises
 * RequestCompleted, the response is fetched asynchronously. On success the stored user is marked
 * registered and the main page becomes ConfirmPage; on failure the message is shown. Callbacks run
 * off the UI thread, so UI work is posted to the main thread after the loading modal is popped.
 */
using Forensic.Common;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ForensicMobile
{
	public class RegistrationPage : ContentPage
	{
		public RegistrationPage()
		{
			InitializeComponent();

			BindingContext = new Customer();
		}

		Customer ViewModel
		{
			get { return BindingContext as Customer; }
		}

		private async void btn_Clicked(object sender, EventArgs e)
		{
			// Cognome and Nome are trimmed, so whitespace-only values count as empty;
			// IndirizzoEmail is compared as is.
			if (ViewModel.Cognome.Trim() == String.Empty || ViewModel.Nome.Trim() == String.Empty || ViewModel.IndirizzoEmail == String.Empty)
			{
				await DisplayAlert("Error", "All fields are required", "OK");
			}
			else
			{
				var u = new Utils();
				u.RequestCompleted += onEndGetRequest;

				u.BeginCustomerApiRequest(ApiBaseCall.CUSTOMER,ApiMethod.POST,ViewModel);			

				await this.Navigation.PushModalAsync(new LoadingPage("Please, wait","Loading..."));
			}
		}

		private void onEndGetRequest(object sender, RequestEventsArgs e)
		{
			e.HttpRequest.BeginGetResponse(new AsyncCallback(onEndRegistration), e.HttpRequest);
		}

		void onEndRegistration(IAsyncResult result)
		{
			try
			{
				// EndGetResponse throws a WebException for network failures and non-success
				// statuses; the catch below turns it into an alert.
				var response = (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse;

				if (response != null)
				{
					// Read to the end: a chunked reply reports no length, and a reply may come in
					// several reads.
					string sJson;
					using (response)
					using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
					{
						sJson = reader.ReadToEnd();
					}

					var apiResult = JsonConvert.DeserializeObject<ApiResult<Customer>>(sJson);

					if (apiResult.ApiMessageType != ApiMessageType.ERROR)
					{
						var c = apiResult.Object;

						// The locally stored user record is loaded, updated from the server's
						// reply and saved back with Stato set to Registrato.
						var db = DependencyService.Get<IDbManager>();
						var user = db.GetUserData();
						user.Cognome = c.Cognome;
						user.Nome = c.Nome;
						user.Stato = (int)UserStato.Registrato;
						db.SetUserData(user);

						Device.BeginInvokeOnMainThread(async () =>
						{
							await HideLoadingAndNavigate();
						});

					}
					else
					{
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

		private async Task HideLoadingAndNavigate()
		{
			// The continuation may run on a background thread, so the main page swap is posted
			// back to the main thread.
			await Navigation.PopModalAsync().ContinueWith(t =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					(base.Parent as Application).MainPage = new ConfirmPage();
				});
			});
		}

		private async Task HideLoadingAndShowException(Exception ex)
		{
			await Navigation.PopModalAsync().ContinueWith(t =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert("Error", ex.Message, "Close");
				});
			});
		}

		private void InitializeComponent()
		{
			this.LoadFromXaml(typeof(RegistrationPage));
		}
	}
}
