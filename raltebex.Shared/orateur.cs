using System.Text.Json.Serialization;

namespace raltebex.Shared
{
    public class orateur
    {
        public int id { get; set; }
        public string? prenomnom { get; set; }
        public int idassemblée { get; set; }
        public List<Multistring>? telephones { get; set; }
        public List<Multistring>? emails { get; set; }
        public Dictionary<string, string>? infosdiverses { get; set; }
        public dossierstravail.provenanceinfo provenance { get; set; }

        // la première adresse électronique
        [JsonIgnore]
        public string? email { get { return emails?.FirstOrDefault()?.valeur; } }

        // filtre sur le nom : vide, tout passe, sinon une partie du nom sans tenir compte de la casse
        public bool match(string? filtre)
        {
            if (string.IsNullOrEmpty(filtre)) return true;
            return prenomnom != null && prenomnom.Contains(filtre, StringComparison.OrdinalIgnoreCase);
        }
    }

    // une valeur avec sa nature (Mobile, Privée...)
    public class Multistring
    {
        public string? nature { get; set; }
        public string? valeur { get; set; }
    }
}
