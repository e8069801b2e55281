/*
 * Reports the installed Adobe programs and installs Adobe Reader asynchronously from a setup
 * description.
 */
using System.Threading.Tasks;
using TA.SW.Abstractions.Models.Software.Adobe;

namespace TA.SW.Abstractions.Services.Software.Adobe
{
    public interface IAdobeService
    {
        AdobeProgramsInfo GetAdobeProgramsInfo();
        Task InstallAdobeReader(AdobeProgramSetupDescription setupDescription);
    }
}
