/*
 * Lets a client say it can take PIN input itself. When it does, the cross-crypto callback is
 * switched to client-side handling, if a callback is registered.
 */
using System;
using System.Threading.Tasks;

using Microsoft.Extensions.DependencyInjection;

using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.PinClient.ClientSidePinInputSupport;
using TA.IxdeTro.Abstractions;

namespace Processor.Processors.PinClient;

internal class ClientSidePinInputSupportHandler : ProcessHandlerBase<InputDto,OutputDto>
{
    private readonly IServiceProvider _provider;

    public override string[] Methods { get; } = 
    [
        MethodNames.ClientSidePinInputSupport
    ];

    public ClientSidePinInputSupportHandler(IServiceProvider provider)
    {
        _provider = provider;
    }

    /// <inheritdoc/>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        // GetService returns null when no callback is registered. The null-conditional call then
        // does nothing, and the reply is still "OK".
        var callback=_provider.GetService<ICrossCryptoCallback>();
        if (input.ClientPinInputSupported)
        {
            callback?.SwitchBehaviourToClientHandling();
            return  Task.FromResult(new OutputDto{TextResponse = "OK"});
        }
        // A false flag leaves the callback unchanged and only reports "Unsupported".
        return Task.FromResult(new OutputDto{TextResponse = "Unsupported"});
    }
}
