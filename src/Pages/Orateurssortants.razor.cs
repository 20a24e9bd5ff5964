/*
 * Renders, for one assembly, its outgoing speakers and the talk numbers each one gives. It shows
 * either a compact table of numbers or, when the title option is on, a per-talk table with titles
 * built through preparation and construittclst. OnInitializedAsync picks the assembly from the
 * navigation history state and sets boolsplit, which every later splitlistediscours call reuses.
 * Four checkboxes drawn by casecocher change private flags that the next render reads. Printing
 * runs in steps: imprimer hides navigation and switches to print mode, OnAfterRenderAsync prints
 * once that render has happened, and imprimersuite restores the screen layout.
 */
using raltebex.Client.Services;
using raltebex.Client.Composants;
using raltebex.Shared;
using raltebex.Client.html;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq.Expressions;

namespace raltebex.Client.Pages
{
    [Route(maroute)]
    public class Orateurssortants : ComponentBase
    {
        [Inject]
        NavigationManager navigationmanager { get; set; }

        [Inject]
        private Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

        [Inject]
        Commun com { get; set; }

        /// <summary>
        /// Serves both as the route template and as the history state sent when leaving for a
        /// speaker's talk list.
        /// </summary>
        public const string maroute = "orateurssortants";
        private bool showretour = false;
        private Formdata formdata = new Formdata();
        private string navigatedfrom = "";
        /// <summary>
        /// Static, so the value outlives this component instance: acceslistediscoursorateur writes
        /// it before leaving, and OnInitializedAsync reads it back when the history state is
        /// "retour".
        /// </summary>
        private static string savenavigatedfrom { get; set; } = "";
        /// <summary>
        /// Set by imprimer and read by OnAfterRenderAsync, which clears it before awaiting, so
        /// renders that happen during or after printing do not print again.
        /// </summary>
        bool waitingaffichagepourimpression = false;

        class Formdata
        {
        }

        private bool _touslesorateurscheck;
        private bool touslesorateurscheck { 
            get 
            {
                return _touslesorateurscheck; 
            }
            set
            {
                if (value != _touslesorateurscheck)
                {
                    _touslesorateurscheck = value;
                }
            }
        }

        private bool _modeimpressioncheck = false;
        private bool _touslesdiscourscheck;
        private bool touslesdiscourscheck
        {
            get
            {
                return _touslesdiscourscheck;
            }
            set
            {
                if (value != _touslesdiscourscheck)
                {
                    _touslesdiscourscheck = value;
                }
            }
        }

        private bool poursuivreimpression = false;

        private bool _afficherletitrecheck;
        private bool afficherletitrecheck {
            get
            {
                return _afficherletitrecheck;
            }
            set
            {
                if (value != _afficherletitrecheck)
                {
                    _afficherletitrecheck = value;
                }
            }
        }

        private bool _pdfs;
        private bool pdfs {
            get
            {
                return _pdfs;
            }
            set
            {
                if (value != _pdfs)
                {
                    _pdfs = value;
                }
            }
        }


        /// <summary>
        /// Passed to every OrateurDisplay: in print mode it carries the notsendemail flag,
        /// otherwise the enum value 0, i.e. no flag set.
        /// </summary>
        private OrateurDisplay.quoivoir getoptions { get
            {
                if (modeimpressioncheck) return OrateurDisplay.quoivoir.notsendemail;
                return 0;
            } }

        private bool modeimpressioncheck
        {
            get
            {
                return _modeimpressioncheck;
            }
            set
            {
                if (_modeimpressioncheck != value)
                {
                    _modeimpressioncheck = value;
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h3");
            builder.AddMarkupContent(1, "Assemblée de ");
            // Heading with the name of the assembly chosen in OnInitializedAsync, looked up again
            // on every render.
            builder.AddContent(2, com.bd.GetAssembleefromid(idselectedassemblee).nom);
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n<br>\r\n<br>");
            // The back button appears only when there is a page to return to and the page is not
            // being printed.
            if (showretour && !modeimpressioncheck)
            {
                builder.OpenElement(4, "button");
                builder.AddAttribute(5, "class", "btn btn-primary");
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, retourne));
                builder.AddContent(7, " Retour");
                builder.CloseElement();
            }
            builder.AddMarkupContent(8, "<br>\r\n");
            builder.OpenElement(9, "label");
            // Clicking the list title prints the page as it is, without the print-mode switch that
            // imprimer performs.
            builder.AddAttribute(10, "onclick", new Action(testimprime));
            builder.AddMarkupContent(11, "Liste des discours présentés par orateur sortant");
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n");
            builder.OpenComponent<EditForm>(13);
            builder.AddAttribute(14, "Model", formdata);
            // The EditContext argument is ignored; the form content is always produced by
            // contenuformulaire.
            builder.AddAttribute(15, "ChildContent", (RenderFragment<EditContext>)(context => contenuformulaire));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits an InputCheckbox bound through Value, ValueChanged and ValueExpression, followed
        /// by its label, using seven sequence numbers from seq to seq + 6. Callers must space their
        /// starting numbers by at least 7 so the ranges do not overlap.
        /// </summary>
        void casecocher(RenderTreeBuilder builder, int seq, string id, bool valeur, Action<bool> changement, Expression<Func<bool>> expression, string libelle)
        {
            builder.OpenComponent<InputCheckbox>(seq);
            builder.AddAttribute(seq + 1, "id", id);
            builder.AddAttribute(seq + 2, "Value", valeur);
            builder.AddAttribute(seq + 3, "ValueChanged", EventCallback.Factory.Create<bool>(this, changement));
            builder.AddAttribute(seq + 4, "ValueExpression", expression);
            builder.CloseComponent();
            builder.AddContent(seq + 5, " ");
            builder.AddMarkupContent(seq + 6, "<label for=\"" + id + "\">" + libelle + "</label><br>\r\n        ");
        }

        void contenuformulaire(RenderTreeBuilder builder)
        {
            // The print button and the four options are left out in print mode, so the printout
            // holds only the tables.
            if (!modeimpressioncheck)
            {
                builder.OpenElement(16, "button");
                builder.AddAttribute(17, "class", "btn btn-primary btn-block");
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, imprimer));
                builder.AddContent(19, " Imprimer  ");
                builder.CloseElement();
            }
            // Becomes true as soon as one talk number is shown in parentheses; it then adds the
            // explanatory note under the table.
            bool parentheses = false;
            if (!modeimpressioncheck)
            {
                // Starts at 20, 27, 34 and 41 give the ranges 20–26, 27–33, 34–40 and 41–47, one
                // per checkbox.
                casecocher(builder, 20, "tloc", touslesorateurscheck, v => touslesorateurscheck = v, () => touslesorateurscheck, "voir tous les orateurs");
                casecocher(builder, 27, "tld", touslesdiscourscheck, v => touslesdiscourscheck = v, () => touslesdiscourscheck, "voir aussi les discours non donnés à l'extérieur");
                casecocher(builder, 34, "afftitre", afficherletitrecheck, v => afficherletitrecheck = v, () => afficherletitrecheck, "afficher le titre des discours");
                casecocher(builder, 41, "pdfc", pdfs, v => pdfs = v, () => pdfs, "ne pas voir ceux non présentés selon fichier circonscription");
            }
            // Compact mode: one row per speaker, with that speaker's talk numbers joined in a
            // single cell.
            if (!afficherletitrecheck)
            {
                builder.OpenElement(49, "table");
                builder.AddAttribute(50, "class", "table-bordered ");
                builder.OpenElement(51, "thead");
                builder.OpenElement(52, "tr");
                builder.AddMarkupContent(53, "<th>\r\n                        Nom/coordonnées\r\n                    </th>");
                if (!modeimpressioncheck)
                {
                    builder.AddMarkupContent(54, "<th></th>");
                }
                builder.AddMarkupContent(55, "<th>\r\n                        Discours présentés\r\n                    </th>");
                builder.CloseElement();
                builder.CloseElement();
                // Only speakers whose idassemblée matches the selected assembly are listed.
                foreach (orateur o in com.bd.orateurtable)
                {
                    if (o.idassemblée != idselectedassemblee)
                    {
                        continue;
                    }
                    List<discourselargi> tous = com.bd.getlistediscoursaveclien(o);
                    // tous keeps the full list for the optional second line; liste is the part
                    // selected by boolsplit.
                    List<discourselargi> liste = com.bd.splitlistediscours(tous, boolsplit);
                    // A speaker with nothing to show is skipped unless "voir tous les orateurs" is
                    // checked, in which case the row appears with an empty numbers cell.
                    if (liste.Count == 0 && !touslesorateurscheck)
                    {
                        continue;
                    }
                    builder.OpenElement(56, "tr");
                    builder.OpenElement(57, "td");
                    builder.AddAttribute(58, "rowspan", 1);
                    builder.OpenComponent<OrateurDisplay>(59);
                    builder.AddAttribute(60, "orateur", o);
                    builder.AddAttribute(61, "options", getoptions);
                    builder.CloseComponent();
                    builder.CloseElement();
                    if (!modeimpressioncheck)
                    {
                        builder.OpenElement(62, "td");
                        builder.OpenElement(63, "button");
                        builder.AddAttribute(64, "class", "btn btn-primary");
                        // The lambda captures o, so each button opens the talk list of its own
                        // speaker.
                        builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => acceslistediscoursorateur(o)));
                        builder.AddMarkupContent(66, " >  ");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.OpenElement(67, "td");
                    // premier puts the separator only between numbers that are actually written,
                    // so skipped talks leave no leading or doubled comma.
                    bool premier = true;
                    string texte = "";
                    foreach (discourselargi dl in liste)
                    {
                        bool nonconnu = dl.odlien != null && dl.odlien.pasdonneselonfichiercirconscription;
                        // With the pdfs option, talks flagged as not given according to the
                        // circuit file are left out entirely.
                        if (nonconnu && pdfs)
                        {
                            continue;
                        }
                        if (premier)
                        {
                            premier = false;
                        }
                        else
                        {
                            texte += ", ";
                        }
                        if (nonconnu)
                        {
                            parentheses = true;
                            // Flagged talks are written in parentheses. For example, talks 12, 45
                            // (flagged) and 78 give "12, (45), 78" with pdfs off and "12, 78" with
                            // pdfs on.
                            texte += "(" + dl.discours.numero.ToString() + ")";
                        }
                        else
                        {
                            texte += dl.discours.numero.ToString();
                        }
                    }
                    builder.AddContent(70, texte);
                    builder.AddMarkupContent(71, "\r\n                                <br>");
                    if (touslesdiscourscheck)
                    {
                        // When the extra option is checked, a second line in red lists the numbers
                        // from splitlistediscours(tous, false), joined with "," and no space.
                        texte = string.Join(",", com.bd.splitlistediscours(tous, false).Select(dl => dl.discours.numero.ToString()));
                        builder.OpenElement(72, "span");
                        builder.AddAttribute(73, "class", "alert-danger");
                        builder.AddContent(74, texte);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    // Empty spacer row after each speaker, spanning the three columns.
                    builder.AddMarkupContent(76, "<tr><td colspan=\"3\">&nbsp</td></tr>");
                }
                builder.CloseElement();
                // The note is added after the table has closed, and only if some talk was written
                // in parentheses.
                if (parentheses)
                {
                    builder.AddMarkupContent(77, "<p>les discours entre () ne sont pas connus dans le fichier de la circonscription comme étant présentés par l'orateur'</p>");
                }
            }
            if (afficherletitrecheck)
            {
                // preparation rebuilds lst on every render and returns an empty string; it is
                // called here only for that rebuild.
                builder.AddContent(78, preparation());
                // Tracks the speaker of the previous row, so the speaker cells are written only on
                // that speaker's first row and then span the following rows through rowspan.
                orateur precedent = null;
                builder.OpenElement(79, "table");
                builder.AddAttribute(80, "class", "table-bordered");
                builder.AddMarkupContent(81, "<thead><tr><th>\r\n                        Orateur\r\n                    </th>\r\n                    <th>\r\n                        Numéro\r\n                    </th>\r\n                    <th>\r\n                        Titre\r\n                    </th></tr></thead>");
                foreach (tablecontent tc in lst)
                {
                    orateur courant = (orateur)tc.getobjectoftype(typeof(orateur));
                    builder.OpenElement(82, "tr");
                    // Comparison is by reference; rows built by construittclst for one speaker are
                    // added consecutively and share the same orateur object.
                    if (!ReferenceEquals(courant, precedent))
                    {
                        precedent = courant;
                        builder.OpenElement(83, "td");
                        // The row count comes from tc.Rowspan. The next rows of the same speaker
                        // omit these cells, so the spans fill those columns.
                        builder.AddAttribute(84, "rowspan", tc.Rowspan(courant));
                        if (courant != null)
                        {
                            builder.OpenComponent<OrateurDisplay>(85);
                            builder.AddAttribute(86, "orateur", courant);
                            builder.AddAttribute(87, "options", getoptions);
                            builder.CloseComponent();
                        }
                        builder.CloseElement();
                        if (!modeimpressioncheck)
                        {
                            builder.OpenElement(88, "td");
                            builder.AddAttribute(89, "rowspan", tc.Rowspan(courant));
                            builder.OpenElement(90, "button");
                            builder.AddAttribute(91, "class", "btn btn-primary");
                            builder.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => acceslistediscoursorateur(courant)));
                            builder.AddMarkupContent(93, " >  ");
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                    }
                    discourselargi dl = (discourselargi)tc.getobjectoftype(typeof(discourselargi));
                    if (dl != null)
                    {
                        string classe = "";
                        bool pasexterieur = false;
                        bool nonconnu = false;
                        bool visible = true;
                        if (dl.odlien != null)
                        {
                            // The "not given outside" mark is checked first and applies only when
                            // the selected assembly is the local one. A talk matching both cases
                            // is therefore shown only with that mark, never with the circuit-file
                            // mark.
                            if (!dl.odlien.presentealexterieur && idselectedassemblee == com.bd.idassembleelocale)
                            {
                                classe = "alert-danger";
                                pasexterieur = true;
                            }
                            else if (dl.odlien.pasdonneselonfichiercirconscription)
                            {
                                nonconnu = true;
                                if (pdfs)
                                {
                                    // Only the circuit-file case can hide a talk, and only when
                                    // pdfs is checked.
                                    visible = false;
                                }
                            }
                        }
                        if (visible)
                        {
                            builder.OpenElement(94, "td");
                            builder.AddAttribute(95, "align", "right");
                            builder.OpenElement(96, "span");
                            builder.AddAttribute(97, "class", classe);
                            builder.AddContent(98, dl.discours.numero);
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.OpenElement(100, "td");
                            builder.AddAttribute(101, "align", "left");
                            builder.AddContent(102, dl.discours.titre);
                            builder.CloseElement();
                            if (pasexterieur)
                            {
                                builder.AddMarkupContent(103, "<td class=\"alert-danger\">\r\n                                        pas donné à l'extérieur\r\n                                    </td>");
                            }
                            if (nonconnu)
                            {
                                builder.AddMarkupContent(104, "<td class=\"alert-danger\">\r\n                                        pas présenté par l'orateur selon fichier circonscription\r\n                                    </td>");
                            }
                        }
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        private async void testimprime()
        {

            // Calls the browser's print function through JS interop without awaiting it.
            JSRuntime.InvokeAsync<object>("print");
        }

        private async void attendre()
        {
            // Waits 100 ms, then restores the screen layout through imprimersuite.
            await Task.Delay(100);
            imprimersuite();
        }

        /// <summary>
        /// Static like savenavigatedfrom, so the selected assembly can be restored when the user
        /// comes back with "retour".
        /// </summary>
        public static int saveidassemblee { get; set; } = 0;
        void acceslistediscoursorateur(orateur o)
        {
            // Stores the chosen speaker in the shared service and saves this page's state before
            // navigating. The history state maroute lets the next page know where the user came
            // from.
            com.orateurselection = o;
            saveidassemblee = idselectedassemblee;
            savenavigatedfrom = navigatedfrom;
            navigationmanager.NavigateTo("discours/prononces", new NavigationOptions() { HistoryEntryState = maroute }); ;
        }

        /// <summary>
        /// Fills lst with one tablecontent per shown talk. Each one holds the speaker and the talk,
        /// and is linked to a parent entreetable that stands for the speaker.
        /// </summary>
        void construittclst()
        {
            foreach (orateur o in com.bd.orateurtable)
            {
                if (o.idassemblée == idselectedassemblee)
                {
                    entreetable oo = new entreetable(null, o.GetType());
                    List<discourselargi> temp = com.bd.getlistediscoursaveclien(o);
                    List<discourselargi> l;
                    // With touslesdiscourscheck every linked talk is kept; otherwise only the part
                    // selected by boolsplit.
                    if (touslesdiscourscheck)
                    {
                        l = temp;
                    }
                    else
                    {
                        l = com.bd.splitlistediscours(temp, boolsplit);
                    }
                    foreach (discourselargi dl in l)
                    {
                        // Talks numbered above 900 are never listed in this view: 900 is kept, 901
                        // is dropped. A speaker left with no talk gets no row.
                        if (dl.discours.numero <= 900)
                        {
                            // All talks of one speaker share the parent entry oo, created once per
                            // speaker.
                            entreetable dd = new entreetable(oo, dl.GetType());
                            lst.Add(new tablecontent(dd).addobject(o).addobject(dl));
                        }
                    }
                }
            }
            // init runs only after every entry has been added, once the complete list is known.
            foreach (tablecontent tc in lst)
            {
                tc.tableentry.init();
            }
        }

        tablecontentlist lst;
        List<entree> tableroot;
        /// <summary>
        /// Starts from a new list on every call, so entries from earlier renders are not carried
        /// over. Returns an empty string, so it can be called inside AddContent.
        /// </summary>
        private string preparation()
        {
            lst = new tablecontentlist();
            tableroot = new List<entree>();
            construittclst();
            return "";
        }

        int idselectedassemblee = 0;
        protected override async Task OnInitializedAsync()
        {
            // The history state tells how the page was reached. Empty means direct access,
            // "retour" means coming back from the speaker page, and any other value is the address
            // of the calling page, kept for the back button.
            navigatedfrom = navigationmanager.HistoryEntryState;
            if (string.IsNullOrEmpty(navigatedfrom))
            {
                idselectedassemblee = com.bd.idassembleelocale;
            }
            else
            {
                // On return, the assembly and origin come from the static fields saved before
                // leaving. The back button shows only if an origin had been saved.
                if (navigatedfrom == "retour")
                {
                    idselectedassemblee = saveidassemblee;
                    navigatedfrom = savenavigatedfrom;
                    if (!string.IsNullOrEmpty(navigatedfrom))
                    {
                        showretour = true;
                    }
                }
                else
                {
                    // Reached from another page: the assembly chosen there in the shared service
                    // is used, and navigatedfrom holds the address that retourne goes back to.
                    idselectedassemblee = com.idselectionassemblee;
                    showretour = true;
                }
            }
            // boolsplit is true only for the local assembly. It is passed to every
            // splitlistediscours call in both display modes.
            if (idselectedassemblee == com.bd.idassembleelocale)
            {
                boolsplit = true;
            }
            else
            {
                boolsplit = false;
            }
        }

        bool boolsplit;
        /// <summary>
        /// Runs after each render. When a print has been requested, it gives the print-mode render
        /// 100 ms to settle, opens the browser print dialog, and then switches back to screen mode.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstrender)
        {
            if (waitingaffichagepourimpression)
            {
                waitingaffichagepourimpression = false;
                await Task.Delay(100);
                await JSRuntime.InvokeAsync<object>("print");
                imprimersuite();
            }
        }

        /// <summary>
        /// Hides the navigation menu and sidebar through the shared service and enters print mode.
        /// The actual printing happens in OnAfterRenderAsync after the render that follows this
        /// click.
        /// </summary>
        private async void imprimer()
        {
            com.hidenavmenu = true;
            com.notifiernavemenu();
            com.masquesidebar = true;
            com.notifierlayout();
            poursuivreimpression = true;
            modeimpressioncheck = true;
            waitingaffichagepourimpression = true;
        }

        /// <summary>
        /// Undoes each setting made by imprimer, then requests a render, because this runs outside
        /// an event callback.
        /// </summary>
        private async void imprimersuite()
        {
            modeimpressioncheck = false;
            com.hidenavmenu = false;
            com.notifiernavemenu();
            com.masquesidebar = false;
            com.notifierlayout();
            poursuivreimpression = false;
            StateHasChanged();
        }

        void retourne()
        {
            // Goes back to the saved origin and marks the entry with "retour", so that page knows
            // it was returned to.
            navigationmanager.NavigateTo(navigatedfrom, new NavigationOptions() { HistoryEntryState = "retour" }); ;
        }
    }
}
