/*
 * Sends a GL request to the "GL" API through the base controller's synchronous Post. A null
 * response gives an empty list; otherwise the response's Result is read as a JSON list of
 * GLResult.
 */
using Newtonsoft.Json;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;
using System.Collections.Generic;

namespace Procure
{
    public class GlController : BaseController<GLRequest>, IController<GLRequest, GLResult>
    {
        private const string apiName = "GL";

        public GlController() : base(apiName) { }

        public List<GLResult> GetResult(GLRequest request)
        {
            var response = this.Post(request);
            return response == null ? new List<GLResult>() : JsonConvert.DeserializeObject<List<GLResult>>(response.Result.ToString());
        }

    }
}
