/*
 * Registers the /lienszoom page, which renders only its heading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace raltebex.Client.Pages
{
    [Route("/lienszoom")]

    public class Lienszoom : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Lienszoom</h3>");
        }
    }
}
