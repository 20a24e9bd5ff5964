/*
 * Downloads a shared file, loads its JSON into the shared object com.bd in place of the current
 * data, then offers a button to move on to the programme page. A waiting message is shown until
 * OnInitializedAsync has finished reading and set lu.
 */
using Blazored.LocalStorage;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Text.Json;
                          
namespace raltebex.Client.Pages
{
    [Route(maroute)]
    public class Ouvrirfichier : ComponentBase
    {
        [Inject]
        NavigationManager navigationmanager { get; set; }

        [Inject]
        Commun com { get; set; }

        [Inject]
        HttpClient httpclient { get; set; }

        public const string maroute = "ouvrirfichier";
        /// <summary>
        /// Switches the render from the waiting message to the confirmation and Continuer button.
        /// </summary>
        bool lu = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (lu)
            {
                builder.AddMarkupContent(0, "<p>les données sont maintenant remplacées par celles du fichier que vous venez d'ouvrir</p>\r\n    ");
                builder.OpenElement(1, "button");
                builder.AddAttribute(2, "class", "btn btn-primary");
                builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, continuer));
                builder.AddContent(4, " Continuer");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(5, "<p>ouverture du fichier en cours</p>");
            }
        }

        void continuer()
        {
            // Goes to the programme page inside the running application, without a full reload or
            // history replacement.
            navigationmanager.NavigateTo("programme", false, false);
        }

        protected override async Task OnInitializedAsync()
        {
            string adresse = downloadlink(Parametresdata.data.fichierref);
            Uri.TryCreate(adresse, UriKind.Absolute, out Uri uri);

            // ResponseHeadersRead returns once headers arrive, and the body is then streamed into
            // memory. EnsureSuccessStatusCode throws on a non-success status, so lu stays false.
            using (HttpResponseMessage reponse = await httpclient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
            {
                reponse.EnsureSuccessStatusCode();
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Stream stream = await reponse.Content.ReadAsStreamAsync())
                    {
                        await stream.CopyToAsync(ms);
                    }
                    litbase(ms.ToArray());
                    lu = true;
                }
            }
        }

        /// <summary>
        /// Builds a share address for the public OneDrive API from a sharing link. The link is
        /// UTF-8 encoded, then base64 encoded in URL-safe form: padding removed, '/' becomes '_',
        /// '+' becomes '-', prefixed with "u!". For example, base64 "ab+c/d==" becomes "u!ab-c_d".
        /// </summary>
        private string downloadlink(string originallink)
        {
            var base64Value = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(originallink));
            var encodedUrl = "u!" + base64Value.TrimEnd('=').Replace('/', '_').Replace('+', '-');

            return string.Format("https://api.onedrive.com/v1.0/shares/{0}/root/content", encodedUrl);
        }

        /// <summary>
        /// Replaces com.bd with the deserialized data and fills in tables absent from the file: an
        /// empty transaction table and, if needed, two default day-change entries. triorateurs runs
        /// last, on the loaded data.
        /// </summary>
        private void litbase(byte[] bb)
        {
            var reader = new Utf8JsonReader(bb);
            com.bd = JsonSerializer.Deserialize<basedp>(ref reader)!;
            if (com.bd.transactiontable == null)
            {
                com.bd.transactiontable = new List<transaction>();
            }
            if (com.bd.changementdejourtable == null)
            {
                com.bd.changementdejourtable = new List<changementdejour>();
                changementdejour ch = new changementdejour();
                ch.ansidate = "20220101";
                ch.jour = 6;
                com.bd.changementdejourtable.Add(ch);
                ch = new changementdejour();
                ch.ansidate = "20210101";
                ch.jour = 0;
                com.bd.changementdejourtable.Add(ch);
            }
            com.bd.triorateurs();
        }

    }
}
