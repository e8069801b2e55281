/*
 * Edit form for an investment revaluation worksheet, with all behaviour inherited from
 * NakedVueForm.
 */
using FastMember;
using Manager.Model;
using ProtoBuf;
using Model = Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.Investments.InvestmentRevaluationWorksheet;

[ProtoContract]
internal sealed class InvestmentRevaluationWorksheetForm : NakedVueForm<Model.InvestmentRevaluationWorksheet>
{
}
