using System.Net.Http;
using System.Net.Http.Json;
using Blazored.Toast;
using Blazored.Toast.Services;
using belvitor.garrono.mobile.Shared.Components.Common.Controls;
using belvitor.garrono.mobile.Shared.Components.Common.Extensions.Strings;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Features.Account;
using belvitor.garrono.mobile.Shared.Layout;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Configuration;

namespace belvitor.garrono.mobile.Shared;

/// <summary>
/// Holds the namespace imports shared by the components in this folder. Execute has no body, so
/// nothing runs from this class.
/// </summary>
public class _Imports
{
  protected void Execute()
  {
  }
}
