/*
 * Implements IDWScanner with methods that do nothing: no scan is raised, subscribing stores no
 * callback and unsubscribing has nothing to remove.
 */
using belvitor.garrono.mobile.Shared.Features.DataWedge.Models;
using belvitor.garrono.mobile.Shared.Features.DataWedge.Services;
using Microsoft.AspNetCore.Components;

namespace belvitor.garrono.mobile.Features.Common.DataWedge;

public class DWScannerServiceMocker : IDWScanner
{
    public void OnNewScan(ScannerObject scannerObject)
    {
    }

    public void Subscribe(EventCallback<ScannerObject> callback)
    {
    }

    public void Unsubscribe()
    {
    }
}
