/*
 * Default TCP port, 9100, for sending ZPL to Zebra printers.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.Constants;

public static class Zebra
{
    public const int DEFAULT_ZPL_TCP_PORT = 9100;
}
