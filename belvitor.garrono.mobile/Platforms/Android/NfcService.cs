using belvitor.garrono.mobile.Shared.Features.Common.Services.Nfc;
using Microsoft.AspNetCore.Components;

namespace belvitor.garrono.mobile.Platforms.Android
{
	/// <summary>
	/// Holds at most one callback for NFC tag IDs. Subscribe overwrites the previous callback,
	/// Unsubscribe empties it, and a discovered tag is passed on only when a callback is present.
	/// </summary>
	public class NfcService : INfcService
	{
		private EventCallback<string> OnNewTagScanned = new();

		public void Subscribe(EventCallback<string> callback)
		{
			OnNewTagScanned = callback;
		}

		public void Unsubscribe()
		{
			OnNewTagScanned = EventCallback<string>.Empty;
		}

		public void OnNewTagDiscovered(object sender, string tagId)
		{
			if (OnNewTagScanned.HasDelegate)
			{
				// The task is not awaited, so the activity's intent handling returns immediately.
				OnNewTagScanned.InvokeAsync(tagId);
			}
		}
	}
}
