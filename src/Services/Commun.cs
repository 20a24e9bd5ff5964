/*
 * Holds the application's shared state: authentication data, the database object bd, the current
 * selections, page-return data and layout flags. Two events let components re-render when the nav
 * menu or the layout must change. Setting LoggedIn to a new value raises OnChangenavmenu, and the
 * notifier methods raise either event on demand. With no subscriber, nothing happens.
 */
using raltebex.Shared;

namespace raltebex.Client.Services
{
    //accrocher un événement. C'est le service partagé entre les divers éléments de l'appli. Il permet la selection de l'assemblée en cours
    public class Commun
    {
        public String? oauthquery { get; set; }
        public String? jeton { get; set; }
        public basedp? bd { get; set; }
        public assemblee? assembleeselection { get; set; }
        public orateur? orateurselection { get; set; }
        public discours? discoursselection { get; set; }
        public int idselectionassemblee { get; set; }
        public presentation? presentationselection { get; set; }
        public transaction? transactionselection { get; set; }

        public List<discours>? selecteddiscours { get; set; }
        public string? pageretour { get; set; }  //utilisé avec le transfert vers la page.
        public Object? infosretour { get; set; }

        public extra? extras { get; set; }
        public bool hidenavmenu { get; set; }
        public bool masquesidebar { get; set; }
        public event Action OnChangenavmenu;
        public event Action OnChangelayout;
        private bool _loggedIn = false;
        public bool LoggedIn
        {
            get
            {
                return _loggedIn;
            }

            set
            {
                // The event fires only on an actual change, so setting the same value twice
                // notifies once.
                if (_loggedIn != value)
                {
                    _loggedIn = value;
                    NotifyStateChangednavmenu();
                }
            }
        }
        private void NotifyStateChangednavmenu() { OnChangenavmenu?.Invoke(); }
        private void NotifyStateChangedlayout() { OnChangelayout?.Invoke(); }

        public void notifiernavemenu() { NotifyStateChangednavmenu(); }
        public void notifierlayout() { NotifyStateChangedlayout(); }
    }

}
