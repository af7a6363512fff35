/*
 * Sends an order update, made of the order id plus string arrays of ids, GLs and quantities, to
 * the "OrderUpdate" API asynchronously. A non-null Result is deserialized and passed to
 * onComplete; a null response or a null Result calls onError with an empty string.
 */
using Newtonsoft.Json;
using Procure.Controllers;
using Procure.Models;
using Procure.Reponses;
using Procure.Requests;
using System;

namespace Procure
{
	public class OrderUpdateRequest : PPRequest
	{
		public long OrderId { get; set; }
		public string[] Ids { get; set; }
		public string[] Gls { get; set; }
		public string[] Quantities { get; set; }
	}

	public class OrderUpdateController : BaseController<OrderUpdateRequest>
	{
		public const string apiName = "OrderUpdate";

		public OrderUpdateController():base(apiName)
		{ }

		public void GetResult(OrderUpdateRequest request, Action<OrderDetailResult> onComplete, Action<string> onError)
		{
			this.PostAsync(request, response =>
			{
				// The null-conditional check sends a missing response and a missing Result down
				// the same error path.
				if (response?.Result != null)
				{
					var obj = JsonConvert.DeserializeObject<OrderDetailResult>(response.Result.ToString());
					onComplete.Invoke(obj);
				}
				else
				{
					onError("");
				}
			});
		}
	}
}
