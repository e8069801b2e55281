/*
 * Maps a numeric startup mode to the handler registered for that ModeFlag and runs it. The result
 * is false when no handler matches, and otherwise the handler's Success flag. DelegateModeHandler
 * wraps a function so that a mode can be registered without writing its own handler class.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using System;
using System.Linq;

namespace QuataVik.Services.Startup
{
    internal sealed class CommandModeDispatcher : ICommandModeDispatcher
    {
        private readonly Dictionary<ModeFlag, ICommandModeHandler> _handlers;

        public CommandModeDispatcher(IEnumerable<ICommandModeHandler> handlers)
        {
            // ToDictionary throws if two handlers report the same Mode, so each mode can be
            // registered only once, and this is checked when the dispatcher is built.
            _handlers = handlers.ToDictionary(h => h.Mode);
        }

        public async Task<bool> DispatchAsync(ILegacyModeHost mainForm, int mode, CancellationToken token)
        {
            // The cast does not validate the value, so an int with no matching enum member simply
            // misses the lookup and yields false.
            var modeFlag = (ModeFlag)mode;
            if (!_handlers.TryGetValue(modeFlag, out var handler))
            {
                return false;
            }

            var result = await handler.HandleAsync(mainForm, token);
            return result.Success;
        }
    }

    internal sealed class DelegateModeHandler : ICommandModeHandler
    {
        private readonly Func<ILegacyModeHost, CancellationToken, Task<Services.Runtime.OperationResult>> _handler;

        internal DelegateModeHandler(ModeFlag mode, Func<ILegacyModeHost, CancellationToken, Task<Services.Runtime.OperationResult>> handler)
        {
            Mode = mode;
            _handler = handler;
        }

        public ModeFlag Mode { get; }

        public Task<Services.Runtime.OperationResult> HandleAsync(ILegacyModeHost mainForm, CancellationToken token)
        {
            return _handler(mainForm, token);
        }
    }
}
