/*
 * Code-behind for a XAML content view whose constructor does nothing beyond loading the layout
 * declared in its markup.
 */
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Procure.Xamls
{
    public partial class ProcureBusyIndicator : ContentView
    {
        public ProcureBusyIndicator()
        {
            InitializeComponent();
        }
    }
}
