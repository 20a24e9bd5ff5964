// Remplaçant (stand-in) du SDK Microsoft Graph v4 : seulement les membres que raltebex appelle.
// Il fait les vrais appels REST de Graph (https://graph.microsoft.com/v1.0) par le HttpClient
// reçu, avec l'en-tête que pose son AuthenticationProvider.
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    // pose l'authentification par le délégué donné
    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly Func<HttpRequestMessage, Task> authentifier;

        public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authentifier)
        {
            this.authentifier = authentifier;
        }

        public Task AuthenticateRequestAsync(HttpRequestMessage request) { return authentifier(request); }
    }

    public class GraphServiceClient
    {
        public const string adressedebase = "https://graph.microsoft.com/v1.0";

        internal static readonly JsonSerializerOptions optionsjson = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        private readonly HttpClient httpclient;

        public GraphServiceClient(HttpClient httpclient)
        {
            this.httpclient = httpclient;
        }

        public IAuthenticationProvider? AuthenticationProvider { get; set; }

        public DriveRequestBuilder Drive { get { return new DriveRequestBuilder(this, adressedebase + "/drive"); } }

        // envoie la requête authentifiée ; un statut d'erreur lève ServiceException
        internal async Task<HttpResponseMessage> envoyer(HttpRequestMessage requete)
        {
            if (AuthenticationProvider != null)
            {
                await AuthenticationProvider.AuthenticateRequestAsync(requete);
            }
            HttpResponseMessage reponse = await httpclient.SendAsync(requete);
            if (!reponse.IsSuccessStatusCode)
            {
                string texte = await reponse.Content.ReadAsStringAsync();
                reponse.Dispose();
                throw new ServiceException((int)reponse.StatusCode, texte);
            }
            return reponse;
        }

        internal async Task<T> lire<T>(HttpRequestMessage requete)
        {
            using HttpResponseMessage reponse = await envoyer(requete);
            return (await reponse.Content.ReadFromJsonAsync<T>(optionsjson))!;
        }
    }

    /// <summary>
    /// The message here is the HTTP status number followed by the raw response body. StatusCode is
    /// an int, whereas in the Graph SDK v4 ServiceException it is an HttpStatusCode.
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(int statut, string message) : base(statut + " " + message)
        {
            StatusCode = statut;
        }

        public int StatusCode { get; }
    }
}
