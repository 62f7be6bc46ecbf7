/*
 * Work PZ position record; WorkPzPositionView sends its Id in delete, save and counter requests,
 * prints NumerPZP, and sets the nullable IsSaved to true after a successful save.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class WorkPZPositionDto
    {
        public int Id { get; set; }
        public int WorkPZId { get; set; }
        public int ZamDostId { get; set; }
        public int ZamDosPozId { get; set; }
        public int WytworId { get; set; }
        public decimal Count { get; set; }
        public string WytworName { get; set; }
        public string WytworIdm { get; set; }
        public string NPD { get; set; }
        public bool? IsSaved { get; set; }
        public string NumerPZP { get; set; }
    }
}
