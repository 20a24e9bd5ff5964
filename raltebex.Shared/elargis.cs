namespace raltebex.Shared
{
    // un discours avec son lien à l'orateur et ses présentations
    public class discourselargi
    {
        public discours discours { get; set; } = null!;
        public string? lastdate { get; set; }
        public presentation? lastpresentation { get; set; }
        public orateurdiscourslien? odlien { get; set; }
        public List<presentation>? presentations { get; set; }
    }

    // un orateur avec sa dernière présentation et son écart à une date de référence
    public class orateurelargi
    {
        public orateurelargi(orateur o) { orateur = o; }

        public orateur orateur { get; set; }
        public string? dernierepresentation { get; set; }
        public DateTime dtdernierepresentation { get; set; }
        // vrai quand l'orateur a une présentation datée
        public bool classe { get; set; }
        public TimeSpan delta { get; set; }
        public int absolutedeltadays { get; set; }
        // les semaines entières de delta
        public int nbdesemaines { get { return Math.Abs(delta.Days) / 7; } }
    }

    // une ligne du programme
    public class presentationelargie
    {
        public presentationelargie(presentation p) { presentationassociee = p; }

        public presentation presentationassociee { get; set; }
        public int nbpressemaine { get; set; }
        public int cpt { get; set; }
        public bool chgthoraire { get; set; }
        public bool exceptionjour { get; set; }
        // 1 date à pourvoir, 2 changement de jour
        public int tag { get; set; }
        public int jour { get; set; }
        public presentation? autrepresentationdsweekend { get; set; }

        // trie sur ansidate, croissant ou décroissant
        public static void ordonne(List<presentationelargie> lst, bool croissant)
        {
            List<presentationelargie> tri = croissant
                ? lst.OrderBy(p => p.presentationassociee.ansidate, StringComparer.Ordinal).ToList()
                : lst.OrderByDescending(p => p.presentationassociee.ansidate, StringComparer.Ordinal).ToList();
            lst.Clear();
            lst.AddRange(tri);
        }
    }

    // l'orateur d'une assemblée le plus proche de la date de référence
    public class assembleevenue
    {
        public assembleevenue(int idass, orateurelargi oe)
        {
            this.idass = idass;
            Orateurelargi = oe;
        }

        public int idass { get; set; }
        public orateurelargi Orateurelargi { get; set; }
    }

    public class assembleevenuelst : List<assembleevenue>
    {
        public assembleevenue? found(int idass)
        {
            return Find(a => a.idass == idass);
        }
    }
}
