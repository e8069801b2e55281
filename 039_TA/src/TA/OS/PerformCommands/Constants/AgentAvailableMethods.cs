/*
 * Lists the command names the agent handler accepts; AgentCommandHandler rejects any other name
 * before it looks up a processor.
 */
using System.Collections.Generic;
using Processor.Interfaces.DTO;
using Processor.Interfaces.DTO.Const;

namespace TA.OS.PerformCommands.Constants
{
    public class AgentAvailableMethods
    {
        /// <summary>
        /// Expression-bodied, so every access builds a fresh list; the Contains check on it
        /// compares names exactly and case-sensitively.
        /// </summary>
        public static List<string> MethodsNames => new(11)
        {
            MethodNames.SignXades,
            MethodNames.SignXml,
            MethodNames.SignSoap,
            MethodNames.SignData,
            
            MethodNames.MrSign,
            MethodNames.MrSignByHash,
            MethodNames.MrSignAttach,
            MethodNames.SignAttach,
            
            MethodNames.MrDecrypt,
            
            MethodNames.DecryptSoapMy,
            MethodNames.DecryptSoap,
            MethodNames.EncryptSoap
        };
    }
}
