/*
 * Edits one orateur, or creates one, in the loaded base com.bd. Initialization takes
 * com.orateurselection when it is set, otherwise a new orateur, and records the history entry
 * state as the address to return to. The form binds the name, e-mail and phone rows and the
 * assemblée choice straight onto that object. valider adds a new orateur to orateurtable with the
 * next id and navigates back. com.bd must already be loaded, because the assemblée list and
 * valider both read it.
 */
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace raltebex.Client.Pages
{
    [Route(maroute)]
    public class OrateurEdit : ComponentBase
    {
        [Inject] Commun com { get; set; }
        [Inject] NavigationManager navigationmanager { get; set; }

        public const string maroute = "orateur/edition";

        /// <summary>
        /// Set in OnInitializedAsync before the first render; the render code assumes it is
        /// non-null.
        /// </summary>
        orateur currentorateur;

        /// <summary>
        /// True while currentorateur has not yet been added to orateurtable.
        /// </summary>
        bool creation;

        string textebouton = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Edition orateur</h3>\r\n\r\n\r\n");
            builder.OpenComponent<EditForm>(1);
            builder.AddAttribute(2, "Model", currentorateur);
            // ChildContent receives the EditContext as context, which is not used. Fields are
            // bound by hand rather than through the input components.
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => formulaire =>
            {
                formulaire.OpenElement(4, "table");

                formulaire.OpenElement(5, "tr");
                formulaire.AddMarkupContent(6, "<td><label for=\"prenomnom\">Prénom Nom</label></td>\r\n            ");
                formulaire.OpenElement(7, "td");
                formulaire.OpenElement(8, "input");
                formulaire.AddAttribute(9, "id", "prenomnom");
                // Manual two-way binding: value shows the current text, and the onchange binder
                // writes the new string back. SetUpdatesAttributeName tells the renderer the
                // browser changes value itself, so diffs stay correct. Updates arrive on change,
                // not on each keystroke.
                formulaire.AddAttribute(10, "value", BindConverter.FormatValue(currentorateur.prenomnom));
                formulaire.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, (string valeur) => currentorateur.prenomnom = valeur, currentorateur.prenomnom));
                formulaire.SetUpdatesAttributeName("value");
                formulaire.CloseElement();
                formulaire.CloseElement();
                formulaire.CloseElement();
                formulaire.AddMarkupContent(12, "\r\n        \r\n       ");

                formulaire.OpenElement(13, "tr");
                formulaire.AddMarkupContent(14, "<td>\r\n               Adresses éléctroniques\r\n           </td>\r\n           ");
                formulaire.OpenElement(15, "td");
                formulaire.OpenElement(16, "button");
                formulaire.AddAttribute(17, "class", "btn btn-primary");
                // Adds a placeholder row; Blazor re-renders after the callback, so the new row
                // appears at once.
                formulaire.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ajouteremail));
                formulaire.AddContent(19, " Ajouter  ");
                formulaire.CloseElement();
                formulaire.CloseElement();
                formulaire.CloseElement();
                if (currentorateur.emails != null)
                {
                    // Each iteration gets its own ms, so every row's binders write into that row's
                    // Multistring. Rows share sequence numbers and are matched by position.
                    foreach (var ms in currentorateur.emails)
                    {
                        formulaire.OpenElement(20, "tr");
                        formulaire.OpenElement(21, "td");
                        formulaire.OpenElement(22, "input");
                        formulaire.AddAttribute(23, "value", BindConverter.FormatValue(ms.nature));
                        formulaire.AddAttribute(24, "onchange", EventCallback.Factory.CreateBinder(this, (string valeur) => ms.nature = valeur, ms.nature));
                        formulaire.SetUpdatesAttributeName("value");
                        formulaire.CloseElement();
                        formulaire.CloseElement();
                        formulaire.AddMarkupContent(25, "\r\n                ");
                        formulaire.OpenElement(26, "td");
                        formulaire.OpenElement(27, "input");
                        formulaire.AddAttribute(28, "value", BindConverter.FormatValue(ms.valeur));
                        formulaire.AddAttribute(29, "onchange", EventCallback.Factory.CreateBinder(this, (string valeur) => ms.valeur = valeur, ms.valeur));
                        formulaire.SetUpdatesAttributeName("value");
                        formulaire.CloseElement();
                        formulaire.CloseElement();
                        formulaire.CloseElement();
                    }
                }

                formulaire.OpenElement(30, "tr");
                formulaire.AddMarkupContent(31, "<td>\r\n                Numéros de téléphone\r\n            </td>\r\n            ");
                formulaire.OpenElement(32, "td");
                formulaire.OpenElement(33, "button");
                formulaire.AddAttribute(34, "class", "btn btn-primary");
                // Works like the e-mail button, adding a phone row through ajoutertel.
                formulaire.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ajoutertel));
                formulaire.AddContent(36, " Ajouter  ");
                formulaire.CloseElement();
                formulaire.CloseElement();
                formulaire.CloseElement();
                if (currentorateur.telephones != null)
                {
                    foreach (var ms in currentorateur.telephones)
                    {
                        formulaire.OpenElement(37, "tr");
                        formulaire.OpenElement(38, "td");
                        formulaire.OpenElement(39, "input");
                        formulaire.AddAttribute(40, "value", BindConverter.FormatValue(ms.nature));
                        formulaire.AddAttribute(41, "onchange", EventCallback.Factory.CreateBinder(this, (string valeur) => ms.nature = valeur, ms.nature));
                        formulaire.SetUpdatesAttributeName("value");
                        formulaire.CloseElement();
                        formulaire.CloseElement();
                        formulaire.AddMarkupContent(42, "\r\n                    ");
                        formulaire.OpenElement(43, "td");
                        formulaire.OpenElement(44, "input");
                        formulaire.AddAttribute(45, "value", BindConverter.FormatValue(ms.valeur));
                        formulaire.AddAttribute(46, "onchange", EventCallback.Factory.CreateBinder(this, (string valeur) => ms.valeur = valeur, ms.valeur));
                        formulaire.SetUpdatesAttributeName("value");
                        formulaire.CloseElement();
                        formulaire.CloseElement();
                        formulaire.CloseElement();
                    }
                }

                formulaire.OpenElement(47, "tr");
                formulaire.AddMarkupContent(48, "<td><label for=\"asslist\">Assemblée</label></td>\r\n            ");
                formulaire.OpenElement(49, "td");
                formulaire.OpenElement(50, "select");
                formulaire.AddAttribute(51, "id", "asslist");
                formulaire.AddAttribute(52, "value", BindConverter.FormatValue(currentorateur.idassemblée));
                // CreateBinder<int> converts the chosen option's value text to an int before
                // storing it in idassemblée.
                formulaire.AddAttribute(53, "onchange", EventCallback.Factory.CreateBinder(this, (int valeur) => currentorateur.idassemblée = valeur, currentorateur.idassemblée));
                formulaire.SetUpdatesAttributeName("value");
                // Options come from com.bd.assembleetable, which OnInitializedAsync has already
                // sorted.
                foreach (var asse in com.bd.assembleetable)
                {
                    formulaire.OpenElement(54, "option");
                    formulaire.AddAttribute(55, "value", asse.id);
                    formulaire.AddContent(56, asse.nom);
                    formulaire.CloseElement();
                }
                formulaire.CloseElement();
                formulaire.CloseElement();
                formulaire.CloseElement();
                formulaire.AddMarkupContent(57, "\r\n        ");

                formulaire.OpenElement(58, "tr");
                formulaire.OpenElement(59, "td");
                formulaire.AddAttribute(60, "colspan", "3");
                formulaire.OpenElement(61, "button");
                formulaire.AddAttribute(62, "class", "btn btn-primary btn-block");
                formulaire.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => valider()));
                // The label follows creation: "ajouter cet orateur" for a new orateur, "valider"
                // otherwise.
                formulaire.AddContent(64, textebouton);
                formulaire.CloseElement();
                formulaire.CloseElement();
                formulaire.CloseElement();

                formulaire.CloseElement();

                if (currentorateur.infosdiverses != null)
                {
                    formulaire.OpenElement(65, "table");
                    foreach (var info in currentorateur.infosdiverses)
                    {
                        // The list is read-only. Entries whose Value is the empty string are
                        // skipped, while a null Value still gets a row.
                        if (info.Value != "")
                        {
                            formulaire.OpenElement(66, "tr");
                            formulaire.OpenElement(67, "td");
                            formulaire.AddContent(68, info.Key);
                            formulaire.CloseElement();
                            formulaire.AddMarkupContent(69, "\r\n                        ");
                            formulaire.OpenElement(70, "td");
                            formulaire.AddContent(71, info.Value);
                            formulaire.CloseElement();
                            formulaire.CloseElement();
                        }
                    }
                    formulaire.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Creates the list on first use, then appends a row with both fields set to "définir" for
        /// the user to overwrite.
        /// </summary>
        private void ajouteremail()
        {
            if (currentorateur.emails == null)
            {
                currentorateur.emails = new List<Multistring>();
            }
            Multistring em = new Multistring();
            em.nature = "définir";
            em.valeur = "définir";
            currentorateur.emails.Add(em);
        }
        /// <summary>
        /// Same steps as ajouteremail, applied to the telephones list.
        /// </summary>
        private void ajoutertel()
        {
            if (currentorateur.telephones == null)
            {
                currentorateur.telephones = new List<Multistring>();
            }
            Multistring em = new Multistring();
            em.nature = "définir";
            em.valeur = "définir";
            currentorateur.telephones.Add(em);
        }
        bool retour { get; set; }
        string navigatedfrom { get; set; }
        /// <summary>
        /// There is no await here, so this completes before the first render and currentorateur is
        /// set when BuildRenderTree runs. An await placed before the assignment would let the
        /// render see null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The calling page is expected to pass the address to come back to as the history
            // entry state; valider navigates there.
            navigatedfrom = navigationmanager.HistoryEntryState;
            // retour records that this entry was reached with the state "retour".
            if (navigationmanager.HistoryEntryState == "retour")
            {
                retour = true;
            }
            if (com.orateurselection == null)
            {
                currentorateur = new orateur();
                creation = true;
                textebouton = "ajouter cet orateur";
            }
            else
            {
                // Same object, not a copy: bound edits apply to the selection immediately, and
                // valider has nothing to copy back.
                currentorateur = com.orateurselection;
                creation = false;
                textebouton = "valider";
            }
            com.bd.triassembleetable();
        }
        /// <summary>
        /// Adds a new orateur once, then navigates back when a return address was given; without
        /// one the page stays put. Nothing here writes com.bd to storage.
        /// </summary>
        private void valider()
        {

            //si c'est une creation ici
            if (creation)
            {
                // Post-increment: with orateurtablenextid at 12, the orateur gets id 12 and the
                // counter becomes 13.
                currentorateur.id = com.bd.orateurtablenextid++;
                com.bd.orateurtable.Add(currentorateur);
                // ajouté : un nouveau clic le modifie sur place
                creation = false;
                textebouton = "valider";
            }
            if (!String.IsNullOrEmpty(navigatedfrom) )
            {
                // The new history entry carries the state "retour", so the target page can tell it
                // is being revisited.
                navigationmanager.NavigateTo(navigatedfrom, new NavigationOptions { HistoryEntryState = "retour" });
            }
        }
    }
}
