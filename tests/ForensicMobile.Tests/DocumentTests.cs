using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using Android.Content;
using Android.Widget;
using Forensic.Common;
using ForensicMobile.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static ForensicMobile.Tests.TestApp;

namespace ForensicMobile.Tests
{
    public class DocumentTests
    {
        static ListView List(Page page) => Named<ListView>(page, "lv");

        /// <summary>
        /// The title must be among the first five documents loaded, because the row is looked up
        /// only after the first page arrives.
        /// </summary>
        static DocumentDetails OpenDetails(string title)
        {
            OpenMenu("All Documents");
            var list = List(Top);
            Assert.True(Host.WaitFor(() => Items<DocumentoXAccount>(list).Count == 5));
            Tap(list, Items<DocumentoXAccount>(list).FindIndex(d => d.Titolo == title));
            Assert.True(Host.WaitFor(() => Top is DocumentDetails));
            return (DocumentDetails)Top;
        }

        [Fact]
        public void MenuOpensTheDocumentPagesOverTheWelcomePage()
        {
            SignIn();
            var welcome = Assert.IsType<WelcomePage>(Top);
            // The welcome page's renderer must carry the home_2 drawable as its background.
            Assert.Equal(Resource.Drawable.home_2, Host.Run(() => Platform.GetRenderer(welcome).Background.Id));
            OpenMenu("All Documents");
            Assert.IsType<DocumentsListPage>(Top);
            OpenMenu("My Documents");
            Assert.IsType<MyDocumentsPage>(Top);
        }

        [Fact]
        public void AllDocumentsLoadsFiveAPageThenTheRestAndRefreshStartsOver()
        {
            SignIn();
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            OpenMenu("All Documents");
            var page = Top;
            var list = List(page);
            Assert.True(Host.WaitFor(() => Items<DocumentoXAccount>(list).Count == 5));
            // The first two catalogue entries show the free text and a formatted price under the
            // en-US culture.
            Assert.Equal(new[] { "Free", "€ 19.90" }, Items<DocumentoXAccount>(list).Take(2).Select(d => d.ImportoText));
            bool offMain = false;
            // The handler sets offMain if any change to Documents happens off the main thread. It
            // is checked at the end of the test.
            Host.Run(() => ((DocumentListViewModel)page.BindingContext).Documents.CollectionChanged += (s, e) => offMain |= Thread.CurrentThread != Host.MainThread);

            Click(Named<Button>(page, "btnLoadMore"));
            Assert.True(Host.WaitFor(() => Items<DocumentoXAccount>(list).Count == 6));
            Click(Named<Button>(page, "btnLoadMore"));
            // The catalogue holds six documents, so after the sixth, Load More must add nothing
            // during the shorter wait.
            Assert.False(Host.WaitFor(() => Items<DocumentoXAccount>(list).Count > 6, 500));

            Toolbar(page, "Refresh");
            Assert.True(Host.WaitFor(() => Items<DocumentoXAccount>(list).Count == 5));
            // Refresh must start over from the first page, in the same order as the catalogue,
            // rather than appending.
            Assert.Equal(Server.Catalogue.Take(5).Select(d => d.Titolo), Items<DocumentoXAccount>(list).Select(d => d.Titolo));
            Assert.False(offMain);
        }

        [Fact]
        public void AServerErrorOnTheListShowsAnAlertAndLoadingAgainAsksForTheSamePage()
        {
            string token = SignIn();
            var user = Db.GetUserData();
            // A token the server rejects makes the first page load fail with its alert.
            user.Token = "expired";
            Db.SetUserData(user);
            OpenMenu("All Documents");
            Assert.True(Host.WaitFor(() => Shown("[alert] Error: Invalid token")));

            user.Token = token;
            Db.SetUserData(user);
            var list = List(Top);
            // After the token is restored, Load More must return the first five documents. This
            // shows that the failed request did not advance the page count.
            Click(Named<Button>(Top, "btnLoadMore"));
            Assert.True(Host.WaitFor(() => Items<DocumentoXAccount>(list).Count == 5));
            Assert.Equal(Server.Catalogue.Take(5).Select(d => d.Titolo), Items<DocumentoXAccount>(list).Select(d => d.Titolo));
        }

        [Fact]
        public void DownloadSavesRecordsAndListsAFreeDocumentAndAsksBeforeOverwriting()
        {
            SignIn();
            string saved = Path.Combine(FilesFolder, "forensic-intro.pdf");
            // The saved copy is deleted first, so the first download does not meet the overwrite
            // question.
            File.Delete(saved);
            var details = OpenDetails("Introduction to forensic science");
            var button = Named<DownloadButton>(details, "btnDownload");
            Assert.Equal("Download", Host.Run(() => button.Text));

            Click(button);
            Assert.True(Host.WaitFor(() => Shown("[alert] Success: File saved.")));
            Assert.True(Host.WaitFor(() => Top is DocumentsListPage));
            // The saved bytes must match the catalogue file, and the download must also add a
            // record to the local store.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "catalogue", "forensic-intro.pdf")), File.ReadAllBytes(saved));
            Assert.Contains(Db.GetFiles(), f => f.FileName == "forensic-intro.pdf");

            OpenMenu("My Documents");
            Assert.True(Host.WaitFor(() => Items<UIUserFile>(List(Top)).Any(f => f.Titolo == "Introduction to forensic science")));

            File.WriteAllText(saved, "old");
            Click(Named<DownloadButton>(OpenDetails("Introduction to forensic science"), "btnDownload"));
            // When the file already exists, an action sheet with Cancel and Overwrite must appear,
            // and the old content must stay until a choice is made.
            Assert.True(Host.WaitFor(() => Shown("[sheet] File already exists: [] [Cancel] [Overwrite]")));
            Assert.Equal("old", File.ReadAllText(saved));
        }

        [Fact]
        public void PurchaseOpensTheCheckoutAndDownloadFollowsOnlyARecordedPurchase()
        {
            string token = SignIn();
            var details = OpenDetails("Crime scene handbook");
            var button = Named<DownloadButton>(details, "btnDownload");
            // An unpaid document shows the checkout image on its button instead of the Download
            // text.
            Assert.Equal("paypal_checkout.png", Host.Run(() => button.ImageName));
            bool offMain = false;
            Host.Run(() => details.BindingContextChanged += (s, e) => offMain |= Thread.CurrentThread != Host.MainThread);

            void PayAndReturn()
            {
                Click(button);
                Assert.True(Host.WaitFor(() => Top is PurchasePage));
                var web = Host.Run(() => (WebView)((ContentPage)Top).Content);
                // The checkout URL must end with an EC- token of 32 hex characters. The test then
                // fakes the web view reaching the success address.
                Assert.Matches("token=EC-[0-9a-f]{32}$", Host.Run(() => ((UrlWebViewSource)web.Source).Url));
                Host.Run(() => ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, "https://portal.example/Purchase/Success", WebNavigationResult.Success)));
                Assert.True(Host.WaitFor(() => Top is DocumentDetails));
            }

            PayAndReturn();
            // Returning from checkout without a purchase recorded on the server must leave the
            // button unchanged.
            Assert.False(Host.WaitFor(() => button.Text == "Download", 1000));
            Assert.Equal("paypal_checkout.png", Host.Run(() => button.ImageName));

            // Once the server has recorded the purchase, the next return from checkout must turn
            // the button into Download with no image.
            Server.RecordPurchase(token, Server.Catalogue.First(d => d.Titolo == "Crime scene handbook").DocGUID);
            PayAndReturn();
            Assert.True(Host.WaitFor(() => button.Text == "Download" && button.ImageName == ""));
            Assert.False(offMain);
        }

        [Fact]
        public void MyDocumentsRefreshListsOwnedDocumentsOfEveryPageAndATapOpensTheFile()
        {
            string token = SignIn();
            Server.RecordPurchase(token, Server.Catalogue[4].DocGUID);
            Server.RecordPurchase(token, Server.Catalogue[5].DocGUID);
            // Entry 5 has a local file and entry 4 does not. Entry 4 comes from the first page of
            // five and entry 5 from the second, so the owned list must gather them across pages.
            File.WriteAllText(Path.Combine(FilesFolder, Server.Catalogue[5].Nome), "pdf");
            File.Delete(Path.Combine(FilesFolder, Server.Catalogue[4].Nome));
            OpenMenu("My Documents");
            var page = Top;
            var list = List(page);
            bool offMain = false;
            Host.Run(() => ((MyDocumentsListViewModel)page.BindingContext).Documents.CollectionChanged += (s, e) => offMain |= Thread.CurrentThread != Host.MainThread);

            Toolbar(page, "Refresh");
            // Two Refresh actions in a row must still leave exactly two rows, with no duplicates.
            Toolbar(page, "Refresh");
            Assert.True(Host.WaitFor(() => Items<UIUserFile>(list).Count == 2));
            Assert.False(Host.WaitFor(() => Items<UIUserFile>(list).Count > 2, 500));
            Assert.False(offMain);
            Assert.Equal(new[] { "Ballistics manual", "Digital evidence" }, Items<UIUserFile>(list).Select(f => f.Titolo));

            Tap(list, 1);
            Assert.True(Host.WaitFor(() => Context.Started.Count > 0 && Context.Started.Last().Data.ToString().EndsWith("/digital-evidence.pdf")));
            Assert.StartsWith("content://", Context.Started.Last().Data.ToString());
            Assert.Equal((Intent.ActionView, "application/pdf", true), (Context.Started.Last().Action, Context.Started.Last().Type, Context.Started.Last().Flags.HasFlag(ActivityFlags.GrantReadUriPermission)));
            // With no PDF viewer, the tap must show the toast instead. The flag is restored at
            // once for the rest of the run.
            Host.PdfViewerInstalled = false;
            Tap(list, 1);
            Host.PdfViewerInstalled = true;
            Assert.Equal("No application available to view PDF", Toast.Shown.Last());

            // Tapping the row whose file is missing must open DocumentDetails for that document
            // instead.
            Tap(list, 0);
            Assert.True(Host.WaitFor(() => Top is DocumentDetails));
            Assert.Equal("Ballistics manual", Host.Run(() => ((DocumentoXAccount)Top.BindingContext).Titolo));
        }
    
        [Fact]
        public void ARefusedDownloadShowsTheError()
        {
            SignIn();
            var paid = Server.Catalogue.First(d => d.Titolo == "DNA basics");
            File.Delete(Path.Combine(FilesFolder, paid.Nome));
            // The local record is added directly, so the paid document appears in My Documents
            // without having been bought.
            Db.InsertFile(new UserFile(paid));
            OpenMenu("My Documents");
            var list = List(Top);
            Assert.True(Host.WaitFor(() => Items<UIUserFile>(list).Any(f => f.FileName == paid.Nome)));

            Tap(list, Items<UIUserFile>(list).FindIndex(f => f.FileName == paid.Nome));
            Assert.True(Host.WaitFor(() => Top is DocumentDetails));
            Click(Named<DownloadButton>(Top, "btnDownload"));
            // The server's 403 reply must appear as the alert text, and no file may be written.
            Assert.True(Host.WaitFor(() => Shown("[alert] Error: The remote server returned an error: (403) Forbidden.")));
            Assert.False(File.Exists(Path.Combine(FilesFolder, paid.Nome)));
        }
    }
}
