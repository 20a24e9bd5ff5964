using System.Text.Json.Serialization;

namespace raltebex.Shared
{
    // la base complète, telle qu'elle est lue dans base.txt
    public class basedp
    {
        public List<assemblee> assembleetable { get; set; } = new List<assemblee>();
        public List<orateur> orateurtable { get; set; } = new List<orateur>();
        public List<discours> discourstable { get; set; } = new List<discours>();
        public List<presentation> presentationstable { get; set; } = new List<presentation>();
        // laissées nulles quand le fichier ne les a pas : la lecture les complète
        public List<transaction>? transactiontable { get; set; }
        public List<changementdejour>? changementdejourtable { get; set; }
        public List<orateurdiscourslien> orateurdiscourslientable { get; set; } = new List<orateurdiscourslien>();

        public int assembleetablenextid { get; set; }
        public int orateurtablenextid { get; set; }
        public int discourstablenextid { get; set; }
        public int presentationstablenextid { get; set; }
        public int orateurdiscourslientablenextid { get; set; }
        public int idassembleelocale { get; set; }

        // id de l'orateur inconnu, hors des id donnés par orateurtablenextid et de -1 (pas d'orateur)
        public const int idorateurinconnu = -2;

        /// <summary>
        /// L'orateur qui tient la place d'un orateur inconnu. Il est rangé dans orateurtable pour
        /// que getorateurfromid le retrouve.
        /// </summary>
        [JsonIgnore]
        public orateur orateurinconnu
        {
            get
            {
                orateur? o = getorateurfromid(idorateurinconnu);
                if (o == null)
                {
                    o = new orateur();
                    o.id = idorateurinconnu;
                    o.prenomnom = "orateur inconnu";
                    orateurtable.Add(o);
                }
                return o;
            }
        }

        public void triorateurs()
        {
            orateurtable.Sort((o1, o2) => string.Compare(o1.prenomnom, o2.prenomnom));
        }

        public void triassembleetable()
        {
            assembleetable.Sort((a1, a2) => string.Compare(a1.nom, a2.nom));
        }

        public orateur? getorateurfromid(int id)
        {
            return orateurtable.Find(o => o.id == id);
        }

        public discours? getdiscoursfromid(int id)
        {
            return discourstable.Find(d => d.id == id);
        }

        public assemblee? GetAssembleefromid(int id)
        {
            return assembleetable.Find(a => a.id == id);
        }

        // les discours liés à l'orateur, par numéro
        public List<discours> getlistediscours(orateur o)
        {
            List<discours> l = new List<discours>();
            foreach (orateurdiscourslien odl in orateurdiscourslientable)
            {
                if (odl.idorateur != o.id) continue;
                discours? d = getdiscoursfromid(odl.iddiscours);
                if (d != null && !l.Contains(d)) l.Add(d);
            }
            return l.OrderBy(d => d.numero).ToList();
        }

        // les orateurs liés au discours
        public List<orateur> getlisteorateurs(discours d)
        {
            List<orateur> l = new List<orateur>();
            foreach (orateurdiscourslien odl in orateurdiscourslientable)
            {
                if (odl.iddiscours != d.id) continue;
                orateur? o = getorateurfromid(odl.idorateur);
                if (o != null && !l.Contains(o)) l.Add(o);
            }
            return l;
        }

        public orateurdiscourslien? getlien(orateur o, discours d)
        {
            return orateurdiscourslientable.Find(l => l.idorateur == o.id && l.iddiscours == d.id);
        }

        // les présentations du discours, la plus récente en premier
        public List<presentation> getlistepresentations(discours d)
        {
            return presentationstable.Where(p => p.iddiscours == d.id)
                .OrderByDescending(p => p.ansidate, StringComparer.Ordinal).ToList();
        }

        public List<presentation> getlistepresentations(discours d, orateur o)
        {
            return getlistepresentations(d).FindAll(p => p.idorateur == o.id);
        }

        // date ansi de la dernière présentation du discours, null s'il n'a jamais été présenté
        public string? lastpresentation(discours d)
        {
            return getlistepresentations(d).FirstOrDefault()?.ansidate;
        }

        public List<transaction> gettransactionsfromid(int idorateur)
        {
            if (transactiontable == null) return new List<transaction>();
            return transactiontable.FindAll(t => t.idorateur == idorateur);
        }

        public List<discourselargi> getlistediscoursaveclien(orateur o)
        {
            List<discourselargi> l = new List<discourselargi>();
            foreach (discours d in getlistediscours(o))
            {
                discourselargi de = new discourselargi();
                de.discours = d;
                de.odlien = getlien(o, d);
                l.Add(de);
            }
            return l;
        }

        // garde les discours dont le lien a presentealexterieur égal à exterieur
        public List<discourselargi> splitlistediscours(List<discourselargi> lst, bool exterieur)
        {
            return lst.FindAll(de => de.odlien != null && de.odlien.presentealexterieur == exterieur);
        }

        /// <summary>
        /// Un discourselargi par discours de l'orateur, avec toutes les présentations du discours
        /// (tous orateurs), la plus récente en premier. Les discours présentés le plus récemment
        /// viennent en tête, ceux jamais présentés à la fin.
        /// </summary>
        public List<discourselargi> getlistepresentationscombinee(orateur o)
        {
            List<discourselargi> l = getlistediscoursaveclien(o);
            foreach (discourselargi de in l)
            {
                de.presentations = getlistepresentations(de.discours);
                de.lastpresentation = de.presentations.FirstOrDefault();
                de.lastdate = de.lastpresentation?.ansidate;
            }
            return l.OrderByDescending(de => de.lastdate, StringComparer.Ordinal).ToList();
        }
    }
}
