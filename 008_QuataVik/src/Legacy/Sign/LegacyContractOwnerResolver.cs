using System;

namespace QuataVik.Legacy.Sign
{
    /// <summary>
    /// Resolves the contract-owner ids needed by the shared batch/request path so
    /// legacy batch state does not keep this nullable extraction logic inline.
    /// </summary>
    internal sealed class LegacyContractOwnerResolver(Services.Logging.FastLog logger)
    {
        private readonly Services.Logging.FastLog _logger = logger;

        /// <summary>
        /// Both ids must be present; otherwise the out values stay Guid.Empty and the missing owner
        /// is logged against the request.
        /// </summary>
        internal bool TryResolve(SignProcessInfo signProcInfo, SignatureRequest signRequestItem, out Guid idMasterAdmin, out Guid idMasterOwner)
        {
            idMasterAdmin = Guid.Empty;
            idMasterOwner = Guid.Empty;

            if (!signProcInfo.IdMasterAdmin.HasValue || !signProcInfo.IdMasterOwner.HasValue)
            {
                _logger.Fatal("stage=sign_process_request code=CONTRACT_OWNER_MISSING requestId={RequestId}", signRequestItem.IdRequest);
                return false;
            }

            idMasterAdmin = signProcInfo.IdMasterAdmin.Value;
            idMasterOwner = signProcInfo.IdMasterOwner.Value;
            return true;
        }
    }
}
