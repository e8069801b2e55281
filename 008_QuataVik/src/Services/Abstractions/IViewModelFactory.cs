/*
 * Creates view-model instances of any reference type on request.
 */
namespace QuataVik.Services.Abstractions;

public interface IViewModelFactory
{
    T Create<T>() where T : class;
}
