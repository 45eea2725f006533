/*
 * Loads the page's XAML and looks up the two named controls the page uses.
 */
using Xamarin.Forms;

namespace ForensicMobile
{
    public partial class DocumentsListPage : ContentPage
    {
        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (DocumentsListPage));
            lv = this.FindByName<ListView>("lv");
            btnLoadMore = this.FindByName<Button>("btnLoadMore");
        }
    }
}
