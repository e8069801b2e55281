/*
 * Holds an install date and a path, both kept as plain strings.
 */
namespace TA.SW.Services.Models.Adobe;

class Installer
{
    public string InstallDate { get; set; }
    public string Path { get; set; }
}
