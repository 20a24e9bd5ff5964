/*
 * Returns the version of the assembly that holds this class, as dotted text.
 */
namespace raltebex.Shared
{
    public static class versioninfo
    {
        public static string version()
        {
            return typeof(versioninfo).Assembly.GetName().Version!.ToString();
        }
    }
}
