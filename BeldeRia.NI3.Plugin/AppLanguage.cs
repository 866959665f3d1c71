/*
 * Lists the interface languages, which settings store by their numeric value.
 */
namespace BeldeRia.NI3.Plugin
{
    public enum AppLanguage
    {
        French = 1,
        English = 2
    }
}
