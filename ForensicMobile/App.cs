using Xamarin.Forms;

namespace ForensicMobile
{
    public class App : Application
    {
        public App()
        {
            // The splash page shows first; stored user state is read only when the user leaves it.
            MainPage = new HomePage("splash.png");
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
