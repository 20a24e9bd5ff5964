/*
 * Edits the discours held in com.discoursselection, which the list page sets before it navigates
 * here, and it expects that selection to be set before this page renders. OnInitializedAsync
 * copies titre and information into local fields. The numero input writes straight to the shared
 * object, while titre and information change only in those fields until Valider writes them back.
 * Valider then navigates to com.pageretour with an anchor on the discours id.
 */
using raltebex.Client.Pages;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace raltebex.Client.Pages
{
    [Route(maroute)]
    public class DiscoursEdit : ComponentBase
    {
        /* commun contient des parametres communs et un peu tout ce qui persiste en dehors des pages */

        [Inject]
        private Commun com { get; set; }

        [Inject]
        private NavigationManager navigationmanager { get; set; }

        /* route */

        public const string maroute = "discours/edition";

        /* avant de valider on stocke les nouvelles valeurs */
        private string titrediscours;
        /// <summary>
        /// These fields hold the edited titre and information until Valider; leaving the page
        /// another way leaves both unchanged on the object.
        /// </summary>
        private string information;

        /* formulaire d'edition : id en lecture seule, numero, titre, information et bouton valider */
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Edition discours</h3>\r\nid ");
            builder.OpenElement(1, "input");
            builder.AddAttribute(2, "type", "text");
            builder.AddAttribute(3, "readonly");
            builder.AddAttribute(4, "value", BindConverter.FormatValue(com.discoursselection.id));
            builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => { com.discoursselection.id = value; }, com.discoursselection.id));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(6, "<br>\r\nnuméro ");
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "type", "text");
            builder.AddAttribute(9, "value", BindConverter.FormatValue(com.discoursselection.numero));
            // Numero is bound straight to the shared object on onchange, so an edited number
            // applies even without pressing Valider.
            builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => { com.discoursselection.numero = value; }, com.discoursselection.numero));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(11, "<br>\r\ntitre ");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "size", "50");
            builder.AddAttribute(14, "value", BindConverter.FormatValue(titrediscours));
            // oninput updates titrediscours on each keystroke, not only when the field loses
            // focus.
            builder.AddAttribute(15, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => { titrediscours = value; }, titrediscours));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\ninformation ");
            builder.OpenElement(17, "input");
            builder.AddAttribute(18, "size", "50");
            builder.AddAttribute(19, "value", BindConverter.FormatValue(information));
            builder.AddAttribute(20, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => { information = value; }, information));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(21, "<br>\r\n\r\n");
            builder.OpenElement(22, "button");
            builder.AddAttribute(23, "class", "btn btn-primary");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Valider()));
            builder.AddContent(25, " Valider ");
            builder.CloseElement();
        }

        /* valider renvoie sur l'ancre qui nous a amené à l'ecran discours */

        private void Valider()
        {
            com.discoursselection.titre = titrediscours;
            // The anchor matches the id that the list page's ancre gives each row, so the browser
            // lands on the edited row; with pageretour set to discours and id 12, the target is
            // discours#ancre12.
            navigationmanager.NavigateTo(com.pageretour + "#ancre" + com.discoursselection.id.ToString(),forceLoad:false,replace:false);
            com.discoursselection.information = information;
        }

        /* om recupere les données precedentes pour les modifier */

        protected override async Task OnInitializedAsync()
        {
            // This runs once when the page instance is created, so both fields start from the
            // selected discours' current values.
            titrediscours = com.discoursselection.titre;
            information = com.discoursselection.information;

        }
    }



}
