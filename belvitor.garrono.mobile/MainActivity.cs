using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.OS;
using Android.Util;
using belvitor.garrono.mobile.Shared.Features.Common.Services.Nfc;
using Microsoft.Extensions.DependencyInjection;
using Java.Lang;

namespace belvitor.garrono.mobile
{
	[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, Exported = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
	[IntentFilter(new[] { NfcAdapter.ActionTagDiscovered }, Categories = new[] { Intent.CategoryDefault })]
	public class MainActivity : MauiAppCompatActivity
	{
		private INfcService _nfcService;
		private belvitor.garrono.mobile.Platforms.Android.DWIntentReceiver _dwIntentReceiver;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			_nfcService = IPlatformApplication.Current.Services.GetRequiredService<INfcService>();

			// Handle any intent that started the activity
			HandleNfcIntent(Intent);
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
			if (intent?.Action == NfcAdapter.ActionTagDiscovered)
			{
				Tag tag;
				if ((int)Build.VERSION.SdkInt >= 33) // TIRAMISU
				{
					tag = intent.GetParcelableExtra("android.nfc.extra.TAG", Java.Lang.Class.FromType(typeof(Tag))) as Tag;
				}
				else
				{
#pragma warning disable CA1422
					tag = intent.GetParcelableExtra("android.nfc.extra.TAG") as Tag;
#pragma warning restore CA1422
				}
				if (tag != null)
				{
					string tagId = System.Convert.ToHexString(tag.GetId()!);
					_nfcService?.OnNewTagDiscovered(null, tagId);
				}
			}
		}

		private void CreateDefaultDataWedgeProfile()
		{
			Intent broadcastIntent = new Intent();
			broadcastIntent.SetAction("com.symbol.datawedge.api.ACTION");
			broadcastIntent.PutExtra("com.symbol.datawedge.api.CREATE_PROFILE", "belviTor-GARRONO-Profile");
			this.SendBroadcast(broadcastIntent);
			Log.Debug("MainActivity", "CreateDefaultDataWedgeProfile: Profile creation intent sent.");
		}

		private void ConfigureDataWedgeProfileApps()
		{
			// Configure profile:
			Bundle appDetails = new Bundle();
			appDetails.PutString("PACKAGE_NAME", PackageName);
			appDetails.PutStringArray("ACTIVITY_LIST", new string[] { "*" });

			// Configure intent output plugin parameters
			Bundle plParams = new Bundle();
			plParams.PutString("intent_output_enabled", "true");
			plParams.PutString("intent_action", "pl.syvibex.belvitor-garrono.mobile.DW");
			plParams.PutString("intent_category", Intent.CategoryDefault);
			plParams.PutString("intent_delivery", "2");

			// Configure intent output plugin
			Bundle pluginConfig = new Bundle();
			pluginConfig.PutString("PLUGIN_NAME", "INTENT");
			pluginConfig.PutString("RESET_CONFIG", "true");
			pluginConfig.PutBundle("PARAM_LIST", plParams);

			// Combine plugin configuration
			Bundle profileConfig = new Bundle();
			profileConfig.PutString("PROFILE_NAME", "belviTor-GARRONO-Profile");
			profileConfig.PutString("CONFIG_MODE", "UPDATE");
			profileConfig.PutBundle("PLUGIN_CONFIG", pluginConfig);
			profileConfig.PutParcelableArray("APP_LIST", new Bundle[] { appDetails });

			// Create configuration broadcast
			Intent i = new Intent();
			i.SetAction("com.symbol.datawedge.api.ACTION");
			i.PutExtra("com.symbol.datawedge.api.SET_CONFIG", profileConfig);
			this.SendBroadcast(i);
			Log.Debug("MainActivity", "ConfigureDataWedgeProfileApps: Profile apps configuration intent sent.");
		}

		private void RegisterDataWedgeReceiver()
		{
			_dwIntentReceiver = new belvitor.garrono.mobile.Platforms.Android.DWIntentReceiver();
			var filter = new IntentFilter();
			filter.AddCategory(Intent.CategoryDefault);
			filter.AddAction("pl.syvibex.belvitor-garrono.mobile.DW");
			filter.AddAction("com.zebra.sensors");

			if ((int)Build.VERSION.SdkInt >= 33) // Android 13+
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
			if (_dwIntentReceiver != null)
			{
				UnregisterReceiver(_dwIntentReceiver);
			}
		}
	}
}
