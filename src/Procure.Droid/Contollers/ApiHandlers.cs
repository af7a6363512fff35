/*
 * Controllers for login, logout, orders, invoices, status history, units of measure and vendors,
 * each naming its endpoint to the base controller and deserializing the response Result with
 * Json.NET. Login also rebuilds the shared menu cache. It keeps only the Transactions, Home and
 * Order groups, filters their child names against a fixed list, and stores the full child nodes
 * and the login result in Cache.Instance. In the async path it posts the callback and any error
 * dialog to the UI thread. The other controllers post, then deserialize, and differ in how they
 * handle a missing response.
 */
using System;
using Newtonsoft.Json;
using Procure.Models;
using Procure.Reponses;
using Procure.Requests;
using RestSharp;
using Xamarin.Forms;
using System.Linq;

namespace Procure.Controllers
{
    public class LoginController : BaseController<LoginRequest>
    {
        const string apiName = "login";

        /// <summary>
        /// Menu names the app can show; server children whose Name is not listed are dropped from
        /// the grouped MenuItems but still added to Menus.
        /// </summary>
        readonly static string[] ImplementedMenus = new string[]
        {
            "Login", "Logout",
            "Announcements", "Orders", "Order Approvals",
            "Invoices", "Invoice Approvals", "Hold",
            "Offline Invoice Entry", "Shopping Carts", "Recurring Orders"
        };

        public LoginController() : base(apiName)
        {
        }

        public LoginResult GetResult(LoginRequest request)
        {
            // For single sign-on the SSO key is sent in the password field, overwriting any
            // password the request held.
            if (request.IsSSO == true)
            {
                request.Pasword = request.SSOKey;
            }

            var response = Post(request);

            // Returns null when there is no response or no Result, leaving the cache untouched.
            if(response != null && response.Result != null)
            {

                var result = JsonConvert.DeserializeObject<LoginResult>(response.Result.ToString());


                // The menus are rebuilt only when the server sent at least one menu item;
                // otherwise the previous menus stay while DashboardResult is still replaced.
                if (result.MenuItems != null && result.MenuItems.Count > 0)
                {
                    // Clearing MenuItems and replacing Menus first stops a repeated login from
                    // appending to the previous login's menus.
                    Cache.Instance.MenuItems.Clear();

                    Cache.Instance.Menus = new System.Collections.Generic.List<ProcureMenuNode>();

                    result.MenuItems.ForEach((menuItem) =>
                    {
                        if (menuItem.Name == "Transactions" || menuItem.Name == "Home" || menuItem.Name == "Order")
                        {
                            // Intersect keeps the server's order and drops duplicates. For
                            // example, children [Orders, Reports, Invoices] with Reports not
                            // listed yield [Orders, Invoices].
                            var grp = new Grouping<string, string>(menuItem.Name, menuItem.Children.Select(o => o.Name).Intersect(ImplementedMenus).ToList());


                            Cache.Instance.MenuItems.Add(grp);

                            // Menus receives every child node of the kept groups, unfiltered.
                            Cache.Instance.Menus.AddRange(menuItem.Children);
                        }
                    });
                }

                Cache.Instance.DashboardResult = result;

                return result;
            }


            return null;
        }

        /// <summary>
        /// Any response with Status greater than -1 counts as success and rebuilds the cache
        /// unconditionally, unlike GetResult, which requires menu items. A negative status or
        /// missing response shows an error dialog and calls back with null from the dialog's
        /// action.
        /// </summary>
        public void GetResultAsync(LoginRequest request, Action<LoginResult> onComplete)
        {
            PostAsync(request,
                          response =>
                          {
                              if (response != null)
                              {
                                  var result = response.Status > -1 ? JsonConvert.DeserializeObject<LoginResult>(response.Result.ToString()) : null;
                              
                              
                                  if(response.Status > -1)
                                  {
                                      Cache.Instance.MenuItems.Clear();

                                      Cache.Instance.Menus = new System.Collections.Generic.List<ProcureMenuNode>();

                                      // Null-conditional call: a result without MenuItems leaves
                                      // both cache collections empty.
                                      result.MenuItems?.ForEach((menuItem) =>
                                      {
                                          if (menuItem.Name == "Transactions" || menuItem.Name == "Home" || menuItem.Name == "Order")
                                          {
                                              var grp = new Grouping<string, string>(menuItem.Name, menuItem.Children.Select(o => o.Name).Intersect(ImplementedMenus).ToList());

                                              Cache.Instance.MenuItems.Add(grp);

                                              Cache.Instance.Menus.AddRange(menuItem.Children);
                                          }
                                      });

                                      Cache.Instance.DashboardResult = result;

                                      // Posting through Device.BeginInvokeOnMainThread runs
                                      // onComplete on the UI thread, so callers can update the UI
                                      // from it.
                                      Device.BeginInvokeOnMainThread(() =>
                                      {
                                          onComplete(result);
                                      });

                                  }
                                  else if (response.Status < 0)
                                  {
                                      // Reached only for Status < 0, which together with the
                                      // branch above covers every status value; the server's
                                      // ErrorMessage is shown.
                                      Device.BeginInvokeOnMainThread(() =>
                                      {
                                          App.CurrentPage.ShowDialogAsync(response.ErrorMessage, "Error", () =>
                                          {
                                              onComplete(null);
                                          });
                                      });                          
                                      
                                  }
                              }
                              else
                              {
                                  // With no response at all, a fixed message replaces the
                                  // server's.
                                  Device.BeginInvokeOnMainThread(() =>
                                  {
                                      App.CurrentPage.ShowDialogAsync("Somthing is wrong, Try again please.", "Error", () =>
                                      {
                                          onComplete(null);
                                      });
                                  });
                              }
                          });   
        }

        /// <summary>
        /// Each call attaches another handler, so calling it twice prints every error twice.
        /// </summary>
        public void Subscribe()
        {
            this.OnError += (error, e) =>
            {
                System.Console.WriteLine(error);
            };
        }
    }

    /// <summary>
    /// Declares only the endpoint name; requests go through the base controller's own members.
    /// </summary>
    public class LogoutController : BaseController<LogoutRequest>
    {
        public const string apiName = "Logout";

        public LogoutController():base(apiName)
        {

        }
    }

    /// <summary>
    /// Uses the same "Orders" endpoint as OrdersController but deserializes a single detail result
    /// instead of a list.
    /// </summary>
    public class OrderDetailsController : BaseController<OrderRequest>
    {
        public const string apiName = "Orders";

        public OrderDetailsController():base(apiName)
        {

        }

        public OrderDetailResult GetResult(OrderRequest request)
        {
            var response = Post(request);

            // The sync fallback supplies an empty OrderDetails list; the async fallback below
            // leaves OrderDetails unset.
            return response == null ? new OrderDetailResult { OrderDetails = new System.Collections.Generic.List<OrderDetail>() } : JsonConvert.DeserializeObject<OrderDetailResult>(response.Result.ToString());
        }

        public void GetResultAsync(OrderRequest request, Action<OrderDetailResult> onComplete)
        {
            PostAsync(request, response =>
            {
                var result = response?.Result == null ? new OrderDetailResult() : JsonConvert.DeserializeObject<OrderDetailResult>(response.Result.ToString());

                onComplete(result);
            });
        }
    }

    public class InvoiceDetailsController : BaseController<InvoiceRequest>
    {
        public const string apiName = "Invoices";

        public InvoiceDetailsController():base(apiName)
        {

        }

        public InvoiceDetailResult GetResult(InvoiceRequest request)
        {
            var response = Post(request);

            // Checks Result as well as the response; the fallback carries an empty Attachments
            // list so callers can enumerate it.
            if (response?.Result != null)
            {
                return JsonConvert.DeserializeObject<InvoiceDetailResult>(response.Result.ToString());
            }
            else
            {
                return new InvoiceDetailResult { Attachments = new System.Collections.Generic.List<AttachmentResult>() };
            }
        }

        public void GetResultAsync(InvoiceRequest request, Action<InvoiceDetailResult> onComplete)
        {
            PostAsync(request, response =>
            {
                // The async fallback is a bare InvoiceDetailResult without the Attachments list
                // that GetResult sets.
                var result = response?.Result == null ? new InvoiceDetailResult() : JsonConvert.DeserializeObject<InvoiceDetailResult>(response.Result.ToString());

                onComplete(result);
            });
        }
    }

    public class OrdersController : BaseController<OrderRequest>
    {
        public const string apiName = "Orders";

        public OrdersController():base(apiName)
        {

        }

        public ResultList<Order> GetResult(OrderRequest request)
        {
            var response = Post(request);

            return response == null ? new ResultList<Order>() : JsonConvert.DeserializeObject<ResultList<Order>>(response.Result.ToString());
        }

        public void GetResultAsync(OrderRequest request, Action<ResultList<Order>> onComplete)
        {
            PostAsync(request, response =>
            {
                // On a missing Result or a negative status it returns without calling onComplete,
                // so the caller gets no notice of the failure.
                if (response?.Result == null || response.Status < 0)
                {
                    return;
                }

                var result = JsonConvert.DeserializeObject<ResultList<Order>>(response.Result.ToString());

                onComplete(result);
            });
        }
    }

    public class StatusHistoryController : BaseController<StatusHistoryRequest>
    {
        public const string apiName = "StatusHistory";

        public StatusHistoryController() : base(apiName)
        {
        }


        /// <summary>
        /// Despite its name this is asynchronous and returns through the callback, with an empty
        /// list when the response or its Result is missing.
        /// </summary>
        public void GetResult(StatusHistoryRequest request, Action<System.Collections.Generic.List<Status>> onComplete)
        {
            PostAsync(request, response =>
            {
                var result = response?.Result == null ? new System.Collections.Generic.List<Status>() : JsonConvert.DeserializeObject<System.Collections.Generic.List<Status>>(response.Result.ToString());

                onComplete(result);
            });
        }
    }

    /// <summary>
    /// Shares the "UOM" endpoint with UOMController but declares no result method of its own.
    /// </summary>
    public class UnitMeasureController : BaseController<UnitMeasureRequest>
    {
        public const string apiName = "UOM";

        public UnitMeasureController() : base(apiName)
        {

        }
    }

    public class VendorsController : BaseController<VendorRequest>, IController<VendorRequest, Models.VendorResult>
    {
        public const string apiName = "Vendors";

        public VendorsController() : base(apiName)
        {

        }

        /// <summary>
        /// Returns an empty list rather than null when no response arrives.
        /// </summary>
        public System.Collections.Generic.List<VendorResult> GetResult(VendorRequest request)
        {
            var response = Post(request);

            return response == null ? new System.Collections.Generic.List<VendorResult>() : JsonConvert.DeserializeObject<System.Collections.Generic.List<VendorResult>>(response.Result.ToString());
        }
    }
}
