// Stand-in for MAUI's Android application and activity classes: the application builds the MauiApp
// after the platform's Essentials are in place, and the activity shows the application's window.
using Android.OS;
using Android.Runtime;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public IServiceProvider Services { get; protected set; } = null!;

        public IApplication Application { get; protected set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            global::Platform.Essentials.Install();

            IPlatformApplication.Current = this;
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();

            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        private IWindow? _window;

        /// <summary>
        /// Asks the application for its window and shows its page: each BlazorWebView on it starts.
        /// </summary>
        protected internal override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var platformApplication = IPlatformApplication.Current!;
            var context = new MauiContext(platformApplication.Services);
            _window = platformApplication.Application.CreateWindow(new ActivationState(context));
            foreach (var webView in WebViews())
            {
                webView.Show(platformApplication.Services);
            }
        }

        protected internal override void OnDestroy()
        {
            foreach (var webView in WebViews())
            {
                webView.Close();
            }
            base.OnDestroy();
        }

        private IEnumerable<BlazorWebView> WebViews()
            => (_window as Window)?.Page is ContentPage { Content: BlazorWebView webView } ? [webView] : [];
    }
}
