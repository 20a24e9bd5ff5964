/*
 * Checks the programme page in several cases. These are weekly rows from a start date, empty weeks
 * offered as dates to fill on the day in force, and schedule changes. They also include the
 * default start at today, reserving a free date by editing it, and deletion after confirmation.
 * xUnit creates a new instance for each test, so the constructor adds a change to Saturday before
 * every test. Setting #datededebut to 2023-03-01 limits the rows to that date onward. The tests
 * set #modeprogramme to false before using the row menus.
 */
using Bunit;
using raltebex.Client.Pages;
using raltebex.Shared;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class programmetests : Contexte
    {
        public programmetests()
        {
            // à partir de la semaine du 20 mars 2023, les discours ont lieu le samedi
            com.bd!.changementdejourtable!.Add(new changementdejour { ansidate = "20230325", jour = 6 });
        }

        [Fact]
        public void semaines_dates_a_pourvoir_et_changement_de_jour()
        {
            var cut = Render<Programme>();
            // Starting at 2023-03-01 hides earlier presentations.
            cut.Find("#datededebut").Change("2023-03-01");

            string texte = cut.Markup;
            Assert.Contains("dimanche 5 mars 2023", texte);
            Assert.Contains("Paul Martin", texte);
            // la semaine du 6 mars est vide : date à pourvoir le dimanche 12
            Assert.Contains("<td>20230312</td>", texte);
            Assert.Contains("à pourvoir", texte);
            // la semaine du 20 mars, libre, est à pourvoir le samedi, jour en vigueur cette semaine-là
            Assert.Contains("<td>20230325</td>", texte);
            Assert.DoesNotContain("20230326", texte);
            // la semaine du 20 mars porte le changement d'horaire, le dimanche 2 avril est hors du jour habituel
            Assert.Contains("<p>changement d'horaire</p>", texte);
            var dimanche2avril = cut.FindAll("span").First(s => s.TextContent.Contains("dimanche 2 avril 2023"));
            // 2 April is a Sunday while Saturday is in force, so it is marked text-danger.
            Assert.Equal("text-danger", dimanche2avril.GetAttribute("class"));
            Assert.Contains("Date non confirmée", texte);
            // avant le 1er mars rien n'est montré
            Assert.DoesNotContain("1 janvier 2023", texte);
        }

        [Fact]
        public void par_defaut_le_programme_part_d_aujourd_hui_discours_du_jour_compris()
        {
            // A presentation dated today, with id 5, is added. The page starts from today by
            // default, so this one is shown and 2 April 2023 is not.
            presentation dujour = new presentation { id = 5, iddiscours = 2, idorateur = 1, ansidate = DateTime.Today.ToString("yyyyMMdd") };
            com.bd!.presentationstable.Add(dujour);
            var cut = Render<Programme>();
            Assert.Contains(dujour.datefrench(), cut.Markup);
            Assert.DoesNotContain("2 avril 2023", cut.Markup);
        }

        [Fact]
        public void modifier_une_date_a_pourvoir_la_reserve()
        {
            var cut = Render<Programme>();
            cut.Find("#datededebut").Change("2023-03-01");
            cut.Find("#modeprogramme").Change(false);
            // Editing the free Sunday 12 March opens the presentation page for that date.
            cut.FindAll("tr").First(tr => tr.TextContent.Contains("dimanche 12 mars 2023"))
                .QuerySelectorAll("button.dropdown-item").First(b => b.TextContent.Contains("Modifier")).Click();
            Assert.EndsWith("presentation", nav.Uri);

            var edition = Render<Presentation>();
            // Select 1 picks speaker 3 and select 0 picks speech 3. Each choice is applied by its
            // own button before Valider.
            edition.FindAll("select")[1].Change("3");
            edition.FindAll("button").First(b => b.TextContent.Contains("Changer d'orateur")).Click();
            edition.FindAll("select")[0].Change("3");
            edition.FindAll("button").First(b => b.TextContent.Contains("Changer de discours")).Click();
            edition.FindAll("button").First(b => b.TextContent.Contains("Valider")).Click();

            presentation p = com.bd!.presentationstable.Single(x => x.ansidate == "20230312");
            // Validating creates presentation 5 on that date, and the next id moves to 6.
            Assert.Equal((5, 3, 3), (p.id, p.idorateur, p.iddiscours));
            Assert.Equal(6, com.bd.presentationstablenextid);
            var retour = Render<Programme>();
            // Speaker 3 appears as Luc Bernard.
            Assert.Contains("Luc Bernard", retour.FindAll("tr").First(tr => tr.TextContent.Contains("dimanche 12 mars 2023")).TextContent);
        }

        [Fact]
        public void supprimer_apres_confirmation()
        {
            var cut = Render<Programme>();
            cut.Find("#datededebut").Change("2023-03-01");
            cut.Find("#modeprogramme").Change(false);

            // #p2-1 is the row of presentation 1, on Sunday 5 March.
            var ligne = cut.Find("#p2-1");
            ligne.QuerySelectorAll("button.dropdown-item").First(b => b.TextContent.Contains("Supprimer")).Click();
            Assert.Contains("Voulez vous supprimer la présentation du dimanche 5 mars 2023", cut.Markup);
            // Non closes the prompt without deleting, so the count stays at 4.
            cut.FindAll("button").First(b => b.TextContent.Contains("Non")).Click();
            Assert.Equal(4, com.bd!.presentationstable.Count);

            cut.Find("#p2-1").QuerySelectorAll("button.dropdown-item").First(b => b.TextContent.Contains("Supprimer")).Click();
            // Oui removes presentation 1, and its date disappears from the page.
            cut.FindAll("button").First(b => b.TextContent.Contains("Oui")).Click();
            Assert.DoesNotContain(com.bd.presentationstable, p => p.id == 1);
            Assert.DoesNotContain("dimanche 5 mars 2023", cut.Markup);
        }
    }
}
