/*
 * Routed page whose count lives only in this component instance; the click callback is created
 * with this as its receiver, so after IncrementCount runs the component renders again and the new
 * count appears.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace raltebex.Client.Pages
{
    [Route("/counter")]
    public class Counter: ComponentBase
    {
        private int currentCount = 0;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>Counter</h1>");
            builder.OpenElement(1, "p");
            builder.AddContent(2, "Current count: ");
            builder.AddContent(3, currentCount);
            builder.CloseElement();
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", "btn btn-primary");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, IncrementCount));
            builder.AddContent(7, "Click me");
            builder.CloseElement();
            // The three-row table is fixed markup and does not change with the count.
            builder.AddMarkupContent(8, "<table class=\"table table-striped\"><tr><td> 1</td></tr><tr><td> 2</td></tr><tr><td> 3</td></tr></table>");
        }

        private void IncrementCount()
        {
            currentCount++;
        }

    }
}
