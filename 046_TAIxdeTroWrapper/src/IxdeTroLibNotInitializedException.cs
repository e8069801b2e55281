/*
 * Thrown on any use of the library when it failed to load, with a fixed user-facing message.
 */
using System;

namespace TA.IxdeTro.Wrapper
{
    public class IxdeTroLibNotInitializedException : Exception
    {
        public IxdeTroLibNotInitializedException() :
            base("Чтобы программа могла работать с сертификатами, установите КриптоПро!")
        {
        }
    }
}
