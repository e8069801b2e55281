/*
 * Immutable snapshot of a Windows service: either absent, or present with its run-as account and
 * status. Instances are built only through the two factory methods.
 */
using System;
using System.ServiceProcess;

namespace Processor.Processors.Support.CheckDoclinerService.InternalModels;

internal class DcServiceInfo
{
    private DcServiceInfo(bool isExist)
    {
        IsExist = isExist;
    }
    private DcServiceInfo(bool isExist,string userName, ServiceControllerStatus status)
        :this(isExist)
    {
        UserName = userName;
        Status = status;
    }

    public bool IsExist { get; }
    public string UserName { get; }
    /// <summary>
    /// Null when the service is absent.
    /// </summary>
    public ServiceControllerStatus? Status { get; }

    /// <summary>
    /// Both queries throw ArgumentException when the service is absent, so callers must check
    /// IsExist first.
    /// </summary>
    public  bool IsUserLocalSystem()
    {
        CheckServiceExist();
        return string.Equals(UserName, "LocalSystem", StringComparison.InvariantCultureIgnoreCase);
    }
    
    public  bool IsWork()
    {
        CheckServiceExist();
        // A service that is still starting counts as working.
        return Status == ServiceControllerStatus.Running || Status == ServiceControllerStatus.StartPending;
    }

    public static DcServiceInfo NotExist()
    {
        return new DcServiceInfo(false);
    }

    public static DcServiceInfo ExistWithUser(string userName, ServiceControllerStatus status)
    {
        return new DcServiceInfo(true, userName,status);
    }
    
    private void CheckServiceExist()
    {
        if(!IsExist)
            throw new ArgumentException("Сервиса нет!");
    }
}
