/*
 * Declares a disposable lock whose Lock call reports success as a bool.
 */
using System;

namespace Helpers.Interfaces.Business
{
    public interface IApplicationLocker : IDisposable
    {
        bool Lock();
        void UnLock();
    }
}
