/*
 * Runs the app's pages against the running OneDrive server, sharing one Serveurfixture across the
 * "onedrive" collection. Each test replaces the HttpClient with one routed through Aiguillage and
 * clears com.bd, so data must come from the server's seed. connexion renders Login and captures
 * the authorize URL given to JS open and the state written to local storage. It then calls that
 * URL to get the redirect carrying the token. seconnecter follows that redirect through Index and
 * Jeton up to Liredonnees' route, which the tests that read or write files start from.
 */
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using raltebex.Client.Pages;
using raltebex.Shared;
using Xunit;

namespace raltebex.Tests.Onedrive
{
    /// <summary>
    /// xUnit creates the fixture once for every class in this collection and disposes it after the
    /// last one, which deletes the copied seed.
    /// </summary>
    [CollectionDefinition("onedrive")]
    public class Collectiononedrive : ICollectionFixture<Serveurfixture> { }

    // les pages avec le HttpClient de l'appli aiguillé vers le remplaçant en marche
    [Collection("onedrive")]
    public class onedrivetests : Contexte
    {
        private readonly Serveurfixture serveur;

        public onedrivetests(Serveurfixture serveur)
        {
            this.serveur = serveur;
            // Cleared so the pages load the base from the server rather than using petitebase.
            com.bd = null;
            // Registered after Contexte's HttpClient, so this one is resolved: the last
            // registration wins for a single service.
            Services.AddScoped(sp => new HttpClient(new Aiguillage(serveur.adresse)) { BaseAddress = new Uri("http://localhost/") });
        }

        private HttpClient httpclient { get { return Services.GetRequiredService<HttpClient>(); } }

        // login, l'état qu'il garde dans le stockage local, et l'adresse de retour avec le jeton
        private async Task<(string etat, string retour)> connexion()
        {
            // Answers the JS open call made by Login; its recorded arguments give the authorize
            // URL.
            var ouvrir = JSInterop.Setup<object>("open", _ => true);
            // Matches only the write of the state key, so other setItem calls do not count as the
            // state.
            var garde = JSInterop.SetupVoid("localStorage.setItem", i => i.Arguments[0]!.ToString() == Jeton.cleetat);
            garde.SetVoidResult();
            Render<Login>();
            string adresse = ouvrir.Invocations.Single().Arguments[0]!.ToString()!;
            Assert.StartsWith("https://login.microsoftonline.com/common/oauth2/v2.0/authorize?", adresse);
            Assert.Contains("redirect_uri=http%3a%2f%2flocalhost%2f", adresse);
            string stocke = garde.Invocations.Single().Arguments[1]!.ToString()!;
            // From here on, reading the state key returns what Login stored, so Jeton can compare
            // the state in the return URL with it.
            JSInterop.Setup<string>("localStorage.getItem", Jeton.cleetat).SetResult(stocke);
            // The stored value is a JSON string, so it is deserialized before the pattern check.
            string etat = JsonSerializer.Deserialize<string>(stocke)!;
            Assert.Matches("^[0-9A-F]{32}$", etat);

            // Goes through Aiguillage to the server, which replies with a redirect to
            // redirect_uri. The token there is 24 random bytes in hex, 48 characters.
            HttpResponseMessage reponse = await httpclient.GetAsync(adresse);
            Assert.Equal(System.Net.HttpStatusCode.Redirect, reponse.StatusCode);
            string retour = reponse.Headers.Location!.ToString();
            Assert.Matches("^http://localhost/#access_token=[0-9A-F]+&token_type=Bearer&expires_in=3600&scope=.+&state=" + etat + "$", retour);
            return (etat, retour);
        }

        // login puis le retour à l'adresse de l'appli avec le jeton
        private async Task seconnecter()
        {
            string retour = (await connexion()).retour;
            // Index sends a return URL carrying a token to Jeton's route and keeps the whole URL
            // in com.jeton; Jeton then moves on to Liredonnees.
            nav.NavigateTo(retour);
            Render<raltebex.Client.Pages.Index>();
            Assert.EndsWith(Jeton.maroute, nav.Uri);
            Assert.Equal(retour, com.jeton);
            Render<Jeton>();
            Assert.EndsWith(Liredonnees.maroute, nav.Uri);
        }

        [Fact]
        public async Task connexion_puis_lecture_de_la_base()
        {
            await seconnecter();
            var cut = Render<Liredonnees>();
            // Liredonnees goes to the programme once the base has been read.
            cut.WaitForAssertion(() => Assert.EndsWith("programme", nav.Uri), TimeSpan.FromSeconds(10));
            Assert.True(com.LoggedIn);
            // These counts come from the seed served by the server, not from petitebase.
            Assert.Equal(4, com.bd!.assembleetable.Count);
            Assert.Equal("Jean Durand", com.bd.orateurtable[0].prenomnom);
            Assert.Equal("demande pour mars", com.bd.gettransactionsfromid(3).Single().info);
        }

        [Fact]
        public async Task retour_avec_un_autre_etat_reste_sur_jeton()
        {
            (string etat, string retour) = await connexion();
            // un autre état que celui que login a gardé : le jeton n'est pas pris
            nav.NavigateTo(retour.Replace("state=" + etat, "state=12345"));
            Render<raltebex.Client.Pages.Index>();
            var cut = Render<Jeton>();
            Assert.EndsWith(Jeton.maroute, nav.Uri);
            // The page shows the state it received.
            Assert.Contains("12345", cut.Markup);
        }

        [Fact]
        public async Task orateurs_lus_et_gardes_sauf_le_fichier_invalide()
        {
            await seconnecter();
            // Catches every setItem call, so its invocations list the speaker files that were
            // kept.
            var garde = JSInterop.SetupVoid("localStorage.setItem", _ => true);
            garde.SetVoidResult();
            var cut = Render<Orateurs>();
            cut.WaitForAssertion(() => Assert.Contains("Paul Martin", cut.Markup), TimeSpan.FromSeconds(10));
            Assert.Contains("dp", cut.Markup);
            // The draft file is listed on the page but is not stored: only the two valid files
            // appear in the setItem calls.
            Assert.Contains("orateur_brouillon.txt", cut.Markup);
            Assert.Contains("à compléter", cut.Markup);
            Assert.Equal(new[] { "orateur_jean.txt", "orateur_paul.txt" },
                garde.Invocations.Select(i => i.Arguments[0]!.ToString()).OrderBy(n => n));
            Assert.Equal(2, cut.FindAll("table[border] tr").Count);
        }

        [Fact]
        public async Task assdata_ecrit_un_fichier_par_assemblee_de_la_circonscription()
        {
            await seconnecter();
            Render<Liredonnees>();
            // Liredonnees fills com.bd in the background; the wait runs on a worker thread for up
            // to ten seconds, and if it times out the assertions below fail.
            await Task.Run(() => SpinWait.SpinUntil(() => com.bd != null, 10000));
            var cut = Render<Assdata>();
            string fichier = Path.Combine(serveur.stockage, "dp", "splitass", "101", "101_Valcourt.txt");
            // Waits for the second assembly's file, then reads the first one.
            cut.WaitForAssertion(() => Assert.True(File.Exists(Path.Combine(serveur.stockage, "dp", "splitass", "102", "102_Berny.txt"))), TimeSpan.FromSeconds(10));

            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(fichier));
            JsonElement assoc = doc.RootElement.GetProperty("assoclst");
            Assert.Equal("Valcourt", doc.RootElement.GetProperty("assemblee").GetProperty("nom").GetString());
            Assert.Equal(new[] { "Marc Petit", "Paul Martin" }, assoc.EnumerateArray().Select(a => a.GetProperty("orateur").GetProperty("prenomnom").GetString()).OrderBy(n => n));
            // Assembly 230 is not in the circonscription, so no folder is written for it.
            Assert.False(Directory.Exists(Path.Combine(serveur.stockage, "dp", "splitass", "230")));
        }

        [Fact]
        public async Task ouvrir_le_fichier_du_lien_partage()
        {
            // le lien est lu dans le stockage local par la page d'accueil
            JSInterop.Setup<string>("localStorage.getItem", "parametres")
                .SetResult("{\"username\":\"paul@example.org\",\"fichierref\":\"https://1drv.ms/dp/base/base.txt\"}");
            Render<raltebex.Client.Pages.Index>();
            // Index loaded the local-storage parameters into the static Parametresdata.data that
            // Ouvrirfichier reads.
            Assert.Equal("paul@example.org", Parametresdata.data.username);
            var cut = Render<Ouvrirfichier>();
            cut.WaitForAssertion(() => Assert.Contains("les données sont maintenant remplacées", cut.Markup), TimeSpan.FromSeconds(10));
            // The base now comes from the shared file, with seven presentations.
            Assert.Equal(7, com.bd!.presentationstable.Count);
            await cut.Find("button").ClickAsync(new MouseEventArgs());
            Assert.EndsWith("programme", nav.Uri);
        }

        [Fact]
        public async Task lien_vers_un_fichier_absent_reste_en_ouverture()
        {
            // Set directly on the static parameters, without going through Index and local
            // storage.
            Parametresdata.data = new parametres { fichierref = "https://1drv.ms/dp/base/absent.txt" };
            var cut = Render<Ouvrirfichier>();
            // A fixed pause: after it the page must still show the opening state, and no base has
            // been loaded.
            await Task.Delay(1000);
            Assert.Contains("ouverture du fichier en cours", cut.Markup);
            Assert.Null(com.bd);
        }
    }
}
