using System;
using Newtonsoft.Json;
using Procure.Models;
using Procure.Reponses;
using Procure.Requests;
using RestSharp;
using Xamarin.Forms;

namespace Procure.Controllers
{
    /// <summary>
    /// Base for every API controller. Each instance owns one RestClient and sends every request to
    /// the ApiName path on the server.
    /// </summary>
    public class BaseController<T>
    {
        public delegate void ErrorHandler(string error, EventArgs e);
        public event ErrorHandler OnError;

        protected RestClient Client { get; set; }

        protected string ApiName { get; set; }

        public BaseController(string apiName)
        {
            ApiName = apiName;
            // The client takes CurrentServerURL once, at construction. A later change to the
            // cached URL does not reach controllers that already exist.
            Client = new RestClient(Cache.Instance.CurrentServerURL);            
        }

        private string Api(string apiName)
        {
            return string.Format("{0}{1}", Cache.Instance.CurrentServerURL, apiName);
        }

        public RestRequest MakeRequest(string apiName, object obj)
        {
            var request = new RestRequest(apiName, Method.POST);

            // AddObject sends the object's public properties as request parameters, not as a JSON
            // body.
            request.AddObject(obj);

            return request;
        }

        public RestRequest MakeGetRequest(string apiName, object obj)
        {
            var request = new RestRequest(apiName, Method.GET);

            request.AddObject(obj);

            return request;
        }

        /// <summary>
        /// Returns the raw response without parsing it, or null if executing the request throws.
        /// </summary>
        public IRestResponse Get<U>(U obj)
        {
            IRestResponse response = null;
            try
            {
                var request = MakeGetRequest(ApiName, obj);

                response = Client.Execute(request);
            }
            catch (Exception)
            {
            }

            return response;
        }

        /// <summary>
        /// Returns null when the body does not parse or Status is negative. Any exception,
        /// including a parse failure, selects the Logout menu entry.
        /// </summary>
        public Response Post(T obj)
        {
            Response resp = null;
            try
            {
                var request = MakeRequest(ApiName, obj);

                var response = Client.Execute(request);

                // A transport error only shows a notice. Execution still goes on to parse whatever
                // content came back.
                if(response.ErrorException != null)
                {
                    App.CurrentPage.ShowDialogAsync("Hang tight, Procure is trying to connect.", "Info");
                }

                resp = JsonConvert.DeserializeObject<Response>(response.Content);

                if(resp == null)
                {
                    return null;
                }

                // A negative status goes to OnError subscribers when there are any, and to an
                // error dialog otherwise. The loading indicator is hidden in both cases.
                if (resp.Status < 0)
                {
                    var eventArgs = new EventArgs();

                    if (OnError != null && resp != null)
                    {
                        App.CurrentPage.HideLoading();
                        OnError.Invoke(resp.ErrorMessage, eventArgs);
                    }
                    else if (OnError == null && resp != null)
                    {
                        App.CurrentPage.HideLoading();
                        App.CurrentPage.ShowDialogAsync(resp.ErrorMessage, "Error");
                    }

                    return null;
                }
                else
                {
                    // Any non-negative status replaces the cached version and access token with
                    // the values in the response.
                    Cache.Instance.ServerVersion = resp.Version;

                    Cache.Instance.AccessToken = resp.AccessToken;
                }
            }
            catch (Exception exception)
            {
                App.CurrentPage.OnMenuSelect("Logout");
            }

            return resp;
        }

        /// <summary>
        /// Any non-zero Status counts as a failure here, including positive values. onComplete is
        /// called even on failure, with null when the body did not parse.
        /// </summary>
        public void PostAsync(T obj, Action<Response> onComplete)
        {
            try
            {
                var request = MakeRequest(ApiName, obj);

                Client.ExecuteAsync(request, response =>
                {
                    var result = JsonConvert.DeserializeObject<Response>(response.Content);

                    if (result == null || result.Status != 0)
                    {
                        var eventArgs = new EventArgs();

                        App.CurrentPage.HideLoading();

                        // OnError fires on every failure, with a null message when the body did
                        // not parse. Dialogs follow only for an unparsed body or, when there are
                        // no subscribers, for a negative status.
                        OnError?.Invoke(result?.ErrorMessage, eventArgs);

                        if (result == null)
                        {
                            App.CurrentPage.ShowDialogAsync();
                        }
                        else if (OnError == null && result.Status < 0)
                        {
                            App.CurrentPage.ShowDialogAsync(result.ErrorMessage, "Error");
                        }
                    }
                    else if (result.AccessToken != null)
                    {
                        Cache.Instance.AccessToken = result.AccessToken;

                        Cache.Instance.ServerVersion = result.Version;
                    }

                    onComplete(result);
                });
            }
            catch (Exception exception)
            {
                // This catch covers only building and dispatching the request. Exceptions thrown
                // inside the callback are not caught here.
                App.CurrentPage.OnMenuSelect("Logout");
            }
        }      
    }

    public class InvoicesController : BaseController<InvoiceRequest>
    {
        public const string apiName = "Invoices";

        public InvoicesController() : base(apiName)
        {
        }

        public void GetResultAsync(InvoiceRequest request, Action<object> onComplete)
        {
            PostAsync(request,
                          response =>
                          {
                              // Only InvoiceListResult and Ok reach onComplete, so other statuses
                              // or a null response never call back. Ok passes true instead of a
                              // list, so callers must check the type.
                              if (response?.NamedStatus == Statuses.InvoiceListResult)
                              {
                                  var result = JsonConvert.DeserializeObject<ResultList<Invoice>>(response.Result.ToString());

                                  onComplete(result);
                              }
                              else if (response?.NamedStatus == Statuses.Ok)
                              {
                                  onComplete(true);
                              }
                          });
        }

        public ResultList<Invoice> GetResult(InvoiceRequest request)
        {
            var response = Post(request);

            // A failed Post gives an empty list, so this method never returns null for that
            // reason.
            return response == null ? new ResultList<Invoice>() : JsonConvert.DeserializeObject<ResultList<Invoice>>(response.Result.ToString());
        }
    }
}
