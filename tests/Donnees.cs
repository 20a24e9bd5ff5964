/*
 * Builds the small in-memory base that the model tests and Contexte start from. It holds three
 * assemblies, one speaker in each, three talks, four speaker–talk links, four presentations, one
 * transaction and one day change. Each call returns new objects, so a test that sorts tables or
 * sets one to null changes only its own copy. Ids are cross-referenced by hand: presentations and
 * links point at speaker and talk ids defined above them.
 */
using raltebex.Shared;

namespace raltebex.Tests
{
    // une petite base : l'assemblée locale (1), une de la circonscription (2), une hors (3)
    public static class Donnees
    {
        public static basedp petitebase()
        {
            basedp bd = new basedp();
            bd.idassembleelocale = 1;
            bd.assembleetable.Add(new assemblee { id = 1, nom = "Valcourt", numero = "101", danslacirconscription = true });
            bd.assembleetable.Add(new assemblee { id = 2, nom = "Berny", numero = "102", danslacirconscription = true });
            bd.assembleetable.Add(new assemblee { id = 3, nom = "Arles" });
            bd.orateurtable.Add(new orateur { id = 1, prenomnom = "Paul Martin", idassemblée = 1 });
            bd.orateurtable.Add(new orateur { id = 2, prenomnom = "Jean Durand", idassemblée = 2 });
            bd.orateurtable.Add(new orateur { id = 3, prenomnom = "Luc Bernard", idassemblée = 3 });
            bd.discourstable.Add(new discours(1) { numero = 12, titre = "La paix véritable" });
            bd.discourstable.Add(new discours(2) { numero = 3, titre = "Un monde nouveau" });
            bd.discourstable.Add(new discours(3) { numero = 47, titre = "La famille unie" });
            // The first argument is the speaker id and the second the talk id: speaker 1 gets
            // talks 1, 2 and 3, and speaker 2 gets talk 1 only. presentealexterieur is set on
            // talks 1 and 3, which the split test relies on.
            bd.orateurdiscourslientable.Add(new orateurdiscourslien(1, 1, dossierstravail.provenanceinfo.administrateur) { presentealexterieur = true });
            bd.orateurdiscourslientable.Add(new orateurdiscourslien(1, 2, dossierstravail.provenanceinfo.administrateur));
            bd.orateurdiscourslientable.Add(new orateurdiscourslien(1, 3, dossierstravail.provenanceinfo.circonscription) { pasdonneselonfichiercirconscription = true, presentealexterieur = true });
            bd.orateurdiscourslientable.Add(new orateurdiscourslien(2, 1, dossierstravail.provenanceinfo.administrateur));
            // Talk 1 has two presentations, so its newest-first order can be checked. Talk 3 also
            // has two, one of them unconfirmed. Talk 2 has none.
            bd.presentationstable.Add(new presentation { id = 1, iddiscours = 1, idorateur = 2, ansidate = "20230305" });
            bd.presentationstable.Add(new presentation { id = 2, iddiscours = 1, idorateur = 1, ansidate = "20230402" });
            bd.presentationstable.Add(new presentation { id = 3, iddiscours = 3, idorateur = 1, ansidate = "20230319", datenonconfirmee = true });
            bd.presentationstable.Add(new presentation { id = 4, iddiscours = 3, idorateur = 3, ansidate = "20230101" });
            bd.transactiontable = new List<transaction> { new transaction { idorateur = 2, ansidate = "20230301", info = "appel pour avril" } };
            bd.changementdejourtable = new List<changementdejour> { new changementdejour { ansidate = "20210101", jour = 0 } };
            // Each next id is one above the largest id used in its table: assemblies 3 → 4,
            // presentations 4 → 5.
            bd.assembleetablenextid = 4;
            bd.orateurtablenextid = 4;
            bd.discourstablenextid = 4;
            bd.presentationstablenextid = 5;
            return bd;
        }
    }
}
