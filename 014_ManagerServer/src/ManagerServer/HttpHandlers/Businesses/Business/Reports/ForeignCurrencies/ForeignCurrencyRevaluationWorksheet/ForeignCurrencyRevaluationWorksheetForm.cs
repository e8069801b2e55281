/*
 * Edit form for a foreign currency revaluation worksheet; all behaviour comes from NakedVueForm
 * over that model type.
 */
using FastMember;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ProtoBuf;
using Model = Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet;

[ProtoContract]
internal sealed class ForeignCurrencyRevaluationWorksheetForm : NakedVueForm<Model.ForeignCurrencyRevaluationWorksheet>
{
}
