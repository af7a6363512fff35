/*
 * Shows a file given as bytes plus a name. A PDF goes to ProcurePdfView; anything else gets a
 * Close/More button row above a scroll view, which shows the bytes as an image when the extension
 * is one of the listed image types. More writes the bytes into the documents folder and hands the
 * path to the platform's IOpenFile service. PdfWebView adds a bindable Uri string to a WebView.
 */
using System;
using System.IO;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Procure.Xamls;

using Procure.Views;

namespace Procure
{
	public class AttachmentViewer: ProcureContentPage
	{
		// ReSharper disable once MemberCanBePrivate.Global
		// Added to _validImageExtensions in order to support previewing jpg.
		static readonly string[] _validImageExtensions = new string[] { ".jpg", ".bmp", ".gif", ".png" };



		PlaceHolderView PlaceHolder { get; set; }
        byte[] FileBytes { get; set; }
		string FileName { get; set; }

		StackLayout MainStack { get; set; }

		public AttachmentViewer(byte[] file, string fileName)
		{
			FileBytes = file;
			FileName = fileName;
            // The extension is lowercased so ".PDF" and ".pdf" are treated the same, since the
            // static checks below compare against lowercase strings.
            bool isPdf = IsPdf(Path.GetExtension(FileName).ToLower());

            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.View_Attachment);
            Content = !isPdf ? BuildLayout() : BuildPdfLayout();
        }

        private View BuildPdfLayout()
        {
            return new ProcurePdfView(FileBytes);
        }

        private View BuildLayout()
		{
			var close = new Button
			{
				Text = "Close",
				TextColor= Color.White,
				Font= UIStyles.DefaultBoldText,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = UIStyles.Blue,
				WidthRequest = StaticInfo.ScreenWidth/2,
				HeightRequest = 40,
				CornerRadius = 0,
				BorderColor = Color.Transparent,
				BorderWidth = 1
			};
			close.Clicked += (sender, e)=>{OnDismissButtonClicked(sender, e);};

			var more = new Button
			{
				Text = "More",
				TextColor = Color.White,
				Font= UIStyles.DefaultBoldText,
				BackgroundColor = UIStyles.Blue,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				WidthRequest = StaticInfo.ScreenWidth/2,
				HeightRequest = 40,
				CornerRadius = 0,
				BorderColor = Color.Transparent,
				BorderWidth = 1,
			};
			more.Clicked += (sender, e)=>
			{
				string outputFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				// An empty folder path falls back to the current directory, and GetFullPath makes
				// both paths absolute before they are compared.
				string baseFolder = System.IO.Path.GetFullPath(string.IsNullOrEmpty(outputFolder) ? "." : outputFolder);
				string filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, FileName));
				string basePrefix = baseFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
					? baseFolder
					: baseFolder + System.IO.Path.DirectorySeparatorChar;
				// Refuses to write outside the base folder: with base /docs and name ../a.pdf the
				// full path is /a.pdf, which lacks the prefix /docs/, so the handler returns
				// without writing; the trailing separator keeps /docs2 from matching /docs.
				if (!filePath.StartsWith(basePrefix, StringComparison.Ordinal))
				{
					return;
				}

				System.IO.File.WriteAllBytes(filePath, FileBytes);

				DependencyService.Get<IOpenFile>().Open(filePath, FileName);
			};
            
			var buttonsRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Children =
				{
					close,
					more
				}
			};
            MainStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 1.2, Children = { buttonsRow, GetSpecificView() } };
            return MainStack;
		}

		ScrollView GetSpecificView()
		{
			var stackLayout = new StackLayout();

			// Files that are neither a PDF nor a listed image type get an empty scroll view under
			// the buttons.
			if (IsImageExtension(Path.GetExtension(FileName).ToLower()))
			{
				// The stream factory builds a new MemoryStream on each call, so the image can be
				// read again.
				stackLayout.Children.Add(new Image
				{
					Source = ImageSource.FromStream(() => new MemoryStream(FileBytes)),
					Aspect = Aspect.AspectFit
				});
				stackLayout.Children.First().WidthRequest = StaticInfo.ScreenWidth;
			}
			return new ScrollView
			{
				HeightRequest = StaticInfo.ScreenHeight - 100,
				Content = stackLayout
			};
		}

		async void OnDismissButtonClicked(object sender, EventArgs args)
		{
			await Navigation.PopAsync();
		}
        public static bool IsImageExtension(string ext)
        {
            return _validImageExtensions.Contains(ext);
        }
        public static bool IsPdf(string ext)
        {
            return (ext == ".pdf");
        }

        public static bool IsImplemented(string ext)
        {
            return IsImageExtension(ext) || IsPdf(ext);
        }

    }
    public class PdfWebView : WebView
    {
        public PdfWebView() : base()
        {

        }
        public string Uri
        {
            get
            {
                return (string)GetValue(UriProperty);
            }
            set
            {
                SetValue(UriProperty, value);
            }
        }
        /// <summary>
        /// Registered as "Uri" to match the CLR property, whose getter and setter go through
        /// GetValue and SetValue so that bindings and styles can set it.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(PdfWebView), default(string));
    }
}
