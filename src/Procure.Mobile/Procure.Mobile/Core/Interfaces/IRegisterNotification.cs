/*
 * Implemented on Android by FirebaseService, which registers with the hub in the background.
 */
namespace Procure
{
    public interface IRegisterNotification
    {
        void RegisterForRemoteNotifications();
    }
}
