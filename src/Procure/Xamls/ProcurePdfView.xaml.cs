/*
 * Shows a PDF given as raw bytes in a Telerik PDF viewer. The constructor assigns the byte array
 * as the viewer's source and subscribes to the viewer's property changes.
 */
using System.ComponentModel;
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Procure.Xamls
{
    public partial class ProcurePdfView : ContentView
    {
        public ProcurePdfView(byte[] bytes)
        {
            InitializeComponent();
            pdfViewer.Source = bytes;
            pdfViewer.PropertyChanged += PdfViewer_PropertyChanged;
        }

        private void PdfViewer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(pdfViewer.Document))
            {
                var doc = pdfViewer.Document;
            }
        }
    }
}
