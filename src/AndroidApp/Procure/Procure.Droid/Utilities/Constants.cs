/*
 * Holds app-wide settings: notification hub values and message templates, server base addresses
 * with one chosen at compile time, and layout sizes. It also has two computed values: DownloadURL
 * picks the installer link by platform, and SubscriptionTags builds notification tags from the
 * user's tags.
 */
using Xamarin.Forms;
using System.Collections.Generic;
namespace Procure
{
    public static class Constants
    {
        public static string NotificationChannelName { get; set; } = "AlriLix";
        public static string NotificationHubName { get; set; } = "AlriLix";
        public static string ListenConnectionString { get; set; } = "Endpoint=sb://<your-namespace>.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<your-listen-key>";
        public static string DebugTag { get; set; } = "AlriLix";
        /// <summary>
        /// The $(messageParam) token is a template expression that the notification hub fills from
        /// the messageParam property of each sent notification. The FCM and APNs templates differ
        /// only in their JSON envelope.
        /// </summary>
        public static string FCMTemplateBody { get; set; } = "{\"data\":{\"message\":\"$(messageParam)\"}}";
        public static string APNTemplateBody { get; set; } = "{\"aps\":{\"alert\":\"$(messageParam)\"}}";


        public const string DevServerURL = "http://10.161.1.170:88/api/";
        public const string QAServerURL = "http://10.151.11.77:88/api/";
        public const string StageServerURL = "http://203.0.113.72:88/api/"; // Stage
        public const string ProdServerURL = "https://203.0.113.114:88/api/"; //Production

        /// <summary>
        /// As a const, this value is compiled into each place that reads it. Cache uses it only
        /// when the PROCURE_SERVER_URL environment variable is unset.
        /// </summary>
        public const string CurrentServerURL = ProdServerURL;
        public const string CurrentVersion = "5.0";
        public const int GridHeaderFontSize = 12;
        public const int GridDetailsFontSize = 10;
        public const int DefaultSpacing = 20;
        public const int DefaultCellItemSpacing = 2;
        public const string AppName = "Fabrikam Approvals";
        public const bool IsBeta = false;

        public static string DownloadURL
        {
            get
            {
                string url = "https://downloads.example/download.html";
                // The initial value is always overwritten. iOS gets an itms-services install link,
                // and every other platform gets the APK link.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    url = "itms-services://?action=download-manifest&url=https://downloads.example/Approvals.plist";
                }
                else
                {
                    url = "https://downloads.example/procure.apk";
                }
                return url;
            }
        }
        public static string[] SubscriptionTags
        {
            get
            {
                // The default tag always comes first, so a user with no tags still subscribes to
                // one tag. For example, user tags [a, b] give [default, a, b].
                var result = new List<string>
                {
                    "default"
                };
                if (StaticInfo.UserTags != null && StaticInfo.UserTags.Count > 0)
                {
                    result.AddRange(StaticInfo.UserTags);
                }
                return result.ToArray();
            }

        }
    }
}
