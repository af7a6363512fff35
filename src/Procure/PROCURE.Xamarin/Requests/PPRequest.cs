/*
 * Base type for requests, giving each one an AccessToken property.
 */
namespace Procure.Requests
{
    public class PPRequest
    {
        public PPRequest()
        {
        }
        public string AccessToken { get; set; }
    }
}
