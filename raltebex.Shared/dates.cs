using System.Globalization;

namespace raltebex.Shared
{
    // les dates stockées en texte yyyyMMdd
    public static class ansidate
    {
        public static DateTime todatetime(string ansi)
        {
            return DateTime.ParseExact(ansi, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public static string fromdatetime(DateTime dt)
        {
            return dt.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }

    public static class jourssemaine
    {
        static readonly string[] jours = { "dimanche", "lundi", "mardi", "mercredi", "jeudi", "vendredi", "samedi" };

        // 0 dimanche à 6 samedi
        public static string jour(int i) { return jours[i]; }
        public static string jour(DayOfWeek d) { return jours[(int)d]; }
    }

    public static class extensionsdate
    {
        // le lundi de la semaine à minuit, les semaines allant du lundi au dimanche
        public static DateTime lundidelasemaine(this DateTime dt)
        {
            int ecart = ((int)dt.DayOfWeek + 6) % 7;
            return dt.Date.AddDays(-ecart);
        }
    }
}
