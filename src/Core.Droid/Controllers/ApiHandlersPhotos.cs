/*
 * Controllers for offline invoice search, detail and update, facilities, units of measure and
 * attachments, all built on a base controller that takes an endpoint name. Each GetResult posts a
 * request and deserializes the response's Result with Json.NET. List-returning methods fall back
 * to an empty list on a null response, while single-object methods fall back to null. The async
 * methods on the offline invoice controllers choose their callback value from the named status: a
 * deserialized ResultList or the boolean true. For any other status they do not call back.
 */
using System;

using Newtonsoft.Json;

using Procure.Models;
using Procure.Reponses;
using Procure.Requests;

namespace Procure.Controllers
{
    public class InvoiceOfflineSearchController : BaseController<InvoiceOfflineSearchRequest>
    {
        public const string apiName = "InvoiceOfflineSearch";

        public InvoiceOfflineSearchController() : base(apiName)
        {
        }


        /// <summary>
        /// The callback gets a ResultList of search results for InvoiceOfflineListResult, or true
        /// for Ok; a null response or other status means no callback.
        /// </summary>
        public void GetResultAsync(InvoiceOfflineSearchRequest request, Action<object> onComplete)
        {
            PostAsync(request, response =>
            {
                if (response?.NamedStatus == Statuses.InvoiceOfflineListResult)
                {
                    var result = JsonConvert.DeserializeObject<ResultList<InvoiceOfflineSearchResult>>(response.Result.ToString());

                    onComplete(result);
                }
                else if (response?.NamedStatus == Statuses.Ok)
                {
                    onComplete(true);
                }
            });
        }


        public ResultList<InvoiceOfflineSearchResult> GetResult(InvoiceOfflineSearchRequest request)
        {
            var response = Post(request);

            return response == null ? new ResultList<InvoiceOfflineSearchResult>() : JsonConvert.DeserializeObject<ResultList<InvoiceOfflineSearchResult>>(response.Result.ToString());
        }
    }

    public class InvoiceOfflineDetailController : BaseController<InvoiceOfflineDetailRequest>
    {
        public const string apiName = "InvoiceOfflineDetail";

        public InvoiceOfflineDetailController() : base(apiName)
        {
        }


        /// <summary>
        /// The async path expects a ResultList of detail results under InvoiceOfflineListResult,
        /// the same status the search controller uses. GetResult below deserializes a single
        /// InvoiceDetailOfflineResult, so the two paths hand callers different shapes.
        /// </summary>
        public void GetResultAsync(InvoiceOfflineDetailRequest request, Action<object> onComplete)
        {
            PostAsync(request, response =>
            {
                if (response?.NamedStatus == Statuses.InvoiceOfflineListResult)
                {
                    var result = JsonConvert.DeserializeObject<ResultList<InvoiceDetailOfflineResult>>(response.Result.ToString());

                    onComplete(result);
                }
                else if (response?.NamedStatus == Statuses.Ok)
                {
                    onComplete(true);
                }
            });
        }


        public InvoiceDetailOfflineResult GetResult(InvoiceOfflineDetailRequest request)
        {
            var response = Post(request);

            // Returns null, not an empty object, when no response arrives.
            return response == null ? null : JsonConvert.DeserializeObject<InvoiceDetailOfflineResult>(response.Result.ToString());
        }
    }

    /// <summary>
    /// Also declares the IController contract for facility requests and results; GetResult returns
    /// every deserialized facility as a List, empty when there is no response.
    /// </summary>
    public class FacilitiesController : BaseController<FacilityRequest>, IController<FacilityRequest, Models.FacilityResult>
    {
        public const string apiName = "Facilities";

        public FacilitiesController() : base(apiName)
        {
        }

        public System.Collections.Generic.List<FacilityResult> GetResult(FacilityRequest request)
        {
            var response = Post(request);

            return response == null ? new System.Collections.Generic.List<FacilityResult>() : JsonConvert.DeserializeObject<System.Collections.Generic.List<FacilityResult>>(response.Result.ToString());
        }
    }

    /// <summary>
    /// Shares the "UOM" endpoint name with UnitMeasureController in ApiHandlers.cs; only this one
    /// exposes GetResult.
    /// </summary>
    public class UOMController : BaseController<UnitMeasureRequest>, IController<UnitMeasureRequest, Models.UnitMeasureResult>
    {
        public const string apiName = "UOM";

        public UOMController() : base(apiName)
        {
        }

        public System.Collections.Generic.List<UnitMeasureResult> GetResult(UnitMeasureRequest request)
        {
            var response = Post(request);

            return response == null ? new System.Collections.Generic.List<UnitMeasureResult>() : JsonConvert.DeserializeObject<System.Collections.Generic.List<UnitMeasureResult>>(response.Result.ToString());
        }
    }

    public class AttachmentsController : BaseController<AttachmentRequest>, IController<AttachmentRequest, AttachmentResult>
    {
        public const string apiName = "Attachments";

        public AttachmentsController() : base(apiName)
        {
        }

        /// <summary>
        /// Uses the base Get rather than Post and hands back whatever it returns, unconverted and
        /// typed as object.
        /// </summary>
        public object GetFile(AttachmentGetRequest request)
        {
            return Get(request);
        }

        public System.Collections.Generic.List<AttachmentResult> GetResult(AttachmentRequest request)
        {
            var response = Post(request);

            return response == null ? new System.Collections.Generic.List<AttachmentResult>() : JsonConvert.DeserializeObject<System.Collections.Generic.List<AttachmentResult>>(response.Result.ToString());
        }

        /// <summary>
        /// Takes the same request type as GetResult but deserializes a single attachment, returning
        /// null when there is no response.
        /// </summary>
        public AttachmentResult GetAttachment(AttachmentRequest request)
        {
            var response = Post(request);

            return response == null ? null : JsonConvert.DeserializeObject<AttachmentResult>(response.Result.ToString());
        }
    }

    public class InvoiceOfflineUpdateController : BaseController<InvoiceOfflineUpdateRequest>
    {
        public const string apiName = "InvoiceOfflineUpdate";

        public InvoiceOfflineUpdateController() : base(apiName)
        {
        }

        /// <summary>
        /// Listens for InvoiceDetailOfflineListResult, a different status from the search and
        /// detail controllers. Otherwise it follows the same pattern: true on Ok and no callback
        /// for anything else.
        /// </summary>
        public void GetResultAsync(InvoiceOfflineUpdateRequest request, Action<object> onComplete)
        {
            PostAsync(request, response =>
            {
                if (response?.NamedStatus == Statuses.InvoiceDetailOfflineListResult)
                {
                    var result = JsonConvert.DeserializeObject<ResultList<InvoiceDetailOfflineResult>>(response.Result.ToString());

                    onComplete(result);
                }
                else if (response?.NamedStatus == Statuses.Ok)
                {
                    onComplete(true);
                }
            });
        }

        /// <summary>
        /// Same single-object, null-on-no-response behaviour as
        /// InvoiceOfflineDetailController.GetResult.
        /// </summary>
        public InvoiceDetailOfflineResult GetResult(InvoiceOfflineUpdateRequest request)
        {
            var response = Post(request);

            return response == null ? null : JsonConvert.DeserializeObject<InvoiceDetailOfflineResult>(response.Result.ToString());
        }
    }
}
