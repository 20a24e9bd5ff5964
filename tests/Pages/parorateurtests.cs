/*
 * Tests the by-speaker results page in each display mode chosen with the fff radios. It also tests
 * correcting a presentation's speaker, the date gap shown for a start date, the name filter and
 * copying a speech selection to the clipboard. afficher renders a fresh page, selects the mode,
 * clicks display and waits for the "Ajouter un orateur" text that ends the results. The clipboard
 * write is a JSInterop setup, and its single invocation holds the copied text.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using raltebex.Client.Pages;
using raltebex.Client.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class parorateurtests : Contexte
    {
        // les évènements sont attendus : après une préparation, le rendu peut être encore occupé
        private async Task<IRenderedComponent<Parorateur>> afficher(int mode)
        {
            var cut = Render<Parorateur>();
            // The radio at index mode carries the value mode, so the index and the value stay
            // equal.
            cut.FindAll("input[name=fff]")[mode].Change(mode.ToString());
            await cut.FindAll("button").First(b => b.TextContent.Contains("Afficher les resultats")).ClickAsync(new MouseEventArgs());
            cut.WaitForAssertion(() => Assert.Contains("Ajouter un orateur", cut.Markup));
            return cut;
        }

        [Fact]
        public async Task mode_0_orateur_discours_presentations()
        {
            var cut = await afficher(0);
            // orateur local seulement : ses trois discours, le 12 sur deux présentations
            Assert.Equal(new[] { "Paul Martin" }, cut.FindAll("td.text-white").Select(td => td.TextContent));
            var titre = cut.FindAll("td").First(td => td.TextContent == "La paix véritable");
            // The two presentations of speech 12 make its title cell span two rows.
            Assert.Equal("2", titre.GetAttribute("rowspan"));
            Assert.Contains("20230305", cut.Markup);
            // le discours 47 est marqué non donné selon le fichier de la circonscription
            Assert.Contains("////", cut.Markup);
        }

        [Fact]
        public async Task mode_1_presentations_recentes_et_correction()
        {
            var cut = await afficher(1);
            // Only the span texts 3, 12 and 47 are kept, so the order checked is the order of
            // these speech numbers in mode 1.
            var numeros = cut.FindAll("td span").Select(s => s.TextContent).Where(t => t is "3" or "12" or "47").ToList();
            Assert.Equal(new[] { "12", "47", "3" }, numeros);
            // The first Corriger button sets the speaker of presentation 2 to the unknown-speaker
            // record.
            await cut.FindAll("button").First(b => b.TextContent.Contains("Corriger")).ClickAsync(new MouseEventArgs());
            Assert.Equal(com.bd!.orateurinconnu.id, com.bd.presentationstable.Find(p => p.id == 2)!.idorateur);
        }

        [Fact]
        public async Task mode_2_ecart_a_la_date_et_filtre_sur_le_nom()
        {
            var cut = Render<Parorateur>();
            // With a start date of 2023-04-10, a presentation on 2023-04-02 lies 8 days earlier.
            cut.Find("#datededebut").Change("2023-04-10");
            await cut.FindAll("button").First(b => b.TextContent.Contains("Afficher les resultats")).ClickAsync(new MouseEventArgs());
            cut.WaitForAssertion(() => Assert.Contains("soit il y a 8 jours avant", cut.Markup));
            // The first button link points to the anchor ancre1.
            Assert.Contains("ancre1", cut.Find("a.btn").GetAttribute("href"));

            // The name filter is the input that has an oninput handler. bUnit may render that
            // handler as oninput or as blazor:oninput.
            await cut.FindAll("input").First(i => i.GetAttribute("oninput") != null || i.HasAttribute("blazor:oninput")).InputAsync(new ChangeEventArgs { Value = "zzz" });
            // Typing brings the display button back, and the results need another click.
            Assert.Contains("Afficher les resultats", cut.Markup);
            await cut.FindAll("button").First(b => b.TextContent.Contains("Afficher les resultats")).ClickAsync(new MouseEventArgs());
            cut.WaitForAssertion(() => Assert.Contains("Ajouter un orateur", cut.Markup));
            // "zzz" matches no name, so Paul Martin no longer appears.
            Assert.DoesNotContain("Paul Martin", cut.Markup);
        }

        [Fact]
        public async Task copier_une_selection_de_discours()
        {
            var copie = JSInterop.SetupVoid("navigator.clipboard.writeText", _ => true);
            copie.SetVoidResult();
            var cut = await afficher(1);
            // The checkbox with id "1" starts the selection.
            await cut.FindAll("input[type=checkbox]").First(c => c.Id == "1").ChangeAsync(new ChangeEventArgs { Value = true });
            // The "jusqu'à la fin" item extends the selection to the end, so the copied text holds
            // all three speeches.
            await cut.FindAll("button.dropdown-item").First(b => b.TextContent.Contains("jusqu'à la fin")).ClickAsync(new MouseEventArgs());
            await cut.FindAll("button").First(b => b.TextContent.Contains("Copier la sélection")).ClickAsync(new MouseEventArgs());

            // Single requires exactly one clipboard write, and argument 0 of that call is the
            // text.
            string texte = copie.Invocations.Single().Arguments[0]!.ToString()!;
            Assert.StartsWith("sélection de discours pour Paul Martin", texte);
            Assert.Contains("12 La paix véritable", texte);
            Assert.Contains("47 La famille unie", texte);
            Assert.Contains("3 Un monde nouveau", texte);
        }
    }
}
