/*
 * Checks the by-speech results page: presentations grouped per speech, filters on given-only
 * speeches and on title text, and selection by last date. Selected speeches go to the selection
 * page, sorted by their last date. Results refresh only when the display button is clicked, so
 * every filter change is followed by afficher. Event handlers are awaited through the async bUnit
 * methods, so the next lookup sees the finished render.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using raltebex.Client.Pages;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class pardiscourstests : Contexte
    {
        // les évènements sont attendus : après une préparation, le rendu peut être encore occupé
        private async Task afficher(IRenderedComponent<Pardiscours> cut)
        {
            // ClickAsync returns once the handler completes. WaitForAssertion then waits for the
            // "Présenté par" text of the results.
            await cut.FindAll("button").First(b => b.TextContent.Contains("Afficher les resultats")).ClickAsync(new MouseEventArgs());
            cut.WaitForAssertion(() => Assert.Contains("Présenté par", cut.Markup));
        }

        [Fact]
        public async Task filtre_sur_le_discours()
        {
            var cut = Render<Pardiscours>();
            await afficher(cut);
            var numero12 = cut.FindAll("td").First(td => td.TextContent == "12");
            // deux présentations : Paul puis Jean
            Assert.Equal("2", numero12.GetAttribute("rowspan"));
            Assert.Contains("20230402", cut.Markup);
            Assert.Contains("Un monde nouveau", cut.Markup);

            // le discours 3 n'a jamais été présenté
            await cut.FindAll("input[type=checkbox]").First(i => i.Closest("tr")!.TextContent.Contains("Donnés uniquement")).InputAsync(new ChangeEventArgs { Value = true });
            await afficher(cut);
            Assert.DoesNotContain("Un monde nouveau", cut.Markup);
            Assert.Contains("La paix véritable", cut.Markup);

            // The search field is the only input without a type attribute. "famille" keeps La
            // famille unie and drops La paix véritable.
            await cut.FindAll("input").First(i => i.GetAttribute("type") == null).InputAsync(new ChangeEventArgs { Value = "famille" });
            await afficher(cut);
            Assert.Contains("La famille unie", cut.Markup);
            Assert.DoesNotContain("La paix véritable", cut.Markup);
        }

        [Fact]
        public async Task selection_par_derniere_date_vers_discours_selection()
        {
            var cut = Render<Pardiscours>();
            // The second fff radio sets mode "1", the ordering by last date that the selection
            // relies on.
            cut.FindAll("input[name=fff]")[1].Change("1");
            await afficher(cut);
            var selections = cut.FindComponents<Selectdiscours>();
            // Checking the first two Selectdiscours components selects the first two speeches
            // listed.
            await selections[0].Find("input").ChangeAsync(new ChangeEventArgs { Value = true });
            await selections[1].Find("input").ChangeAsync(new ChangeEventArgs { Value = true });
            await cut.FindAll("button").First(b => b.TextContent.Contains("voir la sélection")).ClickAsync(new MouseEventArgs());
            Assert.EndsWith("discours/selection", nav.Uri);

            var selection = Render<Discoursselection>();
            // Skip(1) drops the header row, and the first cell of each remaining row is the speech
            // number.
            var lignes = selection.FindAll("tr").Skip(1).Select(tr => tr.Children[0].TextContent).ToList();
            // par dernière date : 47 (19 mars) puis 12 (2 avril)
            Assert.Equal(new[] { "47", "12" }, lignes);
        }
    }
}
