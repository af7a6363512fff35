/*
 * Models a user with an id, a name and a portal id.
 */
namespace Procure.Models
{
    public class User : BaseModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string PortalId { get; set; }
    }
}
