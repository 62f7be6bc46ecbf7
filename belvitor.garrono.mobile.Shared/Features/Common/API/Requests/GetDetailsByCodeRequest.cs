/*
 * Positional record wrapping a single string Code; records with equal Code are equal.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

public record GetDetailsByCodeRequest(string Code);
