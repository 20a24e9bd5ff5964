using Blazored.LocalStorage;

namespace raltebex.Shared
{
    public class parametres
    {
        // l'identifiant proposé à la connexion microsoft
        public string? username { get; set; }
        // le lien de partage du fichier que l'on ouvre
        public string? fichierref { get; set; }
    }

    // les paramètres de l'utilisateur, gardés dans le stockage local du navigateur
    public static class Parametresdata
    {
        public const string cle = "parametres";
        static ILocalStorageService? localstore;

        public static parametres data { get; set; } = new parametres();

        public static void setlocalstore(ILocalStorageService store) { localstore = store; }

        public static async Task read()
        {
            if (localstore == null) return;
            parametres? lu = await localstore.GetItemAsync<parametres>(cle);
            if (lu != null) data = lu;
        }
    }
}
