// Stand-in for Mono.Android: the application, activities, contexts, intents and notifications of a phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Java.Lang
{
    public class Object { }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        internal string Path { get; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }

    public class Build : Java.Lang.Object
    {
        public class VERSION : Java.Lang.Object
        {
            /// <summary>
            /// Always API level 29 in this stub; on Android it is the level of the device running
            /// the app.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed screen values in this stub, density 2 and 720 by 1280 pixels, where Android
        /// reports the actual display.
        /// </summary>
        public float Density => 2f;
        public int WidthPixels => 720;
        public int HeightPixels => 1280;
    }

    public sealed class Log : Java.Lang.Object
    {
        /// <summary>
        /// Writes to standard error instead of logcat and returns 0, where Android returns the
        /// number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) { Console.Error.WriteLine($"D/{tag}: {msg}"); return 0; }
        public static int Error(string tag, string msg) { Console.Error.WriteLine($"E/{tag}: {msg}"); return 0; }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri FromFile(Java.IO.File file) => new FileUri("file://" + file.Path);

        sealed class FileUri : Uri
        {
            readonly string text;
            public FileUri(string text) { this.text = text; }
            public override string ToString() => text;
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 67108864, NewTask = 268435456 }

    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";

        /// <summary>
        /// Only the layout inflater and notification names give a service here; every other name
        /// gives null, where Android returns the matching system service.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
            => name == LayoutInflaterService ? new LayoutInflater.Inflater(this)
             : name == NotificationService ? Android.App.NotificationManager.Instance : null;

        public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        /// <summary>
        /// Launches nothing: the stub records a line in Phone.Messages, where Android starts the
        /// activity the intent names.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Android.App.Phone.Started(intent);
    }

    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        internal string Action;
        internal Type Component;
        internal Android.Net.Uri Data;
        internal string MimeType;
        internal Intent Target;
        internal string Title;
        internal ActivityFlags Flags;
        Bundle extras;

        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { Action = action; }

        public Bundle Extras => extras;

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value)
        {
            (extras ??= new Bundle()).Values[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras != null && extras.Values.TryGetValue(name, out var v) ? v : null;

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; MimeType = type; return this; }

        public static Intent CreateChooser(Intent target, string title)
            => new Intent("android.intent.action.CHOOSER") { Target = target, Title = title };
    }
}

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper { }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Logo { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        internal string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr javaReference, JniHandleOwnership transfer) { Context = this; }

        public static Context Context { get; private set; }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);
    }

    public class Activity : ContextThemeWrapper
    {
        // The window's content root, where content views are added.
        internal readonly Android.Widget.FrameLayout Decor;

        public Activity() { Decor = new Android.Widget.FrameLayout(this); }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnNewIntent(Intent intent) { }
        /// <summary>
        /// Only records a message, where Android's default finishes the activity.
        /// </summary>
        public virtual void OnBackPressed() => Phone.Show("(the app was closed by the back key)");
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public void AddContentView(View view, ViewGroup.LayoutParams @params) => Decor.AddView(view);

        internal void PerformCreate(Bundle bundle)
        {
            OnCreate(bundle);
            // Android calls these at separate lifecycle steps; here created, started and resumed
            // run back to back right after OnCreate.
            foreach (var callback in (Application.Context as Application)?.Callbacks.ToList() ?? new List<Application.IActivityLifecycleCallbacks>())
            {
                callback.OnActivityCreated(this, bundle);
                callback.OnActivityStarted(this);
                callback.OnActivityResumed(this);
            }
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    public class Service : ContextWrapper { }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824, UpdateCurrent = 134217728 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        internal string Id { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text, ChannelId;
        internal PendingIntent ContentIntent;
        internal bool AutoCancel;
        internal int Number;
    }

    public class PendingIntent : Java.Lang.Object
    {
        internal Intent Intent;
        /// <summary>
        /// Context, request code and flags are ignored, so each call gives a new PendingIntent;
        /// Android uses them to match and update existing ones.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { Intent = intent };
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        public static NotificationManager FromContext(Context context) => Instance;
        public void CreateNotificationChannel(NotificationChannel channel) { lock (Phone.Gate) Phone.Channels.Add(channel.Id); }
        public void Notify(int id, Notification notification)
        {
            lock (Phone.Gate)
                if (Phone.Channels.Contains(notification.ChannelId)) Phone.Notifications[id] = notification;
        }
    }

    // What the phone shows besides the app's window: notifications, toasts and other one-time messages.
    internal static class Phone
    {
        public static readonly object Gate = new object();
        public static readonly HashSet<string> Channels = new HashSet<string>();
        public static readonly SortedDictionary<int, Notification> Notifications = new SortedDictionary<int, Notification>();
        public static readonly List<string> Messages = new List<string>();

        public static void Show(string message) { lock (Gate) Messages.Add(message); }

        public static void Started(Intent intent)
        {
            var target = intent.Target ?? intent;
            Show($"open with another app ({intent.Title ?? target.Action}): {target.Data} type '{target.MimeType}'");
        }
    }
}

namespace Android.Support.V4.App
{
    using Android.App;

    public class NotificationCompat : Java.Lang.Object
    {
        public const int BadgeIconSmall = 1;

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetNumber(int number) { notification.Number = number; return this; }
            public Builder SetShowWhen(bool show) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetBadgeIconType(int icon) => this;
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetChannelId(string channelId) { notification.ChannelId = channelId; return this; }
            /// <summary>
            /// Returns the same Notification on each call, so setters called after Build change it;
            /// Android's builder makes a new one per Build.
            /// </summary>
            public Notification Build() => notification;
        }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// These report success and no resolvable error whatever the device, where the real calls
        /// check the installed Google Play services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE";
    }
}

namespace Android.Print { internal static class Namespace { } }
namespace Android.Speech { internal static class Namespace { } }
namespace Android.Graphics.Drawables { internal static class Namespace { } }
