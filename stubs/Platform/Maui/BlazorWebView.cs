// Stand-in for MAUI's BlazorWebView (Microsoft.AspNetCore.Components.WebView.Maui), which needs a
// platform web view: here the served WebViewManager renders the root components and a browser shows
// them over http://127.0.0.1:5090/ (see WebViewHost).
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class RootComponent
    {
        public string? Selector { get; set; }
        public Type? ComponentType { get; set; }
        public IDictionary<string, object?>? Parameters { get; set; }
    }

    public class BlazorWebView : View
    {
        private global::Platform.WebViewHost? _host;

        public string? HostPage { get; set; }

        public ObservableCollection<RootComponent> RootComponents { get; } = new();

        internal void Show(IServiceProvider services)
        {
            _host = new global::Platform.WebViewHost(this, services);
            _host.Start();
        }

        internal void Close()
        {
            _host?.Stop();
            _host = null;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
            => services.AddBlazorWebView();
    }
}
