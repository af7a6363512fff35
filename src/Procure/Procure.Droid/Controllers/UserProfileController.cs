/*
 * Posts a UserProfileRequest to the "UserProfile" API through the base controller and reduces the
 * JSON reply to its Success flag.
 */
using Newtonsoft.Json;
using Procure.Controllers;
using Procure.Models;
using Procure.Requests;

namespace Procure
{
    public class UserProfileController : BaseController<UserProfileRequest>
    {
        const string apiName = "UserProfile";
        public UserProfileController() : base(apiName)
        {
        }

        public bool GetResult(UserProfileRequest request)
        {
            var ApiResult = Post(request)?.Result?.ToString();
            // A null at any step of the reply skips deserialization and uses a new
            // UserProfileResult, so that type's default Success is returned.
            var obj = ApiResult == null ? new UserProfileResult() : JsonConvert.DeserializeObject<UserProfileResult>(ApiResult);
            return obj.Success;
        }
    }
}
