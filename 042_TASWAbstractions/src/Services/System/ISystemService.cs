/*
 * A contract for OS operations: checking and setting file-extension associations, and rebooting
 * with a RebootEventType. It also searches certificates and schedules a start page after reboot
 * with extra string parameters.
 */
using System.Collections.Generic;
using TA.SW.Abstractions.Enums.System;
using TA.SW.Abstractions.Models.System;

namespace TA.SW.Abstractions.Services.System
{
    public interface ISystemService
    {
        bool IsFileExtensionAssociationExists(string extension);
        bool CanChangeFileAssociation();
        void SetFileExtensionAssociation(string extension, string softwareProgramId);
        void RebootMachineWithParams(RebootEventType eventType);
        IEnumerable<FpCertDataBaseExt> GetCerts(string searchString);
        void ScheduleSwStartAfterReboot(string startPage, RebootEventType eventType, IDictionary<string, string> additionalParams);
    }
}
