using raltebex.Client.Pages;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace raltebex.Client.Pages
{
    /// <summary>
    /// The route uses the constant so other pages can navigate back with the same string.
    /// </summary>
    [Route(maroute)]
    public class Discours : ComponentBase
    {

        /* commun est un modele créé */
        [Inject]
        private Commun com { get; set; }

        [Inject]
        private NavigationManager navigationmanager { get; set; }

        /* route qui va etre modifiee dynamiquement ici mais qui doit etre connue d'autres pages donc constante */

        public const string maroute = "discours";

        /* tableau des discours, une seconde ligne pour l'information si elle existe, et le bouton pour ajouter */
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AnchorNavigation>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "<h3>Discours</h3>");
            // Until the data is loaded only a loading message is shown; the early return skips the
            // table and the add button.
            if (com.bd == null)
            {
                builder.AddMarkupContent(2, "<p> chargement</p>");
                return;
            }
            builder.OpenElement(3, "table");
            builder.AddAttribute(4, "class", "table-bordered border-dark border-2");
            foreach (discours d in com.bd.discourstable)
            {
                int nblignes = 1;
                // A talk with information gets a second row, so the number and edit cells span two
                // rows.
                if (!string.IsNullOrEmpty(d.information))
                {
                    nblignes = 2;
                }
                builder.OpenElement(5, "tr");
                builder.OpenElement(6, "td");
                builder.AddAttribute(7, "rowspan", nblignes);
                builder.AddContent(8, d.numero);
                builder.CloseElement();
                builder.OpenElement(9, "td");
                builder.OpenElement(10, "a");
                // Anchor target used by the edit page to scroll back to this talk after
                // validation.
                builder.AddAttribute(11, "id", ancre(d));
                builder.CloseElement();
                builder.AddContent(12, " ");
                builder.AddContent(13, d.titre);
                builder.CloseElement();
                builder.OpenElement(14, "td");
                builder.AddAttribute(15, "rowspan", nblignes);
                builder.OpenElement(16, "button");
                builder.AddAttribute(17, "class", "btn btn-primary");
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Editer(d)));
                builder.AddContent(19, " Editer ");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                if (nblignes == 2)
                {
                    builder.OpenElement(20, "tr");
                    builder.OpenElement(21, "td");
                    builder.AddAttribute(22, "class", "alert-danger");
                    builder.AddContent(23, d.information);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "btn btn-primary");
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Ajouter()));
            builder.AddContent(27, " Ajouter ");
            builder.CloseElement();
        }

        /* creer une ancre pour les sauts de page, il suffit d'un chiffre, le # est rajoute par le constructeur */
        private string ancre(discours d)
        {
            // Produces for example "ancre7" for id 7; the edit page rebuilds the same text when
            // returning.
            return "ancre" + d.id.ToString();
        }

        /* ajouter un discours, on lui affecte le prochain id disponible dans discourstablenextid puis on la rajoute dans la liste discourstable
         * enfin on se prepare a aller sur la page d'edition de discours en metttant la variable discoursselection dans le modele à ce discours
         * et pageretour qui permettra à l'edition de se souvenir d'où elle a été lancee */

        private void Ajouter()
        {
            // The id comes from the counter, which is bumped right after so the next new talk
            // never reuses it.
            discours d = new discours(com.bd.discourstablenextid);
            com.bd.discourstablenextid++;
            com.discoursselection = d;
            // The talk is added to the table before editing, so it stays in the list even if the
            // edit page is left without validating.
            com.bd.discourstable.Add(d);
            com.pageretour = maroute;
            navigationmanager.NavigateTo("discours/edition", forceLoad:false, replace:false);
        }

        /* idem que ajouter mais pour un element qui a ete cree avant */

        private void Editer(discours d)
        {
            com.discoursselection = d;
            com.pageretour = maroute;
            navigationmanager.NavigateTo("discours/edition", forceLoad: false, replace: false);
        }

        /* on trie l'affichage des discours et on refresh les données pour etre sur qu'elles soient la) */

        protected override async Task OnInitializedAsync()
        {
            // Sorts in place by numero ascending; equal numbers compare as 0, so their order is
            // not guaranteed. Unlike the render, this reads com.bd without a null check.
            com.bd.discourstable.Sort((d1, d2) => {
                                                 if (d1.numero != d2.numero)
                                                 {
                                                     if (d1.numero >= d2.numero)
                                                     {
                                                         return 1;
                                                     }
                                                     else
                                                     {
                                                         return -1;
                                                     }
                                                 }
                                                 else
                                                 {
                                                     return 0;
                                                 }
                                             }
                                             );
            StateHasChanged();

        }

    }
}
