using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace raltebex.Client.Pages
{
    /// <summary>
    /// Renders the copy controls for one speaker and builds the text table from the Discourscomp
    /// components whose discourscomplst is the same list.
    /// </summary>
    public class Copylistdiscours : ComponentBase
    {
        [Inject]
        private ClipboardService clipboardservice { get; set; }

        /* model data pour le formulaire, on le met dans une classe pour pas qu'il ce melange les pinceaux avec les autres variables */

        class Formmodel
        {
        }

        Formmodel formmodel = new Formmodel();

        /* liste fournie en entree par la page parente, je la recupere dans le setter pour pouvoir me rajouter */
        private List<Copylistdiscours> _liste;
        [Parameter]
        public List<Copylistdiscours> liste
        {
            get
            {
                return _liste;
            }
            set
            {
                _liste = value;
                // The setter runs again on every parent render, so the Contains check keeps this
                // component from being added to the shared list more than once; a null list throws
                // here.
                if (!_liste.Contains(this))
                {
                    _liste.Add(this);
                }
            }
        }

        /* orateur concerné par cette liste de discours selectionnés */
        [Parameter]
        public orateur cetorateur
        {
            get;
            set;
        }

        /* les cases a cocher que l'on veut pour ajouter des informaations dernière présentation et orateur apres le nom du discours */
        private bool withdernierepresentation;
        private bool withbythisorateur;

        /* dans la sélection, les discours selectionnés */
        [Parameter]
        public List<Discourscomp> discourscomplst
        {
            get;
            set;
        }

        /* appelée par discours comp parce que l'on a change un discours donc l'apercu doit etre redessine */
        public void updaterender() { StateHasChanged(); }

        /* pour savoir si il y a un discours selectionné et on en profite pour modifier le texte du bouton
         */
        bool hasselected
        {
            // This getter also sets btntext as a side effect; it runs during rendering, so an
            // empty label becomes the copy text while something is ticked, and the label is
            // emptied when nothing is. A label set by taskcopier stays until it empties it.
            get
            {
                // Throws if discourscomplst is null; the check in taskcopier does not protect
                // rendering.
                foreach ( Discourscomp d in discourscomplst)
                {
                    if (d.selected)
                    {
                        if (btntext == "") btntext = "Copier la sélection dans le presse papier";
                        return true;
                    }
                }
                btntext = "";
                return false;
            }
        }

        public string btntext { get; set; }

        /* affichage des cases a cocher et du bouton de copie, seulement s'il y a une selection */
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", formmodel);
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => formbuilder =>
            {
                // The checkboxes and button are emitted only while at least one talk is ticked;
                // with nothing ticked the form renders empty.
                if (hasselected)
                {
                    formbuilder.OpenElement(3, "label");
                    formbuilder.OpenComponent<InputCheckbox>(4);
                    formbuilder.AddAttribute(5, "Value", withdernierepresentation);
                    formbuilder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { withdernierepresentation = value; }));
                    formbuilder.AddAttribute(7, "ValueExpression", (Expression<Func<bool>>)(() => withdernierepresentation));
                    formbuilder.CloseComponent();
                    formbuilder.AddContent(8, " avec dernière présentation ");
                    formbuilder.CloseElement();
                    formbuilder.AddMarkupContent(9, "<br>");
                    formbuilder.OpenElement(10, "label");
                    formbuilder.OpenComponent<InputCheckbox>(11);
                    formbuilder.AddAttribute(12, "Value", withbythisorateur);
                    formbuilder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { withbythisorateur = value; }));
                    formbuilder.AddAttribute(14, "ValueExpression", (Expression<Func<bool>>)(() => withbythisorateur));
                    formbuilder.CloseComponent();
                    formbuilder.AddContent(15, " par cet orateur ");
                    formbuilder.CloseElement();
                    formbuilder.OpenElement(16, "button");
                    formbuilder.AddAttribute(17, "type", "button");
                    formbuilder.AddAttribute(18, "class", "btn btn-block btn-primary active  ");
                    formbuilder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, taskcopier));
                    formbuilder.AddContent(20, btntext);
                    formbuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        /* fonction appelée par le click du bouton copier sort la liste des discours selectionnés sous forme de table */
        public async Task taskcopier()
        {
            string strtab = "";

            if (discourscomplst != null)
            {
                strtab += "sélection de discours pour " + cetorateur.prenomnom + "\r\n";

                /* calculer la taille de la plus grande chaine dans titre pour mettre en format tableau */

                int maxttitre = 0;
                foreach (Discourscomp d in discourscomplst)
                {
                    if (d.selected)
                    {
                        // Width of the title column is the longest selected title; with no
                        // selection it stays 0 and the format becomes "{1,-0}", which is still
                        // valid.
                        maxttitre = Math.Max(maxttitre, d.de.discours.titre.Length);
                    }
                }

                /* afficher l'entete du tableau */

                strtab += string.Format("{0,6} {1,-" + maxttitre.ToString() + "}", "Numéro", "Thème");
                if (withdernierepresentation)
                {
                    // The column is padded to the header's own length, so header and cells line
                    // up.
                    strtab += string.Format(" {0,-" + "dernière présentation".Length.ToString() + "}", "dernière présentation");
                }
                if (withbythisorateur)
                {
                    // The trailing spaces in this header fix the column width at 20 characters,
                    // wide enough for "un autre orateur".
                    strtab += string.Format(" {0,-" + "par                 ".Length.ToString() + "}", "par                 ");
                }
                strtab += "\r\n";

                /* sortir le contenu */
                
                foreach (Discourscomp d in discourscomplst)
                {
                    if (d.selected)
                    {
                        string derpres = "";
                        // Talks never presented leave the date column blank but still padded.
                        if (d.de.lastpresentation != null)
                        {
                            derpres = d.de.lastpresentation.datefrench();
                        }

                        // "###" prints nothing for numero 0, then the width of 6 right-aligns, so
                        // talk 12 gives "    12".
                        strtab += string.Format("{0,6:###} {1,-" + maxttitre.ToString() + "}", d.de.discours.numero, d.de.discours.titre);
                        if (withdernierepresentation)
                        {
                            strtab += string.Format(" {0,-" + "dernière présentation".Length.ToString() + "}", derpres);
                        }
                        if (withbythisorateur)
                        {
                            string orastr="";
                            // With no last presentation the "par" cell stays empty rather than
                            // naming a speaker.
                            if (d.de.lastpresentation!=null)
                            {
                                if (d.de.lastpresentation.idorateur == cetorateur.id)
                                {
                                    orastr = "toi";
                                }
                                else
                                {
                                    orastr = "un autre orateur";
                                }
                            }
                            strtab += string.Format(" {0,-" + "par                 ".Length.ToString() + "}", orastr);
                        }

                        strtab += "\r\n";
                    }
                }
            }

            // A clipboard failure is shown on the button.
            try
            {

                /* copier dans le presse papier la liste des discours selectionnés */

                btntext = "copie dans le presse papier en cours";
                // btntext set just before this is not rendered until the event handler yields
                // here.
                await clipboardservice.WriteTextAsync(strtab);

                /* modifier le texte du bouton pour indiquer que l'on a copié dans le presse papier */

                btntext = "Sélection copiée dans le presse papier";
                StateHasChanged();

                /* pause d'une demi-seconde pour phase sortie texte */

                await Task.Delay(500);

                // le libellé de copie revient au prochain rendu
                btntext = "";
            }
            catch (Exception) { btntext = "la copie dans le presse papier a échoué"; }
        }

        /// <summary>
        /// Starts with an empty button label until hasselected sets it during rendering.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            btntext = "";
        }
    }
}
