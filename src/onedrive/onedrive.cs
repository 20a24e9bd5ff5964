using Microsoft.Graph;

namespace raltebex.Client.onedrive
{
    // un élément du drive, avec le texte lu quand c'est un fichier
    public class onedriveitem
    {
        public onedriveitem(DriveItem mydriveitem) { this.mydriveitem = mydriveitem; }

        public DriveItem mydriveitem { get; set; }
        public string? texte { get; set; }
    }

    // le contenu d'un dossier : ses fichiers et ses sous-dossiers
    public class onedrivecontent
    {
        public List<onedriveitem> onedrivefiles { get; } = new List<onedriveitem>();
        public List<onedriveitem> onedrivefolders { get; } = new List<onedriveitem>();

        public onedriveitem? findfolder(string nom)
        {
            return onedrivefolders.Find(f => f.mydriveitem.Name == nom);
        }
    }

    public static class Utils
    {
        // posé par la page Jeton après la connexion
        public static GraphServiceClient graphclient { get; set; } = null!;

        // range les enfants du dossier de l'application, ou de l'élément id, dans contenu
        public static async Task onedriveparse(onedrivecontent contenu, string? id = null)
        {
            DriveItemRequestBuilder dossier = id == null ? graphclient.Drive.Special["approot"] : graphclient.Drive.Items[id];
            foreach (DriveItem di in await dossier.Children.Request().GetAsync())
            {
                if (di.Folder != null)
                {
                    contenu.onedrivefolders.Add(new onedriveitem(di));
                }
                else
                {
                    contenu.onedrivefiles.Add(new onedriveitem(di));
                }
            }
        }

        // le sous-dossier nom de parent, créé s'il manque et que create est vrai
        public static async Task<onedriveitem?> findfolder(string nom, onedriveitem parent, bool create)
        {
            onedrivecontent contenu = new onedrivecontent();
            await onedriveparse(contenu, parent.mydriveitem.Id);
            onedriveitem? trouve = contenu.findfolder(nom);
            if (trouve == null && create)
            {
                DriveItem nouveau = new DriveItem();
                nouveau.Name = nom;
                nouveau.Folder = new Folder();
                trouve = new onedriveitem(await graphclient.Drive.Items[parent.mydriveitem.Id!].Children.Request().AddAsync(nouveau));
            }
            return trouve;
        }
    }
}
