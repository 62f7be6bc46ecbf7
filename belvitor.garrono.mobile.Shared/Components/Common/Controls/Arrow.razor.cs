using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace belvitor.garrono.mobile.Shared.Components.Common.Controls;

public partial class Arrow : ComponentBase
{
}
