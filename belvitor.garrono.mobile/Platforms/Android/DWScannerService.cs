using belvitor.garrono.mobile.Shared.Features.DataWedge.Models;
using belvitor.garrono.mobile.Shared.Features.DataWedge.Services;
using Microsoft.AspNetCore.Components;


namespace belvitor.garrono.mobile.Platforms.Android
{
	/// <summary>
	/// Relays scans to one subscriber at a time. Subscribe replaces any earlier callback,
	/// Unsubscribe clears it, and OnNewScan does nothing while no callback is set.
	/// </summary>
	public class DWScannerService : IDWScanner
	{
		private EventCallback<ScannerObject> OnNewScanCallback = new();
		public void OnNewScan(ScannerObject scannerObject)
		{
			if (OnNewScanCallback.HasDelegate)
			{
				// The returned task is not awaited, so OnNewScan returns before the subscriber's
				// handler completes.
				OnNewScanCallback.InvokeAsync(scannerObject);
			}
		}

		public void Subscribe(EventCallback<ScannerObject> callback)
		{
			OnNewScanCallback = callback;
		}

		public void Unsubscribe()
		{
			OnNewScanCallback = EventCallback<ScannerObject>.Empty;
		}
	}
}
