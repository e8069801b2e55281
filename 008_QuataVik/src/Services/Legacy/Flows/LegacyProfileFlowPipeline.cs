/*
 * Maps a status number to at most one of two async actions. The none value and unmatched statuses
 * give true.
 */
using System;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacyProfileFlowPipeline : ILegacyProfileFlowPipeline
{
    public async Task<bool> ExecuteAsync(
        int status,
        int noneValue,
        int signValue,
        int certificateInfoValue,
        Func<Task<bool>> signAction,
        Func<Task<bool>> certificateInfoAction)
    {
        if (status == noneValue)
        {
            return true;
        }

        if (status == signValue)
        {
            return await signAction();
        }

        // Example with 0, 1, 2: status 2 awaits certificateInfoAction, and status 5 returns true
        // without running anything.
        return status != certificateInfoValue || await certificateInfoAction();
    }
}
