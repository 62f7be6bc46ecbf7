// Stand-in for the Zebra Android device: starts the app as Android does (the [Application] class,
// then the launcher activity), runs DataWedge, and reads device events typed on standard input:
//   nfc <hex id>              an NFC card held to the reader
//   scan <data> [<type>]      a barcode scan through DataWedge (type such as CODE128, QRCODE)
//   network off | network on  the device loses or regains its network
//   quit                      the activity is destroyed and the device stops
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.Runtime;
using Device;
using Microsoft.Maui.Networking;
using Platform;

var appAssembly = typeof(belvitor.garrono.mobile.MauiProgram).Assembly;
var instrumentation = new Instrumentation();
var dataWedge = new DataWedge();

var applicationType = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
var activityType = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
var application = (Android.App.Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!;
var activity = (Activity)Activator.CreateInstance(activityType)!;
activity.Intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);

await OnUiThread(() =>
{
    instrumentation.CallApplicationOnCreate(application);
    instrumentation.CallActivityOnCreate(activity, null);
    instrumentation.CallActivityOnPostCreate(activity, null);
});
Console.WriteLine("Device ready. Commands: nfc <hex id> | scan <data> [<type>] | network off | network on | quit");

while (Console.ReadLine() is { } line)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault()?.ToLowerInvariant())
    {
        case null:
            break;
        case "nfc" when words.Length == 2 && TryHex(words[1], out var id):
            var tagIntent = new Intent(NfcAdapter.ActionTagDiscovered).AddCategory(Intent.CategoryDefault);
            tagIntent.PutExtra(NfcAdapter.ExtraTag, new Tag(id));
            await OnUiThread(() => instrumentation.CallActivityOnNewIntent(activity, tagIntent));
            break;
        case "scan" when words.Length is 2 or 3:
            var delivered = await OnUiThreadResult(() => dataWedge.Scan(activity.PackageName!, words[1], words.ElementAtOrDefault(2) ?? "CODE128"));
            if (!delivered) Console.WriteLine("DataWedge: no profile with broadcast intent output for this app; the scan goes nowhere");
            break;
        case "network" when words.Length == 2 && words[1] is "on" or "off":
            await OnUiThread(() => Essentials.Connectivity.SetNetworkAccess(words[1] == "on" ? NetworkAccess.Internet : NetworkAccess.None));
            break;
        case "quit":
            await OnUiThread(() => instrumentation.CallActivityOnDestroy(activity));
            return;
        default:
            Console.WriteLine("Commands: nfc <hex id> | scan <data> [<type>] | network off | network on | quit");
            break;
    }
}

// Standard input closed: keep the device running until it is stopped.
await Task.Delay(Timeout.Infinite);

static bool TryHex(string text, out byte[] bytes)
{
    try
    {
        bytes = Convert.FromHexString(text);
        return bytes.Length > 0;
    }
    catch (FormatException)
    {
        bytes = [];
        return false;
    }
}

static Task OnUiThread(Action action) => UiThread.Dispatcher.InvokeAsync(action);

static Task<T> OnUiThreadResult<T>(Func<T> action) => UiThread.Dispatcher.InvokeAsync(action);
