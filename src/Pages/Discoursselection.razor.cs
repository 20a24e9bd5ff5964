/*
 * Lists the talks in com.selecteddiscours with the last date each was presented, sorted by that
 * date, and offers a print button. OnInitializedAsync builds the rows from
 * com.bd.lastpresentation. imprimer hides the navigation menu and sidebar through flags on the
 * shared Commun service, calls the browser's print, then restores them.
 */
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace raltebex.Client.Pages
{
    [Route(maroute)]
    public class Discoursselection : ComponentBase
    {
        public const string maroute = "discours/selection";


        /// <summary>
        /// True while printing, which removes the print button from the render.
        /// </summary>
        private bool encoursimpression;
        private List<discourselargi>? lde;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "Sélection de discours\r\n");
            if (!encoursimpression)
            {
                builder.OpenElement(1, "button");
                builder.AddAttribute(2, "class", "btn btn-primary btn-block");
                builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => imprimer()));
                builder.AddContent(4, " Imprimer  ");
                builder.CloseElement();
            }
            builder.OpenElement(5, "table");
            builder.AddAttribute(6, "cellpadding", "10");
            builder.AddAttribute(7, "class", "table-bordered");
            builder.AddMarkupContent(8, "<thead><tr><th>numéro</th>\r\n           <th>thème</th>\r\n           <th>Dernière date<br> de présentation<br> si connue</th></tr></thead>");
            foreach (discourselargi de in lde!)
            {
                builder.OpenElement(9, "tr");
                builder.OpenElement(10, "td");
                builder.AddAttribute(11, "align", "right");
                builder.AddContent(12, de.discours.numero);
                builder.CloseElement();
                builder.AddMarkupContent(13, "\r\n        ");
                builder.OpenElement(14, "td");
                builder.AddAttribute(15, "align", "left");
                builder.AddContent(16, de.discours.titre);
                builder.CloseElement();
                builder.AddMarkupContent(17, "\r\n        ");
                builder.OpenElement(18, "td");
                builder.AddContent(19, affichagedate(de.lastdate));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            lde = new List<discourselargi>();
            // com.selecteddiscours must be set before this page opens.
            foreach (discours d in com.selecteddiscours!)
            {
                discourselargi de = new discourselargi();
                de.discours = d;
                de.lastdate = com.bd.lastpresentation(d);
                lde.Add((de));
            }
            // tri sur date
            lde.Sort((d1, d2) =>
            {
                // String.Compare places a null date before any string, so talks with no known date
                // come first.
                return String.Compare(d1.lastdate, d2.lastdate);

            });
        }

        /// <summary>
        /// A null or empty value gives a blank cell; otherwise the stored string is converted with
        /// ansidate.todatetime and shown as a short date in the current culture.
        /// </summary>
        private string affichagedate(string? dts)
        {
            if (string.IsNullOrEmpty(dts)) return "";
            DateTime a = ansidate.todatetime(dts);
            return a.ToShortDateString();
        }

        private async void imprimer()
        {

            // désactiver la navbar
            com.hidenavmenu = true;
            com.notifiernavemenu();

            // désactiver la sidebar
            com.masquesidebar = true;
            com.notifierlayout();


            encoursimpression = true;
            // The click handler returns at this first await, so the event's automatic re-render
            // runs during the delay and the print button is gone before printing starts.
            await Task.Delay(100);
            // JS interop resolves "print" on window, so this opens the browser's print dialog.
            await JSRuntime.InvokeAsync<object>("print");
            com.hidenavmenu = false;
            com.notifiernavemenu();

            com.masquesidebar = false;
            com.notifierlayout();
            encoursimpression = false;
            // Needed because the work after the first await is not covered by the click's
            // automatic re-render.
            StateHasChanged();
        }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private Commun com { get; set; }
    }
}
