/*
 * Gives jobs their own type over MasterDbModel, adding no members.
 */
namespace Procure.Models
{
    public class JobViewModel : MasterDbModel
    {
        public JobViewModel()
        {
        }
    }
}
