/*
 * Base content page that stores an image name passed to its constructor.
 */
using Xamarin.Forms;

namespace ForensicMobile
{
    public class ForensicBgPage : ContentPage
    {   
        public string ImageName;
        public ForensicBgPage(string image)
        {
            ImageName = image;
        }
    }
}
