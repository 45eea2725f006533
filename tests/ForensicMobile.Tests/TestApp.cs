using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android;
using Forensic.Server;
using ForensicMobile.Droid;
using Xamarin.Forms;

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
            string home = Path.Combine(Path.GetTempPath(), "forensic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Server = new PortalServer(Path.Combine(AppContext.BaseDirectory, "catalogue"));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("FORENSIC_API_URL", Server.Start(port));
        }

        public static string FilesFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public static MainActivity Launch()
        {
            var activity = new MainActivity();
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
                if (page is MasterDetailPage flyout) page = flyout.Detail;
                else if (page is NavigationPage navigation) page = navigation.CurrentPage;
                else return page;
            }
        });

        public static bool Shown(string text)
        {
            lock (Host.Screen)
                return Host.Screen.Any(line => line.Contains(text));
        }

        public static void Click(Button button) => Host.Run(() => ((IButtonController)button).SendClicked());
    }
}
