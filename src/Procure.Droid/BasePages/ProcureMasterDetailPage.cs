/*
 * Root master-detail container with MenuPage as the drawer and an empty placeholder detail, which
 * App replaces with the login page right after construction.
 */
using Xamarin.Forms;

namespace Procure
{
    public class ProcureMasterDetailPage : MasterDetailPage
    {
        public ProcureMasterDetailPage()
        {
            Master = new MenuPage();
            Detail = new Page();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
