/*
 * Start screen: a black page filled by one transparent "Enter" button. Pressing it replaces the
 * application's main page with the page Utils.GetStartPage picks from the stored user state.
 */
using System;

using Xamarin.Forms;

namespace ForensicMobile
{
    public class HomePage : ForensicBgPage
    {
        public HomePage(string image) : base(image)
        {
            Title = "Forensics App";
            this.BackgroundColor = Color.Black;
            Button b = new Button()
            {
                Text = "Enter",

                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White
            };
            b.Clicked += (object sender, EventArgs e)=>
            {
                Application.Current.MainPage = Utils.GetStartPage();
            };
            Content = b;
        }
    }
}
