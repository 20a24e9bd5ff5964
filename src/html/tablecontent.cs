namespace raltebex.Client.html
{
    /// <summary>
    /// Un noeud de l'arbre des lignes d'un tableau html (orateur, discours, présentation...).
    /// lignes reçoit, dans l'ordre de la liste, les lignes placées sous ce noeud.
    /// </summary>
    public class entree
    {
        public Type type { get; set; }
        public List<tablecontent> lignes { get; } = new List<tablecontent>();

        public entree(Type type) { this.type = type; }
    }

    public class entreetable : entree
    {
        public entreetable? parent { get; }
        private bool initialisee;

        public entreetable(entreetable? parent, Type type) : base(type)
        {
            this.parent = parent;
        }

        // à appeler quand toutes les lignes existent : les lignes de l'entrée passent à ses
        // ancêtres ; une entrée partagée par plusieurs lignes ne le fait qu'une fois
        public void init()
        {
            if (initialisee) return;
            initialisee = true;
            for (entreetable? p = parent; p != null; p = p.parent)
            {
                p.lignes.AddRange(lignes);
            }
        }

        // l'entrée elle-même ou son ancêtre du type de l'objet
        internal entreetable noeud(object? o)
        {
            for (entreetable? e = this; e != null; e = e.parent)
            {
                if (o != null && e.type == o.GetType()) return e;
            }
            return this;
        }

        // vrai quand la première ligne de l'entrée est la première du noeud de l'objet
        public bool isnew(object o)
        {
            return lignes.Count > 0 && noeud(o).lignes[0] == lignes[0];
        }
    }

    // une ligne : son entrée et les objets qu'elle affiche
    public class tablecontent
    {
        private readonly List<object> objets = new List<object>();

        public tablecontent(entreetable tableentry)
        {
            this.tableentry = tableentry;
            tableentry.lignes.Add(this);
        }

        public entreetable tableentry { get; }

        public tablecontent addobject(object o)
        {
            objets.Add(o);
            return this;
        }

        // l'objet de ce type exactement, ou null
        public object? getobjectoftype(Type t)
        {
            return objets.Find(o => o.GetType() == t);
        }

        // vrai sur la première ligne du noeud de l'objet
        public bool isnew(object o)
        {
            return tableentry.noeud(o).lignes[0] == this;
        }

        // le nombre de lignes sous le noeud de l'objet
        public int Rowspan(object o)
        {
            return tableentry.noeud(o).lignes.Count;
        }
    }

    public class tablecontentlist : List<tablecontent>
    {
        public void addrow(tablecontent tc) { Add(tc); }
    }
}
