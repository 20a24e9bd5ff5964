/*
 * Blazor page at the assemblee/edition route that either creates a new assemblee or edits the one
 * held in com.assembleeselection, building its markup by hand with RenderTreeBuilder.
 * OnInitializedAsync picks the record and the button text, seeds the static assemblee.idlocale
 * from com.bd and clears any coordinator ids that don't belong to this record. BuildRenderTree
 * wraps an EditForm around a table whose rows come from three helper methods, and each row writes
 * edits straight back into currentassemblee through a setter lambda. The button runs valider,
 * which adds a new record to com.bd.assembleetable once, then returns to the calling page if one
 * was passed in history state.
 */
using raltebex.Client.Composants;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace raltebex.Client.Pages
{
    [Route(AssembleeEdit.maroute)]
    public class AssembleeEdit : ComponentBase
    {
        /// <summary>
        /// Kept as a constant so the Route attribute can reference the same path.
        /// </summary>
        public const string maroute = "assemblee/edition";
        /// <summary>
        /// Empty model: the EditForm only needs some object to build an EditContext for the Input
        /// components, while the edited values live in currentassemblee.
        /// </summary>
        private class Formmodel
        {
        }

        Formmodel formmodel = new Formmodel();

        /// <summary>
        /// Return URL taken from the navigation history state; when it is empty or null, valider
        /// stays on this page.
        /// </summary>
        private string pageappelante { get; set; } = "";
        [Inject]
        private NavigationManager navigationmanager { get; set; }
        [Inject]
        private Commun com { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Edition assemblée</h3>te\r\n");
            builder.OpenComponent<EditForm>(1);
            builder.AddAttribute(2, "Model", formmodel);
            // The EditContext argument is ignored; the fragment only hands its builder to
            // construireformulaire.
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => formulaire => construireformulaire(formulaire)));
            builder.CloseComponent();
        }

        private void construireformulaire(RenderTreeBuilder builder)
        {
            // Sequence numbers are laid out by hand: lignetexte uses seq to seq+5, ligneselection
            // seq to seq+15 and lignecaseacocher seq to seq+6, so each block must start past the
            // previous range. For example, the selection at 19 reaches 34, and the next markup is
            // at 36. Adding a row means shifting every later number.
            builder.OpenElement(4, "table");
            lignetexte(builder, 5, "Nom", currentassemblee.nom, valeur => currentassemblee.nom = valeur);
            builder.AddMarkupContent(11, "\r\n\r\n        ");
            lignetexte(builder, 12, "Numéro", currentassemblee.numero, valeur => currentassemblee.numero = valeur);
            builder.AddMarkupContent(18, "\r\n        ");
            ligneselection(builder, 19, "chargé des discours", currentassemblee.idcdd,
                valeur => currentassemblee.idcdd = valeur, () => currentassemblee.idcdd);
            builder.AddMarkupContent(36, "\r\n        ");
            ligneselection(builder, 37, "coordinateur du collège", currentassemblee.idcca,
                valeur => currentassemblee.idcca = valeur, () => currentassemblee.idcca);
            builder.AddMarkupContent(54, "\r\n        ");
            lignecaseacocher(builder, 55, "Dans la circonscription", currentassemblee.danslacirconscription,
                valeur => currentassemblee.danslacirconscription = valeur, () => currentassemblee.danslacirconscription);
            builder.AddMarkupContent(62, "\r\n        ");
            lignecaseacocher(builder, 63, " Fausse assemblée", currentassemblee.fausseassemblee,
                valeur => currentassemblee.fausseassemblee = valeur, () => currentassemblee.fausseassemblee);
            builder.AddMarkupContent(70, "\r\n        ");
            lignecaseacocher(builder, 71, "est l'assemblée locale", currentassemblee.islocale,
                valeur => currentassemblee.islocale = valeur, () => currentassemblee.islocale);
            builder.AddMarkupContent(78, "\r\n        ");
            builder.OpenElement(79, "tr");
            builder.OpenElement(80, "td");
            builder.OpenElement(81, "button");
            builder.AddAttribute(82, "class", "btn btn-primary");
            // Created with this as receiver, so the page re-renders after valider changes
            // textebouton.
            builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => valider()));
            builder.AddContent(84, textebouton);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void lignetexte(RenderTreeBuilder builder, int seq, string libelle, string valeur, Action<string> affecter)
        {
            builder.OpenElement(seq, "tr");
            builder.AddMarkupContent(seq + 1, "<td><label>" + libelle + "</label></td>");
            builder.OpenElement(seq + 2, "td");
            builder.OpenElement(seq + 3, "input");
            builder.AddAttribute(seq + 4, "value", BindConverter.FormatValue(valeur));
            builder.AddAttribute(seq + 5, "onchange", EventCallback.Factory.CreateBinder(this, affecter, valeur));
            // Tells the renderer that onchange updates the value attribute, which keeps the DOM
            // value and the rendered value in step.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a speaker drop-down plus an OrateurDisplay cell that receives the record and the
        /// chosen id.
        /// </summary>
        private void ligneselection(RenderTreeBuilder builder, int seq, string libelle, int valeur, Action<int> affecter, Expression<Func<int>> expression)
        {
            builder.OpenElement(seq, "tr");
            builder.AddMarkupContent(seq + 1, "<td><label>" + libelle + "</label></td>");
            builder.OpenElement(seq + 2, "td");
            builder.OpenComponent<InputSelect<int>>(seq + 3);
            builder.AddAttribute(seq + 4, "Value", valeur);
            builder.AddAttribute(seq + 5, "ValueChanged", EventCallback.Factory.Create<int>(this, affecter));
            // InputSelect, like other InputBase components, needs ValueExpression to identify its
            // field inside the EditContext.
            builder.AddAttribute(seq + 6, "ValueExpression", expression);
            builder.AddAttribute(seq + 7, "ChildContent", (RenderFragment)(options =>
            {
                // The -1 option matches the id that OnInitializedAsync assigns when no valid
                // speaker is set, so such records show non défini.
                options.AddMarkupContent(seq + 8, "<option value=\"-1\"> non défini</option>");
                foreach (orateur c in com.bd.orateurtable)
                {
                    // Only speakers whose idassemblée equals this record's id are offered; for a
                    // new record, that is the id reserved from assembleetablenextid.
                    if (c.idassemblée == currentassemblee.id)
                    {
                        options.OpenElement(seq + 9, "option");
                        options.AddAttribute(seq + 10, "value", c.id);
                        options.AddContent(seq + 11, c.prenomnom);
                        options.CloseElement();
                    }
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(seq + 12, "td");
            builder.OpenComponent<OrateurDisplay>(seq + 13);
            builder.AddAttribute(seq + 14, "assemblee", currentassemblee);
            builder.AddAttribute(seq + 15, "orateurid", valeur);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a checkbox followed by its label text in the same cell; ValueChanged writes the
        /// new bool through affecter.
        /// </summary>
        private void lignecaseacocher(RenderTreeBuilder builder, int seq, string libelle, bool valeur, Action<bool> affecter, Expression<Func<bool>> expression)
        {
            builder.OpenElement(seq, "tr");
            builder.OpenElement(seq + 1, "td");
            builder.OpenComponent<InputCheckbox>(seq + 2);
            builder.AddAttribute(seq + 3, "Value", valeur);
            builder.AddAttribute(seq + 4, "ValueChanged", EventCallback.Factory.Create<bool>(this, affecter));
            builder.AddAttribute(seq + 5, "ValueExpression", expression);
            builder.CloseComponent();
            builder.AddContent(seq + 6, libelle);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Registered as assemblee.onsetlocale; whenever that callback is invoked, it copies the
        /// static assemblee.idlocale into com.bd.idassembleelocale.
        /// </summary>
        private void setasslocale()
        {
            com.bd.idassembleelocale = assemblee.idlocale;
        }

        assemblee currentassemblee;

        /// <summary>
        /// True until valider has added the new record; it decides whether the button inserts the
        /// record or only returns.
        /// </summary>
        bool creation;
        protected override async Task OnInitializedAsync()
        {
            pageappelante = navigationmanager.HistoryEntryState;
            if (com.assembleeselection == null)
            {
                // l'id que valider donnera, pour que la case "assemblée locale" désigne celle-ci
                currentassemblee = new assemblee() { id = com.bd.assembleetablenextid };
                creation = true;
                textebouton = "ajouter cette assemblée";
            }
            else
            {
                currentassemblee = com.assembleeselection;
                creation = false;
                textebouton = "valider";
            }
            // These are static members; the stored local id is copied in before the callback is
            // attached, so the shared state starts from com.bd's value.
            assemblee.idlocale = com.bd.idassembleelocale;
            assemblee.onsetlocale = setasslocale;
            // A coordinator id is kept only when it names an existing speaker of this same
            // assemblee; otherwise it becomes -1, the one option the drop-down can always match.
            // For example, idcdd 12 pointing at a speaker with idassemblée 3, on a record with id
            // 5, is reset to -1.
            orateur cdr = com.bd.getorateurfromid(currentassemblee.idcdd);
            orateur cca = com.bd.getorateurfromid(currentassemblee.idcca);
            if (cdr != null)
            {
                // For a new record the id is the next one, so a coordinator is kept only if a
                // speaker already carries that congregation id.
                if (cdr.idassemblée != currentassemblee.id)
                {
                    currentassemblee.idcdd = -1; // sélectionner la zone par défaut
                }
            }
            else
            {
                currentassemblee.idcdd = -1; // sélectionner la zone par défaut
            }
            if (cca != null)
            {
                if (cca.idassemblée != currentassemblee.id)
                {
                    currentassemblee.idcca = -1; // sélectionner la zone par défaut
                }
            }
            else
            {
                currentassemblee.idcca = -1; // sélectionner la zone par défaut
            }

        }

        string textebouton = "";
        void valider()
        {
            if (creation)
            {
                // Post-increment: the record takes the current next id and the counter moves on.
                // For example, a next id of 7 gives id 7 and leaves 8, which is the same id set in
                // OnInitializedAsync if no other record was added meanwhile.
                currentassemblee.id = com.bd.assembleetablenextid++;
                com.bd.assembleetable.Add(currentassemblee);
                // ajoutée : un nouveau clic la modifie sur place
                creation = false;
                textebouton = "valider";
            }
            if (!String.IsNullOrEmpty(pageappelante))
            {
                // The return navigation carries retour as its history state.
                navigationmanager.NavigateTo(pageappelante, new NavigationOptions { HistoryEntryState = "retour" });
            }
        }
    }
}
