/*
 * Carries an auth id and a platform code together with the current access token from Cache.
 */
using Xamarin.Essentials;
namespace Procure.Requests
{
    public class UserProfileRequest : PPRequest
    {
        public int OS { get; set; }
        public string AuthId { get; set; }

        public UserProfileRequest(string authID)
        {
            this.AccessToken = Cache.Instance.AccessToken;
            // 0 for iOS and 1 for every other platform, Android included.
            this.OS = DeviceInfo.Platform == DevicePlatform.iOS ? 0 : 1;
            this.AuthId = authID;
        }
    }
}
