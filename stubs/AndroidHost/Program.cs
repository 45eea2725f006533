// Stand-in for Android's app start: creates MainActivity, calls OnCreate as the system does,
// and prints what the app then shows.
using System;
using System.Linq;
using Android;
using ForensicMobile.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

public static class Program
{
    public static void Main()
    {
        var activity = new MainActivity();
        Host.Run(() => activity.PerformCreate(null));
        Host.Run(() =>
        {
            var page = Application.Current.MainPage;
            int? background = Platform.GetRenderer(page)?.Background?.Id;
            string name = typeof(Resource.Drawable).GetFields().FirstOrDefault(f => background.Equals(f.GetValue(null)))?.Name ?? "none";
            Console.WriteLine($"The app shows {page.GetType().Name} \"{page.Title}\" with background {name}");
        });
        System.Threading.Thread.Sleep(1000);
    }
}
