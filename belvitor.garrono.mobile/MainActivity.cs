/*
 * Hosts the MAUI app on Android and routes two hardware inputs into app services: NFC tag intents
 * and barcode scan broadcasts. OnCreate resolves the INfcService singleton, handles the launching
 * intent, then sends one broadcast that creates the scanner profile and a second that configures
 * it to emit scans as ScanAction broadcasts. OnNewIntent handles tags that arrive while the
 * activity is running. OnPostCreate registers a DWIntentReceiver for those broadcasts, and
 * OnDestroy unregisters it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.OS;
using Android.Util;
using belvitor.garrono.mobile.Shared.Features.Common.Constants;
using belvitor.garrono.mobile.Shared.Features.Common.Services.Nfc;
using Microsoft.Extensions.DependencyInjection;
using Java.Lang;

namespace belvitor.garrono.mobile
{
	/// <summary>
	/// SingleTask mode together with the tag-discovered filter means a tag read while the app is
	/// open is delivered to OnNewIntent on this same instance. The listed configuration changes do
	/// not recreate the activity.
	/// </summary>
	[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, Exported = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
	[IntentFilter(new[] { NfcAdapter.ActionTagDiscovered }, Categories = new[] { Intent.CategoryDefault })]
	public class MainActivity : MauiAppCompatActivity
	{
		// Set in OnCreate from the app's service container, so it is the same singleton that pages
		// subscribe to.
		private INfcService _nfcService;
		// Stays null until OnPostCreate runs, which is why OnDestroy checks it before
		// unregistering.
		private Platforms.Android.DWIntentReceiver _dwIntentReceiver;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// This must run before HandleNfcIntent, which calls the service through a
			// null-conditional and would silently drop the tag if the service were still null.
			_nfcService = IPlatformApplication.Current.Services.GetRequiredService<INfcService>();

			// Handle any intent that started the activity
			HandleNfcIntent(Intent);
			// The profile is created first so that the UPDATE broadcast that follows names a
			// profile that has already been requested.
			CreateDefaultDataWedgeProfile();
			ConfigureDataWedgeProfileApps();
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			RegisterDataWedgeReceiver();
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			HandleNfcIntent(intent);
		}

		private void HandleNfcIntent(Intent intent)
		{
			// A null intent, or any action other than tag discovery, is ignored.
			if (intent?.Action == NfcAdapter.ActionTagDiscovered)
			{
				Tag tag;
				// Android 13 and later use the typed GetParcelableExtra overload. Older versions
				// fall back to the untyped one, whose deprecation warning is suppressed.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
				{
					tag = intent.GetParcelableExtra(NfcAdapter.ExtraTag, Java.Lang.Class.FromType(typeof(Tag))) as Tag;
				}
				else
				{
#pragma warning disable CA1422
					tag = intent.GetParcelableExtra(NfcAdapter.ExtraTag) as Tag;
#pragma warning restore CA1422
				}
				if (tag != null)
				{
					// The tag ID bytes become uppercase hex with no separators. For example, the
					// bytes 0x04, 0xA2 and 0x1F give "04A21F".
					string tagId = System.Convert.ToHexString(tag.GetId()!);
					// The sender is passed as null. Subscribers receive only the hex ID.
					_nfcService?.OnNewTagDiscovered(null, tagId);
				}
			}
		}

		private void CreateDefaultDataWedgeProfile()
		{
			Intent broadcastIntent = new Intent();
			broadcastIntent.SetAction(DataWedge.Action);
			broadcastIntent.PutExtra(DataWedge.CreateProfileExtra, DataWedge.DefaultMesProfileName);
			this.SendBroadcast(broadcastIntent);
			Log.Debug("MainActivity", "CreateDefaultDataWedgeProfile: Profile creation intent sent.");
		}

		private void ConfigureDataWedgeProfileApps()
		{
			// Configure profile:
			Bundle appDetails = new Bundle();
			appDetails.PutString(DataWedge.PackageName, PackageName);
			// The wildcard binds every activity in this package to the profile.
			appDetails.PutStringArray(DataWedge.ActivityList, new string[] { "*" });

			// Configure intent output plugin parameters
			Bundle plParams = new Bundle();
			// These intent output settings make each scan arrive as a broadcast with ScanAction
			// and the default category, which is what RegisterDataWedgeReceiver filters on.
			plParams.PutString(DataWedge.IntentOutput, "true");
			plParams.PutString(DataWedge.IntentAction, DataWedge.ScanAction);
			plParams.PutString(DataWedge.IntentCategory, Intent.CategoryDefault);
			plParams.PutString(DataWedge.IntentDelivery, DataWedge.Delivery_Broadcast);

			// Configure intent output plugin
			Bundle pluginConfig = new Bundle();
			pluginConfig.PutString(DataWedge.PluginName, "INTENT");
			pluginConfig.PutString(DataWedge.ResetConfig, "true");
			pluginConfig.PutBundle(DataWedge.ParamList, plParams);

			// Combine plugin configuration
			Bundle profileConfig = new Bundle();
			profileConfig.PutString(DataWedge.ProfileName, DataWedge.DefaultMesProfileName);
			profileConfig.PutString(DataWedge.ConfigMode, "UPDATE");
			profileConfig.PutBundle(DataWedge.PluginConfig, pluginConfig);
			// The app list ties the profile to this package, so the profile applies while this app
			// is in use.
			profileConfig.PutParcelableArray(DataWedge.AppList, new Bundle[] { appDetails });

			// Create configuration broadcast
			Intent i = new Intent();
			i.SetAction(DataWedge.Action);
			i.PutExtra(DataWedge.SetConfigExtra, profileConfig);
			this.SendBroadcast(i);
			Log.Debug("MainActivity", "ConfigureDataWedgeProfileApps: Profile apps configuration intent sent.");
		}

		private void RegisterDataWedgeReceiver()
		{
			_dwIntentReceiver = new Platforms.Android.DWIntentReceiver();
			var filter = new IntentFilter();
			filter.AddCategory(Intent.CategoryDefault);
			// ScanAction and the default category match the output configured in
			// ConfigureDataWedgeProfileApps.
			filter.AddAction(DataWedge.ScanAction);
			filter.AddAction(DataWedge.ZebraSensors);

			// Android 13 and later require an explicit export flag for runtime-registered
			// receivers. Exported lets broadcasts from the scanner service in another app reach
			// this receiver.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu) // Android 13+
			{
				RegisterReceiver(_dwIntentReceiver, filter, ReceiverFlags.Exported);
			}
			else
			{
				RegisterReceiver(_dwIntentReceiver, filter);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The check guards against the case where OnPostCreate never registered a receiver.
			if (_dwIntentReceiver != null)
			{
				UnregisterReceiver(_dwIntentReceiver);
			}
		}
	}
}
