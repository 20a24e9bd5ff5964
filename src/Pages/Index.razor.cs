/*
 * Home page that shows a welcome text with the version string. On initialization it prepares
 * shared state: parameters from browser local storage, the extras menu data, and handling of a
 * sign-in return address.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components.Rendering;

namespace raltebex.Client.Pages
{
    [Route("/")]
    public class Index : ComponentBase
    {
        [Inject]
        private Commun com { get; set; }
        [Inject]
        ILocalStorageService localstore { get; set; }
        [Inject]
        NavigationManager navigationmanager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>Bienvenue</h1>\r\n\r\n RalteBex assemblée de Valcourt\r\n\r\n version : ");
            builder.AddContent(1, versioninfo.version());
        }
 
        protected override async Task OnInitializedAsync()
        {
            // on lit le stockage local lpour récupérer les données

            Parametresdata.setlocalstore(localstore);
            // setlocalstore must run first so that read has a store to read from.
            Parametresdata.read();
            // Local storage is read only when com has no extras yet; when nothing is stored under
            // "extras", a default list with one url menu entry is created.
            if (com.extras == null)
            {
                com.extras = await localstore.GetItemAsync<extra>("extras");
            }
            if (com.extras == null)
            {
                com.extras = new extra();
                com.extras.donnees = new List<entreemenu>();

                {
                    {
                        entreemenu e = new entreemenu();
                        e.menutitre = "JW.org";
                        e.url = "jw.org";
                        e.montype = entreemenu.typemenu.url;
                        com.extras.donnees.Add(e);
                    }
                }

            }
            // Tells the navigation menu to redraw now that the extras are in place.
            com.notifiernavemenu();
            // retour de la connexion microsoft : le jeton est dans le fragment de l'adresse
            if (navigationmanager.Uri.Contains("access_token"))
            {
                // The whole address, fragment included, is kept in com.jeton before moving to the
                // Jeton page.
                com.jeton = navigationmanager.Uri;
                navigationmanager.NavigateTo(Jeton.maroute);
            }
        }
    }

}
