// Remplaçant (stand-in) de la connexion Microsoft, de Microsoft Graph et de l'API des partages
// OneDrive. Il écoute en HTTPS (certificat auto-signé fait au démarrage) sur 127.0.0.1 et sert,
// pour de vrai, une copie de son dossier de graines comme dossier de l'application.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace raltebex.Stubs.Onedrive
{
    public static class Serveur
    {
        // les jetons donnés par la connexion
        static readonly ConcurrentDictionary<string, bool> jetons = new ConcurrentDictionary<string, bool>();

        // sert une copie de graines, faite dans stockage
        public static WebApplication construire(int port, string graines, out string stockage)
        {
            string racine = stockage = Path.Combine(Path.GetTempPath(), "onedrive-" + Guid.NewGuid().ToString("N"));
            copier(graines, racine);

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddCors();
            X509Certificate2 certificat = certificatautosigne();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(certificat)));
            WebApplication app = builder.Build();
            app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(racine, true));
            app.UseCors(c => c.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());
            app.MapGet("/common/oauth2/v2.0/authorize", (HttpContext ctx) => autoriser(ctx));
            app.Map("/v1.0/{**chemin}", (HttpContext ctx, string chemin) => graph(ctx, racine, chemin));
            return app;
        }

        static void copier(string source, string cible)
        {
            Directory.CreateDirectory(cible);
            foreach (string f in Directory.GetFiles(source)) File.Copy(f, Path.Combine(cible, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(source)) copier(d, Path.Combine(cible, Path.GetFileName(d)));
        }

        static X509Certificate2 certificatautosigne()
        {
            using RSA rsa = RSA.Create(2048);
            CertificateRequest req = new CertificateRequest("CN=raltebex-onedrive", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder noms = new SubjectAlternativeNameBuilder();
            foreach (string n in new[] { "localhost", "login.microsoftonline.com", "graph.microsoft.com", "api.onedrive.com" }) noms.AddDnsName(n);
            noms.AddIpAddress(IPAddress.Loopback);
            req.CertificateExtensions.Add(noms.Build());
            using X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pfx), null);
        }

        // la connexion : renvoie à redirect_uri avec un jeton neuf dans le fragment
        static IResult autoriser(HttpContext ctx)
        {
            IQueryCollection q = ctx.Request.Query;
            string redirection = q["redirect_uri"].ToString();
            // Only redirect_uri is checked: no client_id, response type or sign-in is required,
            // and the token is returned at once. The Microsoft endpoint rejects a request with no
            // client_id or with a redirect URI not registered for the application.
            if (redirection == "") return Results.BadRequest("redirect_uri manquant");
            string jeton = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            // Tokens are kept for the life of the process and never expire, so expires_in=3600 is
            // not enforced here, whereas Microsoft Graph answers an expired token with 401.
            jetons[jeton] = true;
            string fragment = "access_token=" + jeton + "&token_type=Bearer&expires_in=3600"
                + "&scope=" + Uri.EscapeDataString(q["scope"].ToString()) + "&state=" + Uri.EscapeDataString(q["state"].ToString());
            return Results.Redirect(redirection + "#" + fragment);
        }

        static async Task<IResult> graph(HttpContext ctx, string racine, string chemin)
        {
            string methode = ctx.Request.Method;
            string[] s = chemin.Split('/');

            // shares/u!{lien}/root/content : le fichier que nomme le lien de partage, sans connexion
            if (s.Length == 4 && s[0] == "shares" && s[2] == "root" && s[3] == "content" && methode == "GET")
            {
                string? f = fichierpartage(racine, s[1]);
                return f != null && File.Exists(f) ? Results.File(f, "application/octet-stream") : introuvable();
            }

            string? auth = ctx.Request.Headers.Authorization;
            if (auth == null || !auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) || !jetons.ContainsKey(auth.Substring(7).Trim()))
            {
                return Results.Json(new { error = new { code = "InvalidAuthenticationToken", message = "jeton absent ou inconnu" } }, statusCode: 401);
            }
            if (s.Length < 3 || s[0] != "drive") return introuvable();

            // drive/special/approot/... ou drive/items/{id}/... ou drive/items/{id}:/{nom}:/content
            string? element;
            string suite;
            if (s[1] == "special" && s[2] == "approot")
            {
                element = racine;
                suite = string.Join("/", s.Skip(3));
            }
            else if (s[1] == "items")
            {
                string reste = string.Join("/", s.Skip(2));
                int deuxpoints = reste.IndexOf(":/");
                string id = deuxpoints >= 0 ? reste.Substring(0, deuxpoints) : s[2];
                element = chemindelid(racine, id);
                if (element == null) return introuvable();
                if (deuxpoints >= 0)
                {
                    // le chemin sous l'élément, entre ":/" et ":"
                    string souschemin = reste.Substring(deuxpoints + 2);
                    int fin = souschemin.IndexOf(':');
                    if (fin < 0) return introuvable();
                    element = Path.Combine(element, Uri.UnescapeDataString(souschemin.Substring(0, fin)));
                    suite = souschemin.Substring(fin + 1).TrimStart('/');
                }
                else
                {
                    suite = string.Join("/", s.Skip(3));
                }
            }
            else return introuvable();

            if (!Path.GetFullPath(element).StartsWith(racine)) return introuvable();

            if (suite == "children" && methode == "GET" && Directory.Exists(element))
            {
                List<JsonObject> enfants = Directory.GetDirectories(element).Concat(Directory.GetFiles(element)).OrderBy(p => p, StringComparer.Ordinal)
                    .Select(p => json(racine, p)).ToList();
                return Results.Json(new JsonObject { ["value"] = new JsonArray(enfants.ToArray()) });
            }
            if (suite == "children" && methode == "POST" && Directory.Exists(element))
            {
                JsonObject? demande = await JsonSerializer.DeserializeAsync<JsonObject>(ctx.Request.Body);
                string? nom = demande?["name"]?.GetValue<string>();
                if (nom == null || demande!["folder"] == null || nom.Contains('/') || nom.Contains("..")) return Results.BadRequest("un dossier avec un nom");
                string dossier = Path.Combine(element, nom);
                if (Directory.Exists(dossier) || File.Exists(dossier)) return Results.Json(new { error = new { code = "nameAlreadyExists" } }, statusCode: 409);
                Directory.CreateDirectory(dossier);
                return Results.Json(json(racine, dossier), statusCode: 201);
            }
            if (suite == "content" && methode == "GET")
            {
                return File.Exists(element) ? Results.File(element, "application/octet-stream") : introuvable();
            }
            if (suite == "content" && methode == "PUT" && Directory.Exists(Path.GetDirectoryName(element)))
            {
                bool nouveau = !File.Exists(element);
                using (FileStream fs = File.Create(element))
                {
                    await ctx.Request.Body.CopyToAsync(fs);
                }
                return Results.Json(json(racine, element), statusCode: nouveau ? 201 : 200);
            }
            return introuvable();
        }

        static IResult introuvable()
        {
            return Results.Json(new { error = new { code = "itemNotFound", message = "élément introuvable" } }, statusCode: 404);
        }

        // l'id d'un élément : son chemin sous la racine en base64 d'url
        static string idduchemin(string racine, string chemin)
        {
            string relatif = Path.GetRelativePath(racine, chemin).Replace('\\', '/');
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(relatif)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        static string? chemindelid(string racine, string id)
        {
            try
            {
                return Path.Combine(racine, Encoding.UTF8.GetString(base64url(id)));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static byte[] base64url(string texte)
        {
            string b = texte.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(b + new string('=', (4 - b.Length % 4) % 4));
        }

        // décode u!{base64 du lien} ; le chemin du lien désigne le fichier sous la racine
        static string? fichierpartage(string racine, string code)
        {
            if (!code.StartsWith("u!")) return null;
            try
            {
                Uri lien = new Uri(Encoding.UTF8.GetString(base64url(code.Substring(2))));
                string f = Path.GetFullPath(Path.Combine(racine, Uri.UnescapeDataString(lien.AbsolutePath.TrimStart('/'))));
                return f.StartsWith(racine) ? f : null;
            }
            catch (Exception e) when (e is FormatException || e is UriFormatException)
            {
                return null;
            }
        }

        // l'élément au JSON de Graph
        static JsonObject json(string racine, string chemin)
        {
            JsonObject o = new JsonObject { ["id"] = idduchemin(racine, chemin), ["name"] = Path.GetFileName(chemin) };
            if (Directory.Exists(chemin))
            {
                o["folder"] = new JsonObject { ["childCount"] = Directory.GetFileSystemEntries(chemin).Length };
            }
            else
            {
                o["size"] = new FileInfo(chemin).Length;
                // Every file is reported as text/plain whatever its content, whereas Graph gives
                // each file's own MIME type.
                o["file"] = new JsonObject { ["mimeType"] = "text/plain" };
            }
            return o;
        }
    }
}
