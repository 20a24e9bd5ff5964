using System.Text.Json.Serialization;

namespace raltebex.Shared
{
    public class assemblee
    {
        public int id { get; set; }
        public string? nom { get; set; }
        public string? numero { get; set; }
        public bool danslacirconscription { get; set; }
        public bool fausseassemblee { get; set; }
        public int idcdd { get; set; }
        public int idcca { get; set; }

        // id de l'assemblée locale, partagé par toutes les assemblées
        public static int idlocale { get; set; }
        // prévient la page quand l'assemblée locale change
        public static Action? onsetlocale { get; set; }

        /// <summary>
        /// Non stocké : vrai pour l'assemblée locale. Le mettre à vrai fait de cette assemblée
        /// l'assemblée locale et appelle onsetlocale.
        /// </summary>
        [JsonIgnore]
        public bool islocale
        {
            get { return id == idlocale; }
            set
            {
                if (value)
                {
                    idlocale = id;
                    onsetlocale?.Invoke();
                }
            }
        }
    }
}
