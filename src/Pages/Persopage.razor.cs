/*
 * A Blazor page at /persopage whose hand-built render tree holds only a heading. It injects no
 * services and has no state or event handlers.
 */
using Microsoft.AspNetCore.Components;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.Tracing;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Blazored.LocalStorage;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Graph;
using Microsoft.JSInterop;
using static System.Net.WebRequestMethods;

namespace raltebex.Client.Pages;

[Route("/persopage")]
public class Persopage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The single markup frame uses sequence number 0, since it is the only frame this
        // component emits.
        builder.AddMarkupContent(0, "<h3>Persopage</h3>");
    }
}
