/*
 * Sends a GLSumRequest through the base controller, constructed with the name GLSum, and turns the
 * reply into a GLSumViewModel.
 */
using Newtonsoft.Json;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;

namespace Procure
{
	public class GlSumController : BaseController<GLSumRequest>
	{
		const string apiName = "GLSum";

		public GlSumController():base(apiName)
		{
		}

		public GLSumViewModel GetResult(GLSumRequest request)
		{
			// Returns null when Post gives null or its Result is null.
			var response = Post(request)?.Result;
			if (response == null)
			{
				return null;
			}
			return JsonConvert.DeserializeObject<GLSumViewModel>(response.ToString());
		}
	}
}
