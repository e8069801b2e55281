using ZenbeTra.Models;

namespace ZenbeTra.Services.Survey;

public interface ISoftwareSurveyService
{
    bool IsBeta { get; }

    Cronos Cronos { get; }

    Task<bool> ExistsSurvey(CancellationTokenSource tokenSource = null);
}
