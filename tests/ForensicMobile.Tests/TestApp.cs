using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android;
using Forensic.Common;
using Forensic.Server;
using ForensicMobile.Droid;
using Xamarin.Forms;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ForensicMobile.Tests
{
    /// <summary>
    /// One run's device: HOME a fresh folder, the server stand-in on a free loopback port with
    /// FORENSIC_API_URL pointing at it, and the app started as Android starts it.
    /// </summary>
    public static class TestApp
    {
        public static readonly PortalServer Server;

        static TestApp()
        {
            // A new folder for each run keeps stored data and files from earlier runs out of
            // sight.
            string home = Path.Combine(Path.GetTempPath(), "forensic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Server = new PortalServer(Path.Combine(AppContext.BaseDirectory, "catalogue"));
            // Binding to port 0 lets the system pick a free port. The probe is then stopped so the
            // server can bind the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Start returns the server's address, which is stored here before any test launches
            // the app.
            Environment.SetEnvironmentVariable("FORENSIC_API_URL", Server.Start(port));
        }

        /// <summary>
        /// On Unix, .NET maps the Personal folder to HOME, so this path lies inside the temporary
        /// folder.
        /// </summary>
        public static string FilesFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public static MainActivity Launch()
        {
            var activity = new MainActivity();
            // A null bundle starts the activity with no saved state.
            Host.Run(() => activity.PerformCreate(null));
            return activity;
        }

        public static Page MainPage => Host.Run(() => Application.Current.MainPage);

        /// <summary>The page on top: the last modal, else the current page inside the main page.</summary>
        public static Page Top => Host.Run(() =>
        {
            var modals = Application.Current.NavigationProxy.ModalStack;
            Page page = modals.Count > 0 ? modals.Last() : Application.Current.MainPage;
            while (true)
            {
                // For example, an AppMasterPage whose Detail is a NavigationPage showing
                // DocumentsListPage ends the loop on DocumentsListPage.
                if (page is MasterDetailPage flyout) page = flyout.Detail;
                else if (page is NavigationPage navigation) page = navigation.CurrentPage;
                else return page;
            }
        });

        public static bool Shown(string text)
        {
            // The scan for a line containing the text runs while holding a lock on Host.Screen
            // itself.
            lock (Host.Screen)
                return Host.Screen.Any(line => line.Contains(text));
        }

        public static void Click(Button button) => Host.Run(() => ((IButtonController)button).SendClicked());

        public static IDbManager Db => DependencyService.Get<IDbManager>();

        /// <summary>Starts the app with the stored user in this state and presses Enter.</summary>
        public static Page Enter(int stato)
        {
            Launch();
            var user = Db.GetUserData();
            user.Stato = stato;
            Db.SetUserData(user);
            // The home page's Content is cast straight to a Button. Which page it opens depends on
            // the Stato just stored.
            Click((Button)((HomePage)MainPage).Content);
            return MainPage;
        }

        public static T Named<T>(Element page, string name) where T : Element => Host.Run(() => page.FindByName<T>(name));

        public static void Type(Element page, string name, string text) => Host.Run(() => page.FindByName<Entry>(name).Text = text);

        /// <summary>Registers a new account through the pages; returns the page that asks for the code.</summary>
        public static ConfirmPage Register(string email)
        {
            var registration = Enter(0);
            Type(registration, "nome", "Ada");
            Type(registration, "cognome", "Rossi");
            Type(registration, "email", email);
            Click(Named<Button>(registration, "btn"));
            Assert.True(Host.WaitFor(() => Application.Current.MainPage is ConfirmPage));
            return (ConfirmPage)MainPage;
        }

        /// <summary>Registers a new account through the pages and confirms it; returns its token.</summary>
        public static string SignIn()
        {
            // A fresh address for each call gives every test its own account on the shared server.
            string email = Guid.NewGuid().ToString("N") + "@example.org";
            Register(email);
            Type(MainPage, "confirmEntry", Server.CodeSentTo(email));
            // Types the code the server recorded, then clicks the first button in the confirmation
            // page's StackLayout.
            Click(Host.Run(() => ((StackLayout)((ContentPage)MainPage).Content).Children.OfType<Button>().First()));
            Assert.True(Host.WaitFor(() => Application.Current.MainPage is AppMasterPage));
            return Db.GetUserData().Token;
        }

        public static void OpenMenu(string text) => Host.Run(() =>
        {
            var menu = ((MenuPage)((AppMasterPage)Application.Current.MainPage).Master).Menu;
            // First throws if no menu item has this text. The tests open their pages by setting
            // SelectedItem.
            menu.SelectedItem = ((IEnumerable<MenuItem>)menu.ItemsSource).First(item => item.Text == text);
        });

        /// <summary>
        /// The items are copied on the UI thread, so the caller gets a snapshot that later loads do
        /// not change.
        /// </summary>
        public static List<T> Items<T>(ListView list) => Host.Run(() => ((IEnumerable<T>)list.ItemsSource).ToList());

        public static void Tap(ListView list, int index) => Host.Run(() => list.NotifyRowTapped(index, null));

        public static void Toolbar(Page page, string text) => Host.Run(() => ((IMenuItemController)page.ToolbarItems.First(t => t.Text == text)).Activate());
    }
}
