/*
 * Declares an empty Logout type that has only a parameterless constructor.
 */
namespace Procure.Models
{
    public class Logout 
    {
        public Logout() { }
    }
}
