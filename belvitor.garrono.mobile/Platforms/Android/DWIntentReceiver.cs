/*
 * Receives scan broadcasts, turns each one's label type and data into a ScannerObject, and hands
 * it to the IDWScanner singleton, which forwards it to the current subscriber.
 */
using Android.App;
using Android.Content;
using Java.Lang;
using belvitor.garrono.mobile.Shared.Features.Common.Constants;

namespace belvitor.garrono.mobile.Platforms.Android
{
	[BroadcastReceiver(Exported = true, Enabled = true)]
	[IntentFilter([DataWedge.ScanAction])]
	public class DWIntentReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context? context, Intent? intent)
		{
			// Broadcasts without a context or without extras are dropped before any service is
			// resolved.
			if (context == null || intent?.Extras == null)
			{
				return;
			}

			var scanner = IPlatformApplication.Current.Services.GetRequiredService<Shared.Features.DataWedge.Services.IDWScanner>();

			var type = intent.GetStringExtra(DataWedge.ScanLabelType) ?? string.Empty;
			// Scan data is lowercased. For example, "AB12" is forwarded as "ab12". A missing value
			// becomes an empty string, as does a missing label type.
			var data = intent.GetStringExtra(DataWedge.ScanDataKey)?.ToLower() ?? string.Empty;

			var scannerObject = new Shared.Features.DataWedge.Models.ScannerObject(type, data);
			scanner.OnNewScan(scannerObject);
		}
	}
}
