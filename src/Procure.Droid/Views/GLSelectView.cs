/*
 * Lets the user pick a GL code for a model and reports the choice back through a callback. The
 * page first shows a GL_Codes placeholder. Each time it appears, it fetches codes filtered by the
 * model's group, GL, Og and product IDs, then swaps in a list. Tapping a row writes the choice
 * into the same model object the caller passed, calls the callback, and pops the page.
 */
using System;
using System.Collections.Generic;
using Procure.Requests;
using Procure.Models;
using Xamarin.Forms;
using Procure.ViewModels;
using Procure.Controllers;

namespace Procure.Views
{
    public class GLSelectView : ProcureContentPage
    {
        Action<long,string,string> OnSelected { get; set; }
        BaseGLModel SelectedGLDetail { get; set; }
        bool IsAll { get; set; }
        /// <summary>
        /// The passed model is changed in place: its FacilityID is overwritten with the cached
        /// selected facility before any request is built.
        /// </summary>
        public GLSelectView(Action<long,string,string> onSelect, BaseGLModel glModel,bool isAll = false)
        {
            SelectedGLDetail = glModel;
			SelectedGLDetail.FacilityID = Cache.Instance.SelectedFacilityID;
			
            OnSelected = onSelect;
            Title = "Select GL";
            IsAll = isAll;

            Content = new PlaceHolderView(PlaceHolderView.PlaceHolderType.GL_Codes);
        }
        void GetData()
        {
			// The fetch runs inside the ShowLoading callback. The list is built on the main thread
			// because it replaces Content and hides the loading overlay.
			ShowLoading("",()=> {
				if (SelectedGLDetail != null)
				{
					var controller = new GlController();
					var request = new GLRequest();
					request.GlGroupId = SelectedGLDetail.GlGroupId;
					request.GlId = SelectedGLDetail.GlId;
					request.OgId = SelectedGLDetail.OgId;
					request.ProductId = SelectedGLDetail.ProductId;
					request.AccessToken = Cache.Instance.AccessToken;
					request.FacilityID = Cache.Instance.SelectedFacilityID;
                    // isAll is passed straight through to the request's All flag.
                    request.All = IsAll;
					var result = controller.GetResult(request);
					Device.BeginInvokeOnMainThread(() =>
					{
						Content = GetGls(result,SelectedGLDetail);
						HideLoading();
					});
				}
			});
        }
		/// <summary>
		/// Called on every appearance, so the GL list is fetched again whenever the user returns to
		/// this page.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			GetData();
		}
		public StackLayout GetGls(List<GLResult> gls, BaseGLModel glModel)
		{
			var lv = new ListView { RowHeight = 50, ItemsSource = gls};
			var template = new DataTemplate(typeof(GLCell));
			lv.ItemTemplate = template;
			lv.HasUnevenRows = true;
			Padding = 0;
			lv.ItemTapped += (sender, e) =>
			{
				// Because glModel is the caller's object, the caller sees the new Gl and GlId even
				// without the callback. The callback gets the GL text in both string arguments.
				Device.BeginInvokeOnMainThread(()=> 
				{
					var r = (GLResult)e.Item;
					glModel.Gl = r.Gl;
					glModel.GlId = r.Id;
					if(App.MasterLabel != null)
					{
						App.MasterLabel.Text = r.Gl;
					}
					if (OnSelected != null)
						OnSelected(glModel.GlId, glModel.Gl, glModel.Gl);
					// Pops through the master-detail page's navigation stack, which assumes this
					// page was pushed onto App.MDPage.Detail.
					App.MDPage.Detail.Navigation.PopAsync();
					
				});
			};
			var contentStack = new StackLayout();
			contentStack.Padding = 0;
			contentStack.Children.Add(lv);
			Content = contentStack;

			var stack = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
			stack.Children.Add(lv);
			return stack;
		}
    }
}
