/*
 * Builds the Blazor page at route pardiscours, which lists discours with their orateurs and
 * presentations as rows in tclst, filtered by options the user sets. Each filter property setter,
 * and a change of sort choice, calls changementdemande to put the form back in preparerdemande.
 * afficherresultats switches to afficherdemande and starts preparation, which runs
 * preparationasync through Task.Run and re-renders when it ends. preparationasync reads the data
 * held by the injected Commun service and flags each discours by where it has been given. action
 * and presentationmodifier store the chosen orateur, discours and presentation in that same
 * service before navigating to the presentation page.
 */
using raltebex.Client.Services;
using raltebex.Client.html;
using raltebex.Shared;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Task = System.Threading.Tasks.Task;

namespace raltebex.Client.Pages
{
    [Route("pardiscours")]
    public partial class Pardiscours
    {
        /// <summary>
        /// Two states of the form: preparerdemande while options are being edited, afficherdemande
        /// once results have been requested.
        /// </summary>
        public enum etatform
        {
            preparerdemande = 0,
            afficherdemande = 1,
        }

        private etatform monetat { get; set; }

        /// <summary>
        /// False while preparationasync rebuilds tclst and true once every row has been
        /// initialised.
        /// </summary>
        private bool donneespretes = false;
        private string _filtrediscours;
        /// <summary>
        /// This setter, like the filter property setters below, acts only on a real change: it
        /// stores the new value and calls changementdemande, so results must be requested again
        /// through afficherresultats.
        /// </summary>
        private string filtrediscours
        {
            get
            {
                return _filtrediscours;
            }
            set
            {
                if (value != _filtrediscours)
                {
                    _filtrediscours = value;
                    changementdemande();
                }
            }
        }
        private bool _donnesuniquement;
        private bool donnesuniquement
        {
            get
            {
                return _donnesuniquement;
            }
            set
            {
                if (value != _donnesuniquement)
                {
                    _donnesuniquement = value;
                    changementdemande();
                }
            }
        }
        /// <summary>
        /// Starts true, so orateurs assigned to a never-presented discours are listed by name until
        /// the user turns it off.
        /// </summary>
        private bool _voirorateursdesdiscoursnonpresentes = true;
        private bool voirorateursdesdiscoursnonpresentes
        {
            get
            {
                return _voirorateursdesdiscoursnonpresentes;
            }
            set
            {
                if (value != _voirorateursdesdiscoursnonpresentes)
                {
                    _voirorateursdesdiscoursnonpresentes = value;
                    changementdemande();
                }
            }
        }
        private bool _presentationfaitesetjamaisdonnes;
        private bool presentationfaitesetjamaisdonnes
        {
            get
            {
                return _presentationfaitesetjamaisdonnes;
            }
            set
            {
                if (value != _presentationfaitesetjamaisdonnes)
                {
                    _presentationfaitesetjamaisdonnes = value;
                    changementdemande();
                }
            }
        }
        /// <summary>
        /// 0 applies no filter, 1 keeps only discours flagged as given in the circonscription, 2
        /// keeps only those not flagged; see the switch in preparationasync.
        /// </summary>
        private int _choixorateurdanslacirconscription;
        private int choixorateurdanslacirconscription
        {
            get
            {
                return _choixorateurdanslacirconscription;
            }
            set
            {
                if (value != _choixorateurdanslacirconscription)
                {
                    _choixorateurdanslacirconscription = value;
                    changementdemande();
                }
            }
        }
        private int _choixorateurdanslassemblee;
        private int choixorateurdanslassemblee
        {
            get
            {
                return _choixorateurdanslassemblee;
            }
            set
            {
                if (value != _choixorateurdanslassemblee)
                {
                    _choixorateurdanslassemblee = value;
                    changementdemande();
                }
            }
        }

        /// <summary>
        /// 0 sorts by numero and 1 by last presentation, in the same order as redirectoptions.
        /// </summary>
        private int radiochoice { get; set; }
        /// <summary>
        /// Set in OnInitializedAsync to the list returned by com.bd.discourstable, so discourssort
        /// reorders that list itself, not a copy.
        /// </summary>
        private List<discours> discoursavoir;
        private List<discours> selectiondiscours = new List<discours>();
        private List<Selectdiscours> selectdiscourslist = new List<Selectdiscours>();
        private bool voir = true;
        private List<string> redirectoptions = new List<string>();
        /// <summary>
        /// Rows produced by preparationasync; cleared and refilled on every run.
        /// </summary>
        private tablecontentlist tclst = new tablecontentlist();

        [Inject]
        private NavigationManager navigationmanager { get; set; }

        [Inject]
        private Commun com { get; set; }
        /// <summary>
        /// Returns the orateur stored in a row, or null when the row holds none; getdiscours and
        /// getpresentation do the same for their types.
        /// </summary>
        private orateur? getorateur(tablecontent tc)
        {
            Object? o = tc.getobjectoftype(typeof(orateur));
            if (o != null)
            {
                return (orateur)o;
            }
            return null;
        }
        private discours? getdiscours(tablecontent tc)
        {
            Object? o = tc.getobjectoftype(typeof(discours));
            if (o != null)
            {
                return (discours)o;
            }
            return null;
        }
        private presentation? getpresentation(tablecontent tc)
        {
            Object? o = tc.getobjectoftype(typeof(presentation));
            if (o != null)
            {
                return (presentation)o;
            }
            return null;
        }
        private void discourssort(bool dernierepresentation)
        {

            // Negates the comparison of the lastpresentation strings so the greatest string comes
            // first; a null string compares below any other and so ends up last.
            if (dernierepresentation)
            {
                discoursavoir.Sort(delegate (discours? d1, discours? d2)
                {
                    string s2 = com.bd.lastpresentation(d2);
                    string s1 = com.bd.lastpresentation(d1);
                    return -String.Compare(s1, s2);
                }
                );
            }
            else
            {
                // Ascending by numero: for 5 against 3 it returns 1, so 5 goes after 3; equal
                // numeros return 0.
                discoursavoir.Sort(delegate (discours? d1, discours? d2)
                { return d1.numero != d2.numero ? d1.numero >= d2.numero ? 1 : -1 : 0; }
                );
            }
        }
        private void selectionchanged(ChangeEventArgs e)
        {
            // int.Parse throws if the value is not an integer; values other than 0 and 1 leave the
            // order as it is but still reset the form.
            this.radiochoice = int.Parse(e.Value.ToString());
            switch (radiochoice)
            {
                case 0:
                    discourssort(false);
                    break;
                case 1:
                    discourssort(true);
                    break;
                default:
                    break;
            }
            changementdemande();
        }
        private void changementdemande()
        {
            monetat = etatform.preparerdemande;
        }

        /// <summary>
        /// Sets the state first, then starts the rebuild; preparation returns at its first await,
        /// so rows arrive later.
        /// </summary>
        private void afficherresultats()
        {
            monetat = etatform.afficherdemande;
            preparation();
        }
        /// <summary>
        /// Stores the pair in the shared Commun service for the presentation page to read;
        /// pageretour is left as it was.
        /// </summary>
        private void action(orateur o, discours d)
        {
            //présenter le discours
            com.orateurselection = o;
            com.discoursselection = d;
            navigationmanager.NavigateTo("presentation");
        }
        public const string maroute = "pardiscours";
        /// <summary>
        /// Like action, but also passes the presentation to change and sets pageretour to this
        /// page's route, maroute.
        /// </summary>
        private void presentationmodifier(orateur o, discours d, presentation p)
        {
            //modifier une prsentation
            com.orateurselection = o;
            com.discoursselection = d;
            com.presentationselection = p;
            com.pageretour = maroute;
            navigationmanager.NavigateTo("presentation");
        }
        /// <summary>
        /// Nothing awaits this async void method, so it clears donneespretes first and calls
        /// StateHasChanged itself once preparationasync has finished.
        /// </summary>
        private async void preparation()
        {

            donneespretes = false;
            await Task.Run(preparationasync);
            StateHasChanged();
        }
        private async Task preparationasync()
        {
            // Each run starts from an empty table, so rows built under earlier filter settings do
            // not remain.
            tclst.Clear();

            foreach (discours d in com.bd.discourstable)
            {
                if (d == null)
                {
                    continue;
                }
                // True when anyone has presented the discours; it drives the donnesuniquement skip
                // and how orateurs without a presentation are shown further down.
                bool presentationquelquepart = (com.bd.getlistepresentations(d).Count != 0);
                // "Donnés uniquement" : un discours jamais présenté n'est pas listé
                if (donnesuniquement && !presentationquelquepart)
                {
                    continue;
                }
                // Entry for the discours itself, passed to each orateur entry built below.
                entreetable et = new entreetable(null, d.GetType());
                List<orateur> listeorateurs = com.bd.getlisteorateurs(d);
                List<orateurelargi> ocomplet = new List<orateurelargi>();
                foreach (orateur o in listeorateurs)
                {
                    List<presentation> presliste = com.bd.getlistepresentations(d, o);
                    orateurelargi oel = new orateurelargi(o);
                    ocomplet.Add(oel);
                    if (presliste.Count >= 1)
                    {
                        // Takes the ansidate of the first presentation in the list returned for
                        // this pair; an orateur with none keeps the value its constructor gives.
                        oel.dernierepresentation = presliste[0].ansidate;

                    }
                }
                // The negated comparison puts the greatest dernierepresentation first.
                ocomplet.Sort(delegate (orateurelargi oe1, orateurelargi oe2)
                {
                    return -String.Compare(oe1.dernierepresentation, oe2.dernierepresentation);
                }
                );
                listeorateurs = new List<orateur>();
                foreach (orateurelargi oe in ocomplet)
                {
                    listeorateurs.Add(oe.orateur);
                }
                // A discours with no orateur yields a single row holding only the discours, added
                // with Add rather than addrow, and skips the filters below.
                if (listeorateurs.Count == 0)
                {
                    tclst.Add(new tablecontent(et).addobject(d));
                    continue;
                }
                foreach (orateur o in listeorateurs)
                {
                    // Both flags are only set to true here; the local flag is checked inside the
                    // circonscription test, so a discours marked local is also marked in the
                    // circonscription.
                    assemblee? a = com.bd.GetAssembleefromid(o.idassemblée);
                    if ((a != null) && (a.danslacirconscription))
                    {
                        d.donnedanslacirconscription = true;
                        if (a.id == com.bd.idassembleelocale)
                        {
                            d.donnedaslassembleelocale = true;
                        }

                    }
                }
                // This local starts true and hides the field of the same name; either switch below
                // can turn it off.
                bool voir = true;
                // Example: with 1, a discours whose orateurs all belong to assemblees outside the
                // circonscription gets voir false and adds no rows.
                switch (choixorateurdanslacirconscription)
                {
                    case 0:
                        break;
                    case 2:
                        if (d.donnedanslacirconscription)
                        {
                            voir = false;
                        }
                        break;
                    case 1:
                        if (!d.donnedanslacirconscription)
                        {
                            voir = false;
                        }
                        break;
                }
                // Same scheme for the local assemblee: 1 keeps only discours given there, 2 drops
                // them, 0 ignores the flag.
                switch (choixorateurdanslassemblee)
                {
                    case 0:
                        break;
                    case 1:
                        if (!d.donnedaslassembleelocale)
                        {
                            voir = false;
                        }
                        break;
                    case 2:
                        if (d.donnedaslassembleelocale)
                        {
                            voir = false;
                        }
                        break;
                }
                if (voir)
                {
                    foreach (orateur o in listeorateurs)
                    {
                        entreetable et2 = new entreetable(et, o.GetType());

                        if (com.bd.getlistepresentations(d, o).Count == 0)
                        {
                            // Presented by someone else: with presentationfaitesetjamaisdonnes
                            // set, the orateur is left out and the row holds only the discours.
                            if (presentationquelquepart)
                            {
                                if (presentationfaitesetjamaisdonnes)
                                {
                                    // je ne veux pas savoir qui donne ou donnera
                                    tclst.addrow((new tablecontent(et2)).addobject(d));
                                }
                                else
                                {
                                    tclst.addrow((new tablecontent(et2)).addobject(d).addobject(o));
                                }
                            }
                            else
                            {
                                // Never presented by anyone: the orateur appears only when
                                // voirorateursdesdiscoursnonpresentes is set.
                                if (voirorateursdesdiscoursnonpresentes)
                                {
                                    tclst.addrow((new tablecontent(et2)).addobject(d).addobject(o)); ;
                                }
                                else
                                {
                                    tclst.addrow((new tablecontent(et2)).addobject(d));
                                }

                            }
                            continue;
                        }
                        // One row per presentation, each holding discours, orateur and
                        // presentation, in the order returned for the pair.
                        foreach (presentation p in com.bd.getlistepresentations(d, o))
                        {
                            tclst.addrow((new tablecontent(et2)).addobject(d).addobject(o).addobject(p));
                        }
                    }
                }
            }

            // Entries are initialised only after all rows exist, and donneespretes is raised last.
            foreach (tablecontent t in tclst)
            {
                t.tableentry.init();
            }
            donneespretes = true;
        }
        protected async override Task OnInitializedAsync()
        {
            // Labels for the sort choices; indexes 0 and 1 match the cases in selectionchanged.
            redirectoptions = new List<string>();
            redirectoptions.Add("numero de discours");
            redirectoptions.Add("dernière date de présentation");

            radiochoice = 0;

            // Goes through the setter, but false equals the default, so changementdemande is not
            // called.
            donnesuniquement = false;
            // Initial order by numero, matching radiochoice 0.
            com.bd.discourstable.Sort(delegate (discours? d1, discours? d2)
            { return d1.numero != d2.numero ? d1.numero >= d2.numero ? 1 : -1 : 0; }
            );
            discoursavoir = com.bd.discourstable;



            // No rows are built until afficherresultats is called.
            monetat = etatform.preparerdemande;
        }

    }
}
