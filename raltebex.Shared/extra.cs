/*
 * Personal menu entries, each with a title, an address, a kind and an optional dictionary; the
 * static helpers turn a kind into its int value, back again, and into a display label.
 */
namespace raltebex.Shared
{
    // les entrées de menu personnelles, gardées dans le stockage local sous "extras"
    public class extra
    {
        public List<entreemenu>? donnees { get; set; }
    }

    public class entreemenu
    {
        public enum typemenu { url, lien, dictionnaire }

        public string? menutitre { get; set; }
        public string? url { get; set; }
        public typemenu montype { get; set; }
        public Dictionary<string, string>? infos { get; set; }

        public static int typemenutoint(typemenu t) { return (int)t; }
        /// <summary>
        /// This is a plain cast with no range check, so any int converts.
        /// </summary>
        public static typemenu inttotypemenu(int i) { return (typemenu)i; }

        // le libellé du type
        public static string typedumenu(typemenu t)
        {
            switch (t)
            {
                case typemenu.url: return "adresse internet";
                case typemenu.lien: return "lien";
                // The default branch also catches any value outside the three named kinds.
                default: return "dictionnaire";
            }
        }
    }
}
