/*
 * Starts the OneDrive server from stubs/onedrive inside the test process and sends the app's HTTP
 * calls to it. Serveurfixture builds the server on port 0 over a temporary copy of the seed,
 * starts it, and reads back the address that was actually bound. Aiguillage rewrites requests for
 * the three Microsoft hosts to that address, accepts its self-signed certificate, and leaves
 * redirects unfollowed. Each response body is wrapped in Fluxasync, which only allows asynchronous
 * reads.
 */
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
            // Port 0 lets Kestrel take any free port; stockage receives the path of the copy that
            // the server serves and writes to.
            app = Serveur.construire(0, graines, out stockage);
            // The constructor cannot await, so the start is waited on synchronously; the bound
            // address is only known once the server has started.
            app.StartAsync().GetAwaiter().GetResult();
            adresse = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
        }

        // l'arrêt efface la copie des graines
        public void Dispose() { app.StopAsync().GetAwaiter().GetResult(); }
    }

    /// <summary>
    /// Envoie les hôtes de Microsoft au remplaçant, comme --host-resolver-rules dans Chromium,
    /// et accepte son certificat auto-signé comme --ignore-certificate-errors. Comme dans le
    /// navigateur, le corps d'une réponse ne se lit qu'en asynchrone.
    /// </summary>
    public class Aiguillage : DelegatingHandler
    {
        static readonly string[] hotes = { "login.microsoftonline.com", "graph.microsoft.com", "api.onedrive.com" };
        private readonly Uri serveur;

        /// <summary>
        /// With AllowAutoRedirect off, the 302 from the authorize endpoint reaches the test with
        /// its Location header instead of being followed to the app's localhost address.
        /// </summary>
        public Aiguillage(Uri serveur) : base(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
        })
        {
            this.serveur = serveur;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (hotes.Contains(request.RequestUri!.Host))
            {
                // Path and query are kept; the scheme is forced to https because the server
                // listens only on HTTPS.
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "https", Host = serveur.Host, Port = serveur.Port }.Uri;
            }
            HttpResponseMessage reponse = await base.SendAsync(request, cancellationToken);
            HttpContent contenu = reponse.Content;
            // The body is fetched as a stream asynchronously, then wrapped. The new StreamContent
            // starts with no content headers, so the loop copies Content-Type and the others from
            // the original.
            reponse.Content = new StreamContent(new Fluxasync(await contenu.ReadAsStreamAsync(cancellationToken)));
            foreach (var entete in contenu.Headers) reponse.Content.Headers.TryAddWithoutValidation(entete.Key, entete.Value);
            return reponse;
        }
    }

    // le flux d'une réponse dans le navigateur : la lecture synchrone n'y est pas permise
    public class Fluxasync : Stream
    {
        private readonly Stream source;

        public Fluxasync(Stream source) { this.source = source; }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        /// <summary>
        /// Both ReadAsync overloads forward to the source, while Read throws, so any synchronous
        /// read of a response in the app fails in these tests.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) => throw new PlatformNotSupportedException("lecture synchrone");
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => source.ReadAsync(buffer, offset, count, cancellationToken);
        public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default) => source.ReadAsync(buffer, cancellationToken);
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        /// <summary>
        /// Disposing the wrapper also disposes the underlying response stream.
        /// </summary>
        protected override void Dispose(bool disposing) { if (disposing) source.Dispose(); base.Dispose(disposing); }
    }
}
