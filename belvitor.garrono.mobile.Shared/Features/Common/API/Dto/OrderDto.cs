/*
 * Plain order record; Status and Stan are bare ints, and DataZakonczenia may be null.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class OrderDto
    {
        public int Id { get; set; }
        public int Status { get; set; }
        public int Stan { get; set; }
        public string DokIdm { get; set; }
        public DateTime? DataZakonczenia { get; set; }
        public string DostawcaIdn { get; set; }

    }
}
