// Stand-in for Android's Android.OS types that the app calls: Bundle keeps its values, Build.VERSION
// reports a current device.
namespace Android.OS
{
    public interface IParcelable
    {
    }

    public class Bundle : IParcelable
    {
        private readonly Dictionary<string, object?> _values = new();

        public ICollection<string> KeySet() => _values.Keys;

        public object? Get(string key) => _values.GetValueOrDefault(key);

        public void PutString(string key, string? value) => _values[key] = value;

        public string? GetString(string key) => Get(key) as string;

        public void PutStringArray(string key, string[]? value) => _values[key] = value;

        public void PutBundle(string key, Bundle? value) => _values[key] = value;

        public Bundle? GetBundle(string key) => Get(key) as Bundle;

        public void PutParcelable(string key, IParcelable? value) => _values[key] = value;

        public void PutParcelableArray(string key, IParcelable[]? value) => _values[key] = value;

        public IParcelable[]? GetParcelableArray(string key) => Get(key) as IParcelable[];
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 34 here; on Android it reports the level of the device the app
            /// runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }
}
