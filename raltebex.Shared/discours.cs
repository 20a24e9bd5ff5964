using System.Text.Json.Serialization;

namespace raltebex.Shared
{
    public class discours
    {
        public discours() { }
        public discours(int id) { this.id = id; }

        public int id { get; set; }
        public int numero { get; set; }
        public string titre { get; set; } = "";
        public string? information { get; set; }

        // calculés par la vue par discours, non stockés
        [JsonIgnore]
        public bool donnedanslacirconscription { get; set; }
        [JsonIgnore]
        public bool donnedaslassembleelocale { get; set; }

        // filtre : vide, tout passe, sinon le numéro ou une partie du titre
        public bool match(string? filtre)
        {
            if (string.IsNullOrEmpty(filtre)) return true;
            if (numero.ToString() == filtre.Trim()) return true;
            return titre != null && titre.Contains(filtre, StringComparison.OrdinalIgnoreCase);
        }
    }
}
