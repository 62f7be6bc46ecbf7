/*
 * Detailed work PZ position record; the members marked required must be set when an instance is
 * created, so it cannot be built without the names, NPD, PzNumber, ZamDostIdm and NumberPZP.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class WorkPzPositionDetailsDto
    {
        public int Id { get; set; }
        public required string WytworName { get; set; }    
        public required string WytworIdm { get; set; }      
        public required string NPD { get; set; }            
        public decimal Count { get; set; }                  
        public string? WZNumber { get; set; }               
        public string? AdditionalWzNumber { get; set; }     
        public int ZamDostId { get; set; }                  
        public int PzId { get; set; }                       

        public required string PzNumber { get; set; }      
        public required string ZamDostIdm { get; set; }    
        public string? MeltNumber { get; set; }             
        public required string NumberPZP { get; set; }    
        /// <summary>
        /// Quantity always has a value, while QuantityConfirmed and QuantityAvailableErp may be
        /// null.
        /// </summary>
        public decimal Quantity { get; set; }               
        public decimal? QuantityConfirmed { get; set; } 
        public decimal? QuantityAvailableErp { get; set; }
    }
}
