using Android.App;
using Android.Content;
using Java.Lang;

namespace belvitor.garrono.mobile.Platforms.Android
{
	[BroadcastReceiver(Exported = true, Enabled = true)]
	[IntentFilter(["pl.syvibex.belvitor-garrono.mobile.DW"])]
	public class DWIntentReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context? context, Intent? intent)
		{
			if (context == null || intent?.Extras == null)
			{
				return;
			}

			var scanner = IPlatformApplication.Current.Services.GetRequiredService<Shared.Features.DataWedge.Services.IDWScanner>();

			var type = intent.GetStringExtra("com.symbol.datawedge.label_type") ?? string.Empty;
			var data = intent.GetStringExtra("com.symbol.datawedge.data_string")?.ToLower() ?? string.Empty;

			var scannerObject = new Shared.Features.DataWedge.Models.ScannerObject(type, data);
			scanner.OnNewScan(scannerObject);
		}
	}
}
