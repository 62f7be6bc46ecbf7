/*
 * Outcome of a print job: success or a communication failure.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.Constants;

public enum ZebraPrintResultStatus
{
    Success = 0,
    CommunicationError = 1
}
