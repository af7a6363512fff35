/*
 * Describes a change to a recurring cart: its id, name, details text and an integer action code.
 * The constructor sets only the token and does not read the title argument.
 */
using System;
namespace Procure.Requests
{
    public class RecurringCartUpdateRequest : PPRequest
    {
        public long RecurringCartId { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }
        public int Action { get; set; }

        public RecurringCartUpdateRequest(string title)
        {
            this.AccessToken = Cache.Instance.AccessToken;
        }
    }
}
