/*
 * Sets the native background of ForensicBgPage by the prefix of its ImageName: names starting with
 * "splash" get the defaultscreen drawable, names starting with "home" get home_2, and any other
 * name leaves the background unchanged.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ForensicMobile.Droid;
using ForensicMobile;
using Android.Graphics;

[assembly: ExportRenderer(typeof(ForensicBgPage), typeof(ForensicBgPageRenderer))]

namespace ForensicMobile.Droid
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class ForensicBgPageRenderer : PageRenderer
    {
        public ForensicBgPageRenderer()
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // get control instance
            ForensicBgPage page = e.NewElement as ForensicBgPage;
            // No new element when the page is removed: nothing to draw.
            if (page == null)
                return;

            // ImageName must not be null here, since StartsWith is called on it directly; both
            // prefix checks are case-sensitive.
            if (page.ImageName.StartsWith("splash"))
            {
                Drawable d = Resources.GetDrawable(Resource.Drawable.defaultscreen);
                SetBackgroundDrawable(d);
            }
            else if (page.ImageName.StartsWith("home"))
            {

                Drawable d = Resources.GetDrawable(Resource.Drawable.home_2);
                SetBackgroundDrawable(d);
            }
        }

    }
}
