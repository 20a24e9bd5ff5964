/*
 * Blazor page at /orateurs that walks a OneDrive tree three levels deep: the root, then its folder
 * "dp", then that folder's "orateurs" folder. Each level's files and folders are shown as tables.
 * OnInitializedAsync fills the three onedrivecontent fields in that order, each one only if the
 * level above contains the named folder, and then calls StateHasChanged so BuildRenderTree
 * redraws. Files in the last folder whose names start with "orateur" are downloaded and parsed as
 * JSON into orateur rows. Their raw text is also copied into local storage.
 */
using raltebex.Client.onedrive;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Graph;
using System.Text.Json;


namespace raltebex.Client.Pages
{
    [Route("/orateurs")]
    public class Orateurs : ComponentBase
    {
        /// <summary>
        /// Null until its level has been loaded; the render code reads null as still loading.
        /// </summary>
        onedrivecontent onedriveapproot;
        onedrivecontent onedrivedossierdp;
        onedrivecontent onedrivedossierorateurs;
        /// <summary>
        /// Created only once the orateurs folder is found, so the speaker table is drawn only after
        /// the deepest level has been reached.
        /// </summary>
        List<orateur> orateurs;

        [Inject]
        private Blazored.LocalStorage.ILocalStorageService? localStore { get; set; }
        [Inject] private Commun com { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>orateurs</h3>\r\n");
            builder.OpenElement(1, "button");
            builder.AddAttribute(2, "class", "btn btn-primary");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, suite));
            builder.AddContent(4, " suite  ");
            builder.CloseElement();
            builder.AddMarkupContent(5, "\r\n");

            // Each section sits in its own region, so afficherdossier can number its frames from 0
            // without clashing with the page's own sequence numbers.
            builder.OpenRegion(6);
            afficherdossier(builder, "racine", onedriveapproot);
            builder.CloseRegion();

            builder.OpenRegion(7);
            afficherdossier(builder, "dp", onedrivedossierdp);
            builder.CloseRegion();

            builder.OpenRegion(8);
            afficherdossier(builder, "orateurs", onedrivedossierorateurs);
            builder.CloseRegion();

            // If no file matches or none parses, the table is still drawn but has no rows.
            if (onedrivedossierorateurs != null && orateurs != null)
            {
                builder.OpenElement(9, "table");
                builder.AddAttribute(10, "border", "1");
                foreach (orateur o in orateurs)
                {
                    builder.OpenElement(11, "tr");
                    builder.OpenElement(12, "td");
                    builder.AddContent(13, o.id);
                    builder.CloseElement();
                    builder.AddMarkupContent(14, "\r\n                    ");
                    builder.OpenElement(15, "td");
                    builder.AddContent(16, o.prenomnom);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        // affiche le titre puis les tables des fichiers et des dossiers d'un contenu onedrive
        private static void afficherdossier(RenderTreeBuilder builder, string titre, onedrivecontent contenu)
        {
            builder.AddMarkupContent(0, "<p>" + titre + "</p>");
            // Null covers both a level not loaded yet and a level never reached because its parent
            // lacked the folder, so in the second case "chargement" stays on screen.
            if (contenu == null)
            {
                builder.AddMarkupContent(1, "<p> chargement</p>");
                return;
            }

            builder.OpenElement(2, "table");
            // Files go in the first table and folders in the second; each row gets its own region
            // because afficherligne also numbers from 0.
            foreach (onedriveitem item in contenu.onedrivefiles)
            {
                builder.OpenRegion(3);
                afficherligne(builder, item, true);
                builder.CloseRegion();
            }
            builder.CloseElement();
            builder.AddMarkupContent(4, "\r\n    ");
            builder.OpenElement(5, "table");
            foreach (onedriveitem item in contenu.onedrivefolders)
            {
                builder.OpenRegion(6);
                afficherligne(builder, item, false);
                builder.CloseRegion();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// avecfichier is true only for the files table; it adds a label and item.texte, which
        /// holds text only for files read during initialisation.
        /// </summary>
        private static void afficherligne(RenderTreeBuilder builder, onedriveitem item, bool avecfichier)
        {
            builder.OpenElement(0, "tr");
            builder.OpenElement(1, "td");
            builder.AddContent(2, item.mydriveitem.Id);
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n                ");
            builder.OpenElement(4, "td");
            builder.AddContent(5, item.mydriveitem.Description);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n                ");
            builder.OpenElement(7, "td");
            builder.AddContent(8, item.mydriveitem.Name);
            builder.CloseElement();
            if (avecfichier && item.mydriveitem.File != null)
            {
                builder.AddMarkupContent(9, "<td> fichier</td>\r\n                    ");
                builder.OpenElement(10, "td");
                builder.AddContent(11, item.texte);
                builder.CloseElement();
            }
            // The folder label does not depend on avecfichier, so folder rows get it in either
            // table.
            if (item.mydriveitem.Folder != null)
            {
                builder.AddMarkupContent(12, "<td> dossier</td>");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Each level must finish loading before the next, because the next folder's id comes from
        /// the level above.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {



            onedriveapproot = new onedrivecontent();
            await (Utils.onedriveparse(onedriveapproot, null)); //récupération de la liste des dossiers/ fichiers de la racine onedrive


            // findfolder returns null when no folder of that name exists, and loading stops there.
            onedriveitem dossierdp = onedriveapproot.findfolder("dp"); //recherche de dossier dans la racine
            if (dossierdp != null)
            {
                onedrivedossierdp = new onedrivecontent();
                await (Utils.onedriveparse(onedrivedossierdp, dossierdp.mydriveitem.Id)); // recherche fichiers et dossiers dans le dossier onedrive DP

                var dossierorateurs = onedrivedossierdp.findfolder("orateurs");
                if (dossierorateurs != null)
                {
                    orateurs = new List<orateur>();
                    onedrivedossierorateurs = new onedrivecontent();
                    await (Utils.onedriveparse(onedrivedossierorateurs, dossierorateurs.mydriveitem.Id)); // fichiers et dossiers dans le dossier onedrive orateurs

                    string texte = "";
                    foreach (onedriveitem odi in onedrivedossierorateurs.onedrivefiles)
                    {
                        // Only names such as "orateur1.json" are downloaded; other files are
                        // listed without text.
                        if (odi.mydriveitem.Name.StartsWith("orateur"))
                        {

                            // Fetches the item's content stream through the Graph client and reads
                            // it whole as text.
                            using (var sr = new StreamReader(await Utils.graphclient.Drive.Items[odi.mydriveitem.Id].Content.Request().GetAsync()))
                            {
                                texte = sr.ReadToEnd();
                            }
                            // Set before parsing, so the files table shows the text even when the
                            // JSON is rejected.
                            odi.texte = texte;

                            try
                            {
                                // If deserialisation throws, this file is skipped and not saved;
                                // rows from earlier files stay.
                                orateur orateur = JsonSerializer.Deserialize<orateur>(texte);
                                orateurs.Add(orateur);

                                // on sauve dans local storage
                                await localStore.SetItemAsync<string>(odi.mydriveitem.Name, texte);
                            }
                            catch (Exception)
                            {

                            }


                        }
                    }

                }
            }
            // Triggers a redraw once every level and file has been processed.
            StateHasChanged();
        }
        private async void suite()
        {

        }


    }
}
