using Android;
using Gcm.Client;
using ForensicMobile.Droid;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ForensicMobile.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void LaunchShowsHomePageWithSplashAndRegistersTheDevice()
        {
            var activity = TestApp.Launch();

            var home = Assert.IsType<HomePage>(TestApp.MainPage);
            // The home page shows the splash drawable as its background.
            Assert.Equal(Resource.Drawable.defaultscreen, Host.Run(() => Platform.GetRenderer(home).Background.Id));
            Host.Run(() => Platform.GetRenderer(home).SetElement(null));
            // The id is empty until the device has registered, so it is polled before the server
            // is checked.
            Assert.True(Host.WaitFor(() => GcmClient.GetRegistrationId(activity) != ""));
            Assert.True(Host.WaitFor(() => TestApp.Server.Registrations.Contains(GcmClient.GetRegistrationId(activity))));
        }
    }
}
