/*
 * Builds the master-detail shell: a menu page on the side and, as detail, a navigation page
 * holding the welcome page. Each menu selection replaces the detail with a new list page.
 */
using System;

using Xamarin.Forms;

using Forensic.Common;

namespace ForensicMobile
{
    public class AppMasterPage : MasterDetailPage
    {
        public AppMasterPage(UserData data)
        {
            var menuPage = new MenuPage();

            menuPage.Menu.ItemSelected += (sender, e) => NavigateTo(e.SelectedItem as MenuItem);

            Master = menuPage;
            Detail = new NavigationPage(new WelcomePage("home.png",data));
        }

        private void NavigateTo(MenuItem menu)
        {
            Page displayPage;
            // "All Documents" opens the full list; any other text, such as "My Documents", opens
            // the user's own documents.
            if (menu.Text.Contains("All"))
            {
                displayPage = new DocumentsListPage();
            }
            else
            {
                displayPage = new MyDocumentsPage();
            }
            this.Detail = new NavigationPage(displayPage);
            IsPresented = false;
        }
    }
}
