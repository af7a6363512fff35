/*
 * Opens a local file in another app. Open turns the path into a file URI and picks a MIME type
 * from the extension of the separate display name. It then starts an ActionView intent through a
 * system chooser on the main thread. Any exception while launching is written to the console
 * instead of being thrown.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(Procure.Droid.FileOpenDialog))]

namespace Procure.Droid
{
    public class FileOpenDialog : IOpenFile {
        private Context LocalContext;
        public FileOpenDialog(Context context)
        {
            LocalContext = context;
        }
        /// <summary>
        /// Without an activity context this falls back to the application context, which is why the
        /// chooser gets the NewTask flag before it starts.
        /// </summary>
        public FileOpenDialog() {
            LocalContext = Android.App.Application.Context;
        }

        public void Open(string _filePath, string name) {
            Device.BeginInvokeOnMainThread(() => {
                var file = Android.Net.Uri.FromFile(new Java.IO.File(_filePath));
                try {
                    Intent outsideIntent = new Intent(Intent.ActionView);
                    // The MIME type comes from name, not _filePath; e.g. "Report.PDF" gives "pdf",
                    // which is then looked up in the MimeTypeMap.
                    outsideIntent.SetDataAndType(file, MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(name).TrimStart('.').ToLowerInvariant()));
                    Intent chooser = Intent.CreateChooser(outsideIntent, "Launch Connection");
                    chooser.AddFlags(ActivityFlags.NewTask);
                    LocalContext.StartActivity(chooser);
                }
                catch (Exception ex) {
                    System.Console.WriteLine(ex.ToString());
                }
            });
        }
    }
}
