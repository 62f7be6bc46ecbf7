/*
 * Plain property bag for a job; Status is a bare int, and the strings stay null until set.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class JobDto
    {
        public int Id { get; set; }
        public string ZlecIdm { get; set; }
        public string ZlecNazwa { get; set; }
        public int Status { get; set; }
        public int OddzialId { get; set; }
    }
}
