/*
 * Renders a page listing each speaker (orateur) with his talks (discours) and their presentations,
 * filtered by name, provenance, assembly and open-transaction status, in one of three sort modes.
 * Filter controls write fields whose setters call changementdemande, which only puts the page back
 * in the preparerdemande state, where a button is shown. Pressing it calls afficherresultats, and
 * awaitpreparation then picks the columns for the mode and runs preparation (mode 0) or
 * preparation2 (modes 1 and 2) through Task.Run. Those methods fill lst with one tablecontent per
 * leaf row and set donneespretes, and StateHasChanged then renders the table. The render pass
 * walks lst and uses tablecontent.isnew and Rowspan to emit speaker and talk cells once, spanning
 * their rows. Filter choices are copied to static fields before navigating to edit pages and are
 * restored on the first render when the history state says "retour".
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.LocalStorage; 
using raltebex.Client.Services;
using raltebex.Shared;
using raltebex.Client.html;
using raltebex.Client.Composants;


namespace raltebex.Client.Pages
{
    /// <summary>
    /// The component answers the relative route "parorateur", the same text as maroute, which is
    /// passed as HistoryEntryState when this page navigates to the talk-list and speaker-edit
    /// pages.
    /// </summary>
    [Route("parorateur")]
    public class Parorateur: ComponentBase
    {
    
        /// <summary>
        /// Passed as HistoryEntryState by ajouterdiscours and editerorateur, and used as the page
        /// part of the absolute anchor links in ancreordre.
        /// </summary>
        public const string maroute = "parorateur";

        /// <summary>
        /// Supplies HistoryEntryState and BaseUri in OnInitializedAsync, and performs every
        /// navigation this page makes.
        /// </summary>
        [Inject] NavigationManager navigationmanager { get; set; } = default;

        /// <summary>
        /// Shared service: bd is the data store read for speakers, talks, presentations, links,
        /// transactions and assemblies, and the *selection fields are set just before navigating to
        /// another page.
        /// </summary>
        [Inject] Commun com { get; set; } = default;



        /// <summary>
        /// Rebuilt by preparation2. In mode 2 it holds only filtered speakers, sorted by distance
        /// to the reference date. In mode 1 it holds every speaker in orateurtable order, and the
        /// filter is applied later in construittclst.
        /// </summary>
        private List<orateurelargi> listedesorateurselargie { get; set; }
        /// <summary>
        /// In mode 2 it keeps one assembleevenue per assembly id: the first speaker of that
        /// assembly met in the sorted list, so the one whose last presentation is nearest the
        /// reference date. It is cleared at each preparation2 and listed under the main table.
        /// </summary>
        private assembleevenuelst utilisationassemblee = new assembleevenuelst();
        
        /// <summary>
        /// Assigned only through copylistdiscourscreated.
        /// </summary>
        private Copylistdiscours currentcopylistdiscours;
        /// <summary>
        /// A fresh list is created in afficherenteteorateur for each speaker header. That speaker's
        /// Copylistdiscours and every Discourscomp in the rows below it get this same list.
        /// </summary>
        private List<Discourscomp> currentdiscourscomplst ;
        


        /// <summary>
        /// Captured once in OnInitializedAsync and used only by ancreordre to build absolute links
        /// to row anchors.
        /// </summary>
        private string baseuri { get; set; }

        /// <summary>
        /// preparerdemande shows only the filters and the "Afficher les resultats" button.
        /// afficherdemande shows the spinner, then the table once donneespretes is true.
        /// </summary>
        public enum etatform { preparerdemande, afficherdemande }




        /// <summary>
        /// Set to preparerdemande by changementdemande after each filter change, and to
        /// afficherdemande only by afficherresultats.
        /// </summary>
        private etatform monetat { get; set; }

        /// <summary>
        /// Column kinds shown in the current mode, filled by awaitpreparation in tdtype declaration
        /// order. Every render method loops over this list, so a kind missing from it produces no
        /// cell at all.
        /// </summary>
        public List<tdtype> colonnes = new List<tdtype>();

        /// <summary>
        /// Declaration order sets the order of cells inside each group (speaker, talk,
        /// presentation), because awaitpreparation copies Enum.GetValues in that order. Moving a
        /// member reorders the table columns.
        /// </summary>
        public enum tdtype
        {
            dernierepresentationorateur,    // la tr de l'orateur afficher le trou
            prenomnom,                      // les colonnes orateur-nom 
            chkdiscours,                    // checkbox discours
            numerodiscours,                 // colonnes discours
            titrediscours,
            donnecirconscription,
            dernierepresentationdiscours,  // colonnes presentation
            actions,
            presenteeparorateur,            // si présentées par l'orateur, sinon rien
            presentationdate,
            presentationorateur,            // orateur qui a présenté le discours
            correction                      // corriger le presentateur
        };

        /// <summary>
        /// Cleared at the start of each affichertableau and handed to every Copylistdiscours and
        /// Discourscomp on the page, so all speakers' components share one list during a render.
        /// </summary>
        public List<Copylistdiscours> listeselectiondiscours = new List<Copylistdiscours>();

        public List<Discourscomp> listediscourscomp = new List<Discourscomp>();





        /// <summary>
        /// The EditForm model. Its date setter calls back into the page so that a new reference
        /// date invalidates the shown table, while the day count does not.
        /// </summary>
        public class Formdata
        {
            private DateTime _daterepere;
            private Action _actionpage;

            /// <summary>
            /// Set to actionsurpage in OnInitializedAsync. Until then, assigning daterepere calls
            /// nothing.
            /// </summary>
            public Action actionpage
            {
                set { _actionpage = value; }
                get { return _actionpage; }
            }

            /// <summary>
            /// Each assignment runs actionpage when set, which resets the page to preparerdemande.
            /// OnInitializedAsync assigns the date before setting actionpage, so that first
            /// assignment triggers nothing.
            /// </summary>
            public DateTime daterepere
            {
                get => _daterepere;
                set
                {
                    _daterepere = value;
                    if (_actionpage != null)
                    {
                        _actionpage();
                    }
                }
            }

            private int _nbdejours;
            /// <summary>
            /// Threshold in days used by calculdelta to choose the jump target. Changing it does
            /// not reset the page state, so the target only moves at the next preparation.
            /// </summary>
            public int nbdejours
            {
                get
                {
                    return _nbdejours;
                }
                set
                {
                    _nbdejours = value;
                }
            }


            /// <summary>
            /// The speaker that the jump link in affichertri points to. preparation2 clears it, and
            /// only calculdelta fills it, so it stays null in modes 0 and 1.
            /// </summary>
            public orateurelargi orateurelargi { get; set; }
        }
        /// <summary>
        /// Bound as the EditForm Model in BuildRenderTree; the page reads and writes it directly
        /// rather than through the EditContext.
        /// </summary>
        private Formdata formdata = new Formdata();

        /// <summary>
        /// One list of label lines per sort mode. The index of each entry is the radio value and
        /// the trichoisi value (0, 1, 2) that awaitpreparation switches on.
        /// </summary>
        private List<List<string>> choixdetri = new List<List<string>>();

        /// <summary>
        /// Every value of dossierstravail.provenanceinfo in enum order. One checkbox is drawn per
        /// value, and its position gives the element id.
        /// </summary>
        private List<dossierstravail.provenanceinfo> provenances = new List<dossierstravail.provenanceinfo>();

        /// <summary>
        /// The checked subset. matchfiltreorateur keeps a speaker only if his provenance is in this
        /// list, so unchecking every box hides everyone. It starts with all values.
        /// </summary>
        private List<dossierstravail.provenanceinfo> provenanceschoisies = new List<dossierstravail.provenanceinfo>();

        /// <summary>
        /// 0 keeps all speakers, 1 only those with transactions, 2 only those without, matching the
        /// option values in afficherfiltrecontact. The setter resets the page only when the value
        /// actually changes.
        /// </summary>
        private int filtrecontactencours
        {
            get
            {
                return _filtrecontactencours;
            }
            set
            {
                if (_filtrecontactencours != value)
                {
                    _filtrecontactencours = value;
                    changementdemande();
                }
            }
        }

        /// <summary>
        /// True when no link exists between speaker and talk, or when the link exists without
        /// pasdonneselonfichiercirconscription. Only a link with that flag set gives false.
        /// </summary>
        private bool donneseloncirconscription(orateur o, discours d)
        {
            bool b = true;

            var l = com.bd.getlien(o, d);

            if ((l != null) && (l.pasdonneselonfichiercirconscription))
            {
                b = false;
            }

            return b;
        }

        // CheckBox support


        /// methode appelée quand change un checkbox
        public void CheckboxClicked(dossierstravail.provenanceinfo provenance, object aChecked)
        {


            // The checkbox change value is unboxed as bool. The Contains checks keep the list free
            // of duplicates and make removing an absent value a no-op.
            if ((bool)aChecked)
            {
                if (!provenanceschoisies.Contains(provenance)) provenanceschoisies.Add(provenance);
            }
            else
            {
                if (provenanceschoisies.Contains(provenance)) provenanceschoisies.Remove(provenance);
            }

            // Any change in the provenance filter drops back to the button state, so the old table
            // is not shown against new filters.
            changementdemande();
        }






        /// <summary>
        /// Looks up the object of the given runtime type carried by a row. It gives null when the
        /// row holds none; every row from the preparation methods carries an orateurelargi, while
        /// talk and presentation objects are optional.
        /// </summary>
        private orateurelargi getorateurelargi(html.tablecontent tc)
        {
            var o = tc.getobjectoftype(typeof(orateurelargi));
            if (o != null) return (orateurelargi)o;
            return null;
        }

        private discours getdiscours(html.tablecontent tc)
        {

            var o = tc.getobjectoftype(typeof(discours));
            if (o != null) return (discours)o;
            return null;
        }

        private presentation getpresentation(tablecontent tc)
        {

            var o = tc.getobjectoftype(typeof(presentation));
            if (o != null) return (presentation)o;
            return null;
        }

        private discourselargi getdiscourselargi(html.tablecontent tc)
        {

            var o = tc.getobjectoftype(typeof(discourselargi));
            if (o != null) return (discourselargi)o;
            return null;
        }


        private orateurelargi currentorateurelargi;

        private discours currentdiscours;
        private presentation currentpresentation;
        private discourselargi currentdiscourselargi;

        /// <summary>
        /// Stores the row's speaker in currentorateurelargi for the cell methods that follow and
        /// returns null. The getcurrent* methods all return null so they can sit inside an
        /// AddContent call, as getcurrentpresentation does in afficherligne.
        /// </summary>
        private string getcurrentorateur(html.tablecontent tc)
        {
            currentorateurelargi = getorateurelargi(tc);

            return null;
        }
        private string getcurrentdiscourselargi(html.tablecontent tc)
        {
            currentdiscourselargi = getdiscourselargi(tc);
            return null;
        }

        private string getcurrentdiscours(html.tablecontent tc)
        {
            currentdiscours = getdiscours(tc);
            return null;
        }

        private string getcurrentpresentation(html.tablecontent tc)
        {
            currentpresentation = getpresentation(tc);
            return null;
        }

        /// <summary>
        /// Flat list of table rows: one per presentation, or one per talk with no presentation, or
        /// one per speaker with no talk. Their entreetable parents group rows so that speaker and
        /// talk cells can span them.
        /// </summary>
        private html.tablecontentlist lst;






        /// <summary>
        /// Mode 0 rows: for each filtered speaker in orateurtable order, a root entry, a child
        /// entry per talk, and a grandchild per presentation, each leaf getting one tablecontent
        /// with its objects. For example, a speaker with talk d1 (two presentations) and talk d2
        /// (none) yields rows (A,d1,p1), (A,d1,p2), (A,d2).
        /// </summary>
        private void preparation()
        {
            lst = new html.tablecontentlist();
            tableroot = new List<html.entree>();

            foreach (orateur o in com.bd.orateurtable)
            {
                var oe = new orateurelargi(o);

                // The root entry is created before the filter test; for a speaker who fails the
                // filter it is simply dropped.
                var root = new html.entreetable(null, oe.GetType());
                if (o.id >= 193) { Console.WriteLine(" orateur 193"); }
                if (matchfiltreorateur(o))
                {

                    if (com.bd.getlistediscours(o).Count > 0)
                    {


                        foreach (discours d in com.bd.getlistediscours(o))
                        {
                            var e = new html.entreetable(root, d.GetType());

                            if (com.bd.getlistepresentations(d).Count > 0)
                            {
                                foreach (presentation p in com.bd.getlistepresentations(d))
                                {
                                    var e3 = new html.entreetable(e, p.GetType());

                                    lst.Add(new html.tablecontent(e3).addobject(oe).addobject(d).addobject(p));
                                }

                            }
                            else
                            {
                                lst.Add(new html.tablecontent(e).addobject(oe).addobject(d));
                            }

                        }
                    }
                    else
                    {
                        lst.Add(new html.tablecontent(root).addobject(oe));
                    }
                }
            }


            // init runs on each row's entry only after every row and entry exists, so it works on
            // the complete tree for that speaker.
            foreach (var tcc in lst)
            {
                tcc.tableentry.init();
            }

            // Also set by awaitpreparation after the Task.Run returns.
            donneespretes = true;
        }





        



        private bool donneespretes { get; set; }

        private bool tripardiscours { get; set; }
        private int trichoisi { get; set; }
        
        private int discourslength { get; set; }

        private int alternance { get; set; }

        private int _filtrecontactencours;
        private bool tripardateorateur;

        /// <summary>
        /// Filters apply in sequence, and each stage runs only if the previous one passed: name
        /// match through o.match, then provenance, then assembly, then contact status.
        /// </summary>
        private bool matchfiltreorateur(orateur o)
            {
            
            bool b = false;


           

            
                b = o.match(filtreorateur);
            

            if (b) b = provenanceschoisies.Contains(o.provenance);
            
            if (b) 
            {
                // -1 is the "--- Toutes ---" choice: the speaker's assembly only needs to be in
                // the list for the current restriction. Any other value must equal the speaker's
                // assembly id exactly.
                if (choixassemblee == -1)
                {
                    b = assembleelistforchoice.Contains(com.bd.GetAssembleefromid(o.idassemblée));
                }
                else
                {
                    b = (o.idassemblée == choixassemblee);
                }
            }

            if (b)
            {
                // Values other than 0, 1 and 2 leave the result true.
                switch (filtrecontactencours)
                {
                    case 0: break;
                    case 1: b = com.bd.gettransactionsfromid(o.id).Count > 0; break;
                    case 2: b = com.bd.gettransactionsfromid(o.id).Count == 0; break;
                }
            }


            

                return b;
        }

        /// <summary>
        /// Keeps the Copylistdiscours handed in as the current one.
        /// </summary>
        private void copylistdiscourscreated(Copylistdiscours c)
            {
            currentcopylistdiscours = c;
            }





        
        

        /// <summary>
        /// The integer values 0 to 3 are written as radio values by typeassembleetoint and cast
        /// back in selectionrestrictionassembleechanged, so the order of members must not change.
        /// </summary>
        private enum typeassemblee { locale, circonscription, autres, speciale }

        private typeassemblee restrictionassemblee;
        private int _choixassemblee { get; set; }
        /// <summary>
        /// -1 means every assembly of assembleelistforchoice; any other value is a single assembly
        /// id. The setter resets the page only when the value changes.
        /// </summary>
        private int choixassemblee
        {
            get => _choixassemblee;
            set
            {
                if (_choixassemblee != value)
                {
                    _choixassemblee = value;
                    changementdemande();
                }



            }

        }




        /// <summary>
        /// Built by choixassembleelst for the current restriction. For every type except locale,
        /// its first element is the pseudo assembly with id -1.
        /// </summary>
        private List<assemblee> assembleelistforchoice;
        
        /// <summary>
        /// Unlike the other filter setters, this one calls changementdemande on every assignment,
        /// even with the same text. It is bound to oninput, so each keystroke resets the page.
        /// </summary>
        private string filtreorateur
            {
            get => _filtreorateur;
            set
                {
                _filtreorateur = value;
                changementdemande();
                }
            }

        private string _filtreorateur;



        /// <summary>
        /// Builds an orateurelargi for each filtered speaker and records the latest date among
        /// presentations he gave himself, setting classe when one is found. A presentation counts
        /// only when its idorateur is this speaker, so his talks presented by others do not move
        /// the date.
        /// </summary>
        private List<orateurelargi> creelisteoe()
            {
            var l = new List<orateurelargi>();
            foreach (orateur o in com.bd.orateurtable)
                {
                if (matchfiltreorateur(o))
                    {
                    var oe = new orateurelargi(o);
                    l.Add(oe);

                    // classe stays false when no own presentation is later than the starting
                    // dtdernierepresentation. calculdelta then places such a speaker five years
                    // away.
                    oe.classe = false;

                    if (com.bd.getlistediscours(o).Count > 0)
                        {
                        foreach (var de in com.bd.getlistepresentationscombinee(o))
                            {
                            if (com.bd.getlistepresentations(de.discours).Count > 0)
                                {
                                foreach (var p in de.presentations)
                                    {
                                    if ((p.idorateur == o.id) && (p.ansitodatetime() > oe.dtdernierepresentation))
                                        {
                                        oe.dtdernierepresentation = p.ansitodatetime();
                                        oe.classe = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            return l;
            }

        /// <summary>
        /// delta is the last own presentation minus the reference date, so it is negative when the
        /// presentation came before it. For example, 800 days before gives delta.Days -800 and
        /// absolutedeltadays 800. After sorting ascending, the jump target is the first speaker
        /// farther than nbdejours: with distances 100, 400, 800, 1825 and 730 days, it is the one
        /// at 800.
        /// </summary>
        private void calculdelta()
            {
            foreach (var oe in listedesorateurselargie)
                {
                if (oe.classe)
                    {
                    oe.delta = oe.dtdernierepresentation.Subtract(formdata.daterepere);
                    oe.absolutedeltadays = Math.Abs(oe.delta.Days);
                    }
                else
                    {
                    // 365 * 5 = 1825 days, so speakers with no own presentation sort after any
                    // speaker within that distance.
                    oe.delta = new TimeSpan(365 * 5, 0, 0, 0);
                    oe.absolutedeltadays = Math.Abs(oe.delta.Days);
                    }
                }

            triselonabsolutedays();
            orateurelargi oetrouve = null;
            try
                {
                // First throws when no speaker is beyond the threshold, and that is caught,
                // leaving oetrouve null. With distances 100, 400, 800, 1825 and a threshold of
                // 2000 days, nobody qualifies.
                oetrouve = listedesorateurselargie.First(o => (o.absolutedeltadays > formdata.nbdejours));
                }
            catch (Exception)
                {
                }

            if (oetrouve != null)
                {
                formdata.orateurelargi = oetrouve;
                }
            else
                {
                formdata.orateurelargi = null;
                try
                    {
                    // In that case the farthest speaker, the last after sorting, becomes the
                    // target. Last also throws on an empty list, and catching it leaves the target
                    // null.
                    formdata.orateurelargi = listedesorateurselargie.Last();
                    }
                catch (Exception)
                    {
                    }
                }
            }



        /// <summary>
        /// Ascending by absolutedeltadays: 0 when equal, -1 when smaller, 1 otherwise. List.Sort is
        /// not stable, so speakers at the same distance can come out in any order.
        /// </summary>
        private void triselonabsolutedays()
            {
            listedesorateurselargie.Sort((oe1, oe2) => { return (oe1.absolutedeltadays - oe2.absolutedeltadays) == 0 ? 0 : ((oe1.absolutedeltadays <= oe2.absolutedeltadays) ? -1 : 1); });
            }

        /// <summary>
        /// Rows for modes 1 and 2. The returned string only lets the method be passed to Task.Run;
        /// awaitpreparation does not use it.
        /// </summary>
        private string preparation2()   // pour 2 et 3
            {


            lst = new html.tablecontentlist();
            tableroot = new List<html.entree>();

            listedesorateurselargie = null;
            formdata.orateurelargi = null;

            utilisationassemblee.Clear();
         


            // tripardateorateur is set by awaitpreparation before this runs. In mode 2 the list is
            // already filtered and sorted by distance, and construittclst applies the filter
            // again.
            if (tripardateorateur)
                {
                listedesorateurselargie = creelisteoe();
                calculdelta();
                foreach (orateurelargi oe in listedesorateurselargie)
                {
                    // Only the first speaker met for an assembly is stored. Because the list is
                    // sorted, that is the one whose last own presentation lies nearest the
                    // reference date.
                    if (utilisationassemblee.found(oe.orateur.idassemblée) == null)
                    {
                        utilisationassemblee.Add(new assembleevenue(oe.orateur.idassemblée,oe));
                    }
                }

                }
            else
                {



                // Mode 1 keeps orateurtable order, which OnInitializedAsync sorted by prenomnom.
                listedesorateurselargie = new List<orateurelargi>();
                foreach (orateur o in com.bd.orateurtable)
                    {


                    listedesorateurselargie.Add(new orateurelargi(o));
                    }
                }



            construittclst();
            return "";
            }

        /// <summary>
        /// Same three-level row tree as preparation, but it follows listedesorateurselargie order
        /// and the combined entries of getlistepresentationscombinee. Each entry carries a discours
        /// and its presentations, and the entry object itself is stored in the row for
        /// afficherdiscourselargi.
        /// </summary>
        private void construittclst()
            {
            foreach (orateurelargi oe in listedesorateurselargie)
                {
                var oer = new html.entreetable(null, oe.GetType());

                if (matchfiltreorateur(oe.orateur))
                    {
                    
                    if (com.bd.getlistediscours(oe.orateur).Count > 0)
                        {
                        foreach (var de in com.bd.getlistepresentationscombinee(oe.orateur))
                            {
                            var e = new html.entreetable(oer, de.GetType());

                            if (com.bd.getlistepresentations(de.discours).Count > 0)
                                {
                                foreach (presentation p in de.presentations)
                                    {
                                    var e3 = new html.entreetable(e, p.GetType());

                                    lst.Add(new html.tablecontent(e3).addobject(oe).addobject(de).addobject(p));
                                    }

                                }
                            else
                                {
                                lst.Add(new html.tablecontent(e).addobject(oe).addobject(de));
                                }
                            }
                        }
                    else
                        {
                        lst.Add(new html.tablecontent(oer).addobject(oe));
                        }
                    }
                }



            foreach (var tcc in lst)
                {
                tcc.tableentry.init();
                }
            }

        /// <summary>
        /// Alternates between red and green backgrounds on successive calls, starting with red,
        /// using alternance as the toggle.
        /// </summary>
        private string alternancestyle()
            {
            if (alternance == 0)
                {
                alternance++;
                return "background-color:#FF0000";
                }
            alternance = 0;
            return "background-color:#00FF00";
            }

        /// <summary>
        /// On the first render after a return, the saved filters are restored and the table is
        /// rebuilt at once without waiting for the button. afficherresultats comes last because the
        /// restoring setters themselves call changementdemande.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                if (retour)
                {
                    readfiltretri();
                    changementdemande();
                    afficherresultats();
                }

            }
        }

        /// <summary>
        /// A history state of "retour" marks a return from another page and is checked after the
        /// first render. Defaults are mode 2, today as the reference date, 730 days, every
        /// provenance checked, the local assembly and an empty name filter.
        /// </summary>
        protected override async Task OnInitializedAsync()
            {
            navigatedfrom = navigationmanager.HistoryEntryState;               // pour savoir d'où on vient
            if (navigatedfrom == "retour")
            {
                retour = true;
            }
            
            baseuri = navigationmanager.BaseUri;

            choixdetri = new List<List<string>>();
            var l = new List<string>();
            l.Add("orateur puis");
            l.Add("discours puis");
            l.Add("présentations");
            choixdetri.Add(l);
            l = new List<string>();
            l.Add("orateur puis");
            l.Add("présentations à partir de la plus récente");
            choixdetri.Add(l);

            l = new List<string>();
            l.Add("orateur intervenu le plus récemment puis");
            l.Add("présentations à partir de la plus récente");
            choixdetri.Add(l);


            trichoisi = 2;

            // Assigned before actionpage is set, so this first date assignment does not call
            // actionsurpage.
            formdata.daterepere = DateTime.Now;
            formdata.nbdejours = 730;
            formdata.orateurelargi = null;

            formdata.actionpage = actionsurpage;


            provenances = new List<dossierstravail.provenanceinfo>();
            provenanceschoisies = new List<dossierstravail.provenanceinfo>();
            foreach (dossierstravail.provenanceinfo provenance in Enum.GetValues(typeof(dossierstravail.provenanceinfo)))
            {
                provenances.Add(provenance);
                provenanceschoisies.Add(provenance);
            }

            // The locale list holds at most the local assembly, so with one match choixassemblee
            // becomes its id.
            setrestrictionassemblee(typeassemblee.locale);


            filtreorateur = "";
            
            // discourslength ends as the length of the longest talk title in discourstable.
            foreach (discours d in com.bd.discourstable)
                {
                if (d.titre.Length > discourslength) discourslength = d.titre.Length;
                }

            // Sorts the shared orateurtable in place by prenomnom using string.Compare, so the
            // order also applies wherever else that list is read.
            com.bd.orateurtable.Sort((o1, o2) => { return (o1.prenomnom == o2.prenomnom) ? 0 : (string.Compare(o1.prenomnom, o2.prenomnom)); });

            monetat = etatform.preparerdemande;




            }


        public void filtreorateurchanged(ChangeEventArgs args)
            {
            }





        /// <summary>
        /// The radio value is parsed as the new sort mode. The re-render shows the date and day
        /// inputs only when it is 2.
        /// </summary>
        private async void selectionchanged(ChangeEventArgs e)
            {
            trichoisi = int.Parse(e.Value.ToString());
            changementdemande();
            }


        private int typeassembleetoint(typeassemblee t)
        {
            return (int)t;
        }

        /// <summary>
        /// With a single entry, as in the locale case, that assembly is selected directly;
        /// otherwise -1 selects them all. Example: circonscription with three assemblies gives four
        /// entries including the pseudo one, so -1. If the locale list is empty, -1 is stored and
        /// matchfiltreorateur rejects every speaker, since Contains on an empty list is false.
        /// </summary>
        private void setrestrictionassemblee(typeassemblee t)
        {
            restrictionassemblee = t;
            assembleelistforchoice = choixassembleelst(t);
            if (assembleelistforchoice.Count == 1)
            {
                choixassemblee = assembleelistforchoice[0].id;
            
            }
            else
            {
                choixassemblee = -1;
            }
        
        
        }

        /// <summary>
        /// choixassemblee passes through 0 before setrestrictionassemblee stores the final value.
        /// Each of those changes calls changementdemande through the setter.
        /// </summary>
        private async void selectionrestrictionassembleechanged(ChangeEventArgs e)
            {
                typeassemblee tass = (typeassemblee)int.Parse(e.Value.ToString());
                if (tass != restrictionassemblee)
                {
                    choixassemblee = 0;
                    setrestrictionassemblee(tass);
                    changementdemande();
                 }
            }


        /// <summary>
        /// locale keeps the assembly whose id equals idassembleelocale. circonscription keeps
        /// assemblies in the circonscription, autres keeps real ones outside it, and speciale keeps
        /// those flagged fausseassemblee.
        /// </summary>
        private List<assemblee> choixassembleelst(typeassemblee t)
            {
            var lst = new List<assemblee>();
            foreach (assemblee a in com.bd.assembleetable)
                {
                switch (t)
                {


                 case typeassemblee.locale:
                {
                    if (a.id == com.bd.idassembleelocale) lst.Add(a); 
                }
                break;

                    case typeassemblee.circonscription:
                    {
                        if (a.danslacirconscription) lst.Add(a);
                    }
                    break;
                    case typeassemblee.autres:
                    {
                        if ((!a.fausseassemblee) && (!a.danslacirconscription)) lst.Add(a);
                    }
                    break;
                    case typeassemblee.speciale:
                    {
                        if (a.fausseassemblee) lst.Add(a);
                    }

                    break;


                }
                }
            // For all types except locale, an "--- Toutes ---" entry with id -1 is put first so
            // the select can choose every assembly of the type.
            if (t != typeassemblee.locale)
                {
                var b = new assemblee();
                b.nom = "--- Toutes ---";
                b.id = -1;
                lst.Insert(0,b);
                }

            return lst;
        
    }



    /// <summary>
    /// HistoryEntryState read at initialisation; only the value "retour" is acted on.
    /// </summary>
    private string navigatedfrom 
    {
        get;
        set;
    }
    /// <summary>
    /// True when the page was reached with history state "retour"; read once in OnAfterRenderAsync
    /// on the first render.
    /// </summary>
    private bool retour
    {
        set;
        get;
    }

    /// <summary>
    /// Reading this has side effects. It copies the current speaker toggle into the talk toggle,
    /// flips the speaker toggle, and returns "table-active" when the flipped value is true.
    /// Starting from true, successive reads give "", "table-active", "", so each read must happen
    /// once per speaker.
    /// </summary>
    private string themeorateur
        {
            get
            {
                themebasculediscours = themebasculeorateur;
                themebasculeorateur = !themebasculeorateur;
                if (themebasculeorateur) return "table-active";
                return "";

            }
        }

        // the speaker theme read once for the current speaker's first row
        private string themeorateurligne = "";

        /// <summary>
        /// Same pattern one level down: it resets the presentation toggle to the talk toggle, then
        /// flips the talk toggle. Starting from true, the first read returns "" and the next
        /// "table-active".
        /// </summary>
        private string themediscours
        {
            get
            {
                themebasculepresentation = themebasculediscours;
                themebasculediscours = !themebasculediscours;
                if (themebasculediscours) return "table-active";
                return "";

            }
        }

        /// <summary>
        /// Flips the presentation toggle on each read, so afficherligne reads it once per row and
        /// uses the value for all presentation cells of that row.
        /// </summary>
        private string themepresentation
        {
            get
            {
                themebasculepresentation = !themebasculepresentation;
                if (themebasculepresentation) return "table-active";
                return "";

            }
        }

        private List<html.entree> tableroot = new List<html.entree>();

        /// <summary>
        /// The three toggles persist across renders; only the reads through the theme properties
        /// change them.
        /// </summary>
        private bool themebasculeorateur = true;
        private bool themebasculediscours = true;
        private bool themebasculepresentation = true;

        private List<dossierstravail.provenanceinfo> SelectedValues = new List<dossierstravail.provenanceinfo>();



        private void selectioncheckdiscoursselected(int i)
            {
            }
        private void selectioncheckdiscoursunselected(int i)
            {
            }



        /// <summary>
        /// Static, so the values outlive this component instance and survive navigation; they are
        /// shared by every instance of the page in the process. filtrecontactencours and the date
        /// fields are not saved and return to their defaults.
        /// </summary>
        static int savetrichoisi;
        static string savefiltreorateur;
        static List<dossierstravail.provenanceinfo> saveprovenancelist;
        static private typeassemblee saverestrictionassemblee;
        static private bool savetouteschecked;
        static private int savechoixassemblee;

        /// <summary>
        /// Stores the speaker for the talk-list page, saves the filters, and passes maroute as
        /// history state before leaving.
        /// </summary>
        private void ajouterdiscours(orateur o)
            {
            com.orateurselection = o;
            savefiltrestris();
            navigationmanager.NavigateTo("discours/prononces",new NavigationOptions() { HistoryEntryState = maroute });
            }

        /// <summary>
        /// Navigates to the fragment of the date formatted as yyyyMMdd within the current page,
        /// without a full reload.
        /// </summary>
        private void vasy(DateTime dt)
            {
            string dst = dt.ToString("yyyyMMdd");
            navigationmanager.NavigateTo("#" + dst, false);
            }


        /// <summary>
        /// Builds the anchor id for a speaker, for example "ancre42" for id 42. With withbase it is
        /// baseuri + "parorateur#ancre42", the href used by the jump link. The same id is written
        /// on the anchor in afficherdernierepresentation.
        /// </summary>
        string ancreordre(int i,bool withbase)
            {
            string s = "ancre" + i;
            if (withbase)
            {
                s = baseuri + "parorateur#" + s;
            }
           
            
            
            
            return s;
            }
        /// <summary>
        /// Same anchor reached through a root-relative URL instead of baseuri.
        /// </summary>
        void navigueancreordre(int i)
        {
            var url = "/parorateur#ancre" + i;
            navigationmanager.NavigateTo(url, false);
        }

       

        /// <summary>
        /// provenanceschoisies is saved by reference, so later checkbox changes to that same list
        /// also change the saved one.
        /// </summary>
        private void savefiltrestris()
            {
            savetrichoisi = trichoisi;
            savefiltreorateur = filtreorateur;
            saveprovenancelist = provenanceschoisies;
            saverestrictionassemblee = restrictionassemblee;
            savechoixassemblee = choixassemblee;

            }
        
       
        

        /// <summary>
        /// The order matters: setrestrictionassemblee rebuilds the assembly list and assigns a
        /// default choice, and only then does the saved choixassemblee overwrite that default.
        /// </summary>
        private void readfiltretri()
            {
            trichoisi = savetrichoisi;
            filtreorateur = savefiltreorateur;
            provenanceschoisies = saveprovenancelist;
            restrictionassemblee = saverestrictionassemblee;
            setrestrictionassemblee(restrictionassemblee);
            choixassemblee = savechoixassemblee;
          
            }


        /// <summary>
        /// Also called with null by the "Ajouter un orateur" button, leaving no speaker selected
        /// for the edit page.
        /// </summary>
        private void editerorateur(orateur o)
            {
            com.orateurselection = o;
            savefiltrestris();
            navigationmanager.NavigateTo("orateur/edition", new NavigationOptions() { HistoryEntryState = maroute });
            }


        /// <summary>
        /// Clears the presentation selection and navigates without reload or history replacement.
        /// Unlike ajouterdiscours, it neither saves the filters nor passes a history state.
        /// </summary>
        private void action(orateur o, discours d)
            {
            com.orateurselection = o;
            com.discoursselection = d;
            com.presentationselection = null;
            navigationmanager.NavigateTo("presentation", false,false);
            }

        /// <summary>
        /// Stores the speaker and navigates to the transactions page without saving the filters.
        /// </summary>
        private void transactions(orateur o)
            {
            com.orateurselection = o;
            navigationmanager.NavigateTo("transactions", false, false);
            }


        /// <summary>
        /// Sets the presentation's presenter to the id of orateurinconnu when p is not null. The
        /// page state is not changed, so the table is not rebuilt.
        /// </summary>
        private void correction(presentation p)
            {
            if (p != null) p.idorateur = com.bd.orateurinconnu.id;
            }


        /// <summary>
        /// Called by Formdata whenever daterepere is assigned.
        /// </summary>
        private async void actionsurpage()
            {
            changementdemande();
            }

        /// <summary>
        /// Switches to the display state and starts awaitpreparation without awaiting it. The
        /// render shows the spinner until that method sets donneespretes and calls StateHasChanged.
        /// </summary>
        private void afficherresultats()
            {
            monetat = etatform.afficherdemande;
            awaitpreparation();
            }

        /// <summary>
        /// Only changes the state; lst and colonnes keep their old content until the button is
        /// pressed again.
        /// </summary>
        private void changementdemande()
            {
            monetat = etatform.preparerdemande;
            }

        /// <summary>
        /// Picks the columns for the mode, then builds the rows. Mode 0 omits
        /// dernierepresentationorateur and chkdiscours, mode 1 omits dernierepresentationorateur,
        /// and mode 2 shows all. donneespretes is false during the build, so the render shows the
        /// spinner.
        /// </summary>
        private async void awaitpreparation()
            {
            donneespretes = false;
            colonnes.Clear();

            switch (trichoisi)
                {
                case 0:

                    foreach (tdtype t in Enum.GetValues(typeof(tdtype)))
                        {
                        switch (t)
                            {
                            case tdtype.dernierepresentationorateur:
                                break;
                            case tdtype.chkdiscours:
                                break;
                            default:
                                colonnes.Add(t);
                                break;
                            }
                        }
                    await Task.Run(preparation);
                

                break;
                case 1:
                    foreach (tdtype t in Enum.GetValues(typeof(tdtype)))
                        {
                        if (t!=tdtype.dernierepresentationorateur)
                            colonnes.Add(t);
                        }

                    
                    // Must be set before Task.Run, because preparation2 reads it to choose between
                    // the sorted filtered list and the full list.
                    tripardateorateur = false;
                    await Task.Run(preparation2);
                break;
                case 2:
                    foreach (tdtype t in Enum.GetValues(typeof(tdtype)))
                    {
                        colonnes.Add(t);
                    }

                    
                        tripardateorateur = true;
                        await Task.Run(preparation2);
                 break;
                }
           
            
            
             
            // StateHasChanged is needed because this method was started from an event handler
            // without being awaited, so the component does not re-render on its own when it ends.
            donneespretes = true;


            StateHasChanged();
            
            }

        // affichage de la page

        protected override void BuildRenderTree(RenderTreeBuilder builder)
            {
            // The render tree is built by hand, so each sequence number is a fixed literal per
            // call site, which Blazor's diffing relies on. The EditForm's child content ignores
            // the EditContext and always renders contenuformulaire.
            builder.OpenComponent<AnchorNavigation>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n");
            builder.AddMarkupContent(2, "<h3>Vue par orateur</h3>\r\n");
            builder.AddMarkupContent(3, "<style>\r\n    .chk {\r\n        display:inline-block;\r\n    }\r\n</style>\r\n");
            builder.OpenComponent<EditForm>(4);
            builder.AddAttribute(5, "Model", formdata);
            builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => contenuformulaire));
            builder.CloseComponent();
            }

        private void contenuformulaire(RenderTreeBuilder builder)
            {
            // Until the data store is loaded, only a loading paragraph is shown.
            if (com.bd == null)
                {
                builder.AddMarkupContent(7, "<p>chargement</p>");
                return;
                }

            // Filter table: a title row, a header row, then one row whose five cells come from the
            // helper methods. Each helper uses its own range of sequence numbers (15–55, 57–60,
            // 62–73, 75–132, 134–148), so none collide.
            builder.OpenElement(8, "div");
            builder.OpenElement(9, "table");
            builder.AddAttribute(10, "class", "table table-bordered table-dark");
            builder.AddAttribute(11, "title", "Tri et filtres");
            builder.AddMarkupContent(12, "<tr><th aria-style=\"text-align:center\" colspan=\"1\"> Tri</th>\r\n                    <th style=\"text-align:center\" colspan=\"4\"> Filtre sur</th>\r\n                </tr>\r\n\r\n                ");
            builder.AddMarkupContent(13, "<tr><th>\r\n                        Mode de tri\r\n                    </th>\r\n                    <th>\r\n                        nom orateur\r\n                    </th>\r\n                    <th>\r\n                        provenance information\r\n                    </th>\r\n                    <th>\r\n                        assemblée\r\n                    </th>\r\n                    <th>\r\n                        contact en cours\r\n                    </th></tr>\r\n                ");
            builder.OpenElement(14, "tr");
            affichertri(builder);
            builder.AddMarkupContent(56, "\r\n                    ");
            afficherfiltrenom(builder);
            builder.AddMarkupContent(61, "\r\n\r\n                    ");
            afficherprovenances(builder);
            builder.AddMarkupContent(74, "\r\n                    ");
            afficherassemblees(builder);
            builder.AddMarkupContent(133, "\r\n\r\n                    ");
            afficherfiltrecontact(builder);
            builder.CloseElement();
            builder.AddMarkupContent(149, "\r\n                ");
            builder.AddMarkupContent(150, "<tr><td></td></tr>");
            builder.CloseElement();
            builder.CloseElement();

            switch (monetat)
                {
                case etatform.preparerdemande:
                    builder.OpenElement(151, "div");
                    builder.OpenElement(152, "button");
                    builder.AddAttribute(153, "class", "btn btn-primary btn-block");
                    builder.AddAttribute(154, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => afficherresultats()));
                    builder.AddContent(155, " Afficher les resultats  ");
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
                case etatform.afficherdemande:
                    if (donneespretes)
                        {
                        affichertableau(builder);
                        }
                    else
                        {
                        builder.AddMarkupContent(377, "<label> préparation en cours</label>");
                        builder.AddMarkupContent(378, "<div class=\"spinner-border text-danger\" role=\"status\"><span class=\"sr-only\">Préparation du résultat...</span></div>");
                        }
                    break;
                }
            }

        /// <summary>
        /// One radio per sort mode, all named "fff" so they form one group, with the one for
        /// trichoisi checked. The reference date, day count and jump link appear only in mode 2.
        /// </summary>
        private void affichertri(RenderTreeBuilder builder)
            {
            builder.OpenElement(15, "td");
            for (int i = 0; i < choixdetri.Count; i++)
                {
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "chk");
                builder.OpenElement(18, "input");
                builder.AddAttribute(19, "type", "radio");
                builder.AddAttribute(20, "name", "fff");
                builder.AddAttribute(21, "checked", i == trichoisi);
                builder.AddAttribute(22, "value", i);
                builder.AddAttribute(23, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, selectionchanged));
                builder.CloseElement();
                builder.AddMarkupContent(24, " \r\n                                ");
                builder.OpenElement(25, "div");
                foreach (string libelle in choixdetri[i])
                    {
                    builder.OpenElement(26, "label");
                    builder.AddContent(27, libelle);
                    builder.CloseElement();
                    builder.AddMarkupContent(28, "<br>");
                    }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(29, "<br>");
                }

            if (trichoisi == 2)
                {
                builder.OpenElement(30, "span");
                builder.AddMarkupContent(31, "<label for=\"datededebut\">date de base</label>\r\n                            ");
                builder.OpenComponent<InputDate<DateTime>>(32);
                builder.AddAttribute(33, "id", "datededebut");
                builder.AddAttribute(34, "Value", formdata.daterepere);
                // Goes through the daterepere setter, which calls actionsurpage and returns the
                // page to the button state.
                builder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime valeur) => formdata.daterepere = valeur));
                builder.AddAttribute(36, "ValueExpression", (Expression<Func<DateTime>>)(() => formdata.daterepere));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(37, "<br>\r\n                         ");
                builder.OpenElement(38, "span");
                builder.AddMarkupContent(39, "<label for=\"nbjours\">positionner à </label>\r\n                             ");
                builder.OpenComponent<InputNumber<int>>(40);
                builder.AddAttribute(41, "id", "nbjours");
                builder.AddAttribute(42, "Value", formdata.nbdejours);
                // Does not reset the page state. The link label changes on the next render, but
                // the target speaker changes only after a new preparation.
                builder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<int>(this, (int valeur) => formdata.nbdejours = valeur));
                builder.AddAttribute(44, "ValueExpression", (Expression<Func<int>>)(() => formdata.nbdejours));
                builder.CloseComponent();
                builder.AddMarkupContent(45, "\r\n                             ");
                builder.AddMarkupContent(46, "<label>jours</label>");
                builder.CloseElement();

                if (formdata.orateurelargi != null)
                    {
                    // "aller à N" when the target is at least N days away. Otherwise calculdelta
                    // fell back to the farthest speaker, for example 1825 days with N = 2000, and
                    // the link reads "aller au plus lointain".
                    if (formdata.orateurelargi.absolutedeltadays >= formdata.nbdejours)
                        {
                        builder.OpenElement(47, "a");
                        builder.AddAttribute(48, "class", "btn btn-primary btn-block");
                        builder.AddAttribute(49, "href", ancreordre(formdata.orateurelargi.orateur.id, true));
                        builder.AddMarkupContent(50, " aller à ");
                        builder.AddContent(51, formdata.nbdejours);
                        builder.CloseElement();
                        }
                    else
                        {
                        builder.OpenElement(52, "a");
                        builder.AddAttribute(53, "class", "btn btn-primary btn-block");
                        builder.AddAttribute(54, "href", ancreordre(formdata.orateurelargi.orateur.id, true));
                        builder.AddContent(55, " aller au plus lointain");
                        builder.CloseElement();
                        }
                    }
                }
            builder.CloseElement();
            }

        /// <summary>
        /// Binds the name filter to oninput, so every keystroke runs the filtreorateur setter.
        /// </summary>
        private void afficherfiltrenom(RenderTreeBuilder builder)
            {
            builder.OpenElement(57, "td");
            builder.OpenElement(58, "input");
            builder.AddAttribute(59, "value", BindConverter.FormatValue(filtreorateur));
            builder.AddAttribute(60, "oninput", EventCallback.Factory.CreateBinder(this, (string valeur) => filtreorateur = valeur, filtreorateur));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            }

        /// <summary>
        /// Checkbox ids chk1, chk2, and so on follow the enum order, so each label's for attribute
        /// targets its own checkbox. The lambda captures this iteration's provenance p.
        /// </summary>
        private void afficherprovenances(RenderTreeBuilder builder)
            {
            builder.OpenElement(62, "td");
            int numero = 0;
            foreach (dossierstravail.provenanceinfo p in provenances)
                {
                numero++;
                string idchk = "chk" + numero;
                bool coche = provenanceschoisies.Contains(p);

                builder.OpenElement(63, "span");
                builder.OpenElement(64, "input");
                builder.AddAttribute(65, "id", idchk);
                builder.AddAttribute(66, "type", "checkbox");
                builder.AddAttribute(67, "checked", coche);
                builder.AddAttribute(68, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => CheckboxClicked(p, args.Value)));
                builder.CloseElement();
                builder.AddMarkupContent(69, "\r\n                                ");
                builder.OpenElement(70, "label");
                builder.AddAttribute(71, "for", idchk);
                builder.AddContent(72, p);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(73, "\r\n                            <br>");
                }
            builder.CloseElement();
            }

        /// <summary>
        /// Four radios for the assembly types. The assembly select appears only under the active
        /// type, and never for locale, whose list has at most one entry.
        /// </summary>
        private void afficherassemblees(RenderTreeBuilder builder)
            {
            builder.OpenElement(75, "td");

            afficherchoixassemblee(builder, 76, typeassemblee.locale, " locale \r\n                        ");
            builder.AddMarkupContent(84, "<br>\r\n                           ");

            afficherchoixassemblee(builder, 85, typeassemblee.circonscription, " de la circonscription\r\n                         ");
            builder.AddMarkupContent(93, "<br>");
            if (restrictionassemblee == typeassemblee.circonscription)
                {
                afficherselectassemblee(builder, 94);
                builder.AddMarkupContent(100, "\r\n                            <br>");
                }

            afficherchoixassemblee(builder, 101, typeassemblee.autres, " hors circonscription\r\n                         ");
            builder.AddMarkupContent(109, "<br>");
            if (restrictionassemblee == typeassemblee.autres)
                {
                afficherselectassemblee(builder, 110);
                builder.AddMarkupContent(116, "<br>");
                }

            afficherchoixassemblee(builder, 117, typeassemblee.speciale, " spéciales\r\n                         ");
            builder.AddMarkupContent(125, "<br>");
            if (restrictionassemblee == typeassemblee.speciale)
                {
                afficherselectassemblee(builder, 126);
                builder.AddMarkupContent(132, "<br>");
                }

            builder.CloseElement();
            }

        /// <summary>
        /// Uses the sequence numbers from sequence to sequence + 7, so callers space their calls by
        /// at least 8. All radios share the name "ass", and the value is the enum's integer.
        /// </summary>
        private void afficherchoixassemblee(RenderTreeBuilder builder, int sequence, typeassemblee t, string libelle)
            {
            builder.OpenElement(sequence, "span");
            builder.OpenElement(sequence + 1, "input");
            builder.AddAttribute(sequence + 2, "type", "radio");
            builder.AddAttribute(sequence + 3, "name", "ass");
            builder.AddAttribute(sequence + 4, "checked", restrictionassemblee == t);
            builder.AddAttribute(sequence + 5, "value", typeassembleetoint(t));
            builder.AddAttribute(sequence + 6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, selectionrestrictionassembleechanged));
            builder.CloseElement();
            builder.AddMarkupContent(sequence + 7, libelle);
            builder.CloseElement();
            }

        /// <summary>
        /// Uses sequence to sequence + 5. Option values are assembly ids, including -1 for the
        /// "Toutes" entry, and the binder parses the selected one back into choixassemblee.
        /// </summary>
        private void afficherselectassemblee(RenderTreeBuilder builder, int sequence)
            {
            builder.OpenElement(sequence, "select");
            builder.AddAttribute(sequence + 1, "value", BindConverter.FormatValue(choixassemblee));
            builder.AddAttribute(sequence + 2, "onchange", EventCallback.Factory.CreateBinder(this, (int valeur) => choixassemblee = valeur, choixassemblee));
            builder.SetUpdatesAttributeName("value");
            foreach (assemblee a in assembleelistforchoice)
                {
                builder.OpenElement(sequence + 3, "option");
                builder.AddAttribute(sequence + 4, "value", a.id);
                builder.AddContent(sequence + 5, a.nom);
                builder.CloseElement();
                }
            builder.CloseElement();
            }

        /// <summary>
        /// The option values 0, 1 and 2 are the cases handled by matchfiltreorateur.
        /// </summary>
        private void afficherfiltrecontact(RenderTreeBuilder builder)
            {
            builder.OpenElement(134, "td");
            builder.OpenElement(135, "select");
            builder.AddAttribute(136, "value", BindConverter.FormatValue(filtrecontactencours));
            builder.AddAttribute(137, "onchange", EventCallback.Factory.CreateBinder(this, (int valeur) => filtrecontactencours = valeur, filtrecontactencours));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(138, "option");
            builder.AddAttribute(139, "value", "0");
            builder.AddContent(140, "Tous les cas");
            builder.CloseElement();
            builder.AddMarkupContent(141, "\r\n                            ");
            builder.OpenElement(142, "option");
            builder.AddAttribute(143, "value", "1");
            builder.AddContent(144, "Oui");
            builder.CloseElement();
            builder.AddMarkupContent(145, "\r\n                            ");
            builder.OpenElement(146, "option");
            builder.AddAttribute(147, "value", "2");
            builder.AddContent(148, "Non");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            }

        /// <summary>
        /// The first body row holds only the "Ajouter un orateur" button, placed in the prenomnom
        /// column. Then each row of lst is drawn, preceded by two header rows whenever tc.isnew
        /// reports the first row of a new speaker.
        /// </summary>
        private void affichertableau(RenderTreeBuilder builder)
            {
            listeselectiondiscours.Clear();

            builder.OpenElement(156, "table");
            builder.AddAttribute(157, "class", "table table-bordered  border border-dark");
            builder.AddAttribute(158, "style", "border-color:black");
            builder.OpenElement(159, "thead");
            builder.CloseElement();
            builder.AddMarkupContent(165, "\r\n                            ");
            builder.OpenElement(166, "tbody");

            builder.OpenElement(167, "tr");
            foreach (tdtype t in colonnes)
                {
                if (t == tdtype.prenomnom)
                    {
                    builder.OpenElement(168, "td");
                    builder.OpenElement(169, "button");
                    builder.AddAttribute(170, "class", "btn btn-primary");
                    builder.AddAttribute(171, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => editerorateur(null)));
                    builder.AddContent(172, " Ajouter un orateur  ");
                    builder.CloseElement();
                    builder.CloseElement();
                    }
                else
                    {
                    builder.AddMarkupContent(173, "<td></td>");
                    }
                }
            builder.CloseElement();

            bool nouveau = false;
            foreach (html.tablecontent tc in lst)
                {
                getcurrentorateur(tc);
                // A row that carries no orateurelargi is skipped entirely.
                if (currentorateurelargi == null) continue;

                nouveau = tc.isnew(currentorateurelargi);
                if (nouveau)
                    {
                    afficherenteteorateur(builder);
                    }

                builder.OpenElement(186, "tr");
                afficherligne(builder, tc, nouveau);
                builder.CloseElement();
                }

            builder.AddMarkupContent(359, "                                // &nbsp;\r\n                            ");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(360, "\r\n                        ");

            builder.OpenElement(361, "table");
            // One row per assembly recorded in utilisationassemblee: assembly name, last own
            // presentation date, speaker name, and that date as yyyyMMdd.
            foreach (assembleevenue av in utilisationassemblee)
                {
                builder.OpenElement(362, "tr");
                builder.OpenElement(363, "td");
                builder.AddContent(364, com.bd.GetAssembleefromid(av.idass).nom);
                builder.CloseElement();
                builder.AddMarkupContent(365, "\r\n                                    ");
                builder.OpenElement(366, "td");
                builder.AddContent(367, av.Orateurelargi.dtdernierepresentation.ToShortDateString());
                builder.AddMarkupContent(368, ";\r\n                                    ");
                builder.CloseElement();
                builder.AddMarkupContent(369, "\r\n                                    ");
                builder.OpenElement(370, "td");
                builder.AddContent(371, av.Orateurelargi.orateur.prenomnom);
                builder.CloseElement();
                builder.AddMarkupContent(372, "\r\n                                  ");
                builder.OpenElement(373, "td");
                builder.AddMarkupContent(374, ">\r\n                                      ");
                builder.AddContent(375, av.Orateurelargi.dtdernierepresentation.ToString("yyyyMMdd"));
                builder.AddMarkupContent(376, ";\r\n                                  ");
                builder.CloseElement();
                builder.CloseElement();
                }
            builder.CloseElement();
            }

        /// <summary>
        /// Starts a new currentdiscourscomplst before rendering the Copylistdiscours header. That
        /// component and the Discourscomp cells of this speaker's rows get the same list, and the
        /// next speaker gets a new one.
        /// </summary>
        private void afficherenteteorateur(RenderTreeBuilder builder)
            {
            currentdiscourscomplst = new List<Discourscomp>();

            builder.OpenElement(174, "tr");
            foreach (tdtype t in colonnes)
                {
                if (t == tdtype.prenomnom)
                    {
                    builder.OpenElement(175, "td");
                    builder.AddAttribute(176, "class", "border-0 table-dark text-white");
                    builder.AddContent(177, currentorateurelargi.orateur.prenomnom);
                    builder.CloseElement();
                    }
                else
                    {
                    builder.AddMarkupContent(178, "<td class=\"border-0 table-dark\"></td>");
                    }
                }
            builder.CloseElement();

            builder.OpenElement(179, "tr");
            foreach (tdtype t in colonnes)
                {
                if (t == tdtype.titrediscours)
                    {
                    builder.OpenElement(180, "td");
                    builder.OpenComponent<Copylistdiscours>(181);
                    builder.AddAttribute(182, "liste", listeselectiondiscours);
                    builder.AddAttribute(183, "cetorateur", currentorateurelargi.orateur);
                    builder.AddAttribute(184, "discourscomplst", currentdiscourscomplst);
                    builder.CloseComponent();
                    builder.CloseElement();
                    }
                else
                    {
                    builder.AddMarkupContent(185, "<td></td>");
                    }
                }
            builder.CloseElement();
            }

        /// <summary>
        /// Cells come out grouped: speaker cells on the speaker's first row only, then talk cells,
        /// then presentation cells. Within each group they follow colonnes order, so a kind listed
        /// in colonnes but handled by no branch adds no cell.
        /// </summary>
        private void afficherligne(RenderTreeBuilder builder, html.tablecontent tc, bool nouveau)
            {
            if (nouveau)
                {
                // One read per speaker, shared by his last-talk and name cells.
                themeorateurligne = themeorateur;
                foreach (tdtype t in colonnes)
                    {
                    switch (t)
                        {
                        case tdtype.dernierepresentationorateur:
                            afficherdernierepresentation(builder, tc);
                            break;
                        case tdtype.prenomnom:
                            afficherorateur(builder, tc);
                            break;
                        }
                    }
                }

            if (trichoisi == 0)
                {
                afficherdiscours(builder, tc);
                }
            else
                {
                afficherdiscourselargi(builder, tc);
                }

            // Loads currentpresentation for this row; the call adds no visible content.
            builder.AddContent(336, getcurrentpresentation(tc));
            string themepres = themepresentation;

            if (currentpresentation != null)
                {
                foreach (tdtype t in colonnes)
                    {
                    switch (t)
                        {
                        case tdtype.presenteeparorateur:
                            // "*" marks a presentation given by the row's own speaker.
                            if (currentpresentation.idorateur == currentorateurelargi.orateur.id)
                                builder.AddMarkupContent(337, "<td>*</td>");
                            else
                                builder.AddMarkupContent(338, "<td></td>");
                            break;
                        case tdtype.presentationdate:
                            builder.OpenElement(339, "td");
                            builder.AddAttribute(340, "class", themepres);
                            builder.AddContent(341, currentpresentation.ansidate);
                            builder.CloseElement();
                            break;
                        case tdtype.presentationorateur:
                            builder.OpenElement(342, "td");
                            builder.AddAttribute(343, "class", themepres);
                            builder.AddContent(344, com.bd.getorateurfromid(currentpresentation.idorateur).prenomnom);
                            builder.CloseElement();
                            break;
                        case tdtype.correction:
                            // The correction button is drawn only in mode 1, even though colonnes
                            // also contains correction in mode 2. Without a presentation, mode 1
                            // adds one empty cell to keep the column count.
                            if (trichoisi == 1)
                                {
                                builder.OpenElement(345, "td");
                                builder.AddAttribute(346, "class", themepres);
                                builder.OpenElement(347, "button");
                                builder.AddAttribute(348, "class", "btn btn-primary");
                                builder.AddAttribute(349, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => correction(getpresentation(tc))));
                                builder.AddContent(350, " Corriger  ");
                                builder.CloseElement();
                                builder.CloseElement();
                                }
                            break;
                        }
                    }
                }
            else
                {
                foreach (tdtype t in colonnes)
                    {
                    switch (t)
                        {
                        case tdtype.presenteeparorateur:
                            builder.AddMarkupContent(351, "<td></td>");
                            break;
                        case tdtype.presentationdate:
                            builder.OpenElement(352, "td");
                            builder.AddAttribute(353, "class", themepres);
                            builder.AddContent(354, "---");
                            builder.CloseElement();
                            break;
                        case tdtype.presentationorateur:
                            builder.OpenElement(355, "td");
                            builder.AddAttribute(356, "class", themepres);
                            builder.AddContent(357, "---");
                            builder.CloseElement();
                            break;
                        }
                    }
                if (trichoisi == 1)
                    {
                    builder.AddMarkupContent(358, "<td></td>");
                    }
                }
            }

        /// <summary>
        /// The cell spans all of the speaker's rows. delta.Days &lt;= 0 means the last own
        /// presentation was on or before the reference date, so the count is shown negated: -800
        /// becomes "il y a 800 jours avant". A speaker with no own presentation shows the fixed
        /// 1825 days "après". The anchor written here is the target of the jump link.
        /// </summary>
        private void afficherdernierepresentation(RenderTreeBuilder builder, html.tablecontent tc)
            {
            builder.OpenElement(187, "td");
            builder.AddAttribute(188, "class", themeorateurligne);
            builder.AddAttribute(189, "rowspan", tc.Rowspan(currentorateurelargi));
            builder.AddMarkupContent(190, "\r\n                                                dernière présentation<br> le :\r\n                                                **");
            builder.AddContent(191, currentorateurelargi.dernierepresentation);
            builder.AddMarkupContent(192, "**<br>\r\n                                                ");
            builder.AddContent(193, currentorateurelargi.dtdernierepresentation.ToShortDateString());
            builder.AddMarkupContent(194, "<br>");

            string texte;
            if (currentorateurelargi.delta.Days <= 0)
                {
                texte = string.Format("soit il y a {0} jours avant le {1} environ {2} semaine(s)", -currentorateurelargi.delta.Days, formdata.daterepere.ToShortDateString(), currentorateurelargi.nbdesemaines);
                }
            else
                {
                texte = string.Format("soit {0} jours après le {1} environ {2} semaine(s)", currentorateurelargi.delta.Days, formdata.daterepere.ToShortDateString(), currentorateurelargi.nbdesemaines);
                }
            builder.AddContent(195, texte);

            builder.OpenElement(196, "a");
            builder.AddAttribute(197, "id", ancreordre(currentorateurelargi.orateur.id, false));
            builder.CloseElement();
            builder.AddMarkupContent(198, "\r\n                                                [");
            builder.AddContent(199, ancreordre(currentorateurelargi.orateur.id, false));
            builder.AddMarkupContent(200, "]\r\n                                            ");
            builder.CloseElement();
            }

        /// <summary>
        /// The cell spans all of the speaker's rows, with OrateurDisplay, provenance, any
        /// transactions and an action menu. The click lambdas fetch the speaker again from tc at
        /// click time, because currentorateurelargi is a field overwritten by later rows while
        /// rendering continues.
        /// </summary>
        private void afficherorateur(RenderTreeBuilder builder, html.tablecontent tc)
            {
            builder.OpenElement(201, "td");
            builder.AddAttribute(202, "class", themeorateurligne);
            builder.AddAttribute(203, "rowspan", tc.Rowspan(currentorateurelargi));
            builder.OpenComponent<OrateurDisplay>(204);
            builder.AddAttribute(205, "orateur", currentorateurelargi.orateur);
            builder.AddAttribute(206, "options", OrateurDisplay.quoivoir.assemblee | OrateurDisplay.quoivoir.details);
            builder.AddAttribute(207, "onorateuredit", EventCallback.Factory.Create<orateur>(this, editerorateur));
            builder.CloseComponent();
            builder.AddMarkupContent(208, "\r\n\r\n                                            \r\n                                            origine: ");
            builder.AddContent(209, currentorateurelargi.orateur.provenance);
            builder.AddMarkupContent(210, "<br>");

            if (com.bd.gettransactionsfromid(currentorateurelargi.orateur.id).Count != 0)
                {
                builder.AddMarkupContent(211, "<p class=\"text-danger\"> >  transactions</p>\r\n                                                ");
                builder.OpenElement(212, "table");
                builder.AddAttribute(213, "class", "table-danger");
                foreach (var tr in com.bd.gettransactionsfromid(currentorateurelargi.orateur.id))
                    {
                    builder.OpenElement(214, "tr");
                    builder.OpenElement(215, "td");
                    builder.AddContent(216, tr.ansidate);
                    builder.CloseElement();
                    builder.AddMarkupContent(217, "\r\n                                                            ");
                    builder.OpenElement(218, "td");
                    builder.AddContent(219, tr.info);
                    builder.CloseElement();
                    builder.CloseElement();
                    }
                builder.CloseElement();
                }

            builder.OpenElement(220, "div");
            builder.AddAttribute(221, "class", "dropdown");
            builder.AddMarkupContent(222, "<button type=\"button\" class=\"btn btn-primary dropdown-toggle\" data-toggle=\"dropdown\"></button>\r\n                                                ");
            builder.OpenElement(223, "div");
            builder.AddAttribute(224, "class", "dropdown-menu");

            builder.OpenElement(225, "button");
            builder.AddAttribute(226, "class", "dropdown-item");
            builder.AddAttribute(227, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => ajouterdiscours(getorateurelargi(tc).orateur)));
            builder.AddMarkupContent(228, " Modifier la liste des discours présentés  ");
            builder.CloseElement();
            builder.AddMarkupContent(229, "\r\n                                                    ");

            builder.OpenElement(230, "button");
            builder.AddAttribute(231, "class", "dropdown-item");
            builder.AddAttribute(232, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => editerorateur(getorateurelargi(tc).orateur)));
            builder.AddContent(233, " Modifier le profil orateur ");
            builder.CloseElement();
            builder.AddMarkupContent(234, "\r\n                                                    ");

            builder.OpenElement(235, "button");
            builder.AddAttribute(236, "class", "dropdown-item");
            builder.AddAttribute(237, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => action(getorateurelargi(tc).orateur, null)));
            builder.AddMarkupContent(238, " Réserver date de présentation ");
            builder.CloseElement();
            builder.AddMarkupContent(239, "\r\n                                                    ");

            builder.OpenElement(240, "button");
            builder.AddAttribute(241, "class", "dropdown-item");
            builder.AddAttribute(242, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => transactions(getorateurelargi(tc).orateur)));
            builder.AddContent(243, " Transactions en cours ");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            }

        /// <summary>
        /// Green "****" when the talk is given according to the circonscription file, red "////"
        /// otherwise. The two branches use separate sequence offsets (0–3 and 4–7), so callers
        /// reserve eight numbers.
        /// </summary>
        private void afficherdonneseloncirconscription(RenderTreeBuilder builder, int sequence, discours d, object rowspan)
            {
            if (donneseloncirconscription(currentorateurelargi.orateur, d))
                {
                builder.OpenElement(sequence, "td");
                builder.AddAttribute(sequence + 1, "class", "table-success");
                builder.AddAttribute(sequence + 2, "rowspan", rowspan);
                builder.AddContent(sequence + 3, "****");
                builder.CloseElement();
                }
            else
                {
                builder.OpenElement(sequence + 4, "td");
                builder.AddAttribute(sequence + 5, "class", "table-danger");
                builder.AddAttribute(sequence + 6, "rowspan", rowspan);
                builder.AddContent(sequence + 7, "////");
                builder.CloseElement();
                }
            }

        /// <summary>
        /// Mode 0 talk cells are emitted only on the first row of each talk, as reported by
        /// tc.tableentry.isnew, and span that talk's presentation rows. The talk theme is read once
        /// per talk, so every cell of the talk shares it.
        /// </summary>
        private void afficherdiscours(RenderTreeBuilder builder, html.tablecontent tc)
            {
            getcurrentdiscours(tc);
            if (currentdiscours != null)
                {
                if (tc.tableentry.isnew(currentdiscours))
                    {
                    string theme = themediscours;
                    foreach (tdtype t in colonnes)
                        {
                        switch (t)
                            {
                            case tdtype.numerodiscours:
                                builder.OpenElement(264, "td");
                                builder.AddAttribute(265, "class", theme);
                                builder.AddAttribute(266, "rowspan", tc.Rowspan(currentdiscours));
                                builder.AddContent(267, currentdiscours.numero);
                                builder.CloseElement();
                                break;
                            case tdtype.titrediscours:
                                builder.OpenElement(268, "td");
                                builder.AddAttribute(269, "class", theme);
                                builder.AddAttribute(270, "rowspan", tc.Rowspan(currentdiscours));
                                builder.AddContent(271, currentdiscours.titre);
                                builder.CloseElement();
                                break;
                            case tdtype.donnecirconscription:
                                afficherdonneseloncirconscription(builder, 272, currentdiscours, tc.Rowspan(currentdiscours));
                                break;
                            }
                        }
                    }
                }
            else
                {
                // A row without a talk gets three filler cells, one per talk cell.
                builder.AddMarkupContent(283, "<td>***</td>\r\n                                            ");
                builder.AddMarkupContent(284, "<td>***</td><td>***</td>");
                }
            }

        /// <summary>
        /// Talk cells for modes 1 and 2, emitted once per combined entry and spanning its rows. An
        /// entry with non-empty information gets a red marker under its number and the text under
        /// its title. The "Présenter" lambda reads speaker and talk back from tc at click time
        /// rather than from the shared current* fields.
        /// </summary>
        private void afficherdiscourselargi(RenderTreeBuilder builder, html.tablecontent tc)
            {
            getcurrentdiscourselargi(tc);
            if (currentdiscourselargi != null)
                {
                if (tc.isnew(currentdiscourselargi))
                    {
                    string theme = themediscours;
                    foreach (tdtype t in colonnes)
                        {
                        switch (t)
                            {
                            case tdtype.chkdiscours:
                                builder.OpenElement(285, "td");
                                builder.AddAttribute(286, "class", theme);
                                builder.AddAttribute(287, "rowspan", tc.Rowspan(currentdiscourselargi));
                                builder.OpenComponent<Discourscomp>(288);
                                builder.AddAttribute(289, "de", currentdiscourselargi);
                                builder.AddAttribute(290, "cetorateur", currentorateurelargi.orateur);
                                builder.AddAttribute(291, "liste", listeselectiondiscours);
                                builder.AddAttribute(292, "discourscomplst", currentdiscourscomplst);
                                builder.CloseComponent();
                                builder.CloseElement();
                                break;
                            case tdtype.numerodiscours:
                                builder.OpenElement(293, "td");
                                builder.AddAttribute(294, "class", theme);
                                builder.AddAttribute(295, "rowspan", tc.Rowspan(currentdiscourselargi));
                                builder.OpenElement(296, "span");
                                builder.AddContent(297, currentdiscourselargi.discours.numero);
                                builder.CloseElement();
                                if (!string.IsNullOrEmpty(currentdiscourselargi.discours.information))
                                    {
                                    builder.AddMarkupContent(298, "<br>\r\n                                                                                        ");
                                    builder.AddMarkupContent(299, "<span class=\"alert-danger\"> ***</span>");
                                    }
                                builder.CloseElement();
                                break;
                            case tdtype.titrediscours:
                                builder.OpenElement(300, "td");
                                builder.AddAttribute(301, "class", theme);
                                builder.AddAttribute(302, "rowspan", tc.Rowspan(currentdiscourselargi));
                                builder.AddContent(303, currentdiscourselargi.discours.titre);
                                builder.AddMarkupContent(304, "\r\n                                                                    <br>\r\n                                                                    ");
                                builder.OpenElement(305, "span");
                                builder.AddAttribute(306, "class", "alert-danger");
                                builder.AddContent(307, currentdiscourselargi.discours.information);
                                builder.CloseElement();
                                builder.CloseElement();
                                break;
                            case tdtype.donnecirconscription:
                                afficherdonneseloncirconscription(builder, 308, currentdiscourselargi.discours, tc.Rowspan(currentdiscourselargi));
                                break;
                            case tdtype.dernierepresentationdiscours:
                                builder.OpenElement(316, "td");
                                builder.AddAttribute(317, "class", theme);
                                builder.AddAttribute(318, "rowspan", tc.Rowspan(currentdiscourselargi));
                                builder.AddContent(319, currentdiscourselargi.lastdate);
                                builder.CloseElement();
                                break;
                            case tdtype.actions:
                                builder.OpenElement(320, "td");
                                builder.AddAttribute(321, "class", theme);
                                builder.AddAttribute(322, "rowspan", tc.Rowspan(currentdiscourselargi));
                                builder.OpenElement(323, "div");
                                builder.AddAttribute(324, "class", "dropdown");
                                builder.AddMarkupContent(325, "<button type=\"button\" class=\"btn btn-primary dropdown-toggle\" data-toggle=\"dropdown\"></button>\r\n                                                                        ");
                                builder.OpenElement(326, "div");
                                builder.AddAttribute(327, "class", "dropdown-menu");
                                builder.OpenElement(328, "button");
                                builder.AddAttribute(329, "class", "btn btn-primary");
                                builder.AddAttribute(330, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => action(getorateurelargi(tc).orateur, getdiscourselargi(tc).discours)));
                                builder.AddMarkupContent(331, "  Présenter ");
                                builder.AddContent(332, currentdiscourselargi.discours.numero);
                                builder.AddContent(333, " ");
                                builder.AddContent(334, currentorateurelargi.orateur.prenomnom);
                                builder.CloseElement();
                                builder.CloseElement();
                                builder.CloseElement();
                                builder.CloseElement();
                                break;
                            }
                        }
                    }
                }
            else
                {
                // A row without a talk gets six filler cells, one per talk column.
                builder.AddMarkupContent(335, "<td>..........</td>\r\n                                            <td></td>\r\n                                            <td></td>\r\n                                            <td></td>\r\n                                            <td></td>\r\n                                            <td></td>");
                }
            }

            }
        }
