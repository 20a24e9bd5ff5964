/*
 * A Blazor page at /perso that lists the menu entries held in com.extras.donnees and lets the user
 * add an entry, select one and edit its title, type and url. It saves com.extras to browser local
 * storage under the key "extras". The render tree is built by hand: BuildRenderTree wraps
 * construirecontenu in an EditForm. That method draws a group of rows per entry through
 * construireligne and, while an entry is selected, the editor from construireediteur. Edits sit in
 * formdata until enregistrertitremenu copies them onto the selected entry and calls
 * com.notifiernavemenu. The list lives in the injected Commun service, so added entries are kept
 * there rather than in the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Graph;
using Microsoft.JSInterop;
using static System.Net.WebRequestMethods;
namespace raltebex.Client.Pages
{
    [Route("/perso")]
    public class Perso : ComponentBase
    {

        [Inject] NavigationManager navigationmanager { get; set; }
        [Inject] Commun com { get; set; }
        [Inject] private ILocalStorageService localStore { get; set; }

        /// <summary>
        /// The EditForm model and working copy of the selected entry's fields; OnInitializedAsync
        /// replaces it with a fresh instance.
        /// </summary>
        Formdata formdata = new Formdata();


        string extrast = "";

        /// <summary>
        /// Only typedentree writes through to the selected entry at once; menutitle and url wait
        /// for enregistrertitremenu.
        /// </summary>
        public class Formdata
        {
            public string? menutitle { get; set; }   
            public entreemenu? selected { get; set; } = null;
            public string url;
            int _typedentree { get; set; } = 0;
            /// <summary>
            /// When an entry is selected and the value changes, the int is cast straight to
            /// entreemenu.typemenu and stored in selected.montype. The editor then switches its
            /// type-specific part on the next render. With the same value or no selection, only the
            /// backing field changes.
            /// </summary>
            public int typedentree
            {
                set
                {
                    if (_typedentree != value && selected != null)
                    {
                        selected.montype = (entreemenu.typemenu)value;
                    }
                    _typedentree = value;

                }
                get { return _typedentree; }
            }


        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", formdata);
            // The child content ignores the EditContext and returns a fragment that calls
            // construirecontenu, so the whole page body is rebuilt inside the form on each render.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => contenu => construirecontenu(contenu)));
            builder.CloseComponent();
        }

        void construirecontenu(RenderTreeBuilder b)
        {
            b.AddMarkupContent(3, "<h3>Liens personnels</h3>\r\n    contenu\r\n\r\n    fin du contenu\r\n\r\n\r\n    ");
            b.OpenElement(4, "table");
            b.AddAttribute(5, "class", "table-bordered");
            // Needs com.extras and its donnees to be non-null. OnInitializedAsync creates donnees
            // only when com.extras exists.
            foreach (entreemenu x in com.extras.donnees)
            {
                // An entry without infos gets a one-pair dictionary so that construireligne can
                // count and enumerate it. This changes the shared entry itself, not a copy.
                if (x.infos == null)
                {
                    x.infos = new Dictionary<string, string>();
                    x.infos.Add("xx", "yy");
                }
                construireligne(b, x);
            }
            b.CloseElement();
            b.AddMarkupContent(30, "\r\n\r\n    ");
            b.OpenElement(31, "button");
            b.AddAttribute(32, "class", "btn btn-primary btn-block");
            b.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ajouterentreemenu()));
            b.AddMarkupContent(34, " Ajouter une entrée de menu ");
            b.CloseElement();
            if (formdata.selected != null)
            {
                b.AddMarkupContent(35, "<p>selection</p>\r\n        ");
                b.AddMarkupContent(36, "<table><tr><td>td1</td></tr></table>");
            }
            if (formdata.selected != null)
            {
                construireediteur(b);
            }
            b.OpenElement(68, "button");
            b.AddAttribute(69, "class", "btn btn-primary btn-block");
            b.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => enregistrermenu()));
            b.AddContent(71, " Enregistrer localement le  menu ");
            b.CloseElement();
        }

        /// <summary>
        /// Draws a header row whose three cells span rowspan rows, then one row per info with four
        /// empty cells followed by the key and value. The title button selects the entry.
        /// </summary>
        void construireligne(RenderTreeBuilder b, entreemenu x)
        {
            // The entry row plus one row per info: two infos give a rowspan of 3.
            string rowspan = (x.infos.Count + 1).ToString();
            b.OpenElement(6, "tr");
            b.OpenElement(7, "td");
            b.AddAttribute(8, "rowspan", rowspan);
            b.CloseElement();
            b.AddMarkupContent(9, "\r\n                ");
            b.OpenElement(10, "td");
            b.AddAttribute(11, "rowspan", rowspan);
            b.OpenElement(12, "button");
            b.AddAttribute(13, "class", "btn btn-primary btn-block");
            b.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => selectionnerentreemenu(x)));
            b.AddContent(15, x.menutitre);
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(16, "\r\n\r\n\r\n                ");
            b.OpenElement(17, "td");
            b.AddAttribute(18, "rowspan", rowspan);
            // Reference comparison: the extra button appears only in the row of the entry object
            // currently held in formdata.selected.
            if (formdata.selected == x)
            {
                b.OpenElement(19, "button");
                b.AddAttribute(20, "class", "btn btn-primary btn-block");
                b.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => enregistrertitremenu()));
                b.AddMarkupContent(22, "Sélectionner ");
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            foreach (KeyValuePair<string, string> i in x.infos)
            {
                b.OpenElement(23, "tr");
                b.AddMarkupContent(24, "<td></td>\r\n                    <td></td>\r\n                    <td></td>\r\n                    <td></td>\r\n                    ");
                b.OpenElement(25, "td");
                b.AddContent(26, i.Key);
                b.CloseElement();
                b.AddMarkupContent(27, "\r\n                    ");
                b.OpenElement(28, "td");
                b.AddContent(29, i.Value);
                b.CloseElement();
                b.CloseElement();
            }
        }

        /// <summary>
        /// Reached only while formdata.selected is non-null. The label shows the entry's stored
        /// title, while the input edits formdata.menutitle, so the label keeps the old title until
        /// the edit is committed.
        /// </summary>
        void construireediteur(RenderTreeBuilder b)
        {
            b.OpenElement(37, "label");
            b.AddContent(38, formdata.selected.menutitre);
            b.CloseElement();
            b.AddContent(39, " ");
            b.OpenComponent<InputText>(40);
            b.AddAttribute(41, "Value", formdata.menutitle);
            b.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, valeur => formdata.menutitle = valeur));
            b.AddAttribute(43, "ValueExpression", (Expression<Func<string>>)(() => formdata.menutitle));
            b.CloseComponent();
            b.AddMarkupContent(44, "\r\n        ");
            b.OpenElement(45, "select");
            b.AddAttribute(46, "value", BindConverter.FormatValue(formdata.typedentree, (CultureInfo)null));
            // The binder parses the chosen option's string value to int and assigns it through the
            // typedentree setter, which also updates selected.montype.
            b.AddAttribute(47, "onchange", EventCallback.Factory.CreateBinder(this, new Action<int>(valeur => formdata.typedentree = valeur), formdata.typedentree, (CultureInfo)null));
            b.SetUpdatesAttributeName("value");
            // Each option takes its value from typemenutoint and its text from typedumenu, one
            // option per typemenu member.
            foreach (entreemenu.typemenu l in Enum.GetValues(typeof(entreemenu.typemenu)))
            {
                b.OpenElement(48, "option");
                b.AddAttribute(49, "value", entreemenu.typemenutoint(l));
                b.AddContent(50, entreemenu.typedumenu(l));
                b.CloseElement();
            }
            b.CloseElement();
            // lien adds a url input and a Valider button that commits the form. dictionnaire lists
            // the entry's infos read-only. Any other type adds nothing.
            switch (formdata.selected.montype)
            {
                case entreemenu.typemenu.lien:
                    b.OpenComponent<InputText>(51);
                    b.AddAttribute(52, "Value", formdata.url);
                    b.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<string>(this, valeur => formdata.url = valeur));
                    b.AddAttribute(54, "ValueExpression", (Expression<Func<string>>)(() => formdata.url));
                    b.CloseComponent();
                    b.AddMarkupContent(55, "\r\n                    ");
                    b.OpenElement(56, "button");
                    b.AddAttribute(57, "class", "btn btn-primary ");
                    b.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => enregistrertitremenu()));
                    b.AddContent(59, " Valider ");
                    b.CloseElement();
                    break;
                case entreemenu.typemenu.dictionnaire:
                    b.OpenElement(60, "table");
                    foreach (KeyValuePair<string, string> p in formdata.selected.infos)
                    {
                        b.OpenElement(61, "tr");
                        b.AddMarkupContent(62, "<td></td>\r\n                            <td></td>\r\n                            <td></td>\r\n                            <td></td>\r\n                            ");
                        b.OpenElement(63, "td");
                        b.AddContent(64, p.Key);
                        b.CloseElement();
                        b.AddMarkupContent(65, "\r\n                            ");
                        b.OpenElement(66, "td");
                        b.AddContent(67, p.Value);
                        b.CloseElement();
                        b.CloseElement();
                    }
                    b.CloseElement();
                    break;
            }
        }

        /// <summary>
        /// Appends a new entry with a default title and two sample infos to the shared list. It
        /// then selects the entry so the editor opens on it, and StateHasChanged asks for a
        /// re-render.
        /// </summary>
        public void ajouterentreemenu()
        {

            entreemenu nouveau = new entreemenu();
            com.extras.donnees.Add(nouveau);
            nouveau.menutitre = "Nouveau Menu";
            nouveau.infos = new Dictionary<string, string>();
            // The new entry takes its type from the select box's current value.
            nouveau.montype = entreemenu.inttotypemenu( formdata.typedentree);
            nouveau.infos.Add("info1", "valeur1");
            nouveau.infos.Add("info2", "valeur2");
            selectionnerentreemenu(nouveau);
            StateHasChanged();
        }

        /// <summary>
        /// Copies the entry's fields into formdata. selected is set first, so the typedentree
        /// setter can write back to d; it writes the same type d already has.
        /// </summary>
        public void selectionnerentreemenu(entreemenu d)
        {
            formdata.selected = d;
            formdata.menutitle = d.menutitre;
            formdata.typedentree = (int)d.montype;
            formdata.url = d.url;

        }
        /// <summary>
        /// Stores the whole com.extras object under "extras", the key that OnInitializedAsync also
        /// writes.
        /// </summary>
        public void enregistrermenu()
        {
            localStore.SetItemAsync("extras",com.extras);

        }

        /// <summary>
        /// Commits formdata to the selected entry: the type is converted through inttotypemenu, and
        /// the title and url are copied over. notifiernavemenu is then called on the shared
        /// service. With no selection, nothing happens.
        /// </summary>
        public void enregistrertitremenu()
        {
            if (formdata.selected != null)
            {
                formdata.selected.montype = entreemenu.inttotypemenu(formdata.typedentree);
                formdata.selected.menutitre = formdata.menutitle;
                formdata.selected.url = formdata.url;
                com.notifiernavemenu();

            }
        }


        /// <summary>
        /// Resets the form to a placeholder title with no selection. When com.extras exists, it
        /// makes sure donnees is a list. If that list is empty, it adds one entry titled "coucou"
        /// and saves com.extras, so the table always has a row to show.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // initialise le menu
            formdata = new Formdata();
            formdata.menutitle = "....";
            formdata.selected = null;
            if (com.extras != null)
            {
                if (com.extras.donnees == null)
                {

                    com.extras.donnees = new List<entreemenu>();
                }
                if (com.extras.donnees.Count == 0)
                {
                    entreemenu nouveau = new entreemenu();
                    com.extras.donnees.Add(nouveau);
                    nouveau.menutitre = "coucou";

                    await localStore.SetItemAsync("extras", com.extras);


                }

            }
        }
    }
}
