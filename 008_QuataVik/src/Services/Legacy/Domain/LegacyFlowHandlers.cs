/*
 * Bundles six flow handlers received in the constructor and exposes each through a get-only
 * property, so none can be replaced after construction. The arguments are stored without null
 * checks, so a null handler shows up only when its property is used.
 */
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy.Domain;

internal sealed class LegacyFlowHandlers
{
    public LegacyFlowHandlers(
        ILegacySignFlowHandler sign,
        ILegacyPrescriptionFlowHandler prescription,
        ILegacyEpoukazFlowHandler epoukaz,
        ILegacyPaymentFlowHandler payment,
        ILegacyPosFlowHandler pos,
        ILegacyCsszFlowHandler cssz)
    {
        Sign = sign;
        Prescription = prescription;
        Epoukaz = epoukaz;
        Payment = payment;
        Pos = pos;
        Cssz = cssz;
    }

    public ILegacySignFlowHandler Sign { get; }
    public ILegacyPrescriptionFlowHandler Prescription { get; }
    public ILegacyEpoukazFlowHandler Epoukaz { get; }
    public ILegacyPaymentFlowHandler Payment { get; }
    public ILegacyPosFlowHandler Pos { get; }
    public ILegacyCsszFlowHandler Cssz { get; }
}
