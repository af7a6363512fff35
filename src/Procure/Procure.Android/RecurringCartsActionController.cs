/*
 * Sends recurring-cart update requests to the "RecurringCartsAction" API and maps the reply to a
 * typed result. The async path picks the type from the named status and hands it to a callback.
 * The sync path returns the deserialized cart details.
 */
using System;
using Procure.Models;
using Procure.Requests;
using Newtonsoft.Json;

namespace Procure.Controllers
{
    public class RecurringCartsActionController : BaseController<RecurringCartUpdateRequest>
    {
        public const string apiName = "RecurringCartsAction";

        public RecurringCartsActionController() : base(apiName)
        {
        }

        /// <summary>
        /// T must match the status: RecurringCartDetailsResult for save, string for delete and for
        /// order, and bool for Ok. Otherwise the cast throws, unless T is a base type such as
        /// object. A null response or an unlisted status leaves onComplete uncalled.
        /// </summary>
        public void GetResultAsync<T>(RecurringCartUpdateRequest request, Action<T> onComplete)
        {
            PostAsync(request, response => {
                if (response?.NamedStatus == Reponses.Statuses.RecurringCartSave)
                {
                    var ret = JsonConvert.DeserializeObject<RecurringCartDetailsResult>(response.Result.ToString());
                    onComplete((T)(object)ret);
                }
                else if (response?.NamedStatus == Reponses.Statuses.RecurringCartDelete)
                {
                    var ret = response.Result.ToString();
                    onComplete((T)(object)ret);
                }
                else if (response?.NamedStatus == Reponses.Statuses.RecurringCartOrder)
                {
                    var ret = response.Result.ToString();
                    onComplete((T)(object)ret);
                }
                else if (response?.NamedStatus == Procure.Reponses.Statuses.Ok)
                {
                    onComplete((T)(object)true);
                }
            });
        }

        public RecurringCartDetailsResult GetResult(RecurringCartUpdateRequest request)
        {
            var response = Post(request);
            // Unlike the cart controller's list result, a null response returns null here, so
            // callers must check before using the result.
            return response == null ? null : JsonConvert.DeserializeObject<RecurringCartDetailsResult>(response.Result.ToString());
        }
    }
}
