// Stand-in for Zebra's DataWedge service on the device: keeps the profiles that apps create and
// configure through the DataWedge API broadcast, and turns each scan into the broadcast that the
// profile's intent output asks for.
using Android.Content;
using Android.OS;

namespace Device;

public sealed class DataWedge : Context
{
    public const string ApiAction = "com.symbol.datawedge.api.ACTION";
    public const string LabelTypeExtra = "com.symbol.datawedge.label_type";
    public const string DataStringExtra = "com.symbol.datawedge.data_string";
    private const string BroadcastDelivery = "2";

    private readonly Dictionary<string, Profile> _profiles = new();
    private readonly Receiver _receiver;

    public DataWedge()
    {
        _receiver = new Receiver(this);
        RegisterReceiver(_receiver, new IntentFilter(ApiAction));
    }

    public sealed class Profile
    {
        public Dictionary<string, string?> IntentOutput { get; } = new();
        public List<string> Packages { get; } = new();
    }

    public IReadOnlyDictionary<string, Profile> Profiles => _profiles;

    /// <summary>
    /// Broadcasts the scan as the intent output of the profile associated with the package asks,
    /// and returns false when no such profile has broadcast output enabled.
    /// </summary>
    public bool Scan(string packageName, string data, string labelType = "CODE128")
    {
        // Profiles match by package name alone, ignoring the activity list; DataWedge also falls
        // back to its default Profile0 for unassociated apps, where this stub reports no delivery.
        var profile = _profiles.Values.FirstOrDefault(p => p.Packages.Contains(packageName));
        if (profile is null
            || profile.IntentOutput.GetValueOrDefault("intent_output_enabled") != "true"
            || profile.IntentOutput.GetValueOrDefault("intent_delivery") != BroadcastDelivery
            || profile.IntentOutput.GetValueOrDefault("intent_action") is not { } action)
        {
            return false;
        }

        var intent = new Intent(action);
        if (profile.IntentOutput.GetValueOrDefault("intent_category") is { } category)
        {
            intent.AddCategory(category);
        }
        // Only label type and data string are sent; DataWedge also adds extras such as the scan
        // source and raw decode data.
        intent.PutExtra(LabelTypeExtra, "LABEL-TYPE-" + labelType.ToUpperInvariant());
        intent.PutExtra(DataStringExtra, data);
        SendBroadcast(intent);
        return true;
    }

    private void OnApiIntent(Intent intent)
    {
        // No result intent is ever sent back, even when SEND_RESULT is requested, unlike
        // DataWedge.
        if (intent.GetStringExtra("com.symbol.datawedge.api.CREATE_PROFILE") is { } name)
        {
            _profiles.TryAdd(name, new Profile());
        }

        if (intent.Extras?.GetBundle("com.symbol.datawedge.api.SET_CONFIG") is { } config
            && config.GetString("PROFILE_NAME") is { } profileName)
        {
            var mode = config.GetString("CONFIG_MODE");
            if (!_profiles.TryGetValue(profileName, out var profile))
            {
                if (mode == "UPDATE")
                {
                    Console.WriteLine($"DataWedge: no profile {profileName} to update");
                    return;
                }
                _profiles[profileName] = profile = new Profile();
            }

            if (config.GetBundle("PLUGIN_CONFIG") is { } plugin && plugin.GetString("PLUGIN_NAME") == "INTENT")
            {
                if (plugin.GetString("RESET_CONFIG") == "true") profile.IntentOutput.Clear();
                if (plugin.GetBundle("PARAM_LIST") is { } parameters)
                {
                    foreach (var key in parameters.KeySet()) profile.IntentOutput[key] = parameters.GetString(key);
                }
            }

            foreach (var app in config.GetParcelableArray("APP_LIST")?.OfType<Bundle>() ?? [])
            {
                if (app.GetString("PACKAGE_NAME") is { } package && !profile.Packages.Contains(package))
                {
                    profile.Packages.Add(package);
                }
            }
        }
    }

    private sealed class Receiver(DataWedge dataWedge) : BroadcastReceiver
    {
        public override void OnReceive(Context? context, Intent? intent)
        {
            if (intent != null) dataWedge.OnApiIntent(intent);
        }
    }
}
