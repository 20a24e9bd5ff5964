/*
 * These records hold a booked talk, per-speaker dated entries, changes of the usual meeting day,
 * and speaker–talk links. A presentation turns its yyyyMMdd text date into a DateTime and into a
 * French long date.
 */
namespace raltebex.Shared
{
    // une présentation (réservation) d'un discours par un orateur à une date
    public class presentation
    {
        public int id { get; set; }
        public int iddiscours { get; set; }
        public int idorateur { get; set; }
        public string? ansidate { get; set; }
        public string? etat { get; set; }
        public string? datereprise { get; set; }
        public bool datenonconfirmee { get; set; }
        public bool themenonconfirme { get; set; }

        static readonly string[] mois = { "janvier", "février", "mars", "avril", "mai", "juin", "juillet", "août", "septembre", "octobre", "novembre", "décembre" };

        public DateTime ansitodatetime()
        {
            // This needs ansidate set and exactly yyyyMMdd, or ParseExact throws; a null gives
            // ArgumentNullException.
            return raltebex.Shared.ansidate.todatetime(ansidate!);
        }

        // la date en toutes lettres, par exemple "dimanche 5 mars 2023"
        public string datefrench()
        {
            DateTime dt = ansitodatetime();
            // DayOfWeek indexes jourssemaine's Sunday-first table directly, and Month 1–12 becomes
            // index 0–11; 20240101 gives "lundi 1 janvier 2024", with no zero padding on the day.
            return jourssemaine.jour(dt.DayOfWeek) + " " + dt.Day + " " + mois[dt.Month - 1] + " " + dt.Year;
        }

        public bool confirme()
        {
            // Both flags default to false, so a new presentation counts as confirmed.
            return !datenonconfirmee && !themenonconfirme;
        }
    }

    public class transaction
    {
        public int idorateur { get; set; }
        public string? ansidate { get; set; }
        public string? info { get; set; }
    }

    // à partir de ansidate, le jour habituel des discours (0 dimanche à 6 samedi)
    public class changementdejour
    {
        public string? ansidate { get; set; }
        public int jour { get; set; }
    }

    public class orateurdiscourslien
    {
        public orateurdiscourslien() { }
        /// <summary>
        /// Only the two ids and the provenance are set here; both booleans stay false.
        /// </summary>
        public orateurdiscourslien(int idorateur, int iddiscours, dossierstravail.provenanceinfo provenance)
        {
            this.idorateur = idorateur;
            this.iddiscours = iddiscours;
            this.provenance = provenance;
        }

        public int idorateur { get; set; }
        public int iddiscours { get; set; }
        public dossierstravail.provenanceinfo provenance { get; set; }
        public bool presentealexterieur { get; set; }
        public bool pasdonneselonfichiercirconscription { get; set; }
    }
}
