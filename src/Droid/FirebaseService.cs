/*
 * Receives push messages on Android, shows each one as a local notification that opens
 * MainActivity, and registers the device token with an Azure notification hub. OnNewToken stores
 * the token in NotifInfo and clears ServerUpdated. SendRegistrationToServer, run on a background
 * task by RegisterForRemoteNotifications, registers only while that flag is false and sets it
 * after success, so a token is sent once until a new one arrives. A message carries either a
 * notification payload or a data payload whose first value is JSON for the nested notification
 * class.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Speech;
using Android.Support.V4.App;
using Firebase.Messaging;
using WindowsAzure.Messaging;
using Newtonsoft.Json;

[assembly: Xamarin.Forms.Dependency(typeof(Procure.Droid.FirebaseService))]

namespace Procure.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService, IRegisterNotification
    {

        // Both payload kinds are mapped into this shape; on the data path Json.NET fills these
        // properties from the message JSON.
        class notification
        {
            public long Id { get; set; }
            public string title { get; set; }
            public string alert { get; set; }
            public string body { get; set; }
            public string sound { get; set; }
            public int badge { get; set; }
            public string category { get; set; }
        }
        // Used as both the PendingIntent request code and the notification id, and advanced after
        // each notification is shown; it starts at 0 in every new service instance.
        int notificationId = 0;

        public FirebaseService()
        {

        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            RemoteMessage.Notification recievedNotification = message.GetNotification();

            notification notif = new notification();

            // A notification payload is copied field by field, with a missing sound falling back
            // to "default"; badge stays 0.
            if (recievedNotification != null)
            {
                notif.body = recievedNotification.Body;
                notif.sound = recievedNotification.Sound ?? "default";
                notif.category = recievedNotification.Tag;
                notif.title = recievedNotification.Title;
            }
            else
            {
                // For a data-only message, the first value in the data map's enumeration order is
                // read as JSON; First throws if the map is empty.
                var notifBody = message.Data.Values.First();
                try
                {
                    notif = JsonConvert.DeserializeObject<notification>(notifBody);
                }
                catch
                {
                    // Malformed JSON leaves notif null, so the message is dropped without showing
                    // anything.
                    notif = null;
                }

            }
            if (notif != null)
            {
                SendLocalNotification(notif);

                SendMessageToMainPage(notif);
            }

        }

        // Task.Run moves the blocking hub calls off the caller's thread; errors from them are
        // caught and logged inside SendRegistrationToServer.
        public async void RegisterForRemoteNotifications()
        {
            await Task.Run(() =>
            {
                SendRegistrationToServer();
            });
        }

        void SendLocalNotification(notification recievedNotification)
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            // ClearTop brings an existing MainActivity forward instead of stacking a new one; the
            // body travels as the "message" extra.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("message", recievedNotification.body);

            // A different request code for each notification keeps its PendingIntent separate, so
            // one notification's extras do not replace another's.
            int pendingIntentId = notificationId;
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, pendingIntentId, intent, PendingIntentFlags.OneShot);

            var builder = new NotificationCompat.Builder(this, Constants.NotificationChannelName)
                                  .SetContentTitle(recievedNotification.title)
                                  .SetContentText(recievedNotification.body)
                                  .SetNumber(recievedNotification.badge)
                                  .SetShowWhen(true)
                                  .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                                  .SetSmallIcon(Resource.Drawable.icon)
                                  .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon))
                                  .SetAutoCancel(true)
                                  .SetBadgeIconType(NotificationCompat.BadgeIconSmall)
                                  .SetContentIntent(pendingIntent);

            // Android 8.0 (API 26) and later require a channel for a notification to be shown.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                builder.SetChannelId(Constants.NotificationChannelName);
            }            

            NotificationManager notificationManager = NotificationManager.FromContext(this);
            // The post-increment shows this notification under the same number used as its request
            // code, then advances it: the first message uses 0 for both, the next uses 1.
            notificationManager.Notify(notificationId++, builder.Build());
        }

        void SendMessageToMainPage(notification body)
        {
        }

        public void SendRegistrationToServer()
        {
            var updated = false;

            NotifInfo info = NotifInfo.Get();
            try
            {
                // Skips the hub calls when the current token is already registered.
                if(!info.ServerUpdated)
                {
                    var token = info.Token;
                    var hub = new NotificationHub(Constants.NotificationHubName, Constants.ListenConnectionString, Xamarin.Essentials.Platform.CurrentActivity);
                    // The native registration yields the PNS handle that the template registration
                    // then reuses under the same tags.
                    var hubRegistration = hub.Register(token, Constants.SubscriptionTags);
                    var templateRegistration = hub.RegisterTemplate(hubRegistration.PNSHandle, "defaultTemplate", Constants.FCMTemplateBody, Constants.SubscriptionTags);
                    updated = true;
                }


            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(Constants.DebugTag, "Error registering device: " + ex.Message);
            }
            finally
            {
                // The flag is set only if both hub calls returned, so a failure leaves it false
                // and the next attempt tries again.
                if (updated)
                {
                    info.ServerUpdated = true;
                }
                // The info is written back in every case, even when nothing changed.
                NotifInfo.Set(info);
            }
        }

        public override void OnNewToken(string token)
        {
            NotifInfo info = NotifInfo.Get();
            // Clearing the flag makes the next SendRegistrationToServer register the new token;
            // this method does not register it itself.
            info.ServerUpdated = false;
            info.Token = token;

            NotifInfo.Set(info);
        }
    }
}
