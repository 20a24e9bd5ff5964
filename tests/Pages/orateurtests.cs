/*
 * Covers creating a speaker on OrateurEdit with an email and an assembly. It also covers the
 * outgoing-speakers page for the local assembly. After saving, the page navigates back only when a
 * history state is given. Without one, a second click must not add the speaker again. On
 * Orateurssortants, the checkboxes #tld, #pdfc and #afftitre each change what the markup shows.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using raltebex.Client.Pages;
using raltebex.Shared;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class orateurtests : Contexte
    {
        [Fact]
        public void creer_un_orateur_avec_email_et_assemblee()
        {
            nav.NavigateTo(OrateurEdit.maroute, new NavigationOptions { HistoryEntryState = Parorateur.maroute });
            var cut = Render<OrateurEdit>();
            cut.Find("#prenomnom").Change("Marc Petit");
            // Ajouter adds an email row, and the second input of the third table row receives the
            // address.
            cut.FindAll("button").First(b => b.TextContent.Contains("Ajouter")).Click();
            cut.FindAll("tr")[2].QuerySelectorAll("input")[1].Change("marc@example.org");
            // Value "2" in #asslist sets idassemblée to 2.
            cut.Find("#asslist").Change("2");
            cut.FindAll("button").Last().Click();

            orateur o = com.bd!.orateurtable.Last();
            Assert.Equal("Marc Petit", o.prenomnom);
            // Id 4 follows the three existing speakers.
            Assert.Equal(4, o.id);
            Assert.Equal(2, o.idassemblée);
            Assert.Equal("marc@example.org", o.email);
            Assert.EndsWith(Parorateur.maroute, nav.Uri);

            // sans état d'historique la page reste : un second clic ne l'ajoute pas une seconde fois
            nav.NavigateTo(OrateurEdit.maroute);
            cut = Render<OrateurEdit>();
            cut.Find("#prenomnom").Change("Léa Blanc");
            cut.FindAll("button").Last().Click();
            cut.FindAll("button").Last().Click();
            // Léa Blanc exists once, with id 5, and the next id is 6, so the second click added
            // nothing.
            Assert.Equal(5, com.bd.orateurtable.Single(x => x.prenomnom == "Léa Blanc").id);
            Assert.Equal(6, com.bd.orateurtablenextid);
        }

        [Fact]
        public void orateurs_sortants_de_l_assemblee_locale()
        {
            var cut = Render<Orateurssortants>();
            Assert.Contains("Assemblée de Valcourt", cut.Markup);
            // donnés à l'extérieur : le 12 et le 47, entre () car pas donné selon la circonscription
            Assert.Contains("12, (47)", cut.Markup);
            cut.Find("#tld").Change(true);
            // After #tld is checked, the count 3 appears in an alert-danger span.
            Assert.Contains("<span class=\"alert-danger\">3</span>", cut.Markup);
            cut.Find("#pdfc").Change(true);
            // Checking #pdfc removes speeches shown in parentheses, such as 47.
            Assert.DoesNotContain("(47)", cut.Markup);
            cut.Find("#afftitre").Change(true);
            Assert.Contains("La paix véritable", cut.Markup);
        }
    }
}
