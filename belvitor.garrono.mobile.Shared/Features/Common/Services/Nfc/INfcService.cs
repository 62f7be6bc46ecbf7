/*
 * Passes scanned NFC tag ids to a subscribed callback; LoginPanel subscribes on init and
 * unsubscribes on dispose.
 */
using Microsoft.AspNetCore.Components;

namespace belvitor.garrono.mobile.Shared.Features.Common.Services.Nfc;

public interface INfcService
{
    void OnNewTagDiscovered(object? sender, string tagId);
    void Subscribe(EventCallback<string> callback);
    void Unsubscribe();
}
