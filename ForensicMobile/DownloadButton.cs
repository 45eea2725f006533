/*
 * A transparent, centred button with white text that keeps an image name given at construction;
 * the parameterless form sets only an empty name.
 */
using Xamarin.Forms;

namespace ForensicMobile
{
    public class DownloadButton : Button
    {
        public string ImageName;
        public DownloadButton()
        {
            ImageName = string.Empty;
        }
        public DownloadButton(string imageName)
        {
            ImageName = imageName;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
            BackgroundColor = Color.Transparent;
            TextColor = Color.White;
        }
    }
}
