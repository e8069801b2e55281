/*
 * Fills a device process record's executable path list and data folder list through the ExFunc
 * adapter. Each list starts empty, is passed by ref to the adapter, and is then assigned to the
 * record.
 */
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyDeviceExecutionPreparationService : ILegacyDeviceExecutionPreparationService
{
    private readonly ILegacyExFuncAdapter _adapter;

    public LegacyDeviceExecutionPreparationService(ILegacyExFuncAdapter adapter)
    {
        _adapter = adapter;
    }

    public void Prepare(ExFunc exFunc, ref DeviceProcessInfo deviceProcessInfo)
    {
        var list = new List<string>();
        var dataFolderList = new List<string>();

        // The adapter's bool results are ignored. Whatever list the adapter leaves, possibly empty
        // or a replacement instance, is assigned to the record.
        _adapter.GetProcessExeList(exFunc, ref deviceProcessInfo, ref list);
        deviceProcessInfo.ExePathList = list;

        _adapter.GetDataPathList(exFunc, ref deviceProcessInfo, ref dataFolderList);
        deviceProcessInfo.DataFolderList = dataFolderList;
    }
}
