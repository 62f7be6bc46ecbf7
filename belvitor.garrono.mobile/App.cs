using belvitor.garrono.mobile.Shared;
using Microsoft.AspNetCore.Components.WebView.Maui;

namespace belvitor.garrono.mobile
{
	/// <summary>
	/// The MAUI application: one window whose page holds the BlazorWebView that renders Routes.
	/// </summary>
	public class App : Application
	{
		protected override Window CreateWindow(IActivationState? activationState)
		{
			var blazorWebView = new BlazorWebView { HostPage = "wwwroot/index.html" };
			blazorWebView.RootComponents.Add(new RootComponent { Selector = "#app", ComponentType = typeof(Routes) });

			return new Window(new ContentPage { Content = blazorWebView });
		}
	}
}
