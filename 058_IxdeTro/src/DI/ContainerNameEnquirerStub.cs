/*
 * Stands in for ICrossCryptoContainerNameEnquirer when the caller supplies none: every call to
 * EnquireContainerName throws an IxdeTroException and ignores the previous name.
 */
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Exceptions;

namespace IxdeTro.DI
{
    internal class ContainerNameEnquirerStub : ICrossCryptoContainerNameEnquirer
    {
        public string EnquireContainerName(string previousContainerName)
        {
            throw new
                IxdeTroException(ErrorCodes.LogListBuilder, "При создании объекта интерфейса IIxdeTro не был передан интерфейс ICrossCryptoContainerNameEnquirer", 0);
        }
    }
}
