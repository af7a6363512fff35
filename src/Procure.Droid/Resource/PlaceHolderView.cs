/*
 * Builds the full-screen "loading" or "nothing found" page that other views show until their data
 * arrives. The constructor turns the chosen enum value into a message. It stacks a fixed blue
 * header above that message, then adds a screen-sized empty box so the text stays near the top of
 * the screen.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Procure.Views
{
	public class PlaceHolderView : StackLayout
	{
		/// <summary>
		/// Kinds of content a page can wait for. Each name becomes the visible loading text, so
		/// renaming a member changes what users read. Nothing_Found is pinned to 100 and is the
		/// only member with a different message.
		/// </summary>
		public enum PlaceHolderType
		{
			Order,
			Order_Detail,
			Invoice,
			Invoice_Detail,
			GL_Codes,
			Status_History,
			Notes,
			
			Offline_Invoice,
            Offline_Invoice_Detail,

            Facility,Vendor,

            Attachments,
            Offline_Invoice_Detail_Item,
            Unit_Of_Measure,
			View_Attachment,
            Create_Attachment,
            Recurring_Orders,
            Shopping_Carts,
            Checkout,
            Accounts,
            GL_Sum,
            Nothing_Found = 100,
		}
		
		public PlaceHolderView(PlaceHolderType type)
		{
			string[] lblTexts = { "Supply Desk" };
            // Underscores become spaces and the text is lowercased, so Order_Detail shows "Loading
            // order detail..." and GL_Codes shows "Loading gl codes...".
            string[] details = { string.Format("Loading {0}...",type.ToString().Replace("_"," ").ToLower()) };

			if (type == PlaceHolderType.Nothing_Found)
			{
				details = new string[] { "Nothing found here." };
			}

			NavigationPage.SetHasNavigationBar(this, true);
			BackgroundColor = UIStyles.Background;
			var headers = new List<string>(lblTexts);
			var texts = new List<string>(details);
			// The 50-unit top padding puts the header below the navigation bar area.
			var headerStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0,50,0,0),Spacing = 5 };
            var detailStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5 };


			headers.ForEach(lbltext =>
			{
				headerStack.Children.Add(new Label
				{
					VerticalOptions = LayoutOptions.StartAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = UIStyles.Blue,
                    FontSize = UIStyles.DefaultBoldText.FontSize,
                    FontAttributes = UIStyles.DefaultBoldText.FontAttributes,
                    FontFamily = UIStyles.DefaultBoldText.FontFamily,
                    HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					Text = lbltext
				});
			});
			texts.ForEach(lblText =>
			{
				detailStack.Children.Add(new Label
				{
					VerticalOptions = LayoutOptions.StartAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = UIStyles.TextLight,
					FontSize = UIStyles.DefaultText.FontSize,
					FontAttributes = UIStyles.DefaultText.FontAttributes,
					FontFamily = UIStyles.DefaultText.FontFamily,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					WidthRequest = StaticInfo.ScreenWidth- 10,
					Text = lblText
				});
			});

			Orientation = StackOrientation.Vertical;
			Spacing = 50;
            Children.Add(headerStack);
            Children.Add(detailStack);

			// The empty box is as large as the screen and takes up the space below the text.
			// Together with the HeightRequest below, it makes the placeholder fill the page.
			Children.Add(new BoxView
			{
				WidthRequest = StaticInfo.ScreenWidth,
				HeightRequest = StaticInfo.ScreenHeight
			});
            HeightRequest = StaticInfo.ScreenHeight;
		}
	}
}
