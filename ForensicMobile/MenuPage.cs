/*
 * Side menu: a "MENU" caption above a ListView whose rows show the Text of the items from
 * Utils.GetMenuItems. The list is a public property so the hosting page can attach to its
 * selection event.
 */
using Xamarin.Forms;

namespace ForensicMobile
{
    public class MenuPage : ContentPage
    {
        public ListView Menu { get; set; }
        

        public MenuPage()
        {
            Title = "Menu";
            this.BackgroundColor = Color.Black;

            Menu = new ListView();
            var items = Utils.GetMenuItems();
            Menu.ItemsSource = items;
            Menu.ItemTemplate = new DataTemplate(typeof(TextCell));
            Menu.ItemTemplate.SetBinding(TextCell.TextProperty, "Text");

            ContentView cv = new ContentView() { Content = Menu, VerticalOptions = LayoutOptions.Start };
            // The grey caption is a plain label, not a menu row, so selecting it raises nothing;
            // the 36-point top padding places it down from the top edge.
            ContentView topCv = new ContentView()
            {
                Padding = new Thickness(10, 36, 0, 5),
                Content = new Label()
                {
                    TextColor = Color.FromHex("AAAAAA"),
                    Text = "MENU",
                    BackgroundColor = Color.Transparent
                }
            };

            // Zero spacing keeps the caption directly above the first row.
            StackLayout sl = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.Start, BackgroundColor = Color.Transparent};
            sl.Children.Add(topCv);
            sl.Children.Add(cv);

            Content = sl;
        }


    }
}
