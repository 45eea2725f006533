/*
 * Lists the user's documents through a MyDocumentsListViewModel set as binding context. The view
 * model refills the list from the local store each time the page appears, and the Refresh toolbar
 * item reloads it from the server. Tapping a row opens the local copy if one exists, otherwise it
 * pushes a DocumentDetails page.
 */
using Forensic.Common;
using System;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ForensicMobile
{
	public partial class MyDocumentsPage : ContentPage
	{
		public MyDocumentsPage()
		{
			InitializeComponent();

			ToolbarItems.Add(new ToolbarItem(
				"Refresh",
				string.Empty,
				() => {
                    this.RefreshList();
				}));


            MyDocumentsListViewModel model = new MyDocumentsListViewModel();
            model.Title = "My Documents";
            model.ErrorOccurred += new BaseViewModel.ErrorEventHandler(Model_ErrorOccurred);

            // The bindings are resolved by property name on each list item, so these strings must
            // match the item's properties.
            lv.ItemTemplate = new DataTemplate(typeof(TextCell));
            lv.ItemTemplate.SetBinding(TextCell.TextColorProperty, "DisplayColor");
            lv.ItemTemplate.SetBinding(TextCell.DetailColorProperty, "DetailColor");

            lv.ItemTemplate.SetBinding(TextCell.TextProperty, "Titolo");
            lv.ItemTemplate.SetBinding(TextCell.DetailProperty, "ImportoText");
            lv.ItemTapped += (sender, args) => {
                if (args.Item == null)
                    return;

                var document = args.Item as UserFile;

                using (DownloadProvider downloader = new DownloadProvider(document))
                {
                    if (downloader.Provider.FileExists(downloader.File))
                    {
                        downloader.Provider.OpenFile(downloader.File);
                    }
                    else
                    {
                        var doc = document.GetDocumento();
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushAsync(new DocumentDetails(doc));
                        });
                    }
                }

                // Clearing the selection removes the row's highlight after a tap.
                lv.SelectedItem = null;
            };
            // Assigned last; ViewModel reads BindingContext, so OnAppearing and RefreshList depend
            // on this being set.
            BindingContext = model;
		}

        

        private MyDocumentsListViewModel ViewModel
        {
            get { return BindingContext as MyDocumentsListViewModel; }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears Documents and refills them from the local database, so rows fetched by a
            // refresh are replaced whenever the page reappears.
            ViewModel.LoadLocalData();
        }

        void Model_ErrorOccurred(object sender, ErrorEventArgs e)
        {
            DisplayAlert("Error", e.ErrorMessage, "OK");
        }

        private void RefreshList()
        {
            // Skips the refresh while a page request is in flight, so the list is not cleared
            // mid-load.
            if (!ViewModel.IsBusy)
            {
                // Resets to page zero so the chained loads start at page 1 and continue until a
                // short page arrives.
                ViewModel.SetFirstPage();
                ViewModel.Documents.Clear();
                ViewModel.LoadDocsCommand.Execute(null);
            }
        }
	}
} 
