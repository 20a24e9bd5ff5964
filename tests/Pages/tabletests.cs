/*
 * Checks, on a three-row table, that each row reports the rowspan of a shared ancestor object as
 * the number of rows under that ancestor, and that only the ancestor's first row is marked new.
 */
using raltebex.Client.html;
using raltebex.Shared;
using Xunit;

namespace raltebex.Tests.Pages
{
    public class tabletests
    {
        [Fact]
        public void rowspan_et_isnew_sur_l_arbre_des_lignes()
        {
            orateur o = new orateur();
            discours d1 = new discours(1), d2 = new discours(2);
            presentation p1 = new presentation(), p2 = new presentation();
            // The tree has orateur at the root and two discours children. e1 gets two presentation
            // leaves and e2 gets none, so the orateur spans three rows and d1 spans two.
            entreetable racine = new entreetable(null, typeof(orateur));
            entreetable e1 = new entreetable(racine, typeof(discours));
            entreetable e2 = new entreetable(racine, typeof(discours));
            tablecontentlist lst = new tablecontentlist();
            lst.addrow(new tablecontent(new entreetable(e1, typeof(presentation))).addobject(o).addobject(d1).addobject(p1));
            lst.addrow(new tablecontent(new entreetable(e1, typeof(presentation))).addobject(o).addobject(d1).addobject(p2));
            lst.addrow(new tablecontent(e2).addobject(o).addobject(d2));
            // Every row's entry is initialised before the rowspan and isnew checks below.
            foreach (tablecontent tc in lst) tc.tableentry.init();
            lst[2].tableentry.init();

            Assert.Equal(new[] { 3, 3, 3 }, lst.Select(tc => tc.Rowspan(o)));
            Assert.Equal(new[] { true, false, false }, lst.Select(tc => tc.isnew(o)));
            // The third row has no presentation under d2, so d2 spans only that one row.
            Assert.Equal(new[] { 2, 2, 1 }, lst.Select(tc => tc.Rowspan(tc.getobjectoftype(typeof(discours))!)));
            Assert.Equal(new[] { true, false, true }, lst.Select(tc => tc.tableentry.isnew(tc.getobjectoftype(typeof(discours))!)));
            // getobjectoftype gives null for a type the row never added.
            Assert.Null(lst[2].getobjectoftype(typeof(presentation)));
        }
    }
}
