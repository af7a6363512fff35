/*
 * Updates one cart line's GL and quantity. The constructor copies the token from Cache and does
 * not use its title.
 */
namespace Procure.Requests
{
    public class CartDetailsUpdateRequest : PPRequest
    {
        public long CartDetailID { get; set; }
        public long GLID { get; set; }
        public decimal Quantity { get; set; }

        public CartDetailsUpdateRequest(string title)
        {
            this.AccessToken = Cache.Instance.AccessToken;
        }
    }
}
