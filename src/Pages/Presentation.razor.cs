/*
 * Renders a hand-built edit form for one presentation record. The form shows the speaker, the
 * talk, the date and the state, two confirmation checkboxes, and two selectors that swap the talk
 * or the speaker. All of it reads and writes selection state held in the injected Commun service
 * and its in-memory tables under com.bd. OnInitializedAsync first copies any selected presentation
 * into the page fields and the shared selections. The button in the first row then either creates
 * a new record through ajouter when nothing is selected, or writes the fields back into the
 * selected record through modifier. Both paths end by navigating away.
 */
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore;
using System.Linq.Expressions;

namespace raltebex.Client.Pages;
[Route("presentation")]
public class Presentation : ComponentBase
{
    public const string maroute = "presentation";

    /// <summary>
    /// quelledate holds the date as yyyyMMdd text, loaded from ansidate or rebuilt from formdata.dt
    /// in modifier; it is shown only, while the editable date lives in formdata.
    /// </summary>
    private string? quelledate { get; set; }
    private DateTime datepresentation { get; set; }
    private string? queletat { get; set; }
    /// <summary>
    /// choixdiscours and choixorateur receive the option id picked in the two selects; they stay 0
    /// until a select fires onchange, so pressing a change button first looks up id 0.
    /// </summary>
    private int choixdiscours { get; set; }
    private int choixorateur { get; set; }

    /// <summary>
    /// The EditForm cascades an EditContext, which the InputDate and InputCheckbox components
    /// inside need; the ChildContent lambda ignores that context and returns the contenuformulaire
    /// fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", formdata);
        builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => contenuformulaire));
        builder.CloseComponent();
    }

    /// <summary>
    /// Row order is speaker, talk, date, state, the two checkboxes only when editing an existing
    /// record, then the two change rows; each helper uses its own block of sequence numbers.
    /// </summary>
    void contenuformulaire(RenderTreeBuilder b)
    {
        b.AddMarkupContent(0, "<h3>Edition presentation</h3>\r\n    ");
        b.OpenElement(1, "table");
        b.AddAttribute(2, "border", "1");

        ligneorateur(b);
        lignediscours(b);
        lignedate(b);
        ligneetat(b);
        if (com.presentationselection != null)
        {
            lignescases(b);
        }
        lignechangementdiscours(b);
        lignechangementorateur(b);

        b.CloseElement();
    }

    void ligneorateur(RenderTreeBuilder b)
    {
        b.OpenElement(10, "tr");
        b.AddMarkupContent(11, "<td>\r\n                Orateur\r\n            </td>\r\n            ");
        b.OpenElement(12, "td");
        if (com.orateurselection != null)
        {
            b.AddMarkupContent(13, "<label>Orateur</label> <br>\r\n                    ");
            b.OpenElement(14, "label");
            b.AddContent(15, com.orateurselection.prenomnom);
            b.CloseElement();
            if (!string.IsNullOrEmpty(com.orateurselection.email))
            {
                b.AddMarkupContent(16, "<label> Email : </label> ");
                b.OpenElement(17, "a");
                b.AddAttribute(18, "href", "mailto:" + com.orateurselection.email);
                b.AddContent(19, com.orateurselection.email);
                b.CloseElement();
            }
        }
        b.CloseElement();
        b.AddMarkupContent(20, "\r\n            ");
        b.OpenElement(21, "td");
        // Spanning four rows puts the single add or validate button beside the speaker, talk, date
        // and state rows.
        b.AddAttribute(22, "rowspan", "4");
        // No selected presentation means creation, wired to ajouter; otherwise the button reads
        // Valider and calls modifier, which relies on that selection being non-null.
        if (com.presentationselection == null)
        {
            b.OpenElement(23, "button");
            b.AddAttribute(24, "class", "btn btn-primary");
            b.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)ajouter));
            b.AddContent(26, " ajouter  ");
            b.CloseElement();
        }
        else
        {
            b.OpenElement(27, "button");
            b.AddAttribute(28, "class", "btn btn-primary");
            b.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)modifier));
            b.AddContent(30, " Valider  ");
            b.CloseElement();
        }
        b.CloseElement();
        b.CloseElement();
    }

    void lignediscours(RenderTreeBuilder b)
    {
        b.AddMarkupContent(40, "\r\n        ");
        b.OpenElement(41, "tr");
        b.AddMarkupContent(42, "<td>\r\n                Discours\r\n            </td>\r\n            ");
        b.OpenElement(43, "td");
        if (com.discoursselection != null)
        {
            b.AddMarkupContent(44, "<label>Discours</label> <br>\r\n                    ");
            b.OpenElement(45, "label");
            b.AddContent(46, com.discoursselection.numero);
            b.CloseElement();
            b.AddMarkupContent(47, "\r\n                    ");
            b.OpenElement(48, "label");
            b.AddContent(49, com.discoursselection.titre);
            b.AddContent(50, ";");
            b.CloseElement();
        }
        b.CloseElement();
        b.CloseElement();
    }

    void lignedate(RenderTreeBuilder b)
    {
        b.AddMarkupContent(60, "\r\n        ");
        b.OpenElement(61, "tr");
        b.AddMarkupContent(62, "<td>\r\n                Date\r\n            </td>\r\n            ");
        b.OpenElement(63, "td");
        b.OpenElement(64, "input");
        b.AddAttribute(65, "readonly");
        b.AddAttribute(66, "value", BindConverter.FormatValue(quelledate));
        b.AddAttribute(67, "oninput", EventCallback.Factory.CreateBinder(this, (Action<string?>)(valeur => quelledate = valeur), quelledate));
        b.SetUpdatesAttributeName("value");
        b.CloseElement();
        b.CloseElement();
        // An empty cell sits between the read-only stored date and the editable InputDate.
        b.AddMarkupContent(68, "\r\n            <td></td>\r\n            ");
        b.OpenElement(69, "td");
        b.OpenComponent<InputDate<DateTime>>(70);
        // ValueExpression lets the EditForm identify formdata.dt as the bound field; ValueChanged
        // writes the picked date back into formdata.
        b.AddAttribute(71, "Value", formdata.dt);
        b.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (Action<DateTime>)(valeur => formdata.dt = valeur)));
        b.AddAttribute(73, "ValueExpression", (Expression<Func<DateTime>>)(() => formdata.dt));
        b.CloseComponent();
        b.CloseElement();
        b.CloseElement();
    }

    void ligneetat(RenderTreeBuilder b)
    {
        b.AddMarkupContent(80, "\r\n        ");
        b.OpenElement(81, "tr");
        b.AddMarkupContent(82, "<td>\r\n                Etat\r\n            </td>\r\n            ");
        b.OpenElement(83, "td");
        b.OpenElement(84, "input");
        b.AddAttribute(85, "value", BindConverter.FormatValue(queletat));
        // The binder runs on every keystroke, so queletat always matches the box when a button is
        // clicked.
        b.AddAttribute(86, "oninput", EventCallback.Factory.CreateBinder(this, (Action<string?>)(valeur => queletat = valeur), queletat));
        b.SetUpdatesAttributeName("value");
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
    }

    void lignescases(RenderTreeBuilder b)
    {
        // p supplies only the initial checkbox values; ValueChanged writes straight into
        // com.presentationselection, so ticking a box changes the shared record at once, before
        // Valider.
        presentation p = com.presentationselection;

        b.OpenElement(90, "tr");
        b.AddMarkupContent(91, "<label for=\"dnc\">Date non confirmée</label>\r\n                ");
        b.OpenElement(92, "td");
        b.OpenComponent<InputCheckbox>(93);
        b.AddAttribute(94, "id", "dnc");
        b.AddAttribute(95, "Value", p.datenonconfirmee);
        b.AddAttribute(96, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Action<bool>)(valeur => com.presentationselection.datenonconfirmee = valeur)));
        b.AddAttribute(97, "ValueExpression", (Expression<Func<bool>>)(() => com.presentationselection.datenonconfirmee));
        b.CloseComponent();
        b.CloseElement();
        b.CloseElement();

        b.AddMarkupContent(98, "\r\n            ");
        b.OpenElement(99, "tr");
        b.AddMarkupContent(100, "<label for=\"tnc\">Thème non confirmé</label>\r\n                ");
        b.OpenElement(101, "td");
        b.OpenComponent<InputCheckbox>(102);
        b.AddAttribute(103, "id", "tnc");
        b.AddAttribute(104, "Value", p.themenonconfirme);
        b.AddAttribute(105, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Action<bool>)(valeur => com.presentationselection.themenonconfirme = valeur)));
        b.AddAttribute(106, "ValueExpression", (Expression<Func<bool>>)(() => com.presentationselection.themenonconfirme));
        b.CloseComponent();
        b.CloseElement();
        b.CloseElement();
    }

    void lignechangementdiscours(RenderTreeBuilder b)
    {
        b.OpenElement(110, "tr");
        b.AddMarkupContent(111, "<td>\r\n                Changement de discours\r\n            </td>\r\n            ");
        b.OpenElement(112, "td");
        b.OpenElement(113, "select");
        // The binder converts the chosen option value to int. Each option carries d.id while
        // showing numero and titre, listed in the numero order set by OnInitializedAsync.
        b.AddAttribute(114, "value", BindConverter.FormatValue(choixdiscours));
        b.AddAttribute(115, "onchange", EventCallback.Factory.CreateBinder(this, (Action<int>)(valeur => choixdiscours = valeur), choixdiscours));
        b.SetUpdatesAttributeName("value");
        foreach (discours d in com.bd.discourstable)
        {
            b.OpenElement(116, "option");
            b.AddAttribute(117, "value", d.id);
            b.AddContent(118, d.numero);
            b.AddContent(119, " ");
            b.AddContent(120, d.titre);
            b.CloseElement();
        }
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(121, "\r\n            ");
        b.OpenElement(122, "td");
        b.OpenElement(123, "button");
        b.AddAttribute(124, "class", "btn btn-primary");
        b.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)changerdiscours));
        b.AddContent(126, " Changer de discours ");
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
    }

    void lignechangementorateur(RenderTreeBuilder b)
    {
        b.AddMarkupContent(130, "\r\n        ");
        b.OpenElement(131, "tr");
        b.AddMarkupContent(132, "<td>\r\n                Changement d'orateur\r\n            </td>\r\n           \r\n            ");
        b.OpenElement(133, "td");
        b.OpenElement(134, "select");
        b.AddAttribute(135, "value", BindConverter.FormatValue(choixorateur));
        b.AddAttribute(136, "onchange", EventCallback.Factory.CreateBinder(this, (Action<int>)(valeur => choixorateur = valeur), choixorateur));
        b.SetUpdatesAttributeName("value");
        // Speakers are listed in the stored order of orateurtable, each option valued by its id.
        foreach (orateur o in com.bd.orateurtable)
        {
            b.OpenElement(137, "option");
            b.AddAttribute(138, "value", o.id);
            b.AddContent(139, o.prenomnom);
            b.CloseElement();
        }
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(140, "\r\n            ");
        b.OpenElement(141, "td");
        b.OpenElement(142, "button");
        b.AddAttribute(143, "class", "btn btn-primary");
        b.AddAttribute(144, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)changerorateur));
        b.AddContent(145, " Changer d'orateur ");
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
    }

    /// <summary>
    /// The looked-up talk becomes the shared selection; when a record is being edited its
    /// iddiscours is also set immediately, without waiting for Valider.
    /// </summary>
    void changerdiscours()
    {
        com.discoursselection = com.bd.getdiscoursfromid(choixdiscours);
        if (com.presentationselection != null)
        {
            com.presentationselection.iddiscours = choixdiscours;
        }
    }
    /// <summary>
    /// Same pattern as changerdiscours, for the speaker and idorateur.
    /// </summary>
    void changerorateur()
    {
        com.orateurselection = com.bd.getorateurfromid(choixorateur);
        if (com.presentationselection != null)
        {
            com.presentationselection.idorateur = choixorateur;
        }
    }
    void ajouter()
    {
        // sans orateur choisi rien n'est ajouté et aucun id n'est pris
        if (com.orateurselection == null) return;
        // The id is taken with a post-increment: if presentationstablenextid is 7, the record gets
        // 7 and the counter becomes 8.
        presentation nouvelle = new presentation();
        nouvelle.id = com.bd.presentationstablenextid++;
        // -1 marks a record with no talk; OnInitializedAsync checks for that value when reloading.
        if ( com.discoursselection == null ) { nouvelle.iddiscours = -1; }
        else { nouvelle.iddiscours = com.discoursselection.id;}
        nouvelle.idorateur = com.orateurselection.id;
        nouvelle.ansidate = quelledate;
        // The stored ansidate ends up as formdata.dt formatted yyyyMMdd, eight digits of year,
        // month and day.
        nouvelle.ansidate = formdata.dt.ToString("yyyyMMdd");
        nouvelle.etat = queletat;
        com.bd.presentationstable.Add(nouvelle);
        // After adding, the page moves to the parorateur route.
        navigationmanager.NavigateTo("parorateur");

    }
    /// <summary>
    /// Writes the edited date text and state into the selected record and clears datereprise, then
    /// builds a return link to the row.
    /// </summary>
    void modifier()
    {
        presentation p = com.presentationselection;
        quelledate = formdata.dt.ToString("yyyyMMdd");
        p.ansidate = quelledate;
        p.datereprise = "";
        p.etat = queletat;
        // Une date à pourvoir n'est pas encore dans la table : elle y entre avec le prochain id.
        if (!com.bd.presentationstable.Contains(p))
        {
            p.id = com.bd.presentationstablenextid++;
            com.bd.presentationstable.Add(p);
        }
        // The link is pageretour plus a fragment "#p" + idorateur + "-" + iddiscours, then a
        // ":~:text=" text fragment holding the URL-encoded datefrench text, so the browser scrolls
        // to and highlights that row; speaker 3 with talk 12 gives "#p3-12:~:text=...".
        navigationmanager.NavigateTo(com.pageretour + "#p" + p.idorateur.ToString() + "-" + p.iddiscours.ToString() +":~:text="  + System.Web.HttpUtility.UrlEncode(p.datefrench()));
    }


    /// <summary>
    /// lequel 0 sets datenonconfirmee and 1 sets themenonconfirme; any other value leaves p
    /// unchanged. aChecked must be a boxed bool or the cast throws.
    /// </summary>
    void CheckboxClicked(presentation p, int lequel, object aChecked)
    {
        bool check = (bool)aChecked;
        switch (lequel)
        {
            case 0:
                {
                    p.datenonconfirmee = check;
                    break;
                }
            case 1:
                {
                    p.themenonconfirme = check;
                    break;
                }

        }
    }
    /// <summary>
    /// Runs before the first render, so the rows show these values. A new record starts at the
    /// current time. An existing one loads its date through ansitodatetime, re-resolves speaker and
    /// talk from their ids (with -1 giving no talk), and copies its date text and state.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        datepresentation = DateTime.Now;

        if (com.presentationselection == null)
        {
            formdata.dt = DateTime.Now;
        }
        else
        {
            formdata.dt = (com.presentationselection.ansitodatetime());
            com.orateurselection = com.bd.getorateurfromid(com.presentationselection.idorateur);
            if ( com.presentationselection.iddiscours != -1)
            {
                com.discoursselection = com.bd.getdiscoursfromid(com.presentationselection.iddiscours);
            } else
            {
                com.discoursselection = null;
            }
            quelledate = com.presentationselection.ansidate;
            queletat = com.presentationselection.etat;
        }
        // Sorts the shared discourstable in place by ascending numero, so the new order persists
        // for anything else reading it. Equal numbers compare as 0, and List.Sort may reorder such
        // entries.
        com.bd.discourstable.Sort((d1, d2) => { int val = 0; if (d1.numero != d2.numero) { val = ((d1.numero < d2.numero) ? -1 : 1); } return val; });


    }

    [Inject]
    private NavigationManager navigationmanager { get; set; }
    [Inject]
    private Commun com { get; set; }

    /// <summary>
    /// formdata is the EditForm model; its dt starts at the current time and OnInitializedAsync
    /// overwrites it.
    /// </summary>
    modele formdata = new();

    /// <summary>
    /// Wraps the single DateTime bound to InputDate, because the EditForm needs an object as its
    /// Model.
    /// </summary>
    class modele
    {
        DateTime _dt = DateTime.Now;
        public DateTime dt
        {
            get { return _dt; }
            set { _dt = value; }
        }
    }
}
