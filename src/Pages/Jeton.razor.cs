/*
 * Completes the sign-in that Login starts. It reads the address held in com.jeton and splits its
 * fragment into name/value pairs. It accepts the access token only when the returned state equals
 * the one Login saved in local storage. On success it removes that saved state and installs a
 * shared GraphServiceClient in Utils.graphclient whose requests carry the token, then navigates to
 * Liredonnees, which depends on that client. The page also shows the raw address, the parsed pairs
 * and progress text, and its button runs the same steps again.
 */
using Blazored.LocalStorage;
using raltebex.Client.onedrive;
using raltebex.Client.Services;
using raltebex.Client.zoom;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Graph;
using System.Net.Http.Headers;
using System.Web;

namespace raltebex.Client.Pages
{
    [Route(maroute)]
    public class Jeton : ComponentBase
    {
        [Inject] Commun com { get; set; }
        [Inject] HttpClient httpclient { get; set; }

        [Inject] NavigationManager navigationmanager { get; set; }
        [Inject] ILocalStorageService localstore { get; set; }
        public const string maroute = "jeton";
        // la clé de l'état envoyé par login
        public const string cleetat = "etatconnexion";
        reunionzoom zoomtest = new reunionzoom();
        string uri;
        string appelgraph = "";
        /// <summary>
        /// Counts how many times suite got past the state check; it is rendered next to appelgraph.
        /// </summary>
        int etape;
        string graphclient;
        /// <summary>
        /// Holds the pairs from the returned address, keyed without the base-address prefix.
        /// getparams overwrites keys but never clears the dictionary, and the Graph authentication
        /// callback reads the token from here on each request.
        /// </summary>
        private Dictionary<string, string> paramdictionnary = new Dictionary<string, string>();
        onedrivecontent onedriveapproot = new onedrivecontent();

        /// <summary>
        /// Sequence numbers are fixed literals, so rows produced by the same loop share numbers and
        /// are matched by position between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Jeton</h3>\r\n");
            builder.OpenElement(1, "p");
            builder.AddContent(2, uri);
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenElement(4, "p");
            builder.AddContent(5, com.jeton);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n");

            builder.OpenElement(7, "table");
            foreach (var parametre in paramdictionnary)
            {
                builder.OpenElement(8, "tr");
                builder.OpenElement(9, "td");
                builder.AddContent(10, parametre.Key);
                builder.CloseElement();
                builder.AddMarkupContent(11, "\r\n    ");
                builder.OpenElement(12, "td");
                builder.AddContent(13, parametre.Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n\r\n");

            builder.OpenElement(15, "p");
            builder.AddContent(16, appelgraph);
            builder.AddContent(17, " ");
            builder.AddContent(18, etape);
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n");
            builder.OpenElement(20, "p");
            builder.AddContent(21, graphclient);
            builder.CloseElement();
            builder.AddMarkupContent(22, "\r\n\r\n\r\n");

            builder.OpenElement(23, "table");
            foreach (var element in onedriveapproot.onedrivefiles)
            {
                builder.OpenElement(24, "tr");
                builder.OpenElement(25, "td");
                builder.AddContent(26, element.mydriveitem.Id);
                builder.CloseElement();
                builder.AddMarkupContent(27, "\r\n        ");
                builder.OpenElement(28, "td");
                builder.AddContent(29, element.mydriveitem.Description);
                builder.CloseElement();
                // An item gets a file cell, a folder cell or neither, depending on which facet is
                // non-null.
                if (element.mydriveitem.File != null)
                {
                    builder.AddMarkupContent(30, "<td> fichier</td>\r\n            ");
                    builder.OpenElement(31, "td");
                    builder.AddContent(32, element.texte);
                    builder.CloseElement();
                }
                if (element.mydriveitem.Folder != null)
                {
                    builder.AddMarkupContent(33, "<td> dossier</td>");
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(34, "\r\n\r\n");

            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "class", "btn btn-primary");
            // The button runs suite again, which reparses com.jeton and repeats the state check.
            // After a successful run the saved state is gone, so a second click stops at that
            // check.
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, suite));
            builder.AddContent(38, " suite  ");
            builder.CloseElement();
        }

        private void getparams()
        {
            uri = com.jeton;
            var parametres = HttpUtility.ParseQueryString(uri);
            // When BaseAddress is null the prefix is just "#".
            var urlbase = httpclient.BaseAddress?.ToString() + "#";
            Console.WriteLine("urlbase:" + urlbase);
            foreach (var cle in parametres)
            {

                Console.WriteLine(cle.ToString());
                // Keys that contain the prefix lose their first urlbase.Length characters; other
                // keys are stored as they are.
                if (cle.ToString().IndexOf(urlbase) != -1)
                {
                    var clk = cle.ToString().Substring(urlbase.Length);
                    // The NameValueCollection indexer joins repeated values with commas, and a key
                    // seen again overwrites the earlier dictionary entry.
                    paramdictionnary[clk] = parametres[cle.ToString()];
                }
                else
                {
                    paramdictionnary[cle.ToString()] = parametres[cle.ToString()];
                }

                

            }
        


        }
        /// <summary>
        /// suite is started here without being awaited, so the first render can happen while it is
        /// still waiting on local storage.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            suite();

        }


       

        /// <summary>
        /// Order matters: the address is parsed first, then the stored state is read and compared,
        /// and only then removed, so one saved state admits one token.
        /// </summary>
        async void suite()
        {

            getparams();
            // sans jeton (erreur, abandon) ou sans l'état que login a gardé, on reste ici
            string etat = await localstore.GetItemAsync<string>(cleetat);
            // GetValueOrDefault gives null when state is absent, and null never equals the
            // non-null etat that passed the first test.
            if (etat == null || !paramdictionnary.ContainsKey("access_token") || paramdictionnary.GetValueOrDefault("state") != etat) return;
            // With the state removed, replaying the same address fails the check because etat is
            // then null.
            await localstore.RemoveItemAsync(cleetat);

            HttpRequestMessage graphAccessTokenAcquisitionRequest =
                new HttpRequestMessage(HttpMethod.Get, @"https://graph.microsoft.com/v1.0/drive/special/approot/children");
            etape++;
            graphAccessTokenAcquisitionRequest.Headers.Authorization =
                    new AuthenticationHeaderValue("bearer", paramdictionnary["access_token"]);
            appelgraph = " debut appel graph:" + paramdictionnary["access_token"] + "**";

            // Utils.graphclient is static state that Liredonnees reads and downloads through; each
            // successful run replaces it.
            Utils.graphclient = new GraphServiceClient(httpclient);

            // The delegate reads paramdictionnary when a request is sent, not now, so a later
            // getparams that overwrites access_token changes the header of later calls.
            Utils.graphclient.AuthenticationProvider = new DelegateAuthenticationProvider(
                    (requestMessage) =>
                    {
                        // Add the Authorization header with the bearer token to the request...
                        requestMessage
                            .Headers
                            .Authorization = new AuthenticationHeaderValue("bearer", paramdictionnary["access_token"]);

                        // ... and carry it along in the request.
                        return Task.FromResult(0);
                    });
            graphclient = " appel de graph:  **";

            Console.WriteLine(" appel de lecturebase");
            // Navigation comes only after the client is installed, because Liredonnees uses it
            // during its own initialization.
            navigationmanager.NavigateTo(Liredonnees.maroute);


        }
    }
}
