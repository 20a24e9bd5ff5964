/*
 * Page at route "assdata" that shows a heading and a mailto link, and on initialization exports
 * per-assembly speaker data to OneDrive. It first collects the assemblies flagged
 * danslacirconscription and attaches each of their speakers with the numbers of their talks. It
 * then walks the OneDrive folders dp, splitass and one folder per assembly numero, uploading each
 * assembly's record there as a JSON text file. Assemblies without a numero, or whose folder is not
 * found, are skipped.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using raltebex.Shared;
using System.Net.Http.Json;
using Microsoft.Graph;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Net.Http;
using raltebex.Client.onedrive;
using System.Web;
using System.Threading.Tasks;
using System.Text.Encodings.Web;
using Microsoft.JSInterop;
using raltebex.Client.Properties;
using System.IO;

namespace raltebex.Client.Pages
{
    public static class routebytype
    {
        /// <summary>
        /// Maps a type to its route segment: Discours gives "discours" and every other type an
        /// empty string.
        /// </summary>
        public static string getroute( Type t) {
                if (t == typeof(Discours)) { return "discours"; }
                return ""; }
    }
    [Route(maroute)]
    public class Assdata : ComponentBase
    {
        public const string maroute = "assdata";
        public const string commonemail = "contact@assemblee.example";

        [Inject]
        private NavigationManager? navigationmanager { get; set; }
        [Inject]
        private Services.Commun com { get; set; }
        private onedrivecontent onedriveapproot;
        private List<infos> infoslst=new List<infos>();

        /// <summary>
        /// The property names of these two classes become the keys of the uploaded JSON.
        /// </summary>
        private class assocorateurdiscours { 
            public orateur orateur { get; set; }
            public List<int> numerosdediscours { get; set; }
        }
        private class infos
        {
            public assemblee assemblee {  get; set; }
            public List<assocorateurdiscours> assoclst { get; set; } 
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Assdata</h3>\n");
            builder.OpenElement(1, "table");
            builder.AddMarkupContent(2, "<label> Email : </label>\n");
            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "href", "mailto:" + commonemail + " ?subject=Discours à Valbrune&body= xxxxx");
            builder.AddContent(5, " tyurete");
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Clearing first keeps repeated initializations from piling up duplicate entries.
            if (infoslst == null) { infoslst = new List<infos>(); } else { infoslst.Clear(); }
            foreach (var ass in com.bd.assembleetable)
            {
                if (ass.danslacirconscription)
                {
                    infos i = new infos();
                    i.assemblee = ass;
                    infoslst.Add(i);
                }
            }
            foreach (var or in com.bd.orateurtable)
            {
                // Speakers whose assembly is not in the collected list get no entry. An assembly
                // with no speakers keeps a null assoclst, which is serialized as null.
                var i = infoslst.Find(x => (x.assemblee.id == or.idassemblée));
                if (i!=null)
                {
                    if (i.assoclst == null) { i.assoclst = new List<assocorateurdiscours>(); }
                    var a = new assocorateurdiscours();
                    a.orateur = or;
                    a.numerosdediscours = new List<int>();
                    i.assoclst.Add(a);
                    // Only the numero of each talk returned for the speaker is kept.
                    foreach (var d in com.bd.getlistediscours(or))
                    {
                        a.numerosdediscours.Add(d.numero);
                    }
                }
            }
            onedriveapproot = new onedrivecontent();
            await onedrive.Utils.onedriveparse(onedriveapproot, null);
            onedriveitem splitass = null;
            onedriveitem? dossierassemblee = null;

            onedriveitem  dossierdp =onedriveapproot.findfolder("dp");
            // Without a dp folder, splitass stays null and the whole upload step is skipped.
            if (dossierdp != null) { 
                 splitass = await onedrive.Utils.findfolder("splitass", dossierdp, true);
            }
            if (splitass != null)
            {
                foreach (var ii in infoslst)
                {
                    if (!string.IsNullOrEmpty(ii.assemblee.numero))
                    {
                        dossierassemblee =await onedrive.Utils.findfolder(ii.assemblee.numero, splitass, true);
                        
                        if (dossierassemblee != null) { 
                            using (MemoryStream fs = new MemoryStream())
                            {
                                JsonSerializer.Serialize(new Utf8JsonWriter(fs), ii, typeof(infos));
                                fs.Position = 0;
                                // The file name is numero, an underscore, then the name with
                                // spaces turned into underscores: numero "12" and nom "Le Bourg"
                                // give "12_Le_Bourg.txt".
                                string nomfich = ii.assemblee.numero + "_" + ii.assemblee.nom.Replace(" ", "_") + ".txt";
                                // Uploads the stream as that file, addressed by path under the
                                // assembly's folder, through the Microsoft Graph client.
                                await onedrive.Utils.graphclient.Drive.Items[dossierassemblee.mydriveitem.Id].ItemWithPath(nomfich).Content.Request().PutAsync<DriveItem>(fs);
                            }
                        }
                    }
                }
                splitass = await onedrive.Utils.findfolder("splitass", dossierdp, true);
            }
        }
    }
}
