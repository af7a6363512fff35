/*
 * Wraps the cart and recurring-cart server endpoints. Each controller passes its endpoint name to
 * the base controller and sends a request through the base Post or PostAsync. It then turns the
 * response's Result into typed models with Json.NET, by way of its string form. Synchronous
 * methods return the model directly and substitute an empty model when no response comes back,
 * while asynchronous methods deliver through a callback. The cart async paths choose the model
 * type from the response's named status; the recurring-cart paths always expect one fixed shape.
 */
using System;

using Newtonsoft.Json;

using Procure.Models;
using Procure.Reponses;
using Procure.Requests;

namespace Procure.Controllers
{
    public class CartsController : BaseController<CartRequest>
    {
        public const string apiName = "Carts";

        public CartsController() : base(apiName)
        {
        }
        /// <summary>
        /// The callback receives an object whose type depends on the named status: a ResultList of
        /// carts for CartsList, a single cart for CartDetailsList, or the boolean true for Ok. For
        /// a null response or any other status the callback is not invoked.
        /// </summary>
        public void GetResultAsync(CartRequest request, Action<object> onComplete)
        {
            PostAsync(request, response =>
            {
                if (response?.NamedStatus == Statuses.CartsList)
                {
                    var result = JsonConvert.DeserializeObject<ResultList<CartsLiteViewModel>>(response.Result.ToString());

                    onComplete(result);
                }
                else if (response?.NamedStatus == Statuses.CartDetailsList)
                {
                    // A cart-details status carries one cart with its lines, not a list.
                    var result = JsonConvert.DeserializeObject<CartsLiteViewModel>(response.Result.ToString());

                    onComplete(result);
                }
                else if (response?.NamedStatus == Statuses.Ok)
                {
                    onComplete(true);
                }
            });
        }

        /// <summary>
        /// Delivers a single cart for CartDetailsList and null for Ok; any other outcome, including
        /// a null response, leaves the callback uncalled.
        /// </summary>
        public void GetDetailResultAsync(CartRequest request, Action<CartsLiteViewModel> onComplete)
        {
            PostAsync(request, response =>
            {
                if (response?.NamedStatus == Statuses.CartDetailsList)
                {
                    var result = JsonConvert.DeserializeObject<CartsLiteViewModel>(response.Result.ToString());

                    onComplete(result);
                }
                else if (response?.NamedStatus == Statuses.Ok)
                {
                    onComplete(null);
                }
            });
        }

        /// <summary>
        /// Blocking call; with no response it returns an empty cart whose Details is a zero-length
        /// array, so callers can enumerate the lines without a null check.
        /// </summary>
        public CartsLiteViewModel GetDetailResult(CartRequest request)
        {
            var response = Post(request);

            return response == null ? new CartsLiteViewModel { Details = new CartDetailsLiteViewModel[0] } : JsonConvert.DeserializeObject<CartsLiteViewModel>(response.Result.ToString());
        }

        /// <summary>
        /// Returns an empty ResultList instead of null when there is no response.
        /// </summary>
        public ResultList<CartsLiteViewModel> GetResult(CartRequest request)
        {
            var response = Post(request);

            return response == null ? new ResultList<CartsLiteViewModel>() : JsonConvert.DeserializeObject<ResultList<CartsLiteViewModel>>(response.Result.ToString());
        }
    }

    public class RecurringCartsController : BaseController<RecurringCartRequest>
    {
        public const string apiName = "RecurringCarts";

        public RecurringCartsController() : base(apiName)
        {
        }

        /// <summary>
        /// Unlike the cart variant this always invokes the callback: a missing response or missing
        /// Result yields an empty list, with no status-based branching.
        /// </summary>
        public void GetResultAsync(RecurringCartRequest request, Action<ResultList<RecurringCartsLiteViewModel>> onComplete)
        {
            PostAsync(request,
                response =>
                {
                    ResultList<RecurringCartsLiteViewModel> result;

                    if(response?.Result == null)
                    {
                        result =  new ResultList<RecurringCartsLiteViewModel>();

                    }
                    else
                    {
                        result = JsonConvert.DeserializeObject<ResultList<RecurringCartsLiteViewModel>>(response.Result.ToString());
                    }
                    


                    onComplete(result);
                });

        }

        public void GetDetailResultAsync(RecurringCartRequest request, Action<RecurringCartDetailsResult> onComplete)
        {
            PostAsync(request,
               response =>
               {
                   // The fallback result gets an empty Items list so consumers can iterate it
                   // directly.
                   RecurringCartDetailsResult result = response?.Result == null ? new RecurringCartDetailsResult { Items = new ResultList<RecurringCartDetailsLiteViewModel>() } : JsonConvert.DeserializeObject<RecurringCartDetailsResult>(response.Result.ToString());

                   onComplete(result);
               });
        }

        public ResultList<RecurringCartsLiteViewModel> GetResult(RecurringCartRequest request)
        {
            var response = Post(request);

            return response == null ? new ResultList<RecurringCartsLiteViewModel>() : JsonConvert.DeserializeObject<ResultList<RecurringCartsLiteViewModel>>(response.Result.ToString());
        }

        /// <summary>
        /// Same fallback as GetDetailResultAsync, but only the response itself is checked for null,
        /// not its Result.
        /// </summary>
        public RecurringCartDetailsResult GetDetailResult(RecurringCartRequest request)
        {
            var response = Post(request);

            return response == null ? new RecurringCartDetailsResult { Items = new ResultList<RecurringCartDetailsLiteViewModel>() } : JsonConvert.DeserializeObject<RecurringCartDetailsResult>(response.Result.ToString());
        }
    }
}
