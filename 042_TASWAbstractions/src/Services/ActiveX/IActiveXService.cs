/*
 * Reads and writes two ActiveX settings as ActiveXValue; both getters return a nullable value, so
 * callers must handle null as a possible result.
 */
using TA.SW.Abstractions.Enums.ActiveX;

namespace TA.SW.Abstractions.Services.ActiveX
{
    public interface IActiveXService
    {
        public ActiveXValue? GetAllowBinaryAndScriptBehaviors();
        public void SetAllowBinaryAndScriptBehaviors(ActiveXValue activeXValue);
        public ActiveXValue? GetRunActiveXControlsAndPlugins();
        public void SetRunActiveXControlsAndPlugins(ActiveXValue activeXValue);
    }
}
