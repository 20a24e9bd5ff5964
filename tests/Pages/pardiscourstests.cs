using Bunit;
using raltebex.Client.Pages;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class pardiscourstests : Contexte
    {
        private void afficher(IRenderedComponent<Pardiscours> cut)
        {
            cut.FindAll("button").First(b => b.TextContent.Contains("Afficher les resultats")).Click();
            cut.WaitForAssertion(() => Assert.Contains("Présenté par", cut.Markup));
        }

        [Fact]
        public void filtre_sur_le_discours()
        {
            var cut = Render<Pardiscours>();
            afficher(cut);
            var numero12 = cut.FindAll("td").First(td => td.TextContent == "12");
            // deux présentations : Paul puis Jean
            Assert.Equal("2", numero12.GetAttribute("rowspan"));
            Assert.Contains("20230402", cut.Markup);
            Assert.Contains("Un monde nouveau", cut.Markup);

            // le discours 3 n'a jamais été présenté
            cut.FindAll("input[type=checkbox]").First(i => i.Closest("tr")!.TextContent.Contains("Donnés uniquement")).Input(true);
            afficher(cut);
            Assert.DoesNotContain("Un monde nouveau", cut.Markup);
            Assert.Contains("La paix véritable", cut.Markup);

            cut.FindAll("input").First(i => i.GetAttribute("type") == null).Input("famille");
            afficher(cut);
            Assert.Contains("La famille unie", cut.Markup);
            Assert.DoesNotContain("La paix véritable", cut.Markup);
        }

        [Fact]
        public void selection_par_derniere_date_vers_discours_selection()
        {
            var cut = Render<Pardiscours>();
            cut.FindAll("input[name=fff]")[1].Change("1");
            afficher(cut);
            var selections = cut.FindComponents<Selectdiscours>();
            selections[0].Find("input").Change(true);
            selections[1].Find("input").Change(true);
            cut.FindAll("button").First(b => b.TextContent.Contains("voir la sélection")).Click();
            Assert.EndsWith("discours/selection", nav.Uri);

            var selection = Render<Discoursselection>();
            var lignes = selection.FindAll("tr").Skip(1).Select(tr => tr.Children[0].TextContent).ToList();
            // par dernière date : 47 (19 mars) puis 12 (2 avril)
            Assert.Equal(new[] { "47", "12" }, lignes);
        }
    }
}
