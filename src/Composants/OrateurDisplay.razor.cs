/*
 * Renders one speaker's contact card as a Blazor render tree. It shows the name, with an edit menu
 * when a parent supplies onorateuredit, then a three-column table of phone numbers and email
 * addresses. Depending on the options flags, it also shows the speaker's assembly name and the
 * non-empty miscellaneous info entries. The speaker comes either straight from the orateur
 * parameter or from the assemblee and orateurid setters, which reload it from com.bd and keep it
 * only if it belongs to that assembly. While the resolved speaker is null, the outer div stays
 * empty apart from its print style.
 */
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;

namespace raltebex.Client.Composants
{
    public class OrateurDisplay : ComponentBase
    {
        /// <summary>
        /// Bit flags combined into options. notsendemail works in reverse: the mail link column
        /// appears only when that flag is absent.
        /// </summary>
        [Flags] public enum quoivoir { assemblee = 1, details = 2, notsendemail=4  }
        /// <summary>
        /// Stores the speaker as given. A later call to the assemblee or orateurid setter replaces
        /// it, so the value kept depends on which setter runs last.
        /// </summary>
        [Parameter] public orateur? orateur { set { _orateur = value; } }
        /// <summary>
        /// Re-resolves the speaker on every set from the current orateurid, so a failed lookup or a
        /// missing match clears it.
        /// </summary>
        [Parameter] public assemblee? assemblee { set { _assemblee = value; checkorateurinassemblee(); } }
        /// <summary>
        /// Re-resolves the speaker on every set against the current assembly; an id of -1 clears it
        /// without any lookup.
        /// </summary>
        [Parameter] public int orateurid { set { _orateurid = value; checkorateurinassemblee(); } }
        [Parameter]
        public quoivoir options { get; set; }

        /// <summary>
        /// When a parent binds this, the name appears in a dropdown whose edit entry passes the
        /// current speaker back.
        /// </summary>
        [Parameter]
        public EventCallback<orateur> onorateuredit { get; set; }

        [Inject]
        private NavigationManager? navigationmanager { get; set; }
        [Inject]
        private Services.Commun com { get; set; }

        private assemblee? _assemblee;
        private orateur? _orateur;
        private int _orateurid;

        /// <summary>
        /// Sequence numbers are fixed per source position, as the render-tree diff expects, so rows
        /// emitted inside loops reuse the same numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Print-only style that makes the Bootstrap table cell borders transparent when the
            // page is printed.
            builder.AddMarkupContent(1, "<style media=\"print\">\n.table td {\n    border: 1px solid transparent !important;\n}\n</style>");
            if (_orateur != null)
            {
                // Without a bound callback there is no edit menu, only the name in bold.
                if (onorateuredit.HasDelegate)
                {
                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "class", "dropdown");
                    builder.AddMarkupContent(4, "<button type=\"button\" class=\"btn btn-primary dropdown-toggle\" data-toggle=\"dropdown\"></button>");
                    builder.OpenElement(5, "label");
                    builder.AddContent(6, _orateur.prenomnom);
                    builder.CloseElement();
                    builder.OpenElement(7, "div");
                    builder.AddAttribute(8, "class", "dropdown-menu");
                    builder.OpenElement(9, "button");
                    builder.AddAttribute(10, "class", "dropdown-item");
                    builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, editorateur));
                    builder.AddContent(12, " Editer l'orateur  ");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(13, "<br>");
                }
                else
                {
                    builder.OpenElement(14, "b");
                    builder.OpenElement(15, "label");
                    builder.AddContent(16, _orateur.prenomnom);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // Header rows span three columns. Phone rows use a label cell plus a two-column
                // value cell; email rows use a label, a value and an optional link cell.
                builder.OpenElement(17, "table");
                builder.AddAttribute(18, "class", "table table-sm");
                builder.AddAttribute(19, "width", "100%");
                // A null list and an empty list both give the "none known" header, the latter
                // through Count 0. Only a non-null list adds one row per entry.
                if (_orateur.telephones != null)
                {
                    builder.OpenElement(20, "tr");
                    builder.OpenElement(21, "td");
                    builder.AddAttribute(22, "class", "border-0");
                    builder.AddAttribute(23, "colspan", "3");
                    builder.OpenElement(24, "i");
                    builder.AddContent(25, entetetelephone(_orateur.telephones.Count));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    foreach (Multistring d in _orateur.telephones)
                    {
                        builder.OpenElement(26, "tr");
                        builder.OpenElement(27, "td");
                        builder.AddAttribute(28, "class", "text-right border-0  ");
                        builder.AddContent(29, d.nature);
                        builder.AddMarkupContent(30, "&nbsp;:&nbsp;");
                        builder.CloseElement();
                        builder.OpenElement(31, "td");
                        builder.AddAttribute(32, "colspan", "2");
                        builder.AddAttribute(33, "class", "border-0");
                        builder.AddContent(34, d.valeur);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.OpenElement(35, "tr");
                    builder.OpenElement(36, "td");
                    builder.AddAttribute(37, "class", "border-0 ");
                    builder.AddAttribute(38, "colspan", "3");
                    builder.OpenElement(39, "i");
                    builder.AddContent(40, entetetelephone(0));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // Same layout as the phones, except that a third cell may carry the mailto link.
                if (_orateur.emails != null)
                {
                    builder.OpenElement(41, "tr");
                    builder.OpenElement(42, "td");
                    builder.AddAttribute(43, "colspan", "3");
                    builder.AddAttribute(44, "class", "border-0 ");
                    builder.OpenElement(45, "i");
                    builder.AddContent(46, enteteemail(_orateur.emails.Count));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    foreach (Multistring e in _orateur.emails)
                    {
                        builder.OpenElement(47, "tr");
                        builder.OpenElement(48, "td");
                        builder.AddAttribute(49, "class", "text-right border-0 ");
                        builder.AddContent(50, e.nature);
                        builder.AddMarkupContent(51, "&nbsp;:&nbsp;");
                        builder.CloseElement();
                        builder.OpenElement(52, "td");
                        builder.AddAttribute(53, "class", "border-0 ");
                        builder.AddContent(54, e.valeur);
                        builder.CloseElement();
                        // With options = assemblee|details (3), 3 & notsendemail (4) is 0, so the
                        // mailto link cell is added.
                        if (!withoption(quoivoir.notsendemail))
                        {
                            builder.OpenElement(55, "td");
                            builder.AddAttribute(56, "class", "border-0 text-right ");
                            builder.OpenElement(57, "a");
                            // The body is prefilled with the speaker's full name; subject and body are URL-encoded.
                            builder.AddAttribute(58, "href", "mailto:" + e.valeur + "?subject=" + Uri.EscapeDataString("Discours à Valbrune") + "&body=" + Uri.EscapeDataString(_orateur.prenomnom));
                            builder.AddContent(59, "  envoyer un e-mail ");
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.OpenElement(60, "tr");
                    builder.OpenElement(61, "td");
                    builder.AddAttribute(62, "class");
                    builder.AddAttribute(63, "colspan", "3");
                    builder.OpenElement(64, "i");
                    builder.AddContent(65, enteteemail(0));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                // The assembly is looked up by the speaker's idassemblée on each render, not taken
                // from the assemblee parameter. If the lookup returns null, nothing is shown.
                if (withoption(quoivoir.assemblee))
                {
                    assemblee? ass = com.bd.GetAssembleefromid(_orateur.idassemblée);
                    if (ass != null)
                    {
                        builder.OpenElement(66, "label");
                        builder.AddMarkupContent(67, "Assemblée : ");
                        builder.AddContent(68, ass.nom);
                        builder.CloseElement();
                        builder.AddMarkupContent(69, "<br>");
                    }
                }
                // '&' binds looser than '!=', so this is the details flag AND a non-null
                // infosdiverses, with both sides evaluated.
                if (withoption(quoivoir.details) & _orateur.infosdiverses != null)
                {
                    builder.AddMarkupContent(70, "<label>Informations diverses</label>\n<br>");
                    foreach (var l in _orateur.infosdiverses)
                    {
                        // Entries whose value is null or empty are skipped, so keys without
                        // content never appear.
                        if (!string.IsNullOrEmpty(l.Value))
                        {
                            builder.OpenElement(71, "p");
                            builder.OpenElement(72, "b");
                            builder.AddContent(73, l.Key);
                            builder.AddContent(74, " :");
                            builder.CloseElement();
                            builder.AddContent(75, " ");
                            builder.AddContent(76, l.Value);
                            builder.CloseElement();
                            builder.AddMarkupContent(77, "<br>");
                        }
                    }
                }
            }
            builder.CloseElement();
        }

        private string classseparation { get {  return  ""; } }
        /// <summary>
        /// Chooses the header text by count: 0 gives the "none known" phrase, 1 the singular, and
        /// any other value the plural.
        /// </summary>
        private string entetetelephone (int nombre)
        {
            switch (nombre) {
                case 0: return "pas de numéro de téléphone connu";
                case 1: return "numéro de téléphone";
                default: return "numéros de téléphone";
            }
        }
        private string enteteemail(int nombre)
        {
            switch (nombre) {
                case 0: return "pas d'adresse électronique connue";
                case 1: return "adresse électronique";
                default: return "adresses électroniques";
            }
        }
        /// <summary>
        /// Runs from the dropdown click and hands the currently resolved speaker to the parent's
        /// callback.
        /// </summary>
        private async Task editorateur()
        {
            if (onorateuredit.HasDelegate){
                await onorateuredit.InvokeAsync(_orateur);
            }
        }
        /// <summary>
        /// True when any bit of qv is also set in options.
        /// </summary>
        private bool withoption( quoivoir qv)
        {
            return ((options & qv)!= 0);
        }

        private void checkorateurinassemblee()
        {
                //c'est un peu compliqué. Il faut tenir compte du passage de l'id à -1 pour le choix "nouvel orateur"
                if (_orateurid == -1) { _orateur = null; return; }
                _orateur = com.bd.getorateurfromid(_orateurid);
                // Both operands of '&' are evaluated, but neither dereferences anything. The
                // speaker is kept only when both objects exist and the ids match. Example:
                // orateurid 5 and assembly id 3 keep speaker 5 if its idassemblée is 3, and clear
                // it if its idassemblée is 4.
                if ((_orateur !=null) & (_assemblee !=null))
                {
                    if (_orateur.idassemblée != _assemblee.id) _orateur=null;
                }
                else { _orateur = null; }
        }
    }
}
