using Android.App;
using Android.Content;
using belvitor.garrono.mobile;
using belvitor.garrono.mobile.Platforms.Android;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using MudBlazor.Services;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// Starts the app once as Android does (MainApplication.OnCreate on stubs/Platform) and, for each
/// test, a freshly seeded stubs/Api on the app's configured address and a bUnit context whose
/// services come from the app's container, one DI scope per test as one page load has.
/// </summary>
public abstract class AppTest : BunitContext
{
    private static readonly Lazy<IServiceProvider> App = new(() =>
    {
        Environment.SetEnvironmentVariable("BELVITOR_DATA_DIR", Directory.CreateTempSubdirectory("belvitor-data").FullName);
        Environment.SetEnvironmentVariable("BLAZORWEBVIEW_URL", "http://127.0.0.1:0/");
        var application = new MainApplication(IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
        new Instrumentation().CallApplicationOnCreate(application);
        return Microsoft.Maui.IPlatformApplication.Current!.Services;
    });

    protected readonly Instrumentation Android = new();
    private readonly List<Activity> _activities = new();
    private readonly WebApplication _api;
    private readonly AsyncServiceScope _scope;

    protected AppTest()
    {
        // Renders that wait on HTTP calls and other processes get time on a slow machine.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        _api = Api.ApiServer.Create(Api.ApiServer.DefaultUrl, Path.Combine(AppContext.BaseDirectory, "seed.json"));
        _api.StartAsync().GetAwaiter().GetResult();
        _scope = AppServices.CreateAsyncScope();
        Services.AddFallbackServiceProvider(_scope.ServiceProvider);
        // bUnit puts placeholders in front of these; the app's own come first here.
        Services.AddSingleton(Get<Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider>());
        Services.AddSingleton(Get<Microsoft.AspNetCore.Authorization.IAuthorizationService>());
        Services.AddSingleton(Get<Microsoft.AspNetCore.Authorization.IAuthorizationPolicyProvider>());
        // MudBlazor's services call JavaScript: they take bUnit's JSInterop, not the web view's.
        Services.AddMudServices();
        JSInterop.Mode = JSRuntimeMode.Loose;
        Platform.UiThread.Dispatcher = Renderer.Dispatcher;
    }

    protected static IServiceProvider AppServices => App.Value;

    /// <summary>
    /// What the API stand-in holds now.
    /// </summary>
    protected global::Api.State ApiState => _api.Services.GetRequiredService<global::Api.State>();

    /// <summary>
    /// Retries an assertion on something outside the renderer, such as another process's file.
    /// </summary>
    protected static void Eventually(Action assertion)
    {
        for (var deadline = DateTime.UtcNow.AddSeconds(10); ; Thread.Sleep(50))
        {
            try
            {
                assertion();
                return;
            }
            catch (Xunit.Sdk.XunitException) when (DateTime.UtcNow < deadline)
            {
            }
        }
    }

    /// <summary>
    /// Waits for the element once the page's loader is gone, so that it is not re-rendered under
    /// the test's hands.
    /// </summary>
    protected static AngleSharp.Dom.IElement Settled(IRenderedComponent<belvitor.garrono.mobile.Shared.Routes> app, string selector)
    {
        app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mes-loader-overlay")));
        return app.WaitForElement(selector);
    }

    /// <summary>
    /// Answers the open yes/no question with Yes.
    /// </summary>
    protected static void AnswerYes(IRenderedComponent<belvitor.garrono.mobile.Shared.Routes> app)
        => app.WaitForElement(".dialog-overlay .btn-primary").Click();

    protected T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    /// <summary>
    /// The app's root component, as the BlazorWebView renders it, at the given address.
    /// </summary>
    protected IRenderedComponent<belvitor.garrono.mobile.Shared.Routes> RenderApp(string url)
    {
        var app = Render<belvitor.garrono.mobile.Shared.Routes>();
        Navigate(url);
        return app;
    }

    protected void Navigate(string url) => Renderer.Dispatcher.InvokeAsync(() => Navigation.NavigateTo(url)).Wait();

    /// <summary>
    /// Logs in as the seeded card holder through the app's own account service and auth state.
    /// </summary>
    protected async Task LogInAsync(string card = Seed.Card)
    {
        var login = await Get<belvitor.garrono.mobile.Shared.Features.Account.Services.IAccountHttpService>()
            .LoginAsync(new() { CardNumber = card });
        ((belvitor.garrono.mobile.Shared.Features.Account.ICustomAuthStateProvider)Get<Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider>())
            .AuthenticateUser(login.Data!);
    }

    /// <summary>
    /// MainActivity started by its launcher intent, as Android starts it.
    /// </summary>
    protected MainActivity StartActivity()
    {
        var activity = new MainActivity { Intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher) };
        Renderer.Dispatcher.InvokeAsync(() =>
        {
            Android.CallActivityOnCreate(activity, null);
            Android.CallActivityOnPostCreate(activity, null);
        }).Wait();
        _activities.Add(activity);
        return activity;
    }

    /// <summary>
    /// DataWedge running and MainActivity started over the rendered app, its profile configured.
    /// </summary>
    protected (Device.DataWedge DataWedge, MainActivity Activity) StartOnTheDevice(IRenderedComponent<belvitor.garrono.mobile.Shared.Routes> app)
    {
        var dataWedge = new Device.DataWedge();
        var activity = StartActivity();
        app.WaitForAssertion(() => Assert.Single(dataWedge.Profiles));
        return (dataWedge, activity);
    }

    /// <summary>
    /// An NFC card with the given id held to the reader: Android hands the tag to the running
    /// activity's OnNewIntent.
    /// </summary>
    protected Task HoldCardAsync(Activity activity, string hexId)
    {
        var intent = new Intent(global::Android.Nfc.NfcAdapter.ActionTagDiscovered).AddCategory(Intent.CategoryDefault);
        intent.PutExtra(global::Android.Nfc.NfcAdapter.ExtraTag, new global::Android.Nfc.Tag(Convert.FromHexString(hexId)));
        return Renderer.Dispatcher.InvokeAsync(() => Android.CallActivityOnNewIntent(activity, intent));
    }

    protected void Destroy(Activity activity)
    {
        Renderer.Dispatcher.InvokeAsync(() => Android.CallActivityOnDestroy(activity)).Wait();
        _activities.Remove(activity);
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            if (!disposing)
            {
                base.Dispose(disposing);
                return;
            }
            foreach (var activity in _activities.ToList()) Destroy(activity);
            // MudBlazor's services are disposed only asynchronously.
            DisposeAsyncCore().AsTask().GetAwaiter().GetResult();
        }
        finally
        {
            if (disposing)
            {
                _scope.DisposeAsync().AsTask().GetAwaiter().GetResult();
                _api.StopAsync().GetAwaiter().GetResult();
                _api.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
        }
    }
}

/// <summary>
/// Values of stubs/Api/seed.json that the tests use.
/// </summary>
public static class Seed
{
    public const string Card = "04A1B2C3D4";
    public const string UserName = "Jan Kowalski";
    public const string PipeBatch = "PZP000000001";
    public const string BarBatch = "PZP000000003";
}
