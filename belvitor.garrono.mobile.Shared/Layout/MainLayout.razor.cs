using belvitor.garrono.mobile.Shared.Components.Common.Dialogs;
using belvitor.garrono.mobile.Shared.Features.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.Networking;

namespace belvitor.garrono.mobile.Shared.Layout;

/// <summary>
/// Layout of every signed-in page: back arrow, the page's context menu, the main menu, toasts and
/// the lost-connection popup, which follows MAUI's Connectivity.
/// </summary>
public partial class MainLayout : LayoutComponentBase, IDisposable
{
    private InternetLostPopup? _internetLostPopup;

    [Inject] public required ContextMenuBuilder ContextMenuBuilder { get; set; }

    protected override void OnInitialized()
    {
        Connectivity.ConnectivityChanged += OnConnectivityChanged;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender && Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            _internetLostPopup?.Show();
        }
    }

    /// <summary>
    /// Connectivity raises its event off the UI thread, so the popup is updated through InvokeAsync.
    /// </summary>
    private void OnConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        _ = InvokeAsync(() =>
        {
            if (e.NetworkAccess == NetworkAccess.Internet)
                _internetLostPopup?.Hide();
            else
                _internetLostPopup?.Show();
        });
    }

    public void Dispose()
    {
        Connectivity.ConnectivityChanged -= OnConnectivityChanged;
    }
}
