using Processor.Interfaces.DTO.BaseInfo;

namespace TA.IxdeTro.Integration.Model;

/// <summary>
/// Дополнительная информации о том как проверять сертификат
/// </summary>
public class AdditionalCertParams
{
    /// <summary>
    /// Необходимо проверять цепочку?
    /// </summary>
    public bool CheckChain { get; }

    /// <summary>
    /// Необходимо проверять CRL?
    /// </summary>
    public bool CheckCrl { get; }

    /// <summary>
    /// В каком хранилище будет осуществлен поиск сертификата
    /// </summary>
    public string NameOfStorage { get; }

    /// <summary>
    /// Необходимо проверять время действия?
    /// </summary>
    public bool CheckTimeValidity { get; }

    /// <summary>
    /// Учитывать только госты как алгоритм подписания
    /// </summary>
    public bool OnlyGost { get; }

    /// <summary>
    /// Создает класс c параметрами по умолчанию
    /// </summary>
    public AdditionalCertParams()
    {
        // These are the defaults: check the chain and validity period, skip CRL, search the "My"
        // store, and allow any algorithm.
        CheckChain = true;
        CheckCrl = false;
        NameOfStorage = "My";
        CheckTimeValidity = true;
        OnlyGost = false;
    }

    /// <summary>
    /// Создает класс, с настройкой одного из параметров
    /// </summary>
    /// <param name="nameOfStorage">В каком хранилище будет осуществлен поиск сертификата</param>
    public AdditionalCertParams(string nameOfStorage)
    {
        // OnlyGost is not set here, so it keeps the bool default of false.
        // This matches the parameterless constructor.
        CheckChain = true;
        CheckCrl = false;
        NameOfStorage = nameOfStorage;
        CheckTimeValidity = true;
    }

    /// <summary>
    /// Создает класс c определением всех параметров
    /// </summary>
    /// <param name="checkChain">Необходимо проверять цепочку?</param>
    /// <param name="checkCrl">Необходимо проверять CRL?</param>
    /// <param name="nameOfStorage">В каком хранилище будет осуществлен поиск сертификата</param>
    /// <param name="checkTimeValidity">Необходимо проверять время действия?</param>
    /// <param name="onlyGost">Учитывать только госты как алгоритм подписания</param>
    public AdditionalCertParams(
        bool checkChain,
        bool checkCrl,
        string nameOfStorage,
        bool checkTimeValidity,
        bool onlyGost = false)
    {
        CheckChain = checkChain;
        CheckCrl = checkCrl;
        NameOfStorage = nameOfStorage;
        CheckTimeValidity = checkTimeValidity;
        OnlyGost = onlyGost;
    }
    
    /// <summary>
    /// Создает класс c определением всех параметров
    /// </summary>
    /// <param name="minimalInputDto">Входной объект</param>
    /// <param name="onlyGost">Учитывать только госты как алгоритм подписания</param>
    public static AdditionalCertParams CreateDefaultInfoFromInputDto(MinimalInputUniversalObjectDto minimalInputDto, bool onlyGost = false)
    {
        // The store name comes from the input's StoreName, so a null there gives a null
        // NameOfStorage.
        return new AdditionalCertParams(minimalInputDto.CheckChain, minimalInputDto.CheckCrl, minimalInputDto.StoreName, minimalInputDto.CheckTimeValidity, onlyGost);
    }
}
