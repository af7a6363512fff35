/*
 * Shows a preview of a picked media file with a name box and an Attach button, and uploads the
 * file to the server's "FileUpload" endpoint as multipart form data. The constructor stores the
 * file, source, caller's attachment list and close callback, then builds the layout. A button
 * click shows a loading indicator, awaits SaveMedia on the main thread, hides the indicator and
 * pops the current page. SaveMedia reads the server's text reply; only a positive id and a
 * "success" word make it append a new AttachmentResult to the caller's list and invoke the close
 * callback.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Procure.Views;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Procure
{
    public class AttachmentCreatorView : ProcureContentPage
    {
        StackLayout MainStack { get; set; }
        PlaceHolderView PlaceHolder { get; set; }
        String FileName { get; set; }
        MediaFile SelectedMediaFile { get; set; }
        long SourceID { get; set; }
        AttachmentsType Type { get; set; }
        /// <summary>
        /// The caller's list: SaveMedia appends to it in place, so the caller sees the new
        /// attachment without a return value.
        /// </summary>
        List<AttachmentResult> Attachments { get; set; }
        /// <summary>
        /// Invoked only after the server reports success, before the click handler pops the page.
        /// </summary>
        Action OnClose { get; set; }

        public AttachmentCreatorView(MediaFile file, AttachmentsType type, long sourceID, List<AttachmentResult> attachments, Action onClose)
        {
            Title = "Create attachment";
            Type = type;
            OnClose = onClose;
            SourceID = sourceID;
            SelectedMediaFile = file;
            Attachments = attachments;

            PlaceHolder = new PlaceHolderView(PlaceHolderView.PlaceHolderType.View_Attachment);

            Content = BuildLayout(SelectedMediaFile);
        }


        /// <summary>
        /// The request's metadata goes in headers on the multipart content rather than as form
        /// fields. The typed name is sent only in the FileName header; the stored AttachmentResult
        /// is named from the file's device path instead.
        /// </summary>
        public async Task SaveMedia(MediaFile file = null,string nameOfFile = "")
        {
            using var createFileReq = new MultipartFormDataContent();
            createFileReq.Add(new StreamContent(file.GetStream()), "file", file.Path);
            createFileReq.Headers.Add("AccessToken", Cache.Instance.AccessToken);
            createFileReq.Headers.Add("SourceID", SourceID.ToString());
            // SourceType is sent as the enum's numeric value, not its name.
            createFileReq.Headers.Add("SourceType", ((int)Type).ToString());
            createFileReq.Headers.Add("FileName", nameOfFile);

            using HttpClient clientOfFile = new HttpClient { BaseAddress = new Uri(Cache.Instance.CurrentServerURL) };
            HttpResponseMessage response;
            // Only HttpRequestException is handled: a network failure shows a dialog and returns
            // without touching Attachments or OnClose.
            try
            {
                response = await clientOfFile.PostAsync("FileUpload", createFileReq);
            }
            catch (HttpRequestException)
            {
                ShowDialogAsync();
                return;
            }
            // The status code is not inspected; the reply body alone decides success.
            var responseText = await response.Content.ReadAsStringAsync();

            if (!string.IsNullOrEmpty(responseText))
            {
                // Quotes are stripped and the reply is split on '_'. For example, the reply
                // "42_Success" in quotes becomes ["42", "Success"], giving id 42 and result
                // "Success".
                List<string> answersFromServer = responseText.Replace("\"", "").Split('_').ToList();

                if (answersFromServer.Count > 0)
                {
                    long.TryParse(answersFromServer.FirstOrDefault(), out var attachmentId);
                    var result = answersFromServer.LastOrDefault();

                    // A reply without a leading number fails TryParse, leaves the id at 0 and is
                    // ignored. The result is lowercased first, so "Success" and "SUCCESS" both
                    // match.
                    if (attachmentId > 0 && result.ToLower() == "success")
                    {
                        AttachmentResult attachmentResult = new AttachmentResult()
                        {
                            ID = attachmentId,
                            Name = Path.GetFileName(file.Path)
                        };
                        // Sets the one id field that matches the attachment type. Any other type
                        // leaves every source id unset.
                        switch (Type){
                            case AttachmentsType.OfflineInvoice:
                                attachmentResult.OffLineInvoiceID = SourceID;
                                break;
                            case AttachmentsType.Cart:
                                attachmentResult.CartID = SourceID;
                                break;
                            case AttachmentsType.Invoice:
                                attachmentResult.InvoiceID = SourceID;
                                break;
                            case AttachmentsType.OfflineOrder:
                                attachmentResult.OffLineOrderID = SourceID;
                                break;
                            case AttachmentsType.Order:
                                attachmentResult.OrderID = SourceID;
                                break;
                            default:
                                break;
                        }


                        Attachments.Add(attachmentResult);

                        OnClose();
                    }
                }
            }

        }

        StackLayout BuildLayout(MediaFile file)
        {
            // Defaults to "invoice". The entry and the button split the screen width roughly 3/4
            // to 1/4, each minus a 10-unit margin.
            var nameEntry = new Entry
            {
                Placeholder = "invoice",
                Text = "invoice",
                BackgroundColor = UIStyles.AlternateRow,
                TextColor = UIStyles.Blue,
                HeightRequest = 36,
                WidthRequest = (StaticInfo.ScreenWidth * 3 / 4) - 10
            };

            var saveButton = new Button
            {
                Text = "Attach",
                TextColor = Color.White,
                Font = UIStyles.DefaultBoldText,
                BackgroundColor = UIStyles.Blue,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = (StaticInfo.ScreenWidth / 4) - 10,
                HeightRequest = 40,
                CornerRadius = 0,
                BorderColor = Color.Transparent,
                BorderWidth = 1
            };
          
            saveButton.Clicked += (sender, e) =>
            {

                // The upload runs inside the loading callback on the main thread. The page is
                // popped whether or not the upload succeeded, because SaveMedia returns normally
                // on every path.
                ShowLoading("", () =>
                {

                  Device.BeginInvokeOnMainThread(async () =>
                    {
                        await SaveMedia(file, nameEntry.Text);

                        HideLoading();

                        App.CurrentPage.Navigation.PopAsync();
                    });

                });
            };
          

            StackLayout leftSideStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 5,
                Padding = new Thickness(2, 2, 2, 2),

                Children = {
                    new BorderedView<Entry>(nameEntry,2,2,UIStyles.Blue),
                    saveButton
                    }
            };


            StackLayout AllStackView = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1.2,
                Children = {
                    leftSideStackLayout,
                    GetSpecificView(file.GetStream())
                    } 
            };
            return AllStackView;

        }


        ScrollView GetSpecificView(Stream streamOfFile)
        {
            var stackLayout = new StackLayout
            {
                Children = {
                    new Image
                    {
                        // The factory returns the same stream instance each time the image source
                        // asks for it.
                        Source = ImageSource.FromStream(() => streamOfFile),
                        WidthRequest = StaticInfo.ScreenWidth,
                        Aspect = Aspect.AspectFit
                    },
                  }
            };

            ScrollView scrollView = new ScrollView()
            {
                HeightRequest = (StaticInfo.ScreenHeight - 100),
                Content = stackLayout
            };

            return scrollView;
        }
    }
}
