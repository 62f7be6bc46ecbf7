// Stand-in for Android's Android.Content types that the app calls: intents keep their values, and a
// broadcast reaches every receiver registered with a matching IntentFilter, on the UI thread.
using Android.OS;

namespace Android.Content
{
    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        private readonly HashSet<string> _categories = new();

        public Intent()
        {
        }

        public Intent(string? action) => Action = action;

        public string? Action { get; set; }

        public ICollection<string> Categories => _categories;

        /// <summary>
        /// Null until an extra is put, as on Android.
        /// </summary>
        public Bundle? Extras { get; private set; }

        public Intent SetAction(string? action)
        {
            Action = action;
            return this;
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, string? value)
        {
            (Extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, Bundle? value)
        {
            (Extras ??= new Bundle()).PutBundle(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable? value)
        {
            (Extras ??= new Bundle()).PutParcelable(name, value);
            return this;
        }

        public string? GetStringExtra(string name) => Extras?.GetString(name);

        public object? GetParcelableExtra(string name) => Extras?.Get(name) as IParcelable;

        public object? GetParcelableExtra(string name, Java.Lang.Class clazz)
        {
            var value = Extras?.Get(name);
            return value != null && clazz.Type.IsInstanceOfType(value) ? value : null;
        }
    }

    public class IntentFilter
    {
        private readonly List<string> _actions = new();
        private readonly List<string> _categories = new();

        public IntentFilter()
        {
        }

        public IntentFilter(string action) => _actions.Add(action);

        public void AddAction(string action) => _actions.Add(action);

        public void AddCategory(string category) => _categories.Add(category);

        /// <summary>
        /// As on Android: the action must be one of the filter's, and every category of the intent
        /// must be one of the filter's.
        /// </summary>
        public bool Matches(Intent intent)
            => intent.Action != null && _actions.Contains(intent.Action) && intent.Categories.All(_categories.Contains);
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context? context, Intent? intent);
    }

    [Flags]
    public enum ReceiverFlags
    {
        Exported = 2,
        NotExported = 4,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public abstract class Context
    {
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> Receivers = new();

        /// <summary>
        /// The name of the assembly that holds the running Application's class, or null before one
        /// is created; Android gives the package name from the app's manifest instead.
        /// </summary>
        public virtual string? PackageName => Android.App.Application.Context?.GetType().Assembly.GetName().Name;

        public Intent? RegisterReceiver(BroadcastReceiver? receiver, IntentFilter? filter)
            => RegisterReceiver(receiver, filter, ReceiverFlags.NotExported);

        /// <summary>
        /// The flags are ignored here, so the receiver gets every matching broadcast sent through
        /// this class; on Android they decide whether broadcasts from other apps may reach it.
        /// </summary>
        public Intent? RegisterReceiver(BroadcastReceiver? receiver, IntentFilter? filter, ReceiverFlags flags)
        {
            ArgumentNullException.ThrowIfNull(receiver);
            ArgumentNullException.ThrowIfNull(filter);
            lock (Receivers)
            {
                Receivers.Add((receiver, filter, this));
            }
            // Always null, as no sticky broadcasts are kept here; Android returns a matching
            // sticky intent, if there is one.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver? receiver)
        {
            lock (Receivers)
            {
                if (Receivers.RemoveAll(r => ReferenceEquals(r.Receiver, receiver)) == 0)
                {
                    throw new ArgumentException("Receiver not registered");
                }
            }
        }

        /// <summary>
        /// Returns at once; each matching receiver gets the intent later on the UI thread.
        /// </summary>
        public void SendBroadcast(Intent? intent)
        {
            ArgumentNullException.ThrowIfNull(intent);
            List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> matching;
            lock (Receivers)
            {
                matching = Receivers.Where(r => r.Filter.Matches(intent)).ToList();
            }
            foreach (var (receiver, _, context) in matching)
            {
                global::Platform.UiThread.Post(() => receiver.OnReceive(context, intent));
            }
        }
    }
}
