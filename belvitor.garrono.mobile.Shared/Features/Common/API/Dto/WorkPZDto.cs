/*
 * Work PZ header record; WorkPzView routes to its positions by Id and shows State, which is
 * nullable and rendered as an empty string when null.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class WorkPZDto
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public string Numer { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? UserId { get; set; }
        public int? PZId { get; set; }
        public string? PZNumer { get; set; }
        public WorkPZState? State { get; set; }
        public string? WZNumber { get; set; }
        public string? WZAdditionalNumber { get; set; }
    }
}
