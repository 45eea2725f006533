/*
 * Hosts the PayPal checkout for a document in a web view, with the token passed in added to the
 * query. When a navigation lands on a page whose URL contains "Purchase/Success", the page tells
 * the DocumentDetails page on the stack to check its download and then pops itself.
 */
using System;

using Xamarin.Forms;

namespace ForensicMobile
{
    public class PurchasePage : ContentPage
    {
        private string paypalToken;
        private Forensic.Common.DocumentoXAccount doc;
        public PurchasePage(Forensic.Common.DocumentoXAccount d,string ppToken)
        {
            Title = "Purchase";
            doc = d;
            paypalToken = ppToken;
            WebView wv = new WebView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new UrlWebViewSource() { Url = "https://www.paypal.com/cgi-bin/websrc?cmd=_express-checkout&useraction=commit&token=" + paypalToken }
            };
            wv.Navigated += urlChanged;
            Content = wv;
        }

        //when the url has reached some kind of value, we can close the purchase page and perform next step
        private void urlChanged(object sender, WebNavigatedEventArgs e)
        {
            string url = e.Url;
            // Only new-page navigations are checked; back, forward and refresh navigations are
            // ignored.
            if (e.NavigationEvent == WebNavigationEvent.NewPage)
            {
                if (url.Contains("Purchase/Success"))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ToDownloadPage();
                    });
                }
            }
        }


        private void ToDownloadPage()
        {
            //return to the document detail page and open the download
            foreach (Page p in Navigation.NavigationStack)
            {
                if (p is DocumentDetails)
                {
                    DocumentDetails dp = p as DocumentDetails;
                    dp.CheckDownloadedDocument();
                    break;
                }
            }
            // Pops this page whether or not a details page was found.
            Navigation.PopAsync();
        }
    }
}
