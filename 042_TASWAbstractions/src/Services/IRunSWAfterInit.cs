/*
 * A single-method contract: a synchronous, parameterless Run with no return value.
 */
namespace TA.SW.Abstractions.Services
{
    public interface IRunSWAfterInit
    {
        void Run();
    }
}
