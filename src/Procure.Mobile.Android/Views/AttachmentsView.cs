/*
 * Shows a record's attachments as a collapsible list and lets the user add or open them. The
 * constructor stores the source record and the shared attachment list, then calls GetView to draw
 * them. InitMedia picks or captures a photo and opens AttachmentCreatorView, passing GetView so
 * the list can be redrawn. Tapping a row downloads that attachment through AttachmentsController
 * inside an activity dialog. The file then opens in AttachmentViewer if its extension is
 * supported, or is written to documents and handed to the IOpenFile service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Print;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Procure.Controllers;
using Procure.Controls.CustomDialogs.Services.Imp;
using Procure.Requests;
using Procure.Views;
using Procure.Xamls;
using Xamarin.Forms;

namespace Procure
{
    public class AttachmentsView : Frame
    {
        /// <summary>
        /// Shows and hides the activity indicator while an attachment downloads.
        /// </summary>
        IDialogService _dialogService;
        long SourceID { get; set; }
        AttachmentsType Type { get; set; }
        /// <summary>
        /// This is the list that GetView renders. The same instance is passed on to
        /// AttachmentCreatorView.
        /// </summary>
        List<AttachmentResult> Attachments { get; set; }

        Color BackColor { get; set; }

        public AttachmentsView(Color backgroundColor, AttachmentsType type, long sourceID, List<AttachmentResult> attachments)
        {
            Type = type;
            SourceID = sourceID;
            Attachments = attachments;
            BackColor = backgroundColor;

            _dialogService = new DialogService();
            // Draws right away, so a non-empty list shows its expander as soon as the view is
            // built.
            GetView();
        }

        /// <summary>
        /// The type must exactly match one of the two menu labels below. Any other value skips
        /// picking and uses the file passed in, so a caller can supply a MediaFile directly.
        /// </summary>
        public async void InitMedia(string type, MediaFile file = null, string nameOfFile = "")
        {

            // Initialization errors are ignored here. The IsPickPhotoSupported and
            // IsCameraAvailable checks below decide whether to go on.
            try
            {
                await CrossMedia.Current.Initialize();
            }
            catch (Exception e)
            {

            }

            if (type == "Select a picture")
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    return;
                }

                var pickOptions = new PickMediaOptions()
                {
                    PhotoSize = PhotoSize.Large,
                    CompressionQuality = 90
                };

                // This yields null when the user picks nothing, and the null check below then
                // stops.
                file = await CrossMedia.Current.PickPhotoAsync(pickOptions);
            }
            else if (type == "Take a picture")
            {
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    return;
                }

                // The photo is saved as invoice.jpg under a Procure directory at medium size and
                // 90 percent quality.
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { PhotoSize = PhotoSize.Medium, CompressionQuality = 90, Directory = "Procure", Name = "invoice.jpg" });
            }

            if (file == null)
                return;
            // Navigation runs on the main thread. The creator gets the type, the source ID, the
            // shared list and GetView as a callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PushAsync(new AttachmentCreatorView(file, Type, SourceID, Attachments, GetView));
            });
        }

        /// <summary>
        /// This rebuilds Content on the main thread from the current Attachments list, so it can be
        /// called again after the list changes.
        /// </summary>
        public void GetView()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // An empty list gets an empty stack instead of an expander, so no zero-count
                // header appears.
                if (Attachments.Count == 0)
                {
                    Content = new StackLayout();
                    return;
                }

                Content = new ProcureExpander(Util.FormatNumber(Attachments.Count, "Attachment"), GetAttachmentsImages());
            });
        }

        StackLayout GetAttachmentsImages()
        {
            StackLayout attachmentsStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0
            };

            // ToList enumerates a copy, so the rows reflect the list at this moment. Each
            // attachment is preceded by a divider, so three attachments give six children.
            Attachments.ToList().ForEach(attachment =>
            {
                attachmentsStack.Children.Add(new LineView(LineType.Horizontal));
                attachmentsStack.Children.Add(GetAttachmentImage(attachment));
            });

            return attachmentsStack;
        }

        /// <summary>
        /// Builds one row with the attachment name on the left and an icon on the right. A tap on
        /// the row downloads and opens that attachment.
        /// </summary>
        StackLayout GetAttachmentImage(AttachmentResult attachment)
        {
            Image evidenceImage = new Image
            {
                Source = ImageSource.FromFile("attachment.png"),
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit
            };

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = 10,
                WidthRequest = 100,
                Children =
              {
                  new Label{
                      TextColor =UIStyles.Blue,
                      HorizontalOptions = LayoutOptions.StartAndExpand,
                      Text= attachment.Name,
                      FontSize = UIStyles.SmallText.FontSize,
                      FontAttributes = UIStyles.SmallText.FontAttributes,
                      FontFamily = UIStyles.SmallText.FontFamily
                  },

                  evidenceImage
                }
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The attachment travels to the handler as TappedEventArgs.Parameter. This ties each
            // row to its own item.
            tapGestureRecognizer.CommandParameter = attachment;
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                var attachmentResult = ((TappedEventArgs)e).Parameter as AttachmentResult;

                if (attachmentResult != null)
                {
                    // The download runs inside the dialog service's activity callback, with the
                    // current access token.
                    _dialogService.ShowActivity("", () =>
                    {
                        AttachmentsController attachmentsController = new AttachmentsController();
                        var result = attachmentsController.GetAttachment(new AttachmentRequest
                        {
                            ID = attachmentResult.ID,
                            AccessToken = Cache.Instance.AccessToken
                        });

                        // With no result, the indicator is hidden and nothing opens.
                        if (result == null)
                        {
                            _dialogService.HideActivity();
                            return;
                        }

                        var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
                        // GetFileName drops any directory part of the server-supplied name, so the
                        // file always lands directly in the documents folder.
                        var filePath = System.IO.Path.Combine(documentsPath, System.IO.Path.GetFileName(result.Name));

                        _dialogService.HideActivity();

                        // Content must be longer than one byte. A null, empty or one-byte file
                        // opens nothing, and the indicator is already hidden.
                        if (result.File != null && result.File.Length > 1)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (AttachmentViewer.IsImplemented(Path.GetExtension(result.Name)))
                                {
                                    ShowViewer(result.File, result.Name);
                                    return;
                                }

                                // WriteAllBytes overwrites any earlier file with the same name.
                                File.WriteAllBytes(filePath, result.File);
                                DependencyService.Get<IOpenFile>().Open(filePath, result.Name);
                            });
                        }
                    });
                }
            };

            stackLayout.GestureRecognizers.Add(tapGestureRecognizer);
            return stackLayout;
        }

        private async void ShowViewer(byte[] file, string fileName)
        {
            AttachmentViewer attachmentViewer = new AttachmentViewer(file, fileName);
            await Navigation.PushAsync(attachmentViewer);
        }
    }
}
