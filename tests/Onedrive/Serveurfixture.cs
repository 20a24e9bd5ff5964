using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using raltebex.Stubs.Onedrive;

namespace raltebex.Tests.Onedrive
{
    // le remplaçant OneDrive démarré sur un port libre, sur une copie de ses graines
    public sealed class Serveurfixture : IDisposable
    {
        public readonly WebApplication app;
        public readonly string stockage;
        public readonly Uri adresse;

        public Serveurfixture()
        {
            string graines = Path.Combine(AppContext.BaseDirectory, "seed");
            app = Serveur.construire(0, graines, out stockage);
            app.StartAsync().GetAwaiter().GetResult();
            adresse = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
        }

        // l'arrêt efface la copie des graines
        public void Dispose() { app.StopAsync().GetAwaiter().GetResult(); }
    }

    /// <summary>
    /// Envoie les hôtes de Microsoft au remplaçant, comme --host-resolver-rules dans Chromium,
    /// et accepte son certificat auto-signé comme --ignore-certificate-errors.
    /// </summary>
    public class Aiguillage : DelegatingHandler
    {
        static readonly string[] hotes = { "login.microsoftonline.com", "graph.microsoft.com", "api.onedrive.com" };
        private readonly Uri serveur;

        public Aiguillage(Uri serveur) : base(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
        })
        {
            this.serveur = serveur;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (hotes.Contains(request.RequestUri!.Host))
            {
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "https", Host = serveur.Host, Port = serveur.Port }.Uri;
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
