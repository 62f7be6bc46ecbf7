/*
 * Worker record pairing WorkerId with a WorkerName that must be set when it is created.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class WorkerRwDto
    {
        public int WorkerId { get; set; }
        public required string WorkerName { get; set; }
    }
}
