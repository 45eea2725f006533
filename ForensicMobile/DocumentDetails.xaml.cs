/*
 * Shows one document and drives its single button: a free or already-owned document downloads,
 * otherwise the button starts a purchase. The bound DocumentoXAccount is the shared state;
 * docDetail reads it, canDownload decides from it, and refreshButton rewires the button after the
 * binding changes. Web calls use BeginGetResponse and their callbacks change the UI only through
 * Device.BeginInvokeOnMainThread. A download pushes a modal loading page, fetches through
 * DownloadProvider, records the file in the local database, then pops the modal, alerts and leaves
 * the page.
 */
using System;
using System.IO;
using System.Net;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Forensic.Common;
using Newtonsoft.Json;

namespace ForensicMobile
{
	public partial class DocumentDetails : ContentPage
	{
		DownloadProvider downloadProvider;
		/// <summary>
		/// The handler currently attached to btnDownload, kept so refreshButton can detach it
		/// before attaching another.
		/// </summary>
		EventHandler clickHandler;

		/// <summary>
		/// True only while GetFile runs; OnBackButtonPressed checks it.
		/// </summary>
		bool downloading = false;

		public DocumentDetails (DocumentoXAccount doc)
		{
			InitializeComponent();

			// With no document, an empty object is bound so bindings resolve, the button is
			// hidden, and downloadProvider stays null.
			if (doc == null)
			{
				BindingContext = new DocumentoXAccount();

				btnDownload.IsVisible = false;
				Device.BeginInvokeOnMainThread(async () => 
				{
					await DisplayAlert("Error", "Cannot retrieve the requested document", "OK");
				});
			}
			else
			{
				BindingContext = doc;

				downloadProvider = new DownloadProvider (doc);

				if (canDownload())
				{
					btnDownload.Text = "Download";
					clickHandler = res_Download;
					btnDownload.Clicked += clickHandler;
				}
				else
				{
					btnDownload.ImageName = "paypal_checkout.png";
					btnDownload.BackgroundColor = Color.Transparent;
					btnDownload.Image = new FileImageSource() { File =  btnDownload.ImageName };
					clickHandler = res_Purchase;
					btnDownload.Clicked += clickHandler;
				}
			}
		}
			
		/// <summary>
		/// Null whenever the binding context is not a DocumentoXAccount.
		/// </summary>
		DocumentoXAccount docDetail { get { return BindingContext as DocumentoXAccount; } }

		public void CheckDownloadedDocument()
		{
			// Only a document not yet linked to an account is checked; the server's answer for its
			// DocGUID replaces the bound document.
			if (docDetail.Id_Account <= 0)
			{
				HttpWebRequest req = Utils.GetApiRequest (ApiBaseCall.CONFIRM, ApiMethod.GET, docDetail.DocGUID.ToString());
				req.BeginGetResponse (new AsyncCallback (onEndGetData), req);
			}
		}

		void onEndGetData (IAsyncResult result)
		{
			try {
				var httpResponse = (result.AsyncState as HttpWebRequest).EndGetResponse (result) as HttpWebResponse;

				if (httpResponse != null)
				{
					var jsonString = new StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();
					httpResponse.Close();

					ApiResult<DocumentoXAccount> apiResult = JsonConvert.DeserializeObject<ApiResult<DocumentoXAccount>> (jsonString);

					// Any message type other than ERROR counts as success; an ERROR or a missing
					// response is thrown and caught below, so its message becomes an alert.
					if(apiResult.ApiMessageType != ApiMessageType.ERROR)
					{
						var doc = apiResult.Object;
						if (doc != null)
						{
							// On the main thread, replacing the binding context swaps the document that
							// docDetail and canDownload read.
							Device.BeginInvokeOnMainThread(() =>
							{	
								BindingContext = doc;
								refreshButton();
							});
						}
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
			catch(Exception ex) {
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert("Error", ex.Message, "OK");
				});
			}
		}

		void refreshButton()
		{	
			// Detaching first keeps one handler on the button, so a click never both downloads and
			// purchases.
			btnDownload.Clicked -= clickHandler;

			if (canDownload())
			{	
				btnDownload.ImageName = string.Empty;
				btnDownload.Image = null;
				btnDownload.Text = "Download";
				clickHandler = res_Download;
				btnDownload.Clicked += res_Download;
			}
			else
			{
				btnDownload.ImageName = "paypal_checkout.png";
				btnDownload.Image = new FileImageSource() { File =  btnDownload.ImageName };
				clickHandler = res_Purchase;
				btnDownload.Clicked += res_Purchase;
			}
		}
			
		/// <summary>
		/// Disables the tapped button so repeated taps cannot start a second download; DownloadFile
		/// or HideLoadingAndShowMessage re-enables it.
		/// </summary>
		void res_Download(object sender, EventArgs e) 
		{
			(sender as Button).IsEnabled = false;
			DownloadFile ();
		}

		void res_Purchase(object sender, EventArgs e)
		{
			// The CUSTOMER call returns a string token that is handed, with the document, to
			// PurchasePage.
			HttpWebRequest req = Utils.GetApiRequest (ApiBaseCall.CUSTOMER, ApiMethod.GET, docDetail.DocGUID.ToString());
			req.BeginGetResponse (new AsyncCallback (onEndResponse), req);
		}

		void onEndResponse (IAsyncResult result)
		{
			try {
				var httpResponse = (result.AsyncState as HttpWebRequest).EndGetResponse (result) as HttpWebResponse;

				if (httpResponse != null)
				{
					var jsonString = new StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();
					httpResponse.Close();

					ApiResult<string> apiResult = JsonConvert.DeserializeObject<ApiResult<string>> (jsonString);

					if(apiResult.ApiMessageType != ApiMessageType.ERROR)
					{
						var ppToken = apiResult.Object;
						Device.BeginInvokeOnMainThread(() =>
						{	
							Navigation.PushAsync(new PurchasePage(docDetail, ppToken));
						});	
					}
					else
					{
						throw new Exception(apiResult.Message);
					}
				}
			}
			catch(Exception ex) {
				Device.BeginInvokeOnMainThread(async () => 
				{
					await DisplayAlert("Error", ex.Message, "Close");
				});
			}
		}

		/// <summary>
		/// An owned document (Id_Account above zero) always downloads; otherwise a positive Importo
		/// means purchase. Example: Id_Account 0 and Importo 5 gives false; Id_Account 0 and
		/// Importo 0 gives true.
		/// </summary>
		bool canDownload()
		{
			if (docDetail.Id_Account > 0)
				return true;
			else if (docDetail.Importo > 0)
				return false;
			else
				return true;
		}

		protected override bool OnBackButtonPressed ()
		{
			// While a download runs this returns false without calling the base implementation.
			return downloading ? false : base.OnBackButtonPressed ();	
		}
			
		public async void DownloadFile ()
		{
			bool downloadFile = true;

			// Only the exact answer "Overwrite" continues; Cancel or dismissing the sheet keeps
			// the existing file.
			if (downloadProvider.FileExists())
			{
				string answer = await DisplayActionSheet("File already exists", null, "Cancel", "Overwrite");
				if (answer != "Overwrite")
				{
					downloadFile = false;
					// Nothing is downloaded then, so the button is usable again.
					btnDownload.IsEnabled = true;
				}
			}

			if (downloadFile)
			{
				// Captured by both continuations: the first fills them from the outcome, the
				// second reads them after the first finishes.
				string title = string.Empty;
				string msg = string.Empty;
				string btn = string.Empty;

				Device.BeginInvokeOnMainThread(async () => 
				{
					await Navigation.PushModalAsync (new LoadingPage("Please, wait", "Downloading file..."))
						.ContinueWith (t => 
							{
								try
								{
									downloading = true;
									downloadProvider.GetFile ();

									// Aggiunge il documento nella lista documenti consultati
									try 
									{
										// A failure while recording the file is swallowed, so the
										// download is still reported as a success.
										var dbManager = DependencyService.Get<IDbManager>();
										dbManager.InsertFile(new UserFile(docDetail));
									}
									catch {}
									// Fine aggiunta documento

									title = "Success";
									msg = "File saved.\nYou can find it in My Documents section";
									btn = "OK";
								}
								catch (Exception ex) 
								{
									title = "Error";
									msg = ex.Message;
									btn = "OK";
								}
								finally 
								{
									downloading = false;	
								}
							})
						.ContinueWith( t =>
							{	
								HideLoadingAndShowMessage(title, msg, btn);
							});
					});
			}
		}

		void HideLoadingAndShowMessage(string title, string message, string cancel)
		{
			Device.BeginInvokeOnMainThread(async () => 
			{
				// Pops the loading modal before the alert, then leaves this page once the alert is
				// closed.
				await Navigation.PopModalAsync();

				btnDownload.IsEnabled = true;

				await DisplayAlert (title, message ,cancel);

				await Navigation.PopAsync();
			});
		}
	}
}
