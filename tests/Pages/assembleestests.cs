/*
 * Drives the assembly list and edit pages through their markup, then checks the shared data store.
 * noms reads the first word of each data row, so each test can compare the order the list shows.
 * The tests move from the list to the edit page by clicking, then render the next page themselves.
 * Each step depends on the navigation URI and history state that the previous click left behind.
 * The id assertions expect the store's counters to go up by one with each addition.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using raltebex.Client.Composants;
using raltebex.Client.Pages;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class assembleestests : Contexte
    {
        /// <summary>
        /// Only rows that contain a .dropdown count as data rows, which skips the header row.
        /// Splitting on a space keeps the first word of the first cell and drops anything after it.
        /// </summary>
        private static List<string> noms(IRenderedComponent<Assemblees> cut)
        {
            return cut.FindAll("tr").Where(tr => tr.QuerySelector(".dropdown") != null)
                .Select(tr => tr.Children[0].TextContent.Trim().Split(' ')[0]).ToList();
        }

        [Fact]
        public void filtre_dans_la_circonscription()
        {
            var cut = Render<Assemblees>();
            Assert.Equal(new[] { "Arles", "Berny", "non", "Valcourt" }, noms(cut));
            // The first Filtrenum's select filters by circonscription: value "1" removes Arles,
            // and value "2" keeps only Arles.
            cut.FindComponents<Filtrenum>()[0].Find("select").Change("1");
            Assert.Equal(new[] { "Berny", "non", "Valcourt" }, noms(cut));
            cut.FindComponents<Filtrenum>()[0].Find("select").Change("2");
            Assert.Equal(new[] { "Arles" }, noms(cut));
        }

        [Fact]
        public void rendre_une_assemblee_locale_par_l_edition()
        {
            var liste = Render<Assemblees>();
            // The last button in Berny's row opens the edit page for Berny.
            liste.FindAll("tr").First(tr => tr.TextContent.Contains("Berny")).QuerySelectorAll("button").Last().Click();
            Assert.EndsWith("assemblee/edition", nav.Uri);

            var edition = Render<AssembleeEdit>();
            // Checking the last checkbox and saving makes Berny, id 2, the local assembly.
            edition.FindAll("input[type=checkbox]").Last().Change(true);
            edition.FindAll("button").Last().Click();
            Assert.Equal(2, com.bd!.idassembleelocale);
            Assert.EndsWith("assemblees", nav.Uri);
            // Saving sends the page back to the list with "retour" as its history state.
            Assert.Equal("retour", nav.HistoryEntryState);

            var retour = Render<Assemblees>();
            // Column 3 holds "oui" for the local assembly. Single fails if no row or more than one
            // row is marked.
            var locale = retour.FindAll("tr").Where(tr => tr.QuerySelector(".dropdown") != null)
                .Where(tr => tr.Children[3].TextContent.Contains("oui")).Select(tr => tr.Children[0].TextContent.Trim()).Single();
            Assert.StartsWith("Berny", locale);
        }

        [Fact]
        public void ajouter_une_assemblee()
        {
            // Giving the list route as history state is what makes the save navigate back to the
            // list.
            nav.NavigateTo(AssembleeEdit.maroute, new NavigationOptions { HistoryEntryState = Assemblees.maroute });
            var edition = Render<AssembleeEdit>();
            edition.FindAll("input")[0].Change("Cavaillon");
            // cochée à la création, elle devient l'assemblée locale
            edition.FindAll("input[type=checkbox]").Last().Change(true);
            edition.FindAll("button").Last().Click();
            raltebex.Shared.assemblee a = com.bd!.assembleetable.Last();
            Assert.Equal("Cavaillon", a.nom);
            // Existing ids end at 3, so Cavaillon gets id 4 and the next id becomes 5.
            Assert.Equal(4, a.id);
            Assert.Equal(5, com.bd.assembleetablenextid);
            Assert.Equal(4, com.bd.idassembleelocale);

            // sans état d'historique la page reste : un second clic ne l'ajoute pas une seconde fois
            nav.NavigateTo(AssembleeEdit.maroute);
            edition = Render<AssembleeEdit>();
            edition.FindAll("input")[0].Change("Orange");
            edition.FindAll("button").Last().Click();
            // This is a second click on the same page, since no history state was given. Single
            // expects one Orange record, with id 5, and the next id 6.
            edition.FindAll("button").Last().Click();
            Assert.Equal(5, com.bd.assembleetable.Single(x => x.nom == "Orange").id);
            Assert.Equal(6, com.bd.assembleetablenextid);
        }
    }
}
