/*
 * Covers smaller pages: schedule changes, a speaker's transactions, the personal menu kept in
 * localStorage and the nav menu built from it. It also covers FetchData served from local files
 * and the rejection of a non-numeric speech number. JavaScript calls are replaced by bUnit
 * JSInterop setups, and their recorded invocations show what was written. The fichiers handler
 * maps each request path onto the test output directory, so FetchData reads real files without a
 * server.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using raltebex.Client.Pages;
using raltebex.Shared;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class diverstests : Contexte
    {
        [Fact]
        public void changement_d_horaire_ajouter_modifier_supprimer()
        {
            var cut = Render<Chgthoraire>();
            cut.FindAll("button").First(b => b.TextContent.Contains("Ajouter")).Click();
            // The table starts with one change, so the added one is at index 1. It is kept as cj
            // for the checks that follow.
            Assert.Equal(2, com.bd!.changementdejourtable!.Count);
            changementdejour cj = com.bd.changementdejourtable[1];

            // The last Modifier item belongs to the row just added.
            cut.FindAll("button.dropdown-item").Where(b => b.TextContent.Contains("Modifier")).Last().Click();
            cut.Find("input[type=date]").Change("2024-09-01");
            // Day value 6 shows as "samedi", as the markup check confirms.
            cut.Find("select").Change("6");
            cut.FindAll("button").First(b => b.TextContent.Contains("Valider")).Click();
            // The date input 2024-09-01 is stored without dashes, as 20240901.
            Assert.Equal("20240901", cj.ansidate);
            Assert.Equal(6, cj.jour);
            Assert.Contains("samedi", cut.Markup);

            cut.FindAll("button.dropdown-item").Where(b => b.TextContent.Contains("Supprimer")).Last().Click();
            Assert.DoesNotContain(cj, com.bd.changementdejourtable);
        }

        [Fact]
        public void transactions_de_l_orateur()
        {
            com.orateurselection = com.bd!.getorateurfromid(2);
            var cut = Render<Transactions>();
            Assert.Contains("appel pour avril", cut.Markup);
            cut.Find("input[type=date]").Change("2023-03-10");
            cut.FindAll("input").Last().Change("rappeler");
            cut.FindAll("button").Last().Click();
            Assert.Contains(com.bd.gettransactionsfromid(2), t => t.info == "rappeler" && t.ansidate == "20230310");

            // The first Supprimer removes the existing "appel pour avril" entry and leaves only
            // the new one.
            cut.FindAll("button").First(b => b.TextContent.Contains("Supprimer")).Click();
            Assert.Equal(new[] { "rappeler" }, com.bd.gettransactionsfromid(2).Select(t => t.info));
        }

        [Fact]
        public void perso_ajoute_une_entree_et_l_enregistre()
        {
            // The setup matches any localStorage.setItem call and records its invocations, so the
            // saved value can be checked.
            var stocke = JSInterop.SetupVoid("localStorage.setItem", _ => true);
            stocke.SetVoidResult();
            // A fresh extra makes Perso start from its default menu, which the next assertion
            // expects to hold a single "coucou" entry.
            com.extras = new extra();
            var cut = Render<Perso>();
            Assert.Equal("coucou", com.extras.donnees!.Single().menutitre);

            cut.FindAll("button").First(b => b.TextContent.Contains("Ajouter une entrée")).Click();
            // The select takes the integer that typemenutoint gives for typemenu.lien.
            cut.Find("select").Change(entreemenu.typemenutoint(entreemenu.typemenu.lien).ToString());
            cut.FindAll("input").Last().Change("https://example.org/");
            cut.FindAll("button").First(b => b.TextContent.Contains("Valider")).Click();
            entreemenu e = com.extras.donnees![1];
            Assert.Equal(entreemenu.typemenu.lien, e.montype);
            Assert.Equal("https://example.org/", e.url);

            cut.FindAll("button").First(b => b.TextContent.Contains("Enregistrer")).Click();
            // Argument 1 of setItem is the value written, and it must contain the new URL.
            Assert.Contains("https://example.org/", stocke.Invocations.Last().Arguments[1]!.ToString());
        }

        [Fact]
        public void accueil_lit_le_menu_enregistre_et_le_menu_le_montre()
        {
            // getItem for the key "extras" returns a menu with one entry whose url has no scheme.
            JSInterop.Setup<string>("localStorage.getItem", "extras")
                .SetResult("{\"donnees\":[{\"menutitre\":\"Horaires\",\"url\":\"example.org/horaires\",\"montype\":0}]}");
            var menu = Render<raltebex.Client.Layout.NavMenu>();
            Render<raltebex.Client.Pages.Index>();
            Assert.Equal("Horaires", com.extras!.donnees!.Single().menutitre);
            Assert.Equal("https://example.org/horaires", menu.Find("a[target=_blank]").GetAttribute("href"));

            com.hidenavmenu = true;
            // Setting hidenavmenu alone does not re-render the menu. notifiernavemenu does, and
            // WaitForAssertion waits until every link is gone.
            com.notifiernavemenu();
            menu.WaitForAssertion(() => Assert.Empty(menu.FindAll("a")));
        }

        // répond depuis les fichiers de wwwroot copiés à côté des tests
        class fichiers : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The request path, without its leading slash, is resolved under
                // AppContext.BaseDirectory. A missing file makes File.OpenRead throw.
                string chemin = Path.Combine(AppContext.BaseDirectory, request.RequestUri!.AbsolutePath.TrimStart('/'));
                return Task.FromResult(new HttpResponseMessage { Content = new StreamContent(File.OpenRead(chemin)) });
            }
        }

        [Fact]
        public void fetchdata_montre_les_previsions_du_fichier()
        {
            // The client is registered before Render so that FetchData receives it. BaseAddress
            // turns relative requests into absolute URIs.
            Services.AddScoped(sp => new HttpClient(new fichiers()) { BaseAddress = new Uri("http://localhost/") });
            var cut = Render<FetchData>();
            // Loading is asynchronous, so the test waits until the table has five rows.
            cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll("tr").Count));
            Assert.Contains("Freezing", cut.Markup);
        }

        [Fact]
        public void un_numero_non_numerique_est_ignore()
        {
            com.discoursselection = com.bd!.getdiscoursfromid(1);
            var cut = Render<DiscoursEdit>();
            // "douze" does not parse and the number stays 12, while "13" is applied as soon as it
            // changes.
            cut.FindAll("input")[1].Change("douze");
            Assert.Equal(12, com.discoursselection!.numero);
            cut.FindAll("input")[1].Change("13");
            Assert.Equal(13, com.discoursselection.numero);
        }
    }
}
