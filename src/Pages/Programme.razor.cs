/*
 * Renders the public-talk programme page: a filter form, a table of scheduled presentations
 * grouped by week, and a list of weeks still to be filled. preparation builds every list the
 * render methods read. It sorts com.bd.presentationstable newest first, keeps the rows inside the
 * filter dates, adds placeholders for weeks missing the usual weekday and adds weekday-change
 * markers, then groups rows by week for rowspans and counts. Formdata setters raise onchange,
 * which reruns preparation. Editing navigates away and hands formdata back through
 * com.infosretour.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using raltebex.Shared;
using raltebex.Client.Services;
using Microsoft.AspNetCore.Components;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace raltebex.Client.Pages
{
    [Route("programme")]
    public class Programme : ComponentBase, IDisposable
    {
        /// <summary>
        /// Stored in com.pageretour by action so the edit page can come back here; it must stay
        /// equal to the Route template above.
        /// </summary>
        public const string maroute = "programme";

        [Inject]
        private IJSRuntime? JSRuntime { get; set; }

        [Inject]
        private NavigationManager? navigationmanager { get; set; }

        /// <summary>
        /// com.bd holds the tables read and changed here; the other members of com carry selection,
        /// return info and layout flags between pages.
        /// </summary>
        [Inject]
        private Commun com{ get; set; }

        /// <summary>
        /// When non-null, contenuformulaire shows the delete confirmation instead of the tables;
        /// set by supprimer and cleared by validersuppression.
        /// </summary>
        private presentation suppression;
        /// <summary>
        /// Row whose buttons are shown expanded; boutons compares by reference, so only that exact
        /// presentation instance matches.
        /// </summary>
        private presentation presentationfocus;


        /// <summary>
        /// Bound as the EditForm model; replaced in OnInitializedAsync by the instance handed back
        /// through com.infosretour.
        /// </summary>
        private Formdata formdata = new Formdata();

        /// <summary>
        /// True only while imprimer runs, so the option controls stay out of the printed page.
        /// </summary>
        private bool modeimpression;

        /// <summary>
        /// True until the first preparation has run; lets that pass default datedefin to the newest
        /// row.
        /// </summary>
        private bool init = true;
        /// <summary>
        /// Rows shown by tableau, newest first, after all the preparation passes.
        /// </summary>
        private List<presentationelargie>? presentationelargielist;

        /// <summary>
        /// Change markers dropped by epuresemaine because their week has other rows; reset to null
        /// on each preparation.
        /// </summary>
        private List<presentationelargie>? epuration;

        /// <summary>
        /// Placeholder rows with tag 1 for weeks missing a presentation on the usual weekday;
        /// sorted oldest first for datesapourvoir.
        /// </summary>
        private List<presentationelargie>? manquants;

        /// <summary>
        /// One marker row per entry of changementdejourtable. jour holds the usual weekday in
        /// effect from that week.
        /// </summary>
        private List<presentationelargie>? changementsdejour;


        /// <summary>
        /// Hand-written render tree: each call takes a literal sequence number so the renderer can
        /// diff output between renders, so the numbers must stay constant per call site. EditForm
        /// gets contenuformulaire as its ChildContent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AnchorNavigation>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n");
            builder.AddMarkupContent(2, "<h3>Programme discours publics</h3>\r\n\r\n");
            builder.OpenComponent<EditForm>(3);
            builder.AddAttribute(4, "Model", formdata);
            // The EditContext passed in is not used; the fragment always renders contenuformulaire
            // against formdata.
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => (RenderFragment)contenuformulaire));
            builder.CloseComponent();
        }

        /// <summary>
        /// Option controls are left out while printing; a pending delete confirmation replaces both
        /// tables.
        /// </summary>
        private void contenuformulaire(RenderTreeBuilder b)
        {
            if (!modeimpression)
            {
                options(b);
            }

            if (suppression != null)
            {
                confirmationsuppression(b);
            }
            else
            {
                tableau(b);
                datesapourvoir(b);
            }
        }

        private void options(RenderTreeBuilder b)
        {
            b.OpenElement(6, "button");
            b.AddAttribute(7, "class", "btn btn-primary");
            // imprimer is async void, so this callback returns at its first await while printing
            // carries on.
            b.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => imprimer()));
            b.AddContent(9, " Imprimer ");
            b.CloseElement();
            b.AddMarkupContent(10, "\r\n        ");

            b.OpenElement(11, "table");

            b.OpenElement(12, "tr");
            b.AddMarkupContent(13, "<td><label for=\"modeprogramme\"> mode programme</label></td>\r\n                ");
            b.OpenElement(14, "td");
            b.OpenComponent<InputCheckbox>(15);
            b.AddAttribute(16, "id", "modeprogramme");
            b.AddAttribute(17, "Value", formdata.modeprogramme);
            // modeprogramme has no onchange event; toggling it only shows or hides the row buttons
            // on the next render.
            b.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => formdata.modeprogramme = v));
            b.AddAttribute(19, "ValueExpression", (Expression<Func<bool>>)(() => formdata.modeprogramme));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(20, "\r\n            ");

            b.OpenElement(21, "tr");
            b.AddMarkupContent(22, "<td><label for=\"limitevue\">limiter la vue</label></td>\r\n                ");
            b.OpenElement(23, "td");
            b.OpenComponent<InputCheckbox>(24);
            b.AddAttribute(25, "id", "limitevue");
            b.AddAttribute(26, "Value", formdata.limitevue);
            b.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => formdata.limitevue = v));
            b.AddAttribute(28, "ValueExpression", (Expression<Func<bool>>)(() => formdata.limitevue));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(29, "\r\n            ");

            b.OpenElement(30, "tr");
            b.AddMarkupContent(31, "<td><label for=\"datededebut\">Date de début</label></td>\r\n                ");
            b.OpenElement(32, "td");
            b.OpenComponent<InputDate<DateTime>>(33);
            b.AddAttribute(34, "id", "datededebut");
            b.AddAttribute(35, "Value", formdata.datedebut);
            b.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => formdata.datedebut = v));
            b.AddAttribute(37, "ValueExpression", (Expression<Func<DateTime>>)(() => formdata.datedebut));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();

            // The end date is editable only while limitevue is set; preparation ignores datedefin
            // otherwise, apart from the default set on the first pass.
            if (formdata.limitevue)
            {
                b.OpenElement(38, "tr");
                b.AddMarkupContent(39, "<td><label for=\"datefin\">voir jusqu'au </label></td>\r\n                    ");
                b.OpenElement(40, "td");
                b.OpenComponent<InputDate<DateTime>>(41);
                b.AddAttribute(42, "id", "datefin");
                b.AddAttribute(43, "Value", formdata.datedefin);
                b.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => formdata.datedefin = v));
                b.AddAttribute(45, "ValueExpression", (Expression<Func<DateTime>>)(() => formdata.datedefin));
                b.CloseComponent();
                b.CloseElement();
                b.CloseElement();
            }

            b.CloseElement();
        }

        /// <summary>
        /// A speaker or talk lookup that returns null just leaves that line out.
        /// </summary>
        private void confirmationsuppression(RenderTreeBuilder b)
        {
            b.OpenElement(46, "label");
            b.AddMarkupContent(47, "Voulez vous supprimer la présentation du ");
            b.AddContent(48, suppression.datefrench());
            b.CloseElement();
            b.AddMarkupContent(49, "\r\n        <br>");

            var orateursuppr = com.bd.getorateurfromid(suppression.idorateur);
            if (orateursuppr != null)
            {
                b.OpenElement(50, "label");
                b.AddContent(51, orateursuppr.prenomnom);
                b.CloseElement();
                b.AddMarkupContent(52, "\r\n            <br>");
            }

            var discourssuppr = com.bd.getdiscoursfromid(suppression.iddiscours);
            if (discourssuppr != null)
            {
                b.OpenElement(53, "label");
                b.AddContent(54, discourssuppr.titre);
                b.CloseElement();
            }

            // Copies the field so both callbacks act on this presentation even if suppression
            // changes before the click.
            var aconfirmer = suppression;
            // boutoncellule uses sequence numbers 55 to 59, so the next literal is 60; the Non
            // button then takes 61 to 65.
            boutoncellule(b, 55, " Oui ", () => validersuppression(aconfirmer, true));
            b.AddMarkupContent(60, "\r\n        ");
            boutoncellule(b, 61, " Non ", () => validersuppression(aconfirmer, false));
        }

        /// <summary>
        /// Emits one table row per entry. The week cell is written only on the first row of each
        /// week and spans p.cpt rows as set by epuresemaine, which relies on rows of one week being
        /// adjacent after the date sort in preparation.
        /// </summary>
        private void tableau(RenderTreeBuilder b)
        {
            // MinValue matches no real week start, so the first row always opens a week cell.
            DateTime semaineaffichee = DateTime.MinValue;

            b.OpenElement(66, "table");
            b.AddAttribute(67, "border", "1");

            foreach (var p in presentationelargielist)
            {
                b.OpenElement(68, "tr");
                // The id joins the speaker and talk ids, giving p-1--1 for placeholder and marker
                // rows where both are -1.
                b.AddAttribute(69, "id", "p" + p.presentationassociee.idorateur + "-" + p.presentationassociee.iddiscours);

                DateTime lundi = p.presentationassociee.ansitodatetime().lundidelasemaine();
                if (lundi != semaineaffichee)
                {
                    // preparation stores nbpressemaine on the first row of each week, which is the
                    // row this branch sees; more than one row in the week shows the week in red.
                    string classesemaine = p.nbpressemaine > 1 ? "text-danger" : "text-info";
                    semaineaffichee = lundi;

                    b.OpenElement(70, "td");
                    b.AddAttribute(71, "class", classesemaine);
                    b.AddAttribute(72, "rowspan", p.cpt);
                    b.AddMarkupContent(73, "\r\n                           \r\n                                semaine <br>\r\n                                du  ");
                    b.AddContent(74, lundi.ToString("d"));
                    b.AddMarkupContent(75, " <br>\r\n                                \r\n                                au &nbsp; ");
                    b.AddContent(76, lundi.AddDays(6).ToString("d"));
                    // chgthoraire is set on every row of a week whose change marker epuresemaine
                    // removed.
                    if (p.chgthoraire)
                    {
                        b.AddMarkupContent(77, "<p>changement d'horaire</p>");
                    }
                    b.CloseElement();
                }

                b.OpenElement(78, "td");
                b.OpenElement(79, "span");
                // exceptionjour marks a date that is not on the weekday in force for its week.
                b.AddAttribute(80, "class", p.exceptionjour ? "text-danger" : "");
                b.AddContent(81, jourssemaine.jour(p.presentationassociee.ansitodatetime().DayOfWeek));
                b.AddContent(82, " : ");
                b.AddContent(83, p.presentationassociee.datefrench());
                b.AddContent(84, " **");
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(85, "\r\n\r\n\r\n                    ");

                b.OpenElement(86, "td");
                // -1 is the id preparation gives placeholder and change-marker rows, which have no
                // talk.
                if (p.presentationassociee.iddiscours != -1)
                {
                    b.AddContent(87, com.bd.getdiscoursfromid(p.presentationassociee.iddiscours).numero);
                }
                b.CloseElement();
                b.AddMarkupContent(88, "\r\n                    ");

                b.OpenElement(89, "td");
                if (p.presentationassociee.iddiscours != -1)
                {
                    b.AddContent(90, com.bd.getdiscoursfromid(p.presentationassociee.iddiscours).titre);
                }
                b.CloseElement();
                b.AddMarkupContent(91, "\r\n                    ");

                b.OpenElement(92, "td");
                if (p.presentationassociee.idorateur != -1)
                {
                    var o = com.bd.getorateurfromid(p.presentationassociee.idorateur);
                    b.AddContent(93, o.prenomnom);
                    var s = com.bd.GetAssembleefromid(o.idassemblée);
                    if (s != null)
                    {
                        b.AddMarkupContent(94, "<br>");
                        // fausseassemblee shows the bare name in bold instead of the Assemblée de
                        // prefix.
                        if (s.fausseassemblee)
                        {
                            b.OpenElement(95, "b");
                            b.AddContent(96, s.nom);
                            b.CloseElement();
                        }
                        else
                        {
                            b.AddMarkupContent(97, "<label> Assemblée de </label>");
                            b.AddContent(98, s.nom);
                        }
                    }
                }
                b.CloseElement();

                // Confirmation cell: empty for rows without a speaker, green when confirme()
                // holds, otherwise red listing whether theme or date is still unconfirmed.
                if (p.presentationassociee.idorateur == -1)
                {
                    b.AddMarkupContent(99, "<td></td>");
                }
                else if (p.presentationassociee.confirme())
                {
                    b.AddMarkupContent(100, "<td class=\"table-success\"> Confirmé</td>");
                }
                else
                {
                    b.OpenElement(101, "td");
                    b.AddAttribute(102, "class", "table-danger");
                    if (p.presentationassociee.themenonconfirme)
                    {
                        b.AddMarkupContent(103, "<b>Thème non confirmé</b>\r\n                                    <br>");
                    }
                    if (p.presentationassociee.datenonconfirmee)
                    {
                        b.AddMarkupContent(104, "<b> Date non confirmée</b>\r\n                                    <br>");
                    }
                    b.CloseElement();
                }

                // A non-empty etat is shown instead of the status; preparation fills etat for
                // change markers and same-week placeholders. tag 1 marks placeholder rows.
                if (string.IsNullOrEmpty(p.presentationassociee.etat))
                {
                    b.OpenElement(105, "td");
                    if (p.tag == 1)
                    {
                        b.AddMarkupContent(106, "<label>à pourvoir</label><br>");
                    }
                    b.CloseElement();
                }
                else
                {
                    b.OpenElement(107, "td");
                    b.AddAttribute(108, "class", "alert-info");
                    b.AddContent(109, p.presentationassociee.etat);
                    b.CloseElement();
                }

                // Row buttons appear only outside programme mode.
                if (!formdata.modeprogramme)
                {
                    boutons(b, p.presentationassociee);
                }

                b.CloseElement();
            }

            b.CloseElement();
        }

        /// <summary>
        /// The focused row gets a vertical table of four buttons; every other row gets a + button
        /// and a dropdown with the same four actions. Each lambda captures pres, so a callback acts
        /// on the row it was rendered for.
        /// </summary>
        private void boutons(RenderTreeBuilder b, presentation pres)
        {
            if (pres == presentationfocus)
            {
                b.OpenElement(110, "table");
                // boutonenligne uses seq to seq+5, so the bases step by 7 to keep every sequence
                // number in this block distinct.
                boutonenligne(b, 111, " Modifier  ", () => action(pres));
                boutonenligne(b, 118, " Supprimer ", () => supprimer(pres));
                boutonenligne(b, 125, " vois jusqu'ici ", () => limiter(pres));
                boutonenligne(b, 132, " - ", () => focus(pres, false));
                b.CloseElement();
            }
            else
            {
                // boutoncellule takes 138 to 142; elementmenu uses seq to seq+3, hence bases 150,
                // 155, 160 and 165.
                boutoncellule(b, 138, " + ", () => focus(pres, true));
                b.AddMarkupContent(143, "\r\n                            ");
                b.OpenElement(144, "td");
                b.OpenElement(145, "div");
                b.AddAttribute(146, "class", "dropdown");
                // The toggle button has no Blazor handler; only the menu items raise callbacks
                // here.
                b.AddMarkupContent(147, "<button type=\"button\" class=\"btn btn-primary dropdown-toggle\" data-toggle=\"dropdown\"></button>\r\n                                    ");
                b.OpenElement(148, "div");
                b.AddAttribute(149, "class", "dropdown-menu");
                elementmenu(b, 150, " Modifier  ", () => action(pres));
                elementmenu(b, 155, " Supprimer ", () => supprimer(pres));
                elementmenu(b, 160, " voir jusqu'ici ", () => limiter(pres));
                elementmenu(b, 165, " - ", () => focus(pres, false));
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
            }
        }

        /// <summary>
        /// Uses seq to seq+4 for cell, button, class, onclick and text, so callers must leave that
        /// gap before their next literal.
        /// </summary>
        private void boutoncellule(RenderTreeBuilder b, int seq, string texte, Action clic)
        {
            b.OpenElement(seq, "td");
            b.OpenElement(seq + 1, "button");
            b.AddAttribute(seq + 2, "class", "btn btn-primary");
            b.AddAttribute(seq + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => clic()));
            b.AddContent(seq + 4, texte);
            b.CloseElement();
            b.CloseElement();
        }

        /// <summary>
        /// Wraps boutoncellule in a row: seq for the row, seq+1 to seq+5 for the cell.
        /// </summary>
        private void boutonenligne(RenderTreeBuilder b, int seq, string texte, Action clic)
        {
            b.OpenElement(seq, "tr");
            boutoncellule(b, seq + 1, texte, clic);
            b.CloseElement();
        }

        /// <summary>
        /// Uses seq to seq+3.
        /// </summary>
        private void elementmenu(RenderTreeBuilder b, int seq, string texte, Action clic)
        {
            b.OpenElement(seq, "button");
            b.AddAttribute(seq + 1, "class", "dropdown-item");
            b.AddAttribute(seq + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => clic()));
            b.AddContent(seq + 3, texte);
            b.CloseElement();
        }

        /// <summary>
        /// Lists manquants, sorted oldest first at the end of preparation. The extra column appears
        /// only if some placeholder records another presentation in its week; then every row adds a
        /// cell, empty when it has none, so the columns stay aligned.
        /// </summary>
        private void datesapourvoir(RenderTreeBuilder b)
        {
            b.AddMarkupContent(169, "<p> Dates à pourvoir </p>");

            bool autrepresentation = manquants.Exists(x => x.autrepresentationdsweekend != null);

            b.OpenElement(170, "table");
            b.AddAttribute(171, "border", "1");
            b.OpenElement(172, "tr");
            b.AddMarkupContent(173, "<th> date chaine</th>\r\n                ");
            b.AddMarkupContent(174, "<th>date</th>\r\n                ");
            b.AddMarkupContent(175, "<th>date longue</th>");
            if (autrepresentation)
            {
                b.AddMarkupContent(176, "<th>autre présentation <br>dans la semaine</th>");
            }
            b.CloseElement();

            foreach (var x in manquants)
            {
                // Shows the raw ansidate, then the short and long culture formats d and D.
                DateTime dt = x.presentationassociee.ansitodatetime();

                b.OpenElement(177, "tr");
                b.OpenElement(178, "td");
                b.AddContent(179, x.presentationassociee.ansidate);
                b.CloseElement();
                b.AddMarkupContent(180, "\r\n                    ");
                b.OpenElement(181, "td");
                b.AddContent(182, dt.ToString("d"));
                b.CloseElement();
                b.AddMarkupContent(183, "\r\n                    ");
                b.OpenElement(184, "td");
                b.AddContent(185, dt.ToString("D"));
                b.CloseElement();
                if (autrepresentation)
                {
                    if (x.autrepresentationdsweekend != null)
                    {
                        b.OpenElement(186, "td");
                        b.AddAttribute(187, "class", "alert-info");
                        b.AddContent(188, x.autrepresentationdsweekend.ansitodatetime().ToString("d"));
                        b.CloseElement();
                    }
                    else
                    {
                        b.AddMarkupContent(189, "<td></td>");
                    }
                }
                b.CloseElement();
            }

            b.CloseElement();
            b.AddMarkupContent(212, "<p>et au delà</p>");
        }


        /// <summary>
        /// Compares ansidate strings. For fixed-width digit strings in year-month-day order, such
        /// as the yyyyMMdd placeholders, text order equals date order. croissant false gives newest
        /// first. The sort is in place, so on com.bd.presentationstable it reorders the shared
        /// table.
        /// </summary>
        private void ordonne(List<presentation> lst, bool croissant)
        {

            lst.Sort((p1, p2) => p1.ansidate == p2.ansidate ? 0 : (croissant ? string.Compare(p1.ansidate, p2.ansidate) : string.Compare(p2.ansidate, p1.ansidate)));

        }

        /// <summary>
        /// Hands the presentation, this route and the current formdata to com before leaving; on
        /// return OnInitializedAsync takes formdata back and clears com.infosretour.
        /// </summary>
        private void action(presentation p)
        {
            com.presentationselection = p;
            com.pageretour = Programme.maroute;
            com.infosretour = formdata;
            
            navigationmanager.NavigateTo("presentation", false);
        }
        /// <summary>
        /// Each setter raises onchange only on a real change, so this reruns preparation once for a
        /// new datedefin and once more if limitevue was false.
        /// </summary>
        private void limiter(presentation p)
        {
            formdata.datedefin = p.ansitodatetime();
            formdata.limitevue = true;
           
        }
        /// <summary>
        /// Clearing sets null, which matches no row in boutons.
        /// </summary>
        private void focus(presentation p, bool mettrefocus)
        {
            if (mettrefocus)
            presentationfocus = p;
            else presentationfocus = null;
        }
        /// <summary>
        /// Only switches the view; nothing is removed until validersuppression.
        /// </summary>
        private void supprimer(presentation p)
        {
            suppression = p;
        }

        /// <summary>
        /// Removes the presentation from the shared table and its row from the displayed list
        /// without rerunning preparation, so placeholders and week counts keep their values until
        /// the next filter change. Either answer clears suppression and returns to the tables.
        /// </summary>
        private void validersuppression(presentation p, bool supprimer)
        {
            if (supprimer)
            {
                com.bd.presentationstable.Remove(p);
                var r = presentationelargielist.Find(x => x.presentationassociee == p);
                if (p != null) 
                presentationelargielist.Remove(r);

            }
            suppression = null;
        }

        /// <summary>
        /// Takes the rows of one week. A change marker among them is dropped and queued in
        /// epuration when other rows exist; a marker alone stays. Each remaining row gets
        /// chgthoraire, true when a marker was found, and cpt, the row count used as rowspan.
        /// Example: a marker plus two talks gives cpt 2 and chgthoraire true on both talks.
        /// </summary>
        private void epuresemaine(List<presentationelargie> lst)
        {
            presentationelargie? enlever = null;

            foreach (var a in lst)
            {
                // Uses presentationelargie's equality; if several markers share a week, only the
                // last one found is removed.
                if (changementsdejour.Contains(a)) enlever = a;
            }

            if ((enlever != null) && (lst.Count > 1))
            {
                lst.Remove(enlever);

                if (epuration == null)
                {
                    epuration = new List<presentationelargie>();
                }

                epuration.Add(enlever);
            }

            foreach (var a in lst)
            {
                a.chgthoraire = enlever != null;
                a.cpt = lst.Count;
            }
        }

        /// <summary>
        /// Rebuilds every list the render methods read; called from OnInitializedAsync and from
        /// each onchange through reprepare.
        /// </summary>
        private void preparation()
        {
            // Ordonner les présentations
            ordonne(com.bd.presentationstable, false);

            presentationelargielist = new List<presentationelargie>();

            // Stops at the first presentation older than datedebut but only after adding it, so
            // the list holds one row past the start date. That row takes part in the gap detection
            // below and is then removed by the datedebut filter.
            foreach (presentation p in com.bd.presentationstable)
            {
                if (formdata.limitevue)
                {
                    // Casting TotalDays to int truncates toward zero, so a row 12 hours after
                    // datedefin gives 0.5, then 0, and is still kept.
                    if ((int)(p.ansitodatetime() - formdata.datedefin).TotalDays <= 0)
                    {
                        presentationelargielist.Add(new presentationelargie(p));
                    }
                }
                else
                {
                    presentationelargielist.Add(new presentationelargie(p));
                }

                if ((int)(p.ansitodatetime() - formdata.datedebut).TotalDays < 0)
                {
                    break;
                }
            }
            // The gap loop below subtracts each week start from the previous one and expects a
            // positive gap, so this order must be newest first.
            presentationelargie.ordonne(presentationelargielist,false);



            // Chercher les absences
            bool premiere = true;
            DateTime olddt=DateTime.MinValue;

            // Both lists are rebuilt from scratch on each call.
            manquants = new List<presentationelargie>();
            changementsdejour = new List<presentationelargie>();

            // Récupérer les changement de jour

            foreach (var ch in com.bd.changementdejourtable)
            {
                // Markers carry -1 ids and a fixed etat, so tableau shows them with no talk or
                // speaker; tag 2 sets them apart from placeholders, which use tag 1.
                var pchg = new presentationelargie(new presentation() { ansidate = ch.ansidate, iddiscours = -1, idorateur = -1, etat = "changement d'horaire" });
                pchg.tag = 2;
                pchg.jour = ch.jour;
                changementsdejour.Add(pchg);
            }

            presentationelargie.ordonne(changementsdejour, false);
            presentation? proch = null;
            int pc = 0;


            int jours = 0;
            // With no changes recorded, jr stays (DayOfWeek)0, which is Sunday.
            DayOfWeek jr = (DayOfWeek)jours;
            if (changementsdejour.Count > 0)
            {
                // proch is the next change to compare against and pc its index; with the list
                // newest first, index 0 is the most recent change.
                proch = changementsdejour[0].presentationassociee;
                jours = changementsdejour[0].jour;
                jr = (DayOfWeek)jours;
            }

            foreach (presentationelargie arevoir in presentationelargielist)
            {

                // Advances until a change falls in or before this row's week, so jr becomes the
                // weekday of the newest change not after the row. If every change is later, proch
                // becomes null and jr keeps the oldest change's day for the remaining rows. Rows
                // also go newest first, so pc never moves back.
                if (proch != null)
                {
                    if (arevoir.presentationassociee.ansitodatetime().lundidelasemaine() < proch.ansitodatetime().lundidelasemaine()) {
                            bool encore=true;
                            while (encore)
                            {
                                pc++;

                                if (pc < changementsdejour.Count)
                                {
                                    proch = changementsdejour[pc].presentationassociee;
                                    jours = changementsdejour[pc].jour;
                                    jr = (DayOfWeek)jours;
                                    encore = (arevoir.presentationassociee.ansitodatetime().lundidelasemaine() < proch.ansitodatetime().lundidelasemaine());
                                }
                                else
                                {
                                    proch = null;
                                    encore = false;
                                }
                            }
                    }
                }



                if (arevoir.presentationassociee.ansitodatetime().DayOfWeek != jr)
                {
                    arevoir.exceptionjour = true;
                }
                else
                {
                    arevoir.exceptionjour = false;
                }

                // The first row has no newer week to compare with; it only sets olddt and gets no
                // same-week placeholder check.
                if (premiere)
                {
                    premiere = false;
                    olddt = arevoir.presentationassociee.ansitodatetime().lundidelasemaine();
                }
                else
                {

                    DateTime newdt = arevoir.presentationassociee.ansitodatetime().lundidelasemaine();
                    // olddt is the newer week, so the difference is positive. Example: week starts
                    // 21 days apart give placeholders in the weeks 7 and 14 days before olddt,
                    // then the gap is 7 and the loop ends.
                    TimeSpan isemaine = olddt - (newdt);
                    if (isemaine.Days > 7)
                    {
                        // On en a manqué au moins une

                        while (isemaine.Days > 7)
                        {
                            // Steps back one week at a time and adds a placeholder on the usual day of
                            // each missing week, until the gap is down to 7 days.
                            DateTime dtx = olddt.AddDays(-7);

                            // dtx est le dernier lundi manqué
                            // trouvons changement.idjour jours plus tard
                            DateTime d = dtx;
                            // Starts on the Monday and moves forward to the weekday in force that
                            // week (the newest change on or before it), at most 6 days later.
                            var chg = changementsdejour.Find(x => x.presentationassociee.ansitodatetime().lundidelasemaine() <= dtx);
                            // Falls back to jr when no change is on or before that week.
                            DayOfWeek jx = chg != null ? (DayOfWeek)chg.jour : jr;
                            while (d.DayOfWeek != jx)
                            {
                                d = d.AddDays(1);
                            }

                            // Placeholders use -1 ids and an ansidate in yyyyMMdd, the string
                            // format ordonne compares.
                            presentation pr = new presentation() { ansidate = d.ToString("yyyyMMdd"), iddiscours = -1, idorateur = -1 };
                            var preselargie = new presentationelargie( pr);
                            preselargie.tag = 1;

                            manquants.Add(preselargie);

                            olddt = dtx;
                            isemaine = olddt - (newdt);

                        }
                    }

                    // The test below adds one placeholder on the usual weekday when this week has
                    // a presentation but none on that day and manquants has nothing for it yet;
                    // that second check keeps a week with two off-day presentations to a single
                    // placeholder. presentationelargielist still holds only real presentations at
                    // this point.
                    olddt = newdt;


                    // Cas ou il existe un creneau exceptionnel, une seule date à pourvoir par semaine
                    if (presentationelargielist.Find(x =>x.presentationassociee.ansitodatetime().lundidelasemaine() == olddt & x.presentationassociee.ansitodatetime().DayOfWeek == jr)==null
                        && manquants.Find(x => x.presentationassociee.ansitodatetime().lundidelasemaine() == olddt) == null)
                    {
                        // Pas de créneau cette semaine le jour habituel
                       
                            DateTime d = olddt;
                        // Walks from the week start to jr, at most 6 steps.
                        while (d.DayOfWeek != jr)
                        {
                            d = d.AddDays(1);
                        }

                        Console.WriteLine(newdt.ToString("D"));
                        presentation pr = new presentation() { ansidate = d.ToString("yyyyMMdd"), iddiscours = -1, idorateur = -1 };
                        // A non-empty etat makes tableau show this text instead of à pourvoir.
                        pr.etat += "autre date prévue cette semaine";
                        var preselargie = new presentationelargie( pr);

                        preselargie.tag = 1;




                        // Links the placeholder to the off-day presentation, which datesapourvoir
                        // shows in its extra column.
                        preselargie.autrepresentationdsweekend = arevoir.presentationassociee;

                        manquants.Add(preselargie);
                    }

                }
            }// foreach




            // Placeholders and markers join the displayed list and are sorted in with the real
            // rows.
            foreach (presentationelargie p in manquants)
            {
                presentationelargielist.Add(p);
            }

            foreach (presentationelargie p in changementsdejour)
            {
                presentationelargielist.Add(p);
            }

            presentationelargie.ordonne(presentationelargielist,false);

            presentationelargie? plarg = null;
            List<presentationelargie>? sersem = null;
            // Reset so epuresemaine starts a fresh list for this pass.
            epuration = null;


            // Groups consecutive rows with the same week start, which the sort keeps together, and
            // hands each finished group to epuresemaine; the last group is handled after the loop.
            foreach (var a in presentationelargielist)
            {
                if (plarg == null)
                {
                    plarg = a;
                    sersem = new List<presentationelargie>();
                    sersem.Add(a);
                }
                else
                {
                    if ( (a.presentationassociee.ansitodatetime().lundidelasemaine() )==(plarg.presentationassociee.ansitodatetime().lundidelasemaine()))
                    {
                        sersem.Add(a);
                    }
                    else
                    {
                        epuresemaine(sersem);
                        sersem = new List<presentationelargie>();
                        sersem.Add(a);
                        plarg = a;
                    }

                }
            }

            if (sersem != null) epuresemaine(sersem);

            // Markers are removed only now, because changing a List inside its own foreach throws.
            if (epuration != null)
            {
                foreach (presentationelargie p in epuration)
                {
                    presentationelargielist.Remove(p);
                }

            }



            // reprepare is subscribed only after the first preparation returns, so setting
            // datedefin here does not re-enter preparation through this component.
            // presentationelargielist[0] is the newest row, placeholders and markers included.
            if (init)
            {
                if ((!formdata.limitevue) && (presentationelargielist.Count > 0))
                {
                    formdata.datedefin = presentationelargielist[0].presentationassociee.ansitodatetime();
                }

                init = false;
            }

            if (manquants != null)
            {
                // Ascending for datesapourvoir; presentationelargielist stays newest first.
                presentationelargie.ordonne(manquants, true);
            }

            // Epurer le datedebut 

            List<presentationelargie> aeffacer = new List<presentationelargie>();

            // Drops displayed rows dated before datedebut, including the extra row the first loop
            // kept; manquants is not filtered here. Rows are collected first and removed
            // afterwards, since the list cannot change during its foreach.
            foreach (var p in presentationelargielist)
            {
                if (p.presentationassociee.ansitodatetime() < formdata.datedebut)
                    aeffacer.Add(p);

            }

            foreach (var p in aeffacer) 
            {
                presentationelargielist.Remove(p);
            }




            // Calcul nb de dates par semaine

            // clearer le nombre
            // chercher debut de semaine
            //  pour chaue, si debut semaine change
            //  stocker l'adresse dernier
            //  incrémenter le compteur
            // à la fin 
            DateTime dtsem = DateTime.MinValue;
            // derniereadresse is the first row of the current week and gets the count when the
            // next week begins; the last week is stored after the loop. Example: three rows in one
            // week set nbpressemaine 3 on its first row, and the other two are not set here.
            presentationelargie? derniereadresse=null;
            int compteur = 0;

            foreach (var p in presentationelargielist)
            {

               if (p.presentationassociee.ansitodatetime().lundidelasemaine() != dtsem)
               {
                    dtsem = p.presentationassociee.ansitodatetime().lundidelasemaine();

                    if (derniereadresse != null) derniereadresse.nbpressemaine = compteur;
                    derniereadresse = p;
                    compteur = 0;
               }

               compteur++; 
            }

            if (derniereadresse != null) derniereadresse.nbpressemaine = compteur;
        }


        /// <summary>
        /// Restores the filters saved by action when coming back from the edit page; otherwise
        /// starts at today with programme mode on and no end limit. Those default assignments raise
        /// onchange before any handler is attached, so preparation runs once here, before reprepare
        /// is subscribed.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (com.infosretour != null)
            {
                formdata = (Formdata)com.infosretour;
                // Cleared so a later visit from elsewhere starts with the defaults.
                com.infosretour = null;
            }
            else
            {
                formdata.modeprogramme = true;
                formdata.limitevue = false;
                formdata.datedebut = DateTime.Today;
            }


            preparation();

            // From here on, every filter change reruns preparation through this handler.
            formdata.onchange += reprepare;


        }

        public void reprepare()
        {
            preparation();
        }

        // le filtre est repris au retour de l'édition : la page quittée s'en désabonne
        public void Dispose()
        {
            // Without this, a Formdata handed back through com would keep calling into the
            // disposed component.
            formdata.onchange -= reprepare;
        }

        /// <summary>
        /// Hides the options, nav menu and sidebar, pauses so those renders can reach the page,
        /// opens the browser print through JS interop, then restores everything. modeimpression
        /// needs no StateHasChanged here, because the render that follows the click callback picks
        /// it up.
        /// </summary>
        private async void imprimer()
        {
            modeimpression = true;


            com.hidenavmenu = true;
            com.notifiernavemenu();

            com.masquesidebar = true;
            com.notifierlayout();

            await Task.Delay(100);

            // The identifier print resolves to window.print; the await returns when that call
            // completes.
            await JSRuntime.InvokeAsync<object>("print");
            modeimpression = false;

            com.hidenavmenu = false;
            com.notifiernavemenu();

            com.masquesidebar = false;
            com.notifierlayout();
            // Needed because the code after the awaits runs outside the click callback, so nothing
            // else would re-render with the options shown again.
            this.StateHasChanged();

        }

        /// <summary>
        /// Filter state shared between this page and the edit page. Each setter raises onchange
        /// only when the value really changes, so assigning the current value does not rebuild the
        /// lists.
        /// </summary>
        public class Formdata
        {
            private DateTime _datefin;
            private bool _limitevue;

            private DateTime _datedebut;
            /// <summary>
            /// Raised synchronously inside the setters, so preparation runs before the setter
            /// returns.
            /// </summary>
            public event Action onchange;

            /// <summary>
            /// Has no event: it only changes which parts are rendered.
            /// </summary>
            public bool modeprogramme { get; set; }

            public DateTime datedefin
            {
                get => _datefin;
                set
                {
                    if (value != _datefin)
                    {
                        _datefin = value;

                        onchange?.Invoke();

                    }
                }
            }

            public DateTime datedebut
            {
                get => _datedebut;
                set
                {
                    if (value != _datedebut)
                    {
                        _datedebut = value;
                        onchange?.Invoke();
                    }
                }
            }


            public bool limitevue
            {
                get => _limitevue;
                set
                {
                    if (value != _limitevue)
                    {
                        _limitevue = value;

                        onchange?.Invoke();
                    }
                }
            }


        }

    }



}
