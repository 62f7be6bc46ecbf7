/*
 * Processing states of a work PZ, with explicit values 0 to 2.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

public enum  WorkPZState
{
    InWork = 0,
    SavedWork = 1,
    GeneratedInERP = 2,
}
