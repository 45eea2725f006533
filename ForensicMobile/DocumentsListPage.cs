/*
 * Shows the API documents in a ListView of text cells. It loads the first page on first
 * appearance, further pages from the load-more button, and restarts from page one on Refresh. A
 * tapped row opens its DocumentDetails page, and loading errors from the view model appear as an
 * alert. Every load runs through the view model's command, and each entry point checks IsBusy
 * first.
 */
using System;

using Xamarin.Forms;

using Forensic.Common;

using Newtonsoft.Json;
using System.IO;


namespace ForensicMobile
{
    public partial class DocumentsListPage : ContentPage
    {
        ListView lv;
        Button btnLoadMore;
        public DocumentsListPage()
        {
            // Must run first: it fills lv and btnLoadMore, which are used just below.
            InitializeComponent();

            //toolbar refresh
            this.ToolbarItems.Add(new ToolbarItem("Refresh", "", () =>
            {
                RefreshList();
            }, ToolbarItemOrder.Default, 0));

            var viewModel = new DocumentListViewModel();
            viewModel.Title = "Documents list";
            viewModel.CanLoadMore = true;

            viewModel.ErrorOccurred += Model_ErrorOccurred;

            // Each row binds the document's title, amount text and the two colours by property
            // name.
            lv.ItemTemplate = new DataTemplate(typeof (TextCell));
            lv.ItemTemplate.SetBinding(TextCell.TextColorProperty, "DisplayColor");
            lv.ItemTemplate.SetBinding(TextCell.DetailColorProperty, "DetailColor");
            lv.ItemTemplate.SetBinding(TextCell.TextProperty, "Titolo");
            lv.ItemTemplate.SetBinding(TextCell.DetailProperty, "ImportoText");

            //bind load more button
            btnLoadMore.Clicked += BtnLoadMore_Clicked;
            lv.ItemTapped += (object sender, Xamarin.Forms.ItemTappedEventArgs args) =>
            {
                if (args.Item == null)
                {
                    return;
                }
                // A tap passes the row's DocumentoXAccount to the details page; clearing
                // SelectedItem afterwards removes the highlight so the same row can be tapped
                // again.
                Forensic.Common.DocumentoXAccount item = args.Item as Forensic.Common.DocumentoXAccount;
                this.Navigation.PushAsync(new DocumentDetails(item));
                ((ListView)sender).SelectedItem = null;
            };

            BindingContext = viewModel;
        }
        

        DocumentListViewModel ViewModel
        {
            get { return BindingContext as DocumentListViewModel; }
        }

        private void BtnLoadMore_Clicked(object sender, EventArgs e)
        {
            if (ViewModel == null)
                return;
            if (ViewModel.CanLoadMore == false)
                return;
            if (ViewModel.IsBusy)
                return;

            ViewModel.LoadDocsCommand.Execute(null);
        }
        //automatic download here, of the first page only: coming back keeps the list as it is
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ViewModel == null)
                return;
            if (ViewModel.Documents.Count > 0)
                return;
            if (ViewModel.CanLoadMore == false)
                return;
            if (ViewModel.IsBusy)
                return;

            ViewModel.LoadDocsCommand.Execute(null);
        }

        void RefreshList()
        {
            // A refresh during a load is dropped, since clearing the rows now would mix them with
            // the incoming page.
            if(ViewModel.IsBusy)
            {
                return;
            }
            // Paging is reset and the rows are cleared before the command runs, so the new first
            // page is not appended after the old rows.
            ViewModel.SetFirstPage();
            ViewModel.Documents.Clear();
            ViewModel.LoadDocsCommand.Execute(null);
        }

        void Model_ErrorOccurred(object sender, ErrorEventArgs e)
        {
            DisplayAlert("Error", e.ErrorMessage, "OK");
        }
    }
}
