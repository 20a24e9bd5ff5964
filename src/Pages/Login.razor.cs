/*
 * Starts a Microsoft identity platform sign-in that asks for an access token returned in the URL
 * fragment, with the app's base address as redirect and the app-folder files scope. A random state
 * is saved in local storage under Jeton.cleetat before the browser leaves, so that Jeton can check
 * it on return. The address is kept in com.oauthquery and opened in the same tab through
 * window.open with _self.
 */
using Blazored.LocalStorage;
using raltebex.Client.onedrive;
using raltebex.Client.Services;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Web;

namespace raltebex.Client.Pages
{
    [Route("/login")]
    public class Login : ComponentBase
    {
        [Inject] HttpClient httpclient { get; set; }
        [Inject] IJSRuntime jsRuntime { get; set; }
        [Inject] Commun com { get; set; }
        [Inject] QueryHelper qh { get; set; }
        [Inject] ILocalStorageService localstore { get; set; }
        string redirection = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Redirection vers le login microsoft</h3>\r\n\r\n");
            builder.AddContent(1, redirection);
        }

        protected override async Task OnInitializedAsync()
        {
            // The HTML-encoded base address is both shown on the page and sent as redirect_uri.
            redirection = HttpUtility.HtmlEncode(httpclient.BaseAddress.ToString());
            Console.WriteLine("redirection vers " + redirection);
            qh.baseadresse("https://login.microsoftonline.com/common/oauth2/v2.0/authorize");
            var client_id = "YOUR_CLIENT_ID";
            var response_type = "token";
            // l'état, tiré au hasard, est gardé pour que jeton le compare au retour
            var etat = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            // Awaited before the address is opened, because the page unloads once the browser
            // navigates away.
            await localstore.SetItemAsync(Jeton.cleetat, etat);
            // prompt=login asks for credentials even when a session exists, and login_hint
            // prefills the user name from Parametresdata. The nonce is random and is not kept.
            var uri=  qh.Add("client_id", client_id)
                 .Add("response_type", response_type)
                 .Add("redirect_uri", redirection)
                 .Add("scope", "https://graph.microsoft.com/files.readwrite.appfolder")
                 .Add("response_mode", "fragment")
                 .Add("state", etat)
                 .Add("nonce", Convert.ToHexString(RandomNumberGenerator.GetBytes(16)))
                 .Add("prompt", "login")
                 .Add("login_hint", Parametresdata.data.username);
            com.oauthquery = uri.query;
            jsRuntime.InvokeAsync<object>("open", com.oauthquery, "_self");
        }
    }
}
