namespace raltebex.Shared
{
    // les dossiers de travail sous dp dans le dossier de l'application
    public class dossierstravail
    {
        // d'où vient l'information : l'administrateur ou le fichier de la circonscription
        public enum provenanceinfo { administrateur, circonscription }

        public enum typedossier { @base }

        public static string nomdudossier(typedossier t)
        {
            return t.ToString();
        }
    }
}
