/*
 * Builds the MAUI app. It sets up Sentry error reporting and fonts, merges the embedded
 * appsettings.json into configuration, and registers the app's services. INfcService and
 * IDWScanner are singletons, so MainActivity and DWIntentReceiver resolve the same instances that
 * Blazor pages subscribe to. The authentication provider is scoped, and its interface alias
 * resolves to that same scoped instance.
 */
using Blazored.Toast;
using belvitor.garrono.mobile.Features.Auth;
using belvitor.garrono.mobile.Features.Common.Http;
using belvitor.garrono.mobile.Features.Printing;
using belvitor.garrono.mobile.Platforms.Android;
using belvitor.garrono.mobile.Shared.Features.Account;
using belvitor.garrono.mobile.Shared.Features.Common;
using belvitor.garrono.mobile.Shared.Features.Common.Services.Nfc;
using belvitor.garrono.mobile.Shared.Features.DataWedge.Services;
using belvitor.garrono.mobile.Shared.Features.Printing;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Hosting;
using MudBlazor;
using MudBlazor.Services;
using Sentry.Maui;
using System.Reflection;

namespace belvitor.garrono.mobile
{
	public static class MauiProgram
	{
		public static MauiApp CreateMauiApp()
		{
			var builder = MauiApp.CreateBuilder(true);
			builder.UseMauiApp<App>().UseSentry(options =>
			{
				options.Dsn = "https://examplePublicKey@o0.ingest.sentry.io/0";
				options.Debug = true;
				// A rate of 0.2 samples about one transaction in five for tracing.
				options.TracesSampleRate = 0.2;
			})
				.ConfigureFonts(fonts =>
				{
					fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				});

			var assembly = Assembly.GetExecutingAssembly();
			// The resource name must match the embedded file's manifest name exactly. The stream
			// is disposed when CreateMauiApp returns, after Build has read it.
			using var stream = assembly.GetManifestResourceStream("appsettings.json");
			var config = new ConfigurationBuilder().AddJsonStream(stream).Build();
			builder.Configuration.AddConfiguration(config);

			builder.Services.AddMudServices();
			builder.Services.AddLocalization();
			builder.Services.AddAuthorizationCore();
			builder.Services.AddHttpClient("belviTor.API", client =>
			{
				// The lambda runs each time the named client is created, so a missing BaseUrl key
				// makes new Uri throw at that point, not at startup.
				client.BaseAddress = new Uri(config["belviTor.API:BaseUrl"]);
			});
			builder.Services.AddBlazoredToast();
			builder.Services.AddScoped<AuthenticationStateProvider, CustomAuthenticationStateProvider>();
			// The cast reuses the scoped AuthenticationStateProvider instance, so both
			// registrations share the same state within a scope.
			builder.Services.AddScoped(services => (ICustomAuthStateProvider)services.GetRequiredService<AuthenticationStateProvider>());

			HttpDependencyInjection.AddHttpServices(builder.Services);

			builder.Services.AddSingleton<IPrintService, PrintService>();
			builder.Services.AddSingleton<ContextMenuBuilder>();
			// NFC and scanner services are singletons because platform code resolves them from the
			// root provider, outside any Blazor scope.
			builder.Services.AddSingleton<INfcService, NfcService>();
			builder.Services.AddSingleton<IDWScanner, DWScannerService>();
			builder.Services.AddMauiBlazorWebView();

			return builder.Build();
		}
	}
}
