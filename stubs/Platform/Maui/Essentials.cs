// Stand-in for what Android gives MAUI Essentials before any app code runs: the Preferences store
// (here a JSON file in a data folder) and the Connectivity state. MAUI keeps their setters internal,
// so they are installed by reflection.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Platform;

public static class Essentials
{
    /// <summary>
    /// The data folder: the BELVITOR_DATA_DIR environment variable, else a folder under the user's
    /// local application data.
    /// </summary>
    public static string DataDirectory =>
        Environment.GetEnvironmentVariable("BELVITOR_DATA_DIR") is { Length: > 0 } dir
            ? dir
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "belvitor.garrono.mobile");

    public static DeviceConnectivity Connectivity { get; } = new();

    public static void Install()
    {
        Directory.CreateDirectory(DataDirectory);
        SetInternal(typeof(Preferences), "SetDefault", new JsonPreferences(Path.Combine(DataDirectory, "preferences.json")));
        SetInternal(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", Connectivity);
    }

    private static void SetInternal(Type type, string method, object implementation)
        => type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);
}

/// <summary>
/// Preferences kept in one JSON file, one object per shared name ("" for the default one).
/// </summary>
public sealed class JsonPreferences(string path) : IPreferences
{
    private readonly object _lock = new();

    public bool ContainsKey(string key, string? sharedName = null)
        => Read(store => Section(store, sharedName)?.ContainsKey(key) == true);

    public void Remove(string key, string? sharedName = null)
        => Write(store => Section(store, sharedName)?.Remove(key));

    public void Clear(string? sharedName = null)
        => Write(store => store.Remove(sharedName ?? string.Empty));

    public void Set<T>(string key, T value, string? sharedName = null)
        => Write(store =>
        {
            var section = Section(store, sharedName) ?? (JsonObject)(store[sharedName ?? string.Empty] = new JsonObject());
            section[key] = JsonSerializer.SerializeToNode(value);
        });

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
        => Read(store => Section(store, sharedName)?[key] is { } node ? node.Deserialize<T>()! : defaultValue);

    private static JsonObject? Section(JsonObject store, string? sharedName)
        => store[sharedName ?? string.Empty] as JsonObject;

    private TResult Read<TResult>(Func<JsonObject, TResult> read)
    {
        lock (_lock)
        {
            return read(Load());
        }
    }

    private void Write(Action<JsonObject> change)
    {
        lock (_lock)
        {
            var store = Load();
            change(store);
            File.WriteAllText(path, store.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    private JsonObject Load()
        => File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject();
}

/// <summary>
/// The device's network state; the device stand-in switches it and the change is announced.
/// </summary>
public sealed class DeviceConnectivity : IConnectivity
{
    public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

    public IEnumerable<ConnectionProfile> ConnectionProfiles
        => NetworkAccess == NetworkAccess.Internet ? [ConnectionProfile.WiFi] : [];

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    public void SetNetworkAccess(NetworkAccess access)
    {
        if (access == NetworkAccess) return;
        NetworkAccess = access;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
    }
}
