/*
 * Application subclass that registers itself for activity lifecycle callbacks when it is created
 * and unregisters itself on terminate. Every callback body is empty, so the registration changes
 * no behavior.
 */
using System;
using Android.App;
using Android.Runtime;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Procure.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// The Xamarin Android runtime calls this handle constructor to wrap the Java-side
        /// application object, so removing it breaks startup.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          :base(handle, transer) {
        }


        public override void OnCreate() {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate() {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }


        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState) {
        }


        public void OnActivityDestroyed(Activity activity) {
        }

        public void OnActivityPaused(Activity activity) {
        }

        public void OnActivityResumed(Activity activity) {
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState) {
        }

        public void OnActivityStarted(Activity activity) {
        }

        public void OnActivityStopped(Activity activity) {
        }
    }
}
