/*
 * Checks basedp's queries against Donnees.petitebase: links between speakers and talks,
 * presentation order, the split on presentealexterieur, the combined list, transactions, the
 * unknown speaker, sorting and reading a base from JSON. xUnit creates a new instance of the class
 * for each test, so the field gives every test its own base, and tests that mutate it do not leak.
 */
using System.Text;
using System.Text.Json;
using raltebex.Shared;
using Xunit;

namespace raltebex.Tests.Modele
{
    public class basedptests
    {
        basedp bd = Donnees.petitebase();

        [Fact]
        public void les_liens_donnent_discours_par_numero_et_orateurs()
        {
            orateur paul = bd.getorateurfromid(1)!;
            // Speaker 1 is linked to talks 1, 2 and 3, numbered 12, 3 and 47; the list comes back
            // sorted by number, not by id.
            Assert.Equal(new[] { 3, 12, 47 }, bd.getlistediscours(paul).Select(d => d.numero));
            Assert.Equal(new[] { 1, 2 }, bd.getlisteorateurs(bd.getdiscoursfromid(1)!).Select(o => o.id));
            Assert.Empty(bd.getlistediscours(bd.getorateurfromid(3)!));
            Assert.NotNull(bd.getlien(paul, bd.getdiscoursfromid(2)!));
            // Speaker 2 is linked only to talk 1, so asking for talk 2 finds no link and gives
            // null.
            Assert.Null(bd.getlien(bd.getorateurfromid(2)!, bd.getdiscoursfromid(2)!));
            Assert.Null(bd.getorateurfromid(99));
            Assert.Null(bd.GetAssembleefromid(99));
        }

        [Fact]
        public void presentations_la_plus_recente_en_premier_et_par_orateur()
        {
            discours d = bd.getdiscoursfromid(1)!;
            Assert.Equal(new[] { "20230402", "20230305" }, bd.getlistepresentations(d).Select(p => p.ansidate));
            // Filtering talk 1 by speaker 2 leaves only presentation 1, the older of the two.
            Assert.Equal(new[] { 1 }, bd.getlistepresentations(d, bd.getorateurfromid(2)!).Select(p => p.id));
            Assert.Equal("20230402", bd.lastpresentation(d));
            // Talk 2 was never presented, so it has no last date.
            Assert.Null(bd.lastpresentation(bd.getdiscoursfromid(2)!));
        }

        [Fact]
        public void split_selon_presente_a_l_exterieur()
        {
            List<discourselargi> tous = bd.getlistediscoursaveclien(bd.getorateurfromid(1)!);
            // Talks 1 and 3 (numbers 12 and 47) carry presentealexterieur and talk 2 (number 3)
            // does not; true and false pick the two sides.
            Assert.Equal(new[] { 12, 47 }, bd.splitlistediscours(tous, true).Select(de => de.discours.numero));
            Assert.Equal(new[] { 3 }, bd.splitlistediscours(tous, false).Select(de => de.discours.numero));
        }

        [Fact]
        public void liste_combinee_du_plus_recent_au_jamais_presente()
        {
            List<discourselargi> l = bd.getlistepresentationscombinee(bd.getorateurfromid(1)!);
            // Talk 1's latest presentation is newer than talk 3's, and talk 2 has none, so the
            // order is 12, 47, 3; a never-presented talk goes last.
            Assert.Equal(new[] { 12, 47, 3 }, l.Select(de => de.discours.numero));
            // toutes les présentations du discours, par tous les orateurs
            Assert.Equal(new[] { 3, 4 }, l[1].presentations!.Select(p => p.id));
            Assert.Equal("20230319", l[1].lastdate);
            // Presentation 3 counts as the last one even though its date is unconfirmed, because
            // it is newer than presentation 4.
            Assert.Equal(3, l[1].lastpresentation!.id);
            Assert.Null(l[2].lastdate);
            Assert.Empty(l[2].presentations!);
        }

        [Fact]
        public void transactions_de_l_orateur_meme_sans_table()
        {
            Assert.Single(bd.gettransactionsfromid(2));
            Assert.Empty(bd.gettransactionsfromid(1));
            // With the table set to null the query returns an empty list rather than failing.
            bd.transactiontable = null;
            Assert.Empty(bd.gettransactionsfromid(2));
        }

        [Fact]
        public void orateur_inconnu_garde_dans_la_table_une_seule_fois()
        {
            orateur inconnu = bd.orateurinconnu;
            Assert.Same(inconnu, bd.getorateurfromid(inconnu.id));
            Assert.Same(inconnu, bd.orateurinconnu);
            Assert.NotEqual(-1, inconnu.id);
            // Reading orateurinconnu twice adds one speaker to the three built, giving four.
            Assert.Equal(4, bd.orateurtable.Count);
        }

        [Fact]
        public void tris_par_nom()
        {
            bd.triorateurs();
            Assert.Equal(new[] { "Jean Durand", "Luc Bernard", "Paul Martin" }, bd.orateurtable.Select(o => o.prenomnom));
            bd.triassembleetable();
            Assert.Equal(new[] { "Arles", "Berny", "Valcourt" }, bd.assembleetable.Select(a => a.nom));
        }

        [Fact]
        public void base_lue_comme_liredonnees()
        {
            // Tables and fields left out of the JSON show what the reader fills in by itself. The
            // numeric provenance 1 comes back as circonscription, and themenonconfirme makes
            // confirme() false.
            string json = "{\"assembleetable\":[{\"id\":1,\"nom\":\"Valcourt\",\"numero\":\"101\",\"danslacirconscription\":true,\"idcdd\":1,\"idcca\":-1}],"
                + "\"orateurtable\":[{\"id\":1,\"prenomnom\":\"Paul Martin\",\"idassemblée\":1,\"emails\":[{\"nature\":\"Privée\",\"valeur\":\"paul@example.org\"}],\"provenance\":1}],"
                + "\"discourstable\":[{\"id\":1,\"numero\":12,\"titre\":\"La paix\"}],"
                + "\"presentationstable\":[{\"id\":1,\"iddiscours\":1,\"idorateur\":1,\"ansidate\":\"20230402\",\"themenonconfirme\":true}],"
                + "\"orateurdiscourslientable\":[{\"idorateur\":1,\"iddiscours\":1,\"presentealexterieur\":true}],"
                + "\"orateurtablenextid\":2,\"idassembleelocale\":1}";
            Utf8JsonReader lecteur = new Utf8JsonReader(Encoding.UTF8.GetBytes(json));
            // Deserialized through the Utf8JsonReader overload with the runtime type, as the test
            // name says liredonnees does.
            basedp lu = (basedp)JsonSerializer.Deserialize(ref lecteur, typeof(basedp))!;

            orateur o = lu.getorateurfromid(1)!;
            Assert.Equal("paul@example.org", o.email);
            Assert.Equal(dossierstravail.provenanceinfo.circonscription, o.provenance);
            Assert.Equal(new[] { 12 }, lu.getlistediscours(o).Select(d => d.numero));
            Assert.False(lu.presentationstable[0].confirme());
            Assert.Equal(2, lu.orateurtablenextid);
            // absentes du fichier, ces tables restent nulles pour que la lecture les complète
            Assert.Null(lu.transactiontable);
            Assert.Null(lu.changementdejourtable);
        }
    }
}
