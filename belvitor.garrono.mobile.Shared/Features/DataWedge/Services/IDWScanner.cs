/*
 * DataWedge scan contract in the same shape as INfcService: OnNewScan receives a ScannerObject,
 * Subscribe registers a component callback, and Unsubscribe removes it.
 */
using belvitor.garrono.mobile.Shared.Features.DataWedge.Models;
using Microsoft.AspNetCore.Components;

namespace belvitor.garrono.mobile.Shared.Features.DataWedge.Services;

public interface IDWScanner
{
    void OnNewScan(ScannerObject scannerObject);
    void Subscribe(EventCallback<ScannerObject> callback);
    void Unsubscribe();
}
