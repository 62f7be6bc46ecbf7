// Stand-in for Android's Android.App types that the app calls: the Application and Activity
// lifecycles, which Instrumentation drives as Android's system process does.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public string[]? Categories { get; set; }
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = this;
        }

        /// <summary>
        /// The running application, set when Android creates it.
        /// </summary>
        public static Context? Context { get; private set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        /// <summary>
        /// The intent that started the activity.
        /// </summary>
        public Intent? Intent { get; set; }

        protected internal virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        protected internal virtual void OnPostCreate(Bundle? savedInstanceState)
        {
        }

        protected internal virtual void OnNewIntent(Intent? intent)
        {
        }

        protected internal virtual void OnDestroy()
        {
        }
    }

    /// <summary>
    /// Calls the lifecycle methods, as Android's system process does for a running app.
    /// </summary>
    public class Instrumentation
    {
        public void CallApplicationOnCreate(Application app) => app.OnCreate();

        public void CallActivityOnCreate(Activity activity, Bundle? icicle) => activity.OnCreate(icicle);

        public void CallActivityOnPostCreate(Activity activity, Bundle? icicle) => activity.OnPostCreate(icicle);

        public void CallActivityOnNewIntent(Activity activity, Intent? intent) => activity.OnNewIntent(intent);

        public void CallActivityOnDestroy(Activity activity) => activity.OnDestroy();
    }
}
