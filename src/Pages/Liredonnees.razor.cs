/*
 * Loads the application data from OneDrive into com.bd and then moves on to the programme page. On
 * initialization, when nothing is loaded yet, it goes from the app folder to a folder named dp,
 * then to the subfolder dossierstravail names for the base type. It downloads each file there
 * whose name starts with base.txt through Utils.graphclient and deserializes it as JSON.
 * Utils.graphclient must already hold an authenticated client, which Jeton installs before
 * navigating here. While com.bd is null the page shows a spinner, and once it is set rendering
 * navigates away.
 */
using raltebex.Client.onedrive;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Graph;
using Microsoft.JSInterop;
using System.Net.Http.Headers;
using System.Text.Json;

namespace raltebex.Client.Pages
{
    [Route(maroute)]
    public class Liredonnees : ComponentBase
    {
        public const string maroute = "liredonneess";
        [Inject] NavigationManager navigationmanager { get; set; }

        [Inject] Commun com { get; set; }
        onedrivecontent onedriveapproot;
        onedrivecontent onedrivedossierdp;
        onedrivecontent onedrivedossierbase;

        /// <summary>
        /// The StateHasChanged call at the end of OnInitializedAsync triggers the render that sees
        /// the loaded com.bd and performs the navigation.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Chargement des données</h3>");
            if (com.bd == null)
            {
                builder.AddMarkupContent(1, "<label>Téléchargement en cours, veuillez patienter </label>\r\n    <br>\r\n    ");
                builder.AddMarkupContent(2, "<div class=\"spinner-border text-danger\" role=\"status\"><span class=\"sr-only\">Préparation du résultat...</span></div>");
                return;
            }
            builder.AddMarkupContent(3, "<p>les données sont chargées</p>");
            navigationmanager.NavigateTo("programme");
        }

        /// <summary>
        /// Replaces com.bd with the deserialized basedp, then fills in any lists the JSON left null
        /// so later pages can enumerate them.
        /// </summary>
        private void litbase(byte[] bb)
        {
            Utf8JsonReader reader = new Utf8JsonReader(bb);
            com.bd = JsonSerializer.Deserialize<basedp>(ref reader);
            if (com.bd.transactiontable == null)
            {
                com.bd.transactiontable = new List<transaction>();
            }
            // Two starting entries are seeded only when the table is missing: ansidate 20220101
            // with jour 6, and 20210101 with jour 0. A table that exists but is empty gets none.
            if (com.bd.changementdejourtable == null)
            {
                com.bd.changementdejourtable = new List<changementdejour>();
                //le changement de jour initial
                changementdejour pp = new changementdejour();
                pp.ansidate = "20220101";
                pp.jour = 6;
                com.bd.changementdejourtable.Add(pp);
                pp = new changementdejour();
                pp.ansidate = "20210101";
                pp.jour = 0;
                com.bd.changementdejourtable.Add(pp);
            }

            // triorateurs runs last so it works on the completed data.
            com.bd.triorateurs();
        }
        protected override async Task OnInitializedAsync()
        {
            // Skipped when com.bd is already set, so coming back to this page does not download
            // again.
            if (com.bd == null)
            {
                onedriveapproot = new onedrivecontent();
                await Utils.onedriveparse(onedriveapproot);
                onedriveitem dossierdp = onedriveapproot.findfolder("dp");

                // If dp or the base subfolder is not found, com.bd stays null and the spinner
                // remains.
                if (dossierdp != null)
                {
                    onedrivedossierdp = new onedrivecontent();
                    await Utils.onedriveparse(onedrivedossierdp, dossierdp.mydriveitem.Id);

                    onedriveitem dossierbase = onedrivedossierdp.findfolder(dossierstravail.nomdudossier(dossierstravail.typedossier.@base));
                    if (dossierbase != null)
                    {
                        onedrivedossierbase =new onedrivecontent();
                        await Utils.onedriveparse(onedrivedossierbase,dossierbase.mydriveitem.Id);
                        foreach (var fichier in onedrivedossierbase.onedrivefiles)
                        {
                            if (fichier != null)
                            {
                                // StartsWith also accepts names such as base.txt.old. Each match
                                // is loaded in turn and litbase overwrites com.bd, so the last one
                                // listed wins.
                                if (fichier.mydriveitem.Name.StartsWith("base.txt"))
                                {
                                    byte[] result;

                                    // Graph returns the content as a stream, which is copied into
                                    // memory to give Utf8JsonReader a byte array.
                                    using var myStream = await Utils.graphclient.Drive.Items[fichier.mydriveitem.Id].Content.Request().GetAsync();

                                    using (var ms = new MemoryStream())
                                    {
                                        myStream.CopyTo(ms);
                                        result = ms.ToArray();
                                    }
                                    litbase(result);
                                    // LoggedIn is set only after a base has been parsed.
                                    com.LoggedIn = true;
                                }
                            }
                        }

                    }
                }
            }
            this.StateHasChanged();
        }
    }
}
