/*
 * Registers currency revaluations as a protobuf-serializable form that takes its transaction date
 * from the revaluation's Date and allows an attached image.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.CurrencyRevaluations
{
    [ProtoContract]
    sealed class CurrencyRevaluationForm : NakedVueForm<CurrencyRevaluation>
    {
        protected override System.DateTime? GetTransactionDate(CurrencyRevaluation o) => o.Date;

        protected override bool CanHaveImage()
        {
            return true;
        }

    }

}
