/*
 * Carries a recurring cart line's id, GL id and new quantity. It does not derive from PPRequest,
 * so it has no AccessToken, and its title argument is not used.
 */
namespace Procure.Requests
{
    public class RecurringCartDetailsUpdateRequest
    {

        public long ID { get; set; }
        public long GLID { get; set; }
        public decimal Quantity { get; set; }

        public RecurringCartDetailsUpdateRequest(string title)
        {
        }
    }
}
