/*
 * Puts caller-supplied content inside a markup-defined expander: the constructor loads the XAML,
 * then sets the header label's text and the expander's body.
 */
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Procure.Xamls
{
    public partial class ProcureExpander : ContentView
    {
        public ProcureExpander(string headerText, StackLayout stackLayout)
        {
            InitializeComponent();

            expanderLabel.Text = headerText;
            expander.Content = stackLayout;
        }
    }
}
