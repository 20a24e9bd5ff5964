/*
 * Exercises the page of speeches given by the selected speaker, id 2. The test adds a speech from
 * the addable list, toggles the outside flag of an existing one, removes it, then presses Retour.
 * Entering with Parorateur's route as history state is what sends Retour back there. Every step is
 * checked with getlistediscours and getlien on the store, not in the markup.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using raltebex.Client.Pages;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class discoursprononcestests : Contexte
    {
        [Fact]
        public void ajouter_retirer_et_changer_l_exterieur()
        {
            com.orateurselection = com.bd!.getorateurfromid(2);
            nav.NavigateTo(Discoursprononces.maroute, new NavigationOptions { HistoryEntryState = Parorateur.maroute });
            var cut = Render<Discoursprononces>();
            // Speaker 2 starts with speech number 12 only.
            Assert.Equal(new[] { 12 }, com.bd.getlistediscours(com.orateurselection!).Select(d => d.numero));

            // + sur le discours 3, qui est parmi ceux pouvant être ajoutés
            cut.FindAll("tr").First(tr => tr.TextContent.Contains("Un monde nouveau")).QuerySelector("button")!.Click();
            Assert.Equal(new[] { 3, 12 }, com.bd.getlistediscours(com.orateurselection!).Select(d => d.numero));

            // The link is fetched before the click and read again after it, so the toggle must
            // change this same object.
            var lien = com.bd.getlien(com.orateurselection!, com.bd.getdiscoursfromid(1)!)!;
            Assert.False(lien.presentealexterieur);
            // The last button in the row toggles presentealexterieur. The first button, used next,
            // removes the speech.
            cut.FindAll("tr").First(tr => tr.TextContent.Contains("La paix véritable")).QuerySelectorAll("button").Last().Click();
            Assert.True(lien.presentealexterieur);

            cut.FindAll("tr").First(tr => tr.TextContent.Contains("La paix véritable")).QuerySelector("button")!.Click();
            Assert.Equal(new[] { 3 }, com.bd.getlistediscours(com.orateurselection!).Select(d => d.numero));

            cut.FindAll("button").First(b => b.TextContent == "Retour").Click();
            Assert.EndsWith(Parorateur.maroute, nav.Uri);
        }
    }
}
