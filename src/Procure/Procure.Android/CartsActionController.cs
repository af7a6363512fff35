/*
 * Sends cart update requests to the "CartsAction" API through the base controller and turns the
 * server's reply into typed results. The async path chooses the result type from the response's
 * named status and passes it to a caller-supplied callback. The sync path always deserializes a
 * list of lite cart views.
 */
using System;
using Procure.Models;
using Procure.Requests;
using Newtonsoft.Json;

namespace Procure.Controllers
{
    public class CartsActionController : BaseController<CartUpdateRequest>
    {
        public const string apiName = "CartsAction";

        public CartsActionController() : base(apiName)
        {
        }

        /// <summary>
        /// The caller must choose T to match the status the server returns: CartsLiteViewModel for
        /// save, string for delete, Order for order, CheckoutViewModel for checkout, and bool for
        /// Ok. A mismatch throws InvalidCastException, unless T is a base type such as object. A
        /// null response, or any other status, never calls onComplete.
        /// </summary>
        public void GetResultAsync<T>(CartUpdateRequest request, Action<T> onComplete)
        {
            PostAsync(request, response => {
                if (response?.NamedStatus == Reponses.Statuses.CartSave)
                {
                    var ret = JsonConvert.DeserializeObject<CartsLiteViewModel>(response.Result.ToString());
                    // Casting through object is what lets a concrete value be converted to the
                    // open generic T.
                    onComplete((T)(object)ret);
                }
                else if (response?.NamedStatus == Reponses.Statuses.CartDelete)
                {
                    var ret = response.Result.ToString();
                    onComplete((T)(object)ret);
                }
                else if (response?.NamedStatus == Reponses.Statuses.CartOrder)
                {
                    var ret = JsonConvert.DeserializeObject<Order>(response.Result.ToString());
                    onComplete((T)(object)ret);
                }
                else if (response?.NamedStatus == Reponses.Statuses.CartCheckout)
                {
                    var ret = JsonConvert.DeserializeObject<CheckoutViewModel>(response.Result.ToString());
                    onComplete((T)(object)ret);
                }
                else if (response?.NamedStatus == Procure.Reponses.Statuses.Ok)
                {
                    onComplete((T)(object)true);
                }
            });
        }

        public ResultList<CartsLiteViewModel> GetResult(CartUpdateRequest request)
        {
            var response = Post(request);
            // A null response gives an empty list rather than null.
            return response == null ? new ResultList<CartsLiteViewModel>() : JsonConvert.DeserializeObject<ResultList<CartsLiteViewModel>>(response.Result.ToString());
        }
    }
}
