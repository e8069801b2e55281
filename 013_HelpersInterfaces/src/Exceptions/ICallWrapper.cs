/*
 * Declares one generic method that takes a delegate and returns a T.
 */
using System;

namespace Helpers.Interfaces.Exceptions
{
    public interface ICallWrapper
    {
        T WrapCall<T>(Func<T> getVal);
    }
}
