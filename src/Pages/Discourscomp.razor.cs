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
    /// One checkbox per talk; it registers itself in the shared list and tells the matching
    /// Copylistdiscours to redraw when ticked or unticked.
    /// </summary>
    public class Discourscomp : ComponentBase
    {
        public class Formdata
        {
        }
        public Formdata formdata;

        /* selected indique si le discours est coché */

        private bool _selected;
        public bool selected
        {
            get
            {
                return _selected;
            }
            set
            {
                /* si changement, on prend la liste des copylistdiscours et on redemande un redessin en satisfaisant celui-là */

                if (value != _selected)
                {
                    _selected = value;
                    // Only copy lists sharing this component's list are redrawn; throws if liste
                    // was not supplied.
                    foreach (Copylistdiscours c in liste)
                    {
                        if (c.discourscomplst == _discourscomplst)
                        {
                            c.updaterender();
                        }
                    }
                }
            }
        }

        /* liste partagée des composants discours, chaque composant s'y ajoute */
        private List<Discourscomp> _discourscomplst;
        [Parameter]
        public List<Discourscomp> discourscomplst { 
            get
            {
                return _discourscomplst;
            }
            set
            {
                _discourscomplst = value;
                // The setter runs again on every parent render, so the Contains check keeps this
                // component from being added to the shared list more than once.
                if ( _discourscomplst != null && !_discourscomplst.Contains(this))
                {
                    _discourscomplst.Add(this);
                }
            }
        }

        /* discours affiché par ce composant */
        [Parameter]
        public discourselargi de { get; set; }

        [Parameter]
        public EventCallback<int> Ondiscoursselected { get; set; }
        [Parameter]
        public EventCallback<int> Ondiscoursunselected { get; set; }

        /* orateur */
        [Parameter]
        public orateur cetorateur
        {
            get;
            set;
        }

        /* liste des copylistdiscours qui permettra de redessiner par appel à updaterender */

        [Parameter]
        public List<Copylistdiscours> liste
        {
            get;
            set;
        }

        private List<discourselargi> _delst;
        [Parameter]
        public List<discourselargi> delst
        {
            get
            {
                return _delst;
            }
            set
            {
                _delst = value;
                // Adds the current de once; it relies on de having been set before delst, and
                // nothing is added while de is still null.
                if (_delst != null && de != null && !_delst.Contains(de))
                {
                    _delst.Add(de);
                }
            }
        }

        /* case a cocher du discours et, s'il est coché, le menu pour selectionner jusqu'à la fin */
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (de != null)
            {
                builder.OpenComponent<EditForm>(0);
                builder.AddAttribute(1, "Model", formdata);
                builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => formbuilder =>
                {
                    formbuilder.OpenComponent<InputCheckbox>(3);
                    formbuilder.AddAttribute(4, "id", de.discours.id);
                    formbuilder.AddAttribute(5, "Value", selected);
                    formbuilder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { selected = value; }));
                    formbuilder.AddAttribute(7, "ValueExpression", (Expression<Func<bool>>)(() => selected));
                    formbuilder.CloseComponent();
                    if (selected)
                    {
                        formbuilder.OpenElement(8, "div");
                        formbuilder.AddAttribute(9, "class", "dropdown");
                        formbuilder.AddMarkupContent(10, "<button type=\"button\" class=\"btn btn-primary  btn-sm dropdown-toggle\" data-toggle=\"dropdown\"></button>");
                        formbuilder.OpenElement(11, "div");
                        formbuilder.AddAttribute(12, "class", "dropdown-menu");
                        formbuilder.OpenElement(13, "button");
                        formbuilder.AddAttribute(14, "class", "dropdown-item");
                        formbuilder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, selecttoend));
                        formbuilder.AddContent(16, "  selectionner depuis ici jusqu'à la fin ");
                        formbuilder.CloseElement();
                        formbuilder.CloseElement();
                        formbuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
        }

        /* fonction pour tout selectionnner en fin de liste */

        private void selecttoend()
        {
            /* par position commecnee par recuperer la position à laquelle nous sommes actuellement dans la liste */
            for (int index = _discourscomplst.IndexOf(this) + 1; index < _discourscomplst.Count; index++)
            {
                /* d est le suivant, s'il n'est pas selectionne */
                Discourscomp d = _discourscomplst[index];
                if (d.selected == false)
                {
                    /* on le met en selected et on demande à la page de regenerer la ligne */
                    d.selected = true;
                    // The ticked component has to re-render itself because its checkbox value is
                    // set from here, not from its own input.
                    d.StateHasChanged();
                }
            }
        }

        /// <summary>
        /// The form model is created here, so formdata is null until initialisation has run.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            /* modele pour le formulaire, separation meta données, donnees du formulaire et code pour modele-vue-controleur "light" dans blazor */
            formdata = new Formdata();
        }
    }

}
