/*
 * Keeps one process-wide nullable URL string, null until assigned.
 */
namespace LandeRix
{
    static class WebSetup
    {
        public static string? Url { get; set; }
    }
}
