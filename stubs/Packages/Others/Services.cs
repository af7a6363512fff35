// Stand-ins for the phone-side services the app uses: Microsoft.AppCenter (accepts and prints errors), Xamarin.Essentials
// (device info, connectivity, launcher), Plugin.Media (camera and gallery hand back a picture), SatelliteMenu,
// AndroidHUD toasts, Firebase messaging, Azure notification hubs and AsNum.XFControls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Microsoft.AppCenter
{
    public class AppCenter
    {
        /// <summary>
        /// Does nothing here, unlike App Center, which starts the SDK and its services with this
        /// secret.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog { }

    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            // Prints the error to standard error only; the properties and attachments are ignored
            // and nothing is sent to App Center.
            Console.Error.WriteLine("AppCenter error: " + exception);
        }
    }
}

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }
    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        internal ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles) { NetworkAccess = access; ConnectionProfiles = profiles; }
        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void Change(bool online)
            => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(online ? NetworkAccess.Internet : NetworkAccess.None,
                online ? new[] { ConnectionProfile.WiFi } : new ConnectionProfile[0]));
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;
        internal DeviceIdiom(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public readonly struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        internal static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.name == b.name;
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => a.name != b.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && p == this;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed values here, unlike Xamarin.Essentials, which reads the idiom, maker, name,
        /// version and platform from the device.
        /// </summary>
        public static DeviceIdiom Idiom => new DeviceIdiom("Phone");
        public static string Manufacturer => "Stand-in";
        public static string Name => "AndroidHost";
        public static string VersionString => "10";
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            // Opens nothing; the URI is only shown, and the result is true for any URI.
            Phone.Show("open in the browser: " + uri);
            return Task.FromResult(true);
        }
    }

    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }
        public static void Init(Activity activity, Bundle bundle) { CurrentActivity = activity; }
        /// <summary>
        /// Empty here, whereas Xamarin.Essentials uses it to finish permission requests that are
        /// waiting for the user's answer.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile : IDisposable
    {
        internal MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();

        // The camera takes, and the gallery holds, a small picture.
        sealed class Media : IMedia
        {
            static readonly byte[] Picture = Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            int count;

            public Task<bool> Initialize() => Task.FromResult(true);
            public bool IsCameraAvailable => true;
            public bool IsPickPhotoSupported => true;

            /// <summary>
            /// The options are ignored and no camera or gallery is opened: each call writes the
            /// same fixed bytes to a file under MyDocuments and returns that path.
            /// </summary>
            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default)
                => Task.FromResult(Save("Pictures", $"IMG_{++count:0000}.png"));

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
                => Task.FromResult(Save(Path.Combine("Camera", options.Directory ?? ""), options.Name ?? $"IMG_{++count:0000}.jpg"));

            static MediaFile Save(string folder, string name)
            {
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), folder);
                Directory.CreateDirectory(dir);
                var path = Path.Combine(dir, name);
                File.WriteAllBytes(path, Picture);
                return new MediaFile(path);
            }
        }
    }
}

namespace SatelliteMenu
{
    public class SatelliteMenuButtonItem
    {
        public SatelliteMenuButtonItem(int tag, int imgResourceId) { Tag = tag; ImageResourceId = imgResourceId; }
        public int Tag { get; }
        internal int ImageResourceId { get; }
    }

    public class SatelliteMenuItemEventArgs : EventArgs
    {
        internal SatelliteMenuItemEventArgs(SatelliteMenuButtonItem item) { MenuItem = item; }
        public SatelliteMenuButtonItem MenuItem { get; }
    }

    public class SatelliteMenuButton : Android.Widget.FrameLayout
    {
        internal readonly List<SatelliteMenuButtonItem> Items = new List<SatelliteMenuButtonItem>();

        public SatelliteMenuButton(Context context) : base(context) { }

        public event EventHandler<SatelliteMenuItemEventArgs> MenuItemClick;

        public void AddItems(SatelliteMenuButtonItem[] items) => Items.AddRange(items);
        /// <summary>
        /// Empty here; the menu is never opened or closed because nothing is drawn.
        /// </summary>
        public void Close() { }

        internal void Click(SatelliteMenuButtonItem item) => MenuItemClick?.Invoke(this, new SatelliteMenuItemEventArgs(item));
    }
}

namespace AndroidHUD
{
    public enum MaskType { None = 1, Clear, Black }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        public void ShowToast(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null,
            bool centered = true, Action clickCallback = null, Action cancelCallback = null)
            => Phone.Show("toast: " + status);
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public class Notification : Java.Lang.Object
        {
            public string Title { get; internal set; }
            public string Body { get; internal set; }
            public string Sound { get; internal set; }
            public string Tag { get; internal set; }
        }

        internal Notification Part;
        public IDictionary<string, string> Data { get; internal set; } = new Dictionary<string, string>();
        public Notification GetNotification() => Part;
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}

namespace WindowsAzure.Messaging
{
    public abstract class Registration : Java.Lang.Object
    {
        public string PNSHandle { get; internal set; }
    }

    public class NativeRegistration : Registration { }

    public class TemplateRegistration : Registration { }

    // A notification hub that registers the device's push token under its tags.
    public class NotificationHub : Java.Lang.Object
    {
        readonly string hubName;

        /// <summary>
        /// The connection string and context are ignored; no call is made to Azure.
        /// </summary>
        public NotificationHub(string notificationHubPath, string connectionString, Context context) { hubName = notificationHubPath; }

        public NativeRegistration Register(string pnsHandle, params string[] tags)
        {
            if (string.IsNullOrEmpty(pnsHandle)) throw new ArgumentException("The device has no push token yet.");
            Phone.Show($"notification hub {hubName}: registered {pnsHandle} ({string.Join(", ", tags)})");
            return new NativeRegistration { PNSHandle = pnsHandle };
        }

        public TemplateRegistration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
            => new TemplateRegistration { PNSHandle = pnsHandle };
    }
}

namespace AsNum.XFControls
{
    // Imported by the app; nothing of it is used.
    internal static class Namespace { }
}
