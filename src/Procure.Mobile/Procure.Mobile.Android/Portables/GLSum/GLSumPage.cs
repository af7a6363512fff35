/*
 * Shows the GL summary for one record as a set of collapsible sections. The constructor stores the
 * summary type in the shared cache, where GLSumDetailCell reads it, and shows a placeholder. Each
 * time the page appears, it asks GlSumController for the view model and then replaces the content
 * with an accordion. Each tab that has items becomes a collapsed section holding a list, whose
 * cell type and row height depend on budgets and on the summary type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Procure.ViewModels;
using Procure.Models;
using Procure.Requests;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace Procure
{
    public class GLSumPage : ProcureContentPage
    {
        private StackLayout MainStack { get; set; }
        private Procure.Views.PlaceHolderView PlaceHolder { get; set; }
        private long PrimaryId { get; set; }
        private GLSumViewModel ViewModel { get; set; }

        public GLSumPage(GLSumType gLSumType, long id)
        {
            // This is set before any cell exists because the detail cells and the row heights
            // below read this shared value; whichever GL sum page was constructed last decides it
            // for every cell built afterwards.
            Cache.Instance.GLSumType = gLSumType;
            PrimaryId = id;
            // Underscores become spaces, so a name such as Invoice_GL_Sum is shown as "Invoice GL
            // Sum".
            Title = Cache.Instance.CurrentPageName.ToString().Replace("_", " ");
            Padding = 0;
            Cache.Instance.My = true;

            PlaceHolder = new Views.PlaceHolderView(Views.PlaceHolderView.PlaceHolderType.GL_Sum);
            MainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Children = {
                    PlaceHolder
                }
            };
            // The placeholder stays until OnAppearing replaces Content, and MainStack is not put
            // back after that.
            Content = MainStack;
        }

        private GLSumRequest GetRequest()
        {
            // The summary type is sent as its integer enum value.
            return new GLSumRequest
            {
                ID = PrimaryId,
                GlSumType = (int)Cache.Instance.GLSumType
            };
        }

        private void updateView()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Children = { GetView() }
            };
            // Replacing Content discards the placeholder and any earlier accordion, so each reload
            // rebuilds the whole view from ViewModel.
            this.Content = layout;
        }

        private void GetDataFromServer(Action onComlpete)
        {
            var ctrlr = new GlSumController();
            // The result is assigned before the callback runs, so updateView always sees the view
            // model from this request.
            ViewModel = ctrlr.GetResult(GetRequest());
            if (onComlpete != null)
            {
                onComlpete();
            }
        }

        public View GetView()
        {
            var accordion = new RadAccordion();
            // A null view model or an empty tab list yields an empty accordion rather than the
            // placeholder.
            if (ViewModel != null && ViewModel.Tabs.Count > 0)
            {
                ViewModel.Tabs.ForEach(tab =>
                {
                    // Tabs with no GL items are skipped, so no empty sections appear.
                    if (tab.GLItems.Count > 0)
                    {
                        var itemHeader = new AccordionItemHeader { HeightRequest = 50 };
                        var item = new AccordionItem
                        {
                            Header = itemHeader,
                            HeaderText = tab.ItemName,
                            IsExpanded = false
                        };
                        item.Content = GetListView(tab.GLItems);
                        accordion.Children.Add(item);
                    }
                });
            }
            return accordion;
        }

        private ListView GetListView(List<GLSumItemViewModel> items)
        {
            // The loader returns the same list it was given, so running its load command cannot
            // bring in new data.
            var viewModel = new ListViewModel<GLSumItemViewModel>(items, obj => { return items; });

            DataTemplate itemTemplate = null;
            var lv = new ListView
            {
                SeparatorColor = Color.Transparent,
                HeightRequest = StaticInfo.ScreenHeight / 2,
                HasUnevenRows = true
            };
            // One item with a positive budget switches the whole list to the budget cell. For
            // example, an invoice tab with one budgeted line gets 230-unit rows, and without one
            // gets 130.
            if (items.Where(o => o.Budget > 0).Count() > 0)
            {
                itemTemplate = new DataTemplate(typeof(GLSumBudgetDetailCell));
                lv.RowHeight = Cache.Instance.GLSumType == GLSumType.Invoice || Cache.Instance.GLSumType == GLSumType.OfflineInvoice ? 230 : 200;
            }
            else
            {
                itemTemplate = new DataTemplate(typeof(GLSumDetailCell));
                lv.RowHeight = Cache.Instance.GLSumType == GLSumType.Invoice || Cache.Instance.GLSumType == GLSumType.OfflineInvoice ? 130 : 100;
            }
            lv.ItemTemplate = itemTemplate;
            lv.HasUnevenRows = true;
            lv.IsPullToRefreshEnabled = false;
            lv.BindingContext = viewModel;
            // Items, refresh command and busy flag bind by name to the ListViewModel.
            // Pull-to-refresh is turned off, so LoadCommand runs only if something else triggers
            // it.
            lv.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "List");
            lv.SetBinding(ListView.RefreshCommandProperty, "LoadCommand");
            lv.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            return lv;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Data is fetched on every appearance, so returning to this page reloads the summary
            // and rebuilds the accordion.
            GetDataFromServer(updateView);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
