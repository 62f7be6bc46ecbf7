// Stand-in for the small Android and Java types that the app calls: NFC tags, logging, activity
// settings and the JNI handle marker of the Application constructor.
namespace Android.Nfc
{
    public static class NfcAdapter
    {
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ExtraTag = "android.nfc.extra.TAG";
    }

    public sealed class Tag : Android.OS.IParcelable
    {
        private readonly byte[] _id;

        /// <summary>
        /// Android builds tags itself; here the device stand-in builds one from the card's id bytes.
        /// </summary>
        public Tag(byte[] id) => _id = id;

        public byte[]? GetId() => (byte[])_id.Clone();
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string message)
        {
            Console.WriteLine($"D/{tag}: {message}");
            return 0;
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }
}

namespace Java.Lang
{
    public sealed class Class
    {
        private Class(Type type) => Type = type;

        public Type Type { get; }

        public static Class FromType(Type type) => new(type);
    }
}
