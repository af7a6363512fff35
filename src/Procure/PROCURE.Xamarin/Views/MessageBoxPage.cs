/*
 * Popup page that shows the given text as a single label in a stack layout. It has no buttons or
 * closing logic of its own.
 */
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;

namespace Procure.Views
{
    public class MessageBoxPage : PopupPage
    {
        public MessageBoxPage(string str)
        {
            StackLayout pagecontent = new StackLayout();
            pagecontent.Children.Add(new Label() { Text = str });


            this.Content = pagecontent;
        }
    }
}
