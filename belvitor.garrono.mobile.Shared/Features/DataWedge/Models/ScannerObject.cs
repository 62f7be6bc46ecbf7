/*
 * Immutable pair of strings, Type and Data; the empty body adds no members.
 */
namespace belvitor.garrono.mobile.Shared.Features.DataWedge.Models;

public record ScannerObject(string Type, string Data)
{
}
