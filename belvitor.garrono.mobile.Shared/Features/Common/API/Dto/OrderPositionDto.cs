/*
 * Plain order line record whose quantities, prices and amounts are decimals, so they keep exact
 * decimal values.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class OrderPositionDto
    {
        public int Id { get; set; }

        public int WytworId { get; set; }

        public decimal IloscPotw { get; set; }

        public decimal Ilosc { get; set; }

        public decimal CenaPotw { get; set; }

        public decimal Cena { get; set; }

        public decimal KwotaNetto { get; set; }

        public string WytworName { get; set; }

        public string WytworIdm { get; set; }

        public int KlasaWytworID { get; set; }

        public string JednostkaMiary { get; set; }

        /// <summary>
        /// The only nullable quantity: unlike the other decimals, which default to 0, it can hold
        /// null to mean no value.
        /// </summary>
        public decimal? IloscWorkPZ { get; set; }
    }
}
