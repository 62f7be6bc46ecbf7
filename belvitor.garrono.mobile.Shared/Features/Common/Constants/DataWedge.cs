/*
 * Names used to drive the Zebra DataWedge scanning service through Android intents: the command
 * action and its extras, keys in profile configuration bundles, this app's own scan intent action,
 * and the keys that carry scan results.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.Constants;

public static class DataWedge
{
    public const string DefaultMesProfileName = "belviTor-GARRONO-Profile";
    /// <summary>
    /// Every DataWedge command is sent as an intent with this action; one of the following extras
    /// picks the command.
    /// </summary>
    public const string Action = "com.symbol.datawedge.api.ACTION";
    public const string CreateProfileExtra = "com.symbol.datawedge.api.CREATE_PROFILE";
    public const string SendResultExtra = "SEND_RESULT";
    public const string SetConfigExtra = "com.symbol.datawedge.api.SET_CONFIG";
    public const string CommandIdentifierExtra = "COMMAND_IDENTIFIER";
    public const string SetDefaultProfileExtra = "com.symbol.datawedge.api.SET_DEFAULT_PROFILE";
    /// <summary>
    /// Keys inside a profile configuration bundle sent with SetConfigExtra.
    /// </summary>
    public const string ProfileName = "PROFILE_NAME";
    public const string ActivityList = "ACTIVITY_LIST";
    public const string AppList = "APP_LIST";
    public const string ConfigMode = "CONFIG_MODE";
    public const string PackageName = "PACKAGE_NAME";
    public const string ParamList = "PARAM_LIST";
    public const string PluginConfig = "PLUGIN_CONFIG";
    public const string PluginName = "PLUGIN_NAME";
    public const string ResetConfig = "RESET_CONFIG";

    // Our App's Constants
    public const string ScanAction = "pl.syvibex.belvitor-garrono.mobile.DW";
    
    public const string ZebraSensors = "com.zebra.sensors";

    /// <summary>
    /// Keys read from a received scan intent: the barcode symbology and the decoded text.
    /// </summary>
    public const string ScanLabelType = "com.symbol.datawedge.label_type";
    public const string ScanDataKey = "com.symbol.datawedge.data_string";
    /// <summary>
    /// Intent output plugin parameters, which route scans back to the app as intents.
    /// </summary>
    public const string IntentOutput = "intent_output_enabled";
    public const string IntentAction = "intent_action";
    public const string IntentCategory = "intent_category";
    public const string IntentDelivery = "intent_delivery";
    /// <summary>
    /// Broadcast delivery is given as the string "2", not an integer.
    /// </summary>
    public const string Delivery_Broadcast = "2";
}
