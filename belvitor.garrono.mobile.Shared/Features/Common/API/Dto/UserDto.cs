/*
 * Plain user record; ERPId is nullable, so a user need not carry that id.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Dto
{
    public class UserDto
    {
        public int Id { get; set; }

        public string Login { get; set; }

        public int? ERPId { get; set; }
    }
}
