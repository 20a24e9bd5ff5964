using Bunit;
using raltebex.Client.Pages;
using raltebex.Client.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class parorateurtests : Contexte
    {
        private IRenderedComponent<Parorateur> afficher(int mode)
        {
            var cut = Render<Parorateur>();
            cut.FindAll("input[name=fff]")[mode].Change(mode.ToString());
            cut.FindAll("button").First(b => b.TextContent.Contains("Afficher les resultats")).Click();
            cut.WaitForAssertion(() => Assert.Contains("Ajouter un orateur", cut.Markup));
            return cut;
        }

        [Fact]
        public void mode_0_orateur_discours_presentations()
        {
            var cut = afficher(0);
            // orateur local seulement : ses trois discours, le 12 sur deux présentations
            Assert.Equal(new[] { "Paul Martin" }, cut.FindAll("td.text-white").Select(td => td.TextContent));
            var titre = cut.FindAll("td").First(td => td.TextContent == "La paix véritable");
            Assert.Equal("2", titre.GetAttribute("rowspan"));
            Assert.Contains("20230305", cut.Markup);
            // le discours 47 est marqué non donné selon le fichier de la circonscription
            Assert.Contains("////", cut.Markup);
        }

        [Fact]
        public void mode_1_presentations_recentes_et_correction()
        {
            var cut = afficher(1);
            var numeros = cut.FindAll("td span").Select(s => s.TextContent).Where(t => t is "3" or "12" or "47").ToList();
            Assert.Equal(new[] { "12", "47", "3" }, numeros);
            cut.FindAll("button").First(b => b.TextContent.Contains("Corriger")).Click();
            Assert.Equal(com.bd!.orateurinconnu.id, com.bd.presentationstable.Find(p => p.id == 2)!.idorateur);
        }

        [Fact]
        public void mode_2_ecart_a_la_date_et_filtre_sur_le_nom()
        {
            var cut = Render<Parorateur>();
            cut.Find("#datededebut").Change("2023-04-10");
            cut.FindAll("button").First(b => b.TextContent.Contains("Afficher les resultats")).Click();
            cut.WaitForAssertion(() => Assert.Contains("soit il y a 8 jours avant", cut.Markup));
            Assert.Contains("ancre1", cut.Find("a.btn").GetAttribute("href"));

            cut.FindAll("input").First(i => i.GetAttribute("oninput") != null || i.HasAttribute("blazor:oninput")).Input("zzz");
            Assert.Contains("Afficher les resultats", cut.Markup);
            cut.FindAll("button").First(b => b.TextContent.Contains("Afficher les resultats")).Click();
            cut.WaitForAssertion(() => Assert.Contains("Ajouter un orateur", cut.Markup));
            Assert.DoesNotContain("Paul Martin", cut.Markup);
        }

        [Fact]
        public void copier_une_selection_de_discours()
        {
            var copie = JSInterop.SetupVoid("navigator.clipboard.writeText", _ => true);
            var cut = afficher(1);
            cut.FindAll("input[type=checkbox]").First(c => c.Id == "1").Change(true);
            cut.FindAll("button.dropdown-item").First(b => b.TextContent.Contains("jusqu'à la fin")).Click();
            cut.FindAll("button").First(b => b.TextContent.Contains("Copier la sélection")).Click();

            string texte = copie.Invocations.Single().Arguments[0]!.ToString()!;
            Assert.StartsWith("sélection de discours pour Paul Martin", texte);
            Assert.Contains("12 La paix véritable", texte);
            Assert.Contains("47 La famille unie", texte);
            Assert.Contains("3 Un monde nouveau", texte);
        }
    }
}
