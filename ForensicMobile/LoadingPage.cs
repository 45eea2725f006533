/*
 * Builds a waiting screen: a title label and a message label stacked in a centred frame over a
 * translucent black background.
 */
using Xamarin.Forms;

namespace ForensicMobile
{
    /// <summary>
    /// Generic loading page facility, to be shown with push animation
    /// </summary>
    public class LoadingPage: ContentPage
    {
        public LoadingPage(string title="Please, wait", string text = "Loading...")
        {
            // An alpha of 153 out of 255 leaves the black about 60% opaque, so the page underneath
            // stays faintly visible.
            BackgroundColor = Color.FromRgba(0,0,0,153);

            // The frame and the stack are both centred, so the box sits mid-screen whatever the
            // text length.
            var frame = new Frame() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            var sl = new StackLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };

            Label lbtit = new Label();
            lbtit.Text = title;
            sl.Children.Add(lbtit);

            Label lbtxt = new Label();
            lbtxt.Text = text;
            sl.Children.Add(lbtxt);

            TableView tv = new TableView(new TableRoot()); 
            TableSection section1 = new TableSection(title);
            section1.Add(new TextCell() { Text = text });      
            tv.Root.Add(section1);
            tv.VerticalOptions = LayoutOptions.Start;
            tv.HorizontalOptions = LayoutOptions.Center;
            frame.Content = sl;

            // Padding of 20 on the sides and 50 above and below keeps the frame away from the
            // screen edges.
            ContentView widgetCV = new ContentView { VerticalOptions = LayoutOptions.Center, Padding = new Thickness(20, 50, 20, 50), Content = frame };
            Content = widgetCV;
        }

    }
}
