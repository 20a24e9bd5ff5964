/*
 * Shows the authorize address that Login saved in com.oauthquery inside an iframe on the /oauth
 * page.
 */
using raltebex.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace raltebex.Client.Pages
{
    [Route("/oauth")]
    public class Oauth : ComponentBase
    {
        [Inject] Commun com { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Oauth</h3>\r\n");
            builder.OpenElement(1, "iframe");
            builder.AddAttribute(2, "title", "titre");
            builder.AddAttribute(3, "src", com.oauthquery);
            builder.CloseElement();
        }
    }
}
