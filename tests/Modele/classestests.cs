/*
 * Tests the model classes alone, without a base: the static local-assembly id with its callback,
 * text filters, ANSI date helpers, ordering of programme lines, and week counts on extended
 * speakers. assemblee.idlocale and onsetlocale are static, so the first test sets them before use
 * and clears the callback at the end; Assembly.cs turns off parallel runs for this reason.
 */
using raltebex.Shared;
using Xunit;

namespace raltebex.Tests.Modele
{
    public class classestests
    {
        [Fact]
        public void islocale_change_l_assemblee_locale_et_previent()
        {
            int appels = 0;
            // Set before reading islocale because the static value may still hold what another
            // test left.
            assemblee.idlocale = 1;
            assemblee.onsetlocale = () => appels++;
            assemblee a = new assemblee { id = 2 };
            Assert.False(a.islocale);
            a.islocale = true;
            Assert.Equal(2, assemblee.idlocale);
            Assert.True(a.islocale);
            Assert.False(new assemblee { id = 1 }.islocale);
            a.islocale = false;
            // Only the assignment to true raised onsetlocale: after true and then false, the
            // counter is 1.
            Assert.Equal(1, appels);
            assemblee.onsetlocale = null;
        }

        [Fact]
        public void filtres_match()
        {
            orateur o = new orateur { prenomnom = "Paul Martin" };
            Assert.True(o.match(""));
            Assert.True(o.match("mart"));
            Assert.False(o.match("durand"));
            discours d = new discours(1) { numero = 12, titre = "La paix véritable" };
            Assert.True(d.match(null));
            Assert.True(d.match("12"));
            Assert.True(d.match("PAIX"));
            // A number must match whole ("1" does not match 12), while the title matches a
            // substring in any case ("PAIX").
            Assert.False(d.match("1"));
        }

        [Fact]
        public void dates_ansi_lundi_et_texte_francais()
        {
            DateTime dimanche = ansidate.todatetime("20230305");
            Assert.Equal(DayOfWeek.Sunday, dimanche.DayOfWeek);
            // The week starts on Monday: a Sunday, with or without a time of day, goes back six
            // days to the Monday at midnight.
            Assert.Equal(new DateTime(2023, 2, 27), dimanche.AddHours(15).lundidelasemaine());
            Assert.Equal(new DateTime(2023, 2, 27), new DateTime(2023, 2, 27, 10, 0, 0).lundidelasemaine());
            Assert.Equal("20230305", ansidate.fromdatetime(dimanche));
            Assert.Equal("dimanche 5 mars 2023", new presentation { ansidate = "20230305" }.datefrench());
            Assert.Equal("samedi", jourssemaine.jour(6));
        }

        [Fact]
        public void ordonne_les_lignes_du_programme()
        {
            List<presentationelargie> l = new[] { "20230312", "20230101", "20230305" }
                .Select(a => new presentationelargie(new presentation { ansidate = a })).ToList();
            // false orders newest first and true oldest first.
            presentationelargie.ordonne(l, false);
            Assert.Equal(new[] { "20230312", "20230305", "20230101" }, l.Select(p => p.presentationassociee.ansidate));
            presentationelargie.ordonne(l, true);
            Assert.Equal("20230101", l[0].presentationassociee.ansidate);
        }

        [Fact]
        public void orateur_elargi_en_semaines_et_assemblees_venues()
        {
            orateurelargi oe = new orateurelargi(new orateur { id = 1 }) { delta = TimeSpan.FromDays(-20) };
            // Twenty days hold two whole weeks and six days left over; the sign is dropped and the
            // remainder is not rounded up to 3.
            Assert.Equal(2, oe.nbdesemaines);
            assembleevenuelst l = new assembleevenuelst { new assembleevenue(5, oe) };
            Assert.Same(oe, l.found(5)!.Orateurelargi);
            Assert.Null(l.found(6));
        }
    }
}
