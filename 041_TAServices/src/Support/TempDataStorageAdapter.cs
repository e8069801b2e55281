using System;
using TA.DB.Abstractions.Repositories;
using TA.Services.Interfaces.Support;

namespace TA.Services.Support;

/// <summary>
/// Key/value data in the agent's database; a value added for one-time access is deleted when read.
/// </summary>
public class TempDataStorageAdapter : ITempDataStorageAdapter
{
    private readonly ITempDataStorageRepository _repository;

    public TempDataStorageAdapter(ITempDataStorageRepository repository)
    {
        _repository = repository;
    }

    public bool TryGetValue(string key, out string? value)
    {
        var data = _repository.FirstOrDefaultByKey(key);
        value = data?.Value;
        if (data is { OneTimeAction: true })
        {
            DeleteKey(key);
        }

        return data != null;
    }

    public bool CheckKeyExist(string key)
    {
        return _repository.FirstOrDefaultByKey(key) != null;
    }

    public void DeleteKey(string key)
    {
        var data = _repository.FirstOrDefault(q => q.Key == key);
        if (data == null)
        {
            return;
        }

        _repository.Delete(data);
        _repository.Save();
    }

    public void AppendNewOneTimeAccessData(string key, string value)
    {
        _repository.Insert(new DB.Abstractions.Models.TempDataStorage
        {
            Key = key,
            Value = value,
            OneTimeAction = true,
            DateOfAdd = DateTime.Now
        });
        _repository.Save();
    }
}
