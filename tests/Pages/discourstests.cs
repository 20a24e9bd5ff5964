/*
 * Edits the speech opened by the first Editer button and saves it. The test then checks that
 * speech number 3 changed and that the list URL ends with the anchor ancre2. Input fires oninput
 * events, so the fields are bound while they are typed.
 */
using Bunit;
using raltebex.Client.Pages;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class discourstests : Contexte
    {
        [Fact]
        public void editer_un_discours_puis_revenir_a_son_ancre()
        {
            var liste = Render<Discours>();
            Assert.Contains("La paix véritable", liste.Markup);
            liste.FindAll("button").First(b => b.TextContent.Contains("Editer")).Click();
            Assert.EndsWith("discours/edition", nav.Uri);

            var edition = Render<DiscoursEdit>();
            // Going by the assertions below, inputs 2 and 3 are the title and the information
            // fields.
            edition.FindAll("input")[2].Input("Le vrai bonheur");
            edition.FindAll("input")[3].Input("à revoir");
            edition.Find("button").Click();

            raltebex.Shared.discours d = com.bd!.discourstable.Find(x => x.numero == 3)!;
            Assert.Equal("Le vrai bonheur", d.titre);
            Assert.Equal("à revoir", d.information);
            Assert.EndsWith("discours#ancre2", nav.Uri);
        }
    }
}
