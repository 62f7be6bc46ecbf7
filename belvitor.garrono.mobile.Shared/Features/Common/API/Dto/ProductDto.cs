/*
 * Plain product record in which most ids and quantities are nullable; KlasaWytworID, PresisionJM,
 * QuantityDisposed and IloscDostepnaERP are not nullable and default to 0.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class ProductDto
    {
        public int? Id { get; set; }

        public string? NumerPZP { get; set; }

        public int? WytworId { get; set; }
        public string WytworIdm { get; set; }
        public string Nazwa { get; set; }
        public string NPD { get; set; }
        public decimal? IloscERP { get; set; }
        public decimal? Ilosc { get; set; }
        public string Jm { get; set; }
        public int? JmId { get; set; }
        public int? PartMagId { get; set; }
        public string PartMagIdn { get; set; }
        public int? MagazynId { get; set; }
        public string MagazynIdn { get; set; }
        public string DokIdm { get; set; }
        public int? DokDostPozId { get; set; }
        public int KlasaWytworID { get; set; }
        public int PresisionJM { get; set; }
        public decimal QuantityDisposed { get; set; }
        /// <summary>
        /// The explicit 0 matches the decimal default, so an unset value reads as zero rather than
        /// null.
        /// </summary>
        public decimal IloscDostepnaERP { get; set; } = 0;
        public string? MeltNumber { get; set; }
    }
}
