/*
 * Keeps a single push-notification registration record in the local SQLite database. Get returns
 * the stored row, or a new empty instance when the table is empty. Set replaces any existing row
 * and, when ServerUpdated is true, posts the token through the user profile controller without
 * waiting for the reply.
 */
using Procure.Controllers;
using Procure.Requests;

namespace Procure
{
    public class NotifInfo
    {
        public string Token { get; set; }

        public bool ServerUpdated { get; set; }

        public static NotifInfo Get()
        {
            using (var repo = new Repository())
            {
                var result = repo.Connection.Table<NotifInfo>().FirstOrDefault();
                if (result == null)
                {
                    result = new NotifInfo();
                }
                return result;
            }
        }
        public static void Set(NotifInfo notifInfo)
        {
            using (var repo = new Repository())
            {
                repo.Modify(notifInfo);
            }

            if (notifInfo.ServerUpdated)
            {
                var notifController = new UserProfileController();
                notifController.PostAsync(new UserProfileRequest(notifInfo.Token), (result) =>
                {
                });
            }
        }
    }
}
