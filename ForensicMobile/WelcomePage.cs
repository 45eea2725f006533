/*
 * Detail page shown first in the master-detail shell: a black page with white welcome text padded
 * inside a content view. The constructor pops its navigation stack to the root if the stack holds
 * pages, and the text comes from getText.
 */
using Xamarin.Forms;
using Forensic.Common;

namespace ForensicMobile
{
    public class WelcomePage : ForensicBgPage
    {
        public WelcomePage(string image,UserData data) : base(image)
        {
            Title = "Forensics App";

            if (Navigation.NavigationStack.Count > 0)
            {
                Navigation.PopToRootAsync();
            }

            this.BackgroundColor = Color.Black;

            Label tp = new Label()
            {
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // Padding places the text 100 points down, with 50 below and 10 on each side.
            ContentView cv = new ContentView() { 
                Padding = new Thickness(10, 100, 10, 50), 
                VerticalOptions = LayoutOptions.Start 
            };

            cv.Content = tp;

            tp.Text = getText(data);

            Content = cv;
        }

        /// <summary>
        /// Returns a fixed two-line greeting.
        /// </summary>
        private string getText(UserData data)
        {
            string txt = "Welcome to Lexfield Centre, the study centre for legality, security and justice.\n";
            txt += "Now you can download technical manuals and documents about forensics science";
            return txt;
        }
    }
}
