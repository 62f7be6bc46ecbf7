/*
 * Implements INfcService with methods that do nothing, so code that depends on NFC can run without
 * a tag reader; subscribed callbacks are never invoked.
 */
using belvitor.garrono.mobile.Shared.Features.Common.Services.Nfc;
using Microsoft.AspNetCore.Components;

namespace belvitor.garrono.mobile.Features.Common.Nfc;

public class NfcServiceMocker : INfcService
{
    public void OnNewTagDiscovered(object sender, string tagId)
    {
        //do nothing
    }

    public void Subscribe(EventCallback<string> callback)
    {
        //do nothing
    }

    public void Unsubscribe()
    {
        //do nothing
    }
}
