using MasterHost.Abstractions.Exceptions;

namespace MasterHost.Abstractions.Endpoint
{
	public interface IEndpointProvider
	{
		/// <summary>
		///	Взять свободный endpoit
		/// </summary>
		/// <exception cref="AvailableEndpointNotFoundException"></exception>
		/// <returns></returns>
		EndpointInfo Take();

		/// <summary>
		/// Returns false rather than throwing, for example when the endpoint cannot be added.
		/// </summary>
		bool TryAdd(EndpointInfo endpointInfo);

		bool TryRemove(EndpointInfo endpointInfo);

		/// <summary>
		///	Возвращает все endpoint'ы
		/// </summary>
		/// <exception cref="AvailableEndpointNotFoundException"></exception>
		EndpointInfo[] GetAllEndpoints();
	}
}
