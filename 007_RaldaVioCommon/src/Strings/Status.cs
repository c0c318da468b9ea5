/*
 * Status texts shown in the log; the texts are not in the project, so each returns its own name.
 */
namespace RaldaVio.Common.Strings
{
    public static class Status
    {
        public static string assemblyWarning => nameof(assemblyWarning);
    }
}
