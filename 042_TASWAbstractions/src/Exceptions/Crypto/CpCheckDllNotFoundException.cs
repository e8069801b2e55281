/*
 * The message is fixed Russian text about a missing serial-check .dll, with dllPath appended at
 * the end.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.Crypto
{
    public class CpCheckDllNotFoundException : Exception
    {
        public CpCheckDllNotFoundException(string dllPath) : base($"Не удалось обнаружить указанную .dll для проверки серийного номера Крипто Про! {dllPath}") { }
    }
}
