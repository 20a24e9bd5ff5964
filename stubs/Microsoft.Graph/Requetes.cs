// Remplaçant (stand-in) du SDK Microsoft Graph v4 : les constructeurs de requêtes sur les
// éléments du drive, aux mêmes formes que le SDK.
using System.Net.Http.Json;

namespace Microsoft.Graph
{
    // le client et l'adresse de la requête en cours de construction
    public abstract class Requete
    {
        internal readonly GraphServiceClient client;
        internal readonly string url;

        internal Requete(GraphServiceClient client, string url)
        {
            this.client = client;
            this.url = url;
        }
    }

    public class DriveRequestBuilder : Requete
    {
        internal DriveRequestBuilder(GraphServiceClient client, string url) : base(client, url) { }

        // Items[id] : /drive/items/{id}
        public Indexeur Items { get { return new Indexeur(client, url + "/items/"); } }

        // Special["approot"] : le dossier de l'application
        public Indexeur Special { get { return new Indexeur(client, url + "/special/"); } }

        public class Indexeur : Requete
        {
            internal Indexeur(GraphServiceClient client, string url) : base(client, url) { }

            public DriveItemRequestBuilder this[string id]
            {
                get { return new DriveItemRequestBuilder(client, url + Uri.EscapeDataString(id)); }
            }
        }
    }

    public class DriveItemRequestBuilder : Requete
    {
        internal DriveItemRequestBuilder(GraphServiceClient client, string url) : base(client, url) { }

        // l'élément désigné par son chemin sous celui-ci : {élément}:/{chemin}:
        public DriveItemRequestBuilder ItemWithPath(string chemin)
        {
            string encode = string.Join("/", chemin.Split('/').Select(Uri.EscapeDataString));
            return new DriveItemRequestBuilder(client, url + ":/" + encode + ":");
        }

        public DriveItemContentRequestBuilder Content { get { return new DriveItemContentRequestBuilder(client, url + "/content"); } }

        public DriveItemChildrenCollectionRequestBuilder Children { get { return new DriveItemChildrenCollectionRequestBuilder(client, url + "/children"); } }
    }

    public class DriveItemContentRequestBuilder : Requete
    {
        internal DriveItemContentRequestBuilder(GraphServiceClient client, string url) : base(client, url) { }

        public DriveItemContentRequest Request() { return new DriveItemContentRequest(client, url); }
    }

    public class DriveItemContentRequest : Requete
    {
        internal DriveItemContentRequest(GraphServiceClient client, string url) : base(client, url) { }

        // le contenu du fichier, lu en entier
        public async Task<Stream> GetAsync()
        {
            using HttpResponseMessage reponse = await client.envoyer(new HttpRequestMessage(HttpMethod.Get, url));
            MemoryStream ms = new MemoryStream();
            await reponse.Content.CopyToAsync(ms);
            ms.Position = 0;
            return ms;
        }

        // écrit le contenu, le fichier est créé ou remplacé
        public Task<T> PutAsync<T>(Stream contenu)
        {
            HttpRequestMessage requete = new HttpRequestMessage(HttpMethod.Put, url);
            requete.Content = new StreamContent(contenu);
            requete.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            return client.lire<T>(requete);
        }
    }

    public class DriveItemChildrenCollectionRequestBuilder : Requete
    {
        internal DriveItemChildrenCollectionRequestBuilder(GraphServiceClient client, string url) : base(client, url) { }

        public DriveItemChildrenCollectionRequest Request() { return new DriveItemChildrenCollectionRequest(client, url); }
    }

    public class DriveItemChildrenCollectionRequest : Requete
    {
        internal DriveItemChildrenCollectionRequest(GraphServiceClient client, string url) : base(client, url) { }

        // les enfants, page après page
        public async Task<List<DriveItem>> GetAsync()
        {
            // Unlike the Graph SDK, whose GetAsync returns a single page with a NextPageRequest
            // for the rest, this stub follows every @odata.nextLink in turn. It returns one plain
            // list of all the children, so callers never see paging.
            List<DriveItem> enfants = new List<DriveItem>();
            string? suivante = url;
            while (suivante != null)
            {
                DriveItemCollection page = await client.lire<DriveItemCollection>(new HttpRequestMessage(HttpMethod.Get, suivante));
                if (page.Value != null) enfants.AddRange(page.Value);
                suivante = page.NextLink;
            }
            return enfants;
        }

        // ajoute un enfant (un dossier quand Folder est posé)
        public Task<DriveItem> AddAsync(DriveItem element)
        {
            HttpRequestMessage requete = new HttpRequestMessage(HttpMethod.Post, url);
            requete.Content = JsonContent.Create(element, options: GraphServiceClient.optionsjson);
            return client.lire<DriveItem>(requete);
        }
    }
}
