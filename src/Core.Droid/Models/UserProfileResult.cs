/*
 * Adds a single success flag to the base model.
 */
namespace Procure.Models
{
    public class UserProfileResult : BaseModel
    {
        public bool Success { get; set; }
    }
}
