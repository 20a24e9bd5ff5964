/*
 * Shows and edits the set of discours linked to the speaker held in com.orateurselection.
 * OnInitializedAsync fills donnes from com.bd, sorts com.bd.discourstable in place by numero,
 * groups it by tens into discourspardizaine, then calls remplirtables to derive nondonnes as every
 * other talk. Rendering goes from BuildRenderTree to contenuformulaire, then to one of two layouts
 * picked by the choixpresentation radio group: a table with titles and per-link info, or
 * ten-column number grids. The add, remove and toggle handlers change the link table in com.bd
 * directly; add and remove then call remplirtables, and Blazor re-renders after each event.
 */
using raltebex.Client.Services;
using raltebex.Shared;
using static raltebex.Shared.dossierstravail;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace raltebex.Client.Pages
{
    /// <summary>
    /// The route template comes from the public maroute constant, so the address is declared once
    /// and can be referenced from code.
    /// </summary>
    [Route(maroute)]
    public class Discoursprononces : ComponentBase
    {
        public const string maroute = "discours/prononces";

        /// <summary>
        /// Talks currently linked to the selected speaker, as returned by com.bd.getlistediscours;
        /// every remplirtables call reloads it.
        /// </summary>
        private List<discours>? donnes;
        /// <summary>
        /// Every talk of com.bd.discourstable that is not in donnes, kept sorted by numero.
        /// </summary>
        private List<discours>? nondonnes;

        /// <summary>
        /// Holds the same list object as com.bd.discourstable, not a copy, so sorting it reorders
        /// the shared table.
        /// </summary>
        private List<discours>? touslesdiscours;

        private int _choixpresentation;

        /// <summary>
        /// 0 selects the titled table and 1 the number grids; any other value renders neither. The
        /// setter only stores the value, so the re-render comes from the radio group's event
        /// callback.
        /// </summary>
        private int choixpresentation
        {
            get { return _choixpresentation; }
            set 
            {
                _choixpresentation = value;
            }
        }
        [Inject]
        private NavigationManager navigationmanager { get; set; }
        [Inject] private Commun com { get; set; }

        /// <summary>
        /// History state read at initialization; when present, it is the address the Retour button
        /// goes back to.
        /// </summary>
        private string? navigatedfrom;

        /// <summary>
        /// Sequence numbers in these render methods are fixed literals, one per source position, so
        /// the diff can match frames between renders; loops reuse the same numbers on each
        /// iteration. The header dereferences com.orateurselection, so a speaker must be selected
        /// before this page renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            builder.AddMarkupContent(1, "Discours prononcés par : ");
            builder.AddContent(2, com.orateurselection.prenomnom);
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n<br>\r\n");
            builder.OpenComponent<EditForm>(4);
            builder.AddAttribute(5, "Model", formmodel);
            // The form's EditContext is ignored; the EditForm supplies the cascaded EditContext
            // that the radio inputs below need.
            builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => new RenderFragment(contenuformulaire)));
            builder.CloseComponent();
        }

        private void contenuformulaire(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "btn btn-primary");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, retourne));
            builder.AddContent(10, "Retour");
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n<br><br>\r\n");

            builder.OpenComponent<InputRadioGroup<int>>(12);
            builder.AddAttribute(13, "Value", choixpresentation);
            // ValueChanged writes the choice back. ValueExpression is required by InputRadioGroup,
            // which builds its field identifier from it; without it the component throws.
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(v => choixpresentation = v)));
            builder.AddAttribute(15, "ValueExpression", (Expression<Func<int>>)(() => choixpresentation));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(b2 =>
            {
                b2.OpenComponent<InputRadio<int>>(17);
                b2.AddAttribute(18, "Value", 0);
                b2.CloseComponent();
                b2.AddMarkupContent(19, " avec thème<br>\r\n    ");
                b2.OpenComponent<InputRadio<int>>(20);
                b2.AddAttribute(21, "Value", 1);
                b2.CloseComponent();
                b2.AddMarkupContent(22, " sans thème<br>");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(23, "\r\n<br>");

            // The two checks are independent, so only the values 0 and 1 draw anything.
            if (choixpresentation == 0)
            {
                tableavectheme(builder);
            }
            if (choixpresentation == 1)
            {
                tablessanstheme(builder);
            }
        }

        /// <summary>
        /// Draws two row groups in one table: linked talks with a remove button and two info
        /// columns, then talks that can be added. In each group only the first row opens a header
        /// cell whose rowspan equals the group's count, so with 3 linked talks the first row has
        /// one cell more than the next two. An empty group produces no rows and no header cell.
        /// </summary>
        private void tableavectheme(RenderTreeBuilder builder)
        {
            builder.OpenElement(24, "table");
            builder.AddAttribute(25, "class", "table-bordered border-dark");
            builder.AddMarkupContent(26, "<caption></caption>\r\n    <thead></thead>\r\n    ");
            builder.OpenElement(27, "tbody");
            builder.AddMarkupContent(28, "<tr><th colspan=\"4\"></th>\r\n           \r\n            <th class=\"border-dark table-dark\" colspan=\"2\"> présenté à l'extérieur</th></tr>\r\n        ");
            builder.AddMarkupContent(29, "<tr><th></th>\r\n            <th class=\"border-white table-dark \">numéro</th>\r\n            <th class=\"border-white table-dark \">thème</th>\r\n            <th class=\"border-white table-dark \">action</th>\r\n            <th class=\"border-white  table-dark text-center\">\r\n             info<br> locale </th>\r\n             <th class=\"border-white text-center table-dark\">\r\n             info<br> circonscription\r\n             </th>\r\n             <th class=\"border-0 border-white\"></th></tr>");

            bool premierdonne = true;
            // OnInitializedAsync contains no await, so it completes before the first render and
            // donnes is already set here.
            foreach (discours d in donnes!)
            {
                // The link supplies the two info flags; when getlien returns null, the info cells
                // stay empty and no Changer button is drawn.
                orateurdiscourslien odl = com.bd.getlien(com.orateurselection, d);
                builder.OpenElement(30, "tr");
                if (premierdonne)
                {
                    builder.OpenElement(31, "th");
                    builder.AddAttribute(32, "class", "alert-success border-success");
                    builder.AddAttribute(33, "rowspan", donnes.Count);
                    builder.AddContent(34, "présentés par l'orateur");
                    builder.CloseElement();
                    premierdonne = false;
                }
                builder.OpenElement(35, "td");
                builder.AddAttribute(36, "class", "alert-success text-right border-success");
                builder.AddContent(37, d.numero);
                builder.CloseElement();
                builder.AddMarkupContent(38, "\r\n                ");
                builder.OpenElement(39, "td");
                builder.AddAttribute(40, "class", "alert-success border-success");
                builder.AddContent(41, d.titre);
                builder.CloseElement();
                builder.AddMarkupContent(42, "\r\n\r\n\r\n                ");
                builder.OpenElement(43, "td");
                builder.AddAttribute(44, "class", "alert-success border-success");
                builder.OpenElement(45, "button");
                builder.AddAttribute(46, "class", "btn btn-primary btn-block");
                // The foreach variable is fresh on each iteration, so each button's lambda removes
                // its own row's talk.
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => supprimer(d)));
                builder.AddContent(48, " -  ");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(49, "\r\n                ");
                builder.OpenElement(50, "td");
                builder.AddAttribute(51, "class", "border-dark text-center");
                if (odl != null)
                {
                    if (odl.presentealexterieur)
                    {
                        builder.AddMarkupContent(52, "<span class=\"bg-success \">Oui</span>");
                    }
                    else
                    {
                        builder.AddMarkupContent(53, "<span class=\"bg-danger \"> Non</span>");
                    }
                }
                builder.AddMarkupContent(54, "                    &nbsp;&nbsp;\r\n                   \r\n                ");
                builder.CloseElement();
                builder.AddMarkupContent(55, "\r\n                ");
                builder.OpenElement(56, "td");
                builder.AddAttribute(57, "class", "border-dark text-center");
                if (odl != null)
                {
                    // The flag is inverted: Oui is shown when pasdonneselonfichiercirconscription
                    // is false.
                    if (!odl.pasdonneselonfichiercirconscription)
                    {
                        builder.AddMarkupContent(58, "<span class=\"bg-success\">Oui</span>");
                    }
                    else
                    {
                        builder.AddMarkupContent(59, "<span class=\"bg-danger\"> Non</span>");
                    }
                }
                builder.CloseElement();
                builder.AddMarkupContent(60, "\r\n                ");
                builder.OpenElement(61, "td");
                builder.AddAttribute(62, "class", "border-dark ");
                if (odl != null)
                {
                    builder.OpenElement(63, "button");
                    builder.AddAttribute(64, "class", "btn btn-primary btn-block");
                    // Toggles presentealexterieur on the captured link object; the event's
                    // re-render then redraws the info cells.
                    builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => changerexterieur(odl)));
                    builder.AddContent(66, " Changer  ");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // Three empty rows separate the linked group from the addable group.
            builder.AddMarkupContent(67, "<tr></tr>\r\n        <tr></tr>\r\n        <tr></tr>");

            bool premiernondonne = true;
            foreach (discours d in nondonnes!)
            {
                builder.OpenElement(68, "tr");
                if (premiernondonne)
                {
                    builder.OpenElement(69, "th");
                    builder.AddAttribute(70, "class", "alert-danger border-danger");
                    builder.AddAttribute(71, "rowspan", nondonnes.Count);
                    builder.AddContent(72, "pouvant être ajoutés");
                    builder.CloseElement();
                    premiernondonne = false;
                }
                builder.OpenElement(73, "td");
                builder.AddAttribute(74, "class", "alert-danger text-right border-danger");
                builder.AddContent(75, d.numero);
                builder.CloseElement();
                builder.AddMarkupContent(76, "\r\n                ");
                builder.OpenElement(77, "td");
                builder.AddAttribute(78, "class", "alert-danger border-danger");
                builder.AddContent(79, d.titre);
                builder.CloseElement();
                builder.AddMarkupContent(80, "\r\n\r\n                ");
                builder.OpenElement(81, "td");
                builder.AddAttribute(82, "class", "alert-danger border-danger");
                builder.OpenElement(83, "button");
                builder.AddAttribute(84, "class", "btn btn-primary btn-block btn");
                // Adds a link for this talk; ajouter then rebuilds both lists, so the row moves to
                // the upper group.
                builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => ajouter(d)));
                builder.AddContent(86, " +  ");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws two ten-column grids. The first splits donnes, in the order returned, into rows of
        /// ten via groupepar10 and pads the last row: 13 talks give one full row and a row of 3
        /// numbers plus 7 empty cells. The second draws every talk by decade from
        /// discourspardizaine, placing each in column numero % 10, coloured by classdiscours and
        /// clickable to toggle its link.
        /// </summary>
        private void tablessanstheme(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(87, "<label>présentés par l'orateur</label><br>\r\n        ");
            builder.OpenElement(88, "table");
            builder.AddAttribute(89, "class", " table-bordered border-dark text-right");
            foreach (List<discours> groupe in groupepar10(donnes!)!)
            {
                builder.OpenElement(90, "tr");
                int m = 0;
                foreach (discours o in groupe)
                {
                    m++;
                    builder.OpenElement(91, "td");
                    builder.AddAttribute(92, "class", "table-success border-dark border-2");
                    builder.AddContent(93, o.numero);
                    builder.CloseElement();
                }
                // m counts the cells already written; this loop pads the row up to ten.
                while (m <= 9)
                {
                    builder.AddMarkupContent(94, "<td class=\"border-2 border-dark\"></td>");
                    m++;
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(95, "\r\n       <br>\r\n        ");
            builder.AddMarkupContent(96, "<label>ensemble des discours</label><br>\r\n        ");
            builder.OpenElement(97, "table");
            builder.AddAttribute(98, "class", " table-bordered border-dark text-right");
            foreach (List<discours> dizaine in discourspardizaine!)
            {
                builder.OpenElement(99, "tr");
                int p = 0;
                foreach (discours d in dizaine)
                {
                    // Writes empty cells up to this talk's column. For a decade holding 41 and 44:
                    // one empty cell, 41 in column 1 with p becoming 2, two empty cells, 44 in
                    // column 4 with p becoming 5, then five padding cells, ten in all.
                    for (; p < d.numero % 10; p++)
                    {
                        builder.AddMarkupContent(100, "<td class=\"border-2 border-dark\"></td>");
                    }
                    // Once a cell is written, p has moved past its column, so a second talk with
                    // the same numero fails this test and is not drawn.
                    if (d.numero % 10 == p)
                    {
                        builder.OpenElement(101, "td");
                        builder.AddAttribute(102, "class", classdiscours(d) + " border-2 border-dark");
                        // Clicking a number adds or removes that talk through tdclicked.
                        builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => tdclicked(d)));
                        builder.AddContent(104, d.numero);
                        builder.CloseElement();
                        p++;
                    }
                }
                while (p <= 9)
                {
                    builder.AddMarkupContent(105, "<td class=\"border-2 border-dark\"></td>");
                    p++;
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Membership uses List.Contains, and so the Equals of discours; green marks a linked talk,
        /// red an unlinked one.
        /// </summary>
        private string classdiscours(discours d)
        {
            if (donnes!.Contains(d))
            {
                return "table-success";
            }
            return "table-danger";
        }
        /// <summary>
        /// Toggles the link: a linked talk is unlinked, and any other talk is linked.
        /// </summary>
        private void tdclicked(discours d)
        {
            if (donnes!.Contains(d))
            {
                supprimer(d);
            }
            else
            {
                ajouter(d);
            }
        }
        /// <summary>
        /// Reloads donnes from com.bd and rebuilds nondonnes as the complement within
        /// com.bd.discourstable, each Contains being a linear scan. It runs after every add and
        /// remove, so both tables follow the link table.
        /// </summary>
        private void remplirtables()
        {
            donnes = com.bd.getlistediscours(com.orateurselection);
            nondonnes!.Clear();
            foreach (discours dis in com.bd.discourstable)
            {
                if (!donnes.Contains(dis)) nondonnes.Add(dis);
            }
            // tri par numéro croissant
            nondonnes.Sort((d1, d2) =>
            {
                // Equal numbers compare as 0, and List.Sort is unstable, so talks sharing a numero
                // keep no fixed order.
                if (d1.numero == d2.numero) return 0;
                if (d1.numero < d2.numero) return -1;
                return 1;
            });
        }


        /// <summary>
        /// Builds a link from the selected speaker's id and this talk's id, with
        /// provenanceinfo.administrateur as its source, appends it and refreshes. It does not check
        /// for an existing link; its callers only reach it for talks outside donnes.
        /// </summary>
        private void ajouter(discours d)
        {
            orateurdiscourslien l = new orateurdiscourslien(com.orateurselection.id,
                d.id, provenanceinfo.administrateur);
            // The next-id counter is advanced for each new link; the link itself carries no id.
            com.bd.orateurdiscourslientablenextid++;
            com.bd.orateurdiscourslientable.Add(l);
            remplirtables();
        }
        private void supprimer(discours d)
        {
            // Only the first link matching both the speaker id and the talk id is removed; when
            // none matches, nothing changes and the lists are not rebuilt.
            orateurdiscourslien l = com.bd.orateurdiscourslientable.Find(ll =>
            ll.idorateur == com.orateurselection.id & ll.iddiscours == d.id)!;
            if (l != null)
            {
                com.bd.orateurdiscourslientable.Remove(l);
                remplirtables();
            }
        }

        /// <summary>
        /// Changes only the link's flag, so donnes and nondonnes need no rebuild.
        /// </summary>
        private void changerexterieur(orateurdiscourslien l)
        {
            l.presentealexterieur = !l.presentealexterieur;
        }


        /// <summary>
        /// Rows of talks sharing numero / 10. They are built once at initialization and not rebuilt
        /// after add or remove, because membership is read at render time through classdiscours.
        /// </summary>
        private List<List<discours>>? discourspardizaine;
        protected override async Task OnInitializedAsync()
        {
            // Captured first so that retourne knows where to return.
            navigatedfrom = navigationmanager!.HistoryEntryState;

            _choixpresentation = 0;
            // Allocated here because remplirtables, called at the end of this method, clears the
            // list rather than creating it.
            nondonnes = new List<discours>();
            donnes = com.bd.getlistediscours(com.orateurselection);
            touslesdiscours = com.bd.discourstable;
            // Sorts the shared com.bd.discourstable in place, ascending by numero; the grouping
            // below relies on this order.
            touslesdiscours!.Sort((d1, d2) =>
            {
                if (d1.numero == d2.numero) return 0;
                if (d1.numero > d2.numero) return 1;
                return -1;
            });

            // Starts a new row whenever numero / 10 changes. Sorted numbers 1, 5, 12, 19, 23 give
            // rows [1, 5], [12, 19] and [23]. Decades without any talk produce no row, and an
            // empty table produces no rows at all.
            int dizaine = -1;
            bool premier = true;
            discourspardizaine = new List<List<discours>>();
            List<discours>? lstdizaine = new List<discours>();
            foreach (discours d in touslesdiscours!)
            {
                if (premier)
                {
                    dizaine = d.numero / 10;
                    premier = false;
                    lstdizaine = new List<discours>();
                    discourspardizaine.Add(lstdizaine);
                }
                if (d.numero / 10 == dizaine)
                {
                    lstdizaine.Add(d);
                }
                else
                {
                    lstdizaine = new List<discours>();
                    discourspardizaine.Add(lstdizaine);
                    dizaine = d.numero / 10;
                    lstdizaine.Add(d);
                }
            }

            // Runs last, once nondonnes has been allocated.
            remplirtables();
        }
        /// <summary>
        /// Goes back to the recorded address with history state "retour"; without recorded state,
        /// the button does nothing.
        /// </summary>
        private void retourne()
        {
            if (string.IsNullOrEmpty(navigatedfrom) == false)
            {
                navigationmanager.NavigateTo(navigatedfrom, new NavigationOptions { HistoryEntryState = "retour" });
            }
            return;
        }

        /// <summary>
        /// Splits lst, in its own order, into consecutive sublists of ten: 23 talks give 10, 10 and
        /// 3, and an empty list gives no sublist. The local list shares the field's name but is a
        /// separate object.
        /// </summary>
        private List<List<discours>>? groupepar10(List<discours> lst)
        {
            List<List<discours>>? discourspardizaine = new List<List<discours>>();

            int i = 0;
            List<discours>? dca = null;
            foreach (discours d in lst)
            {
                if (i == 0)
                {
                    dca = new List<discours>();
                    discourspardizaine.Add(dca);
                }
                dca!.Add(d);

                i++;
                if (i == 10) i = 0;
            }
            return discourspardizaine;
        }
        /// <summary>
        /// on doit faire en sorte que la classe Formmodel est accessible à l'EditForm
        /// </summary>
        private Formmodel formmodel = new Formmodel();
        class Formmodel
        {

        }
    }
}
