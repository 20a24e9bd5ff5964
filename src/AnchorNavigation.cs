using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

namespace raltebex.Client
{
    /// <summary>
    /// Placé en tête d'une page : après une navigation ou un rendu, fait défiler jusqu'à
    /// l'élément dont l'id est le fragment de l'adresse (discours#ancre7, programme#p3-12).
    /// </summary>
    public class AnchorNavigation : ComponentBase, IDisposable
    {
        [Inject] NavigationManager navigationmanager { get; set; } = null!;
        [Inject] IJSRuntime jsruntime { get; set; } = null!;

        protected override void OnInitialized()
        {
            navigationmanager.LocationChanged += changement;
        }

        private async void changement(object? sender, LocationChangedEventArgs e)
        {
            await defiler();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await defiler();
        }

        private async Task defiler()
        {
            string ancre = fragment(navigationmanager.Uri);
            if (ancre != "")
            {
                await jsruntime.InvokeVoidAsync("raltebex.defiler", ancre);
            }
        }

        // la partie après #, sans la directive :~: qui peut la suivre
        public static string fragment(string uri)
        {
            int diese = uri.IndexOf('#');
            if (diese < 0) return "";
            string f = uri.Substring(diese + 1);
            int directive = f.IndexOf(":~:");
            if (directive >= 0) f = f.Substring(0, directive);
            return Uri.UnescapeDataString(f);
        }

        public void Dispose()
        {
            navigationmanager.LocationChanged -= changement;
        }
    }
}
