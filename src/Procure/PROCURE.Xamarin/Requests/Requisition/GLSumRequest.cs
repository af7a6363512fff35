/*
 * Asks for a GL sum of a given type for one id, taking the token from Cache.
 */
namespace Procure.Requests
{
    public class GLSumRequest : PPRequest
    {
        public int GlSumType { get; set; }
        public long ID { get; set; }

        public GLSumRequest() 
        {
            this.AccessToken = Cache.Instance.AccessToken;
        }
    }
}
