/*
 * Takes the presentation page through three cases: adding with no speaker chosen, adding for
 * speaker 2 and speech 2, and editing the result. The addition navigates to parorateur. The edit
 * returns to pageretour, with the presentation's anchor and a text fragment of its new date.
 * Counters and fields are read from the store after each click.
 */
using Bunit;
using raltebex.Client.Pages;
using raltebex.Shared;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class presentationtests : Contexte
    {
        [Fact]
        public void ajouter_puis_modifier()
        {
            // sans orateur choisi, ajouter ne fait rien
            var vide = Render<Presentation>();
            vide.FindAll("button").First(b => b.TextContent.Contains("ajouter")).Click();
            // Four presentations and a next id of 5 show that nothing was added.
            Assert.Equal(4, com.bd!.presentationstable.Count);
            Assert.Equal(5, com.bd.presentationstablenextid);

            com.orateurselection = com.bd!.getorateurfromid(2);
            com.discoursselection = com.bd.getdiscoursfromid(2);
            var ajout = Render<Presentation>();
            ajout.Find("input[type=date]").Change("2023-05-07");
            // The state field is the only input that is neither readonly nor a date.
            ajout.FindAll("input").First(i => i.GetAttribute("readonly") == null && i.GetAttribute("type") != "date").Input("demandé");
            ajout.FindAll("button").First(b => b.TextContent.Contains("ajouter")).Click();

            presentation p = com.bd.presentationstable.Last();
            Assert.Equal(5, p.id);
            Assert.Equal(6, com.bd.presentationstablenextid);
            Assert.Equal("20230507", p.ansidate);
            Assert.Equal(2, p.iddiscours);
            Assert.Equal(2, p.idorateur);
            Assert.Equal("demandé", p.etat);
            Assert.EndsWith("parorateur", nav.Uri);

            // Setting presentationselection makes the page edit this presentation rather than add
            // one.
            com.presentationselection = p;
            com.pageretour = Programme.maroute;
            var modif = Render<Presentation>();
            modif.Find("#tnc").Change(true);
            modif.Find("input[type=date]").Change("2023-05-14");
            modif.FindAll("button").First(b => b.TextContent.Contains("Valider")).Click();
            Assert.Equal("20230514", p.ansidate);
            Assert.True(p.themenonconfirme);
            // The return URL carries an anchor and a text fragment holding the new date in French.
            Assert.Contains("programme#p2-2:~:text=dimanche+14+mai+2023", nav.Uri);
        }
    }
}
