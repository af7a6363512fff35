/*
 * Two small controllers post an update request through BaseController.PostAsync under a fixed API
 * name, and reduce the reply to a bool for the caller's callback. One sends invoice-level updates;
 * the other sends the detail ids and GL ids of one invoice.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Procure.Models;
using Procure.Controllers;
using Procure.Reponses;
using Procure.Requests;
using RestSharp;

namespace Procure
{
    public class InvoiceUpdateController : BaseController<InvoiceUpdateRequest>
    {
        public const string apiName = "InvoiceUpdate";
        public InvoiceUpdateController() : base(apiName)
        {

        }

        public void GetResult(InvoiceUpdateRequest request, Action<bool> onComplete)
        {
            PostAsync(request, (response) =>
            {
                // A null response makes the null-conditional yield null, which Convert.ToBoolean
                // turns into false, so a missing reply reports false. A Result that cannot be
                // converted to bool throws.
                var result = Convert.ToBoolean(response?.Result);
                onComplete.Invoke(result);



            });
        }
    }

    public class InvoiceDetailUpdateController : BaseController<InvoiceDetailUpdateRequest>
    {
        public const string apiName = "InvoiceDetailUpdate";
        public InvoiceDetailUpdateController() : base(apiName)
        {

        }

        public void GetResult(InvoiceDetailUpdateRequest request, Action<bool> onComplete)
        {
            PostAsync(request, (response) =>
            {
                // Same conversion as InvoiceUpdateController: a null response gives false.
                var result = Convert.ToBoolean(response?.Result);
                onComplete.Invoke(result);



            });
        }
    }
}
