using TA.DB.Abstractions.Enums;
using TA.DB.Abstractions.Services;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Abstractions.Services.DB;
using TA.OS.AutoSign.Abstractions.Support;

namespace TA.OS.AutoSign.Services.DB;

/// <summary>Reads and marks the organisations' auto-sign settings in the agent's database.</summary>
public class AutoSignDbAdapter : IAutoSignDbAdapter
{
    private readonly IDbWorker _db;
    private readonly IDBDataConverter _converter;

    public AutoSignDbAdapter(IDbWorker db, IDBDataConverter converter)
    {
        _db = db;
        _converter = converter;
    }

    public List<OrgData> GetAllActiveOrg()
    {
        return _db.AutoSignSettingsRepository.LoadAllSettings().ToList()
            .Where(q => q.CanBeAutoSign())
            .Select(q => _converter.Convert(q, null))
            .ToList();
    }

    public void SetCertStatus(Guid orgId, CertStatus certStatus)
    {
        var settings = _db.AutoSignSettingsRepository.LoadSettingsByOrgId(orgId).First();
        settings.Cert.Status = certStatus;
        _db.Save();
    }

    public void SetOrgAuthFailed(Guid orgId)
    {
        _db.AutoSignSettingsRepository.LoadSettingsByOrgId(orgId).First().IsTokenExpired = true;
        _db.Save();
    }

    public void DisableAutoSignOrg(Guid orgId)
    {
        _db.AutoSignSettingsRepository.LoadSettingsByOrgId(orgId).First().IsEnabled = false;
        _db.Save();
    }
}
