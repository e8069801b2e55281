/*
 * Exposes HTTP endpoints under api/v{version}/system/software/cryptoprovider to query, install,
 * update, clean, activate, license and uninstall a crypto provider, and to read or change token
 * library state. Each action passes the request to ICryptoService, or to ITokenDriverService for
 * the full library check, and turns the return value into a status code. The controller keeps no
 * state of its own beyond the three injected services. Install and activate first read the
 * installed version info and use it as a gate: install stops when something is found, and activate
 * stops when nothing is found. Install and update share CheckInstallationResult to turn the
 * installation enum into a response.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;
using TA.Api.Attributes.Filters;
using TA.Services.Interfaces.TokenOperations;
using TA.SW.Abstractions.Enums.Crypto;
using TA.SW.Abstractions.Models.Software.Crypto;
using TA.SW.Abstractions.Services.Software.Crypto;

namespace TA.SW.Controllers.Versions.v1.System.Software;

/// <summary>
///     Контроллер CryptoProvider
/// </summary>
[ApiVersion("1.0")]
[Route("api/v{version:apiVersion}/system/software/[controller]")]
[ApiController]
[SwExceptionFilter]
public class CryptoProviderController : ControllerBase
{
    /// <summary>
    /// Injected services kept for the life of the controller instance. Only CheckLibStatus uses the
    /// token driver service; every other action goes through the crypto service.
    /// </summary>
    private readonly ILogger<CryptoProviderController> _logger;
    private readonly ICryptoService _cryptoService;
    private readonly ITokenDriverService _tokenDriverService;

    /// <summary>
    ///     Конструктор
    /// </summary>
    /// <param name="logger">Сервис для работы с логами</param>
    /// <param name="cryptoService">Сервис для работы с криптопровайдером</param>
    /// <param name="tokenDriverService">Сервис для проверки драйверов токенов</param>
    public CryptoProviderController(ILogger<CryptoProviderController> logger, ICryptoService cryptoService,
        ITokenDriverService tokenDriverService)
    {
        _logger = logger;
        _cryptoService = cryptoService;
        _tokenDriverService = tokenDriverService;
    }

    /// <summary>
    ///     Получить версию криптопровайдера
    /// </summary>
    /// <returns></returns>
    [HttpGet("version")]
    public IActionResult GetInstalledCryptoProviderVersion()
    {
        // The service value is handed to Ok without a null check, unlike the "info" action below,
        // which maps null to 404.
        return Ok(_cryptoService.GetInstalledCryptoProviderVersionInfo());
    }

    /// <summary>
    ///     Получить информацию о криптопровайдере
    /// </summary>
    /// <returns></returns>
    [HttpGet("info")]
    public IActionResult GetInstalledCryptoProviderInfo()
    {
        var data = _cryptoService.GetInstalledCryptoProviderInfo();

        // A null from the service means no provider information is available and becomes 404. Any
        // other value is returned as the 200 body.
        return data is null ? NotFound() : Ok(data);
    }

    /// <summary>
    ///     Установить крипто провайдер
    /// </summary>
    /// <param name="setupDescription"></param>
    /// <returns></returns>
    [HttpPost("install")]
    public async Task<IActionResult> InstallationCryptoProvider(
        [FromBody] CryptoProviderSetupDescription setupDescription)
    {
        // This is a pre-check: any non-null version info means a provider is already present.
        // Installing over it is refused with 409, and the found info is sent as the body so the
        // caller can see what is installed.
        var findedInfo = _cryptoService.GetInstalledCryptoProviderVersionInfo();
        if (findedInfo != null)
        {
            _logger.LogWarning("Нашли информацию о крипто провайдере. Установка произведена не будет! [{Info}] ",
                findedInfo);
            return StatusCode((int)HttpStatusCode.Conflict, findedInfo);
        }

        // Reached only when no version info was found. The awaited enum result is turned into a
        // status code by CheckInstallationResult.
        var installationItem = await _cryptoService.InstallCryptoProvider(setupDescription);
        return CheckInstallationResult(installationItem);
    }

    /// <summary>
    ///     Обновить крипто провайдер
    /// </summary>
    /// <param name="updateDescription"></param>
    /// <returns></returns>
    [MethodSupportOnOSPlatformActionFilter(Windows = true)]
    [HttpPost("update")]
    public async Task<IActionResult> UpdateCryptoProvider([FromBody] CryptoProUpdateDescription updateDescription)
    {
        // Для обновления отдельного метода быть не должно.
        var installationItem = await _cryptoService.InstallCryptoProvider(
            new CryptoProviderSetupDescription
            {
                CryptoProviderType = updateDescription.CryptoProviderType,
                SetupUrl = updateDescription.SetupUrl,
                SilentInstall = updateDescription.SilentInstall,
                License = new License { LicenseKey = updateDescription.LicenseKey }
            });
        // Update reuses the install path without the "already installed" pre-check that the
        // install action applies. Type, setup URL and silent flag are copied field by field, and
        // the flat LicenseKey is wrapped into a License object. The result is therefore handled
        // exactly like an install: Success gives 200, NotSupported gives 422, and anything else
        // throws.
        return CheckInstallationResult(installationItem);
    }

    /// <summary>
    ///     Очистить указанный криптопровайдер
    /// </summary>
    /// <returns></returns>
    [MethodSupportOnOSPlatformActionFilter(Windows = true)]
    [HttpPost("clean")]
    public async Task<IActionResult> CleanCryptoProvider([FromBody] CryptoProCleaningDescription cleaningDescription)
    {
        // The cleaning task returns no value to inspect, so 200 is sent as soon as the awaited
        // call completes without throwing.
        await _cryptoService.CleanCryptoProvider(cleaningDescription);
        return Ok();
    }

    /// <summary>
    ///     Активировать крипто провайдер
    /// </summary>
    /// <param name="activateInfo"></param>
    /// <returns></returns>
    [HttpPost("activateCSP")]
    public IActionResult ActivateCryptoProvider([FromBody] CryptoProviderActivateInfo activateInfo)
    {
        // Activation requires an installed provider. When no version info exists, the response is
        // 409 with a null body, because findedInfo is null on this branch.
        var findedInfo = _cryptoService.GetInstalledCryptoProviderVersionInfo();
        if (findedInfo == null)
        {
            _logger.LogWarning("Не найден крипто провайдер! Активировать крипто про не сможем!");
            return StatusCode((int)HttpStatusCode.Conflict, findedInfo);
        }

        // The result is handled as a three-state value. Null gives 500, false gives 403, and any
        // other value (true) falls through to 200 with no body.
        var result = _cryptoService.ActivateCryptoProvider(activateInfo);
        if (result == null)
        {
            _logger.LogWarning("Не смогли активировать кп, вернем статус код 500");
            return StatusCode(500);
        }

        if (result == false)
        {
            _logger.LogWarning("Не смогли активировать кп, вернем статус код 403");
            return StatusCode(403);
        }

        return Ok();
    }

    /// <summary>
    ///     Метод получения текущего серийника Криптопро
    /// </summary>
    /// <returns></returns>
    [HttpGet("license")]
    [SwaggerOperation("Метод позволяющий получить текущую лицензию Крипто Про")]
    [SwaggerResponse(StatusCodes.Status200OK, "Серийный номер успешно получен",
        typeof(FindedLicenseInfo))]
    [SwaggerResponse(StatusCodes.Status403Forbidden, "Не удалось получить информацию о лицензии!",
        typeof(TA.Api.Abstractions.Models.ErrorDescription))]
    [SwaggerResponse(StatusCodes.Status409Conflict, "Не найдена информация о крипто провайдере!",
        typeof(TA.Api.Abstractions.Models.ErrorDescription))]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "Неожиданная ошибка при работе метода",
        typeof(TA.Api.Abstractions.Models.ErrorDescription))]
    public IActionResult GetCurrentLicense()
    {
        // A null or empty serial gives 204 No Content. Any other serial is wrapped in
        // FindedLicenseInfo and returned with 200.
        var serial = _cryptoService.GetCurrentSerial();

        // 409 должен возвращаться уже в слое выше
        if (string.IsNullOrEmpty(serial)) return NoContent();

        return Ok(new FindedLicenseInfo
        {
            Serial = serial
        });
    }

    /// <summary>
    ///     Метод проверки серийного номера Криптопро
    /// </summary>
    [HttpGet("checkSerial")]
    [MethodSupportOnOSPlatformActionFilterAttribute(Windows = true)]
    [SwaggerOperation("Метод позволяющий проверить серийный ключ Крипто Про")]
    [SwaggerResponse(StatusCodes.Status200OK, "Серийный номер валиден")]
    [SwaggerResponse(StatusCodes.Status400BadRequest, "Не передан аргумент")]
    [SwaggerResponse(StatusCodes.Status409Conflict, "Серийный номер не валиден")]
    [SwaggerResponse(StatusCodes.Status410Gone, "Не найден dll файл")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "Внутренняя ошибка сервера")]
    public async Task<IActionResult> CheckSerial(
        [Microsoft.AspNetCore.Mvc.FromQuery(Name = "serialNumber")]
        [global::System.ComponentModel.DataAnnotations.Required]
        [SwaggerParameter("Серийный номер")]
        string serialNumber,
        [Microsoft.AspNetCore.Mvc.FromQuery(Name = "dllLink")]
        [global::System.ComponentModel.DataAnnotations.Required]
        [SwaggerParameter("Ссылка на dll для проверки")]
        string dllLink)
    {
        // Both query parameters carry [Required]. Under [ApiController], a missing value is
        // rejected with 400 before this line runs. A false result from the service gives 409, and
        // true gives 200 with no body.
        var result = await _cryptoService.CheckSerial(serialNumber, dllLink);
        if (!result) return Conflict();

        return Ok();
    }

    /// <summary>
    ///     Метод для получения уровня лицензии Криптопро
    /// </summary>
    [HttpGet("LicenseErrorLevel")]
    [SwaggerOperation("Метод позволяющий получить текущий уровень лицензии Крипто Про")]
    [SwaggerResponse(StatusCodes.Status200OK, "Полученный уровень лицензии",
        typeof(LicenseLevelInfo))]
    [SwaggerResponse(StatusCodes.Status403Forbidden, "Ошибка доступа к параметрам в реестре")]
    [SwaggerResponse(StatusCodes.Status409Conflict, "Криптопровайдер КриптоПро не найден")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "Внутренняя ошибка сервера")]

    public IActionResult GetLicenseErrorLevel()
    {
        // The level returned by the service is sent back unchanged with 200; null is not mapped to
        // a separate status here.
        var result = _cryptoService.GetLicenseErrorLevel();

        return Ok(result);
    }

    /// <summary>
    ///     Метод установки уровня лицензии Криптопро
    /// </summary>
    [HttpPut("LicenseErrorLevel")]
    [SwaggerOperation("Метод позволяющий установить текущий уровень лицензии Крипто Про")]
    [SwaggerResponse(StatusCodes.Status201Created, "Успех")]
    [SwaggerResponse(StatusCodes.Status400BadRequest, "Не корректная модель запроса")]
    [SwaggerResponse(StatusCodes.Status403Forbidden, "Ошибка доступа к параметрам для установки")]
    [SwaggerResponse(StatusCodes.Status409Conflict, "Криптопровайдер КриптоПро не найден")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "Внутренняя ошибка сервера")]
    public IActionResult SetLicenseErrorLevel(
        [FromBody]
        [global::System.ComponentModel.DataAnnotations.Required]
        [SwaggerParameter("Уровень лицензии")]
        LicenseLevelInfo licenseLevelInfo)
    {
        // The service call returns nothing that is checked. If it returns without throwing, the
        // action always answers 201 Created, with no body and no location.
        _cryptoService.SetLicenseErrorLevel(licenseLevelInfo);

        return new StatusCodeResult(StatusCodes.Status201Created);
    }

    /// <summary>
    ///     Удаление крипто провайдера криптопро)
    /// </summary>
    /// <param name="cryptoProviderDelete">Запрос</param>
    [HttpDelete]
    [MethodSupportOnOSPlatformActionFilter(Windows = true)]
    public IActionResult UninstallCryptoProvider([FromBody(EmptyBodyBehavior = EmptyBodyBehavior.Disallow)]
        CryptoProviderDelete cryptoProviderDelete)
    {
        // The action is bound to the controller's base route because HttpDelete has no template.
        // EmptyBodyBehavior.Disallow makes model binding reject a request with no body. A null
        // result from the service means success and gives 200; any non-null value is treated as an
        // error payload and returned with 500.
        var result = _cryptoService.UnInstallCryptoProvider(cryptoProviderDelete);
        return result is null ? Ok() : StatusCode(500, result);
    }

    /// <summary>
    /// Метод получения текущего состояния либ
    /// </summary>
    /// <param name="cryptoProvider"></param>
    [MethodSupportOnOSPlatformActionFilter(Windows = true)]
    [HttpGet("{cryptoProvider}/")]
    [SwaggerOperation("Метод получения текущего состояния либ")]
    [SwaggerResponse(StatusCodes.Status200OK, "Найден текущий драйвер")]
    [SwaggerResponse(StatusCodes.Status204NoContent, "Ничего не найдено")]
    [SwaggerResponse(StatusCodes.Status409Conflict, "Криптопровайдер КриптоПро не найден")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "Внутренняя ошибка сервера")]
    public IActionResult GetLibStatus(
        [Microsoft.AspNetCore.Mvc.FromRoute]
        [global::System.ComponentModel.DataAnnotations.Required]
        Domain.Enums.Crypto.CryptoProviderType cryptoProvider,
        [Microsoft.AspNetCore.Mvc.FromQuery]
        [global::System.ComponentModel.DataAnnotations.Required]
        IxdeTro.Interface.Base.TokenType tokenLib
    )
    {
        // The GET and PATCH actions share the route template "{cryptoProvider}/" and are told
        // apart only by HTTP verb; tokenLib comes from the query string. A null result or an empty
        // sequence both give 204, and any non-empty result gives 200.
        var result = _cryptoService.GetLibStatus(cryptoProvider, tokenLib);

        return result is null || !result.Any() ? NoContent() : Ok(result);
    }

    /// <summary>
    /// Метод установки нового состояния
    /// </summary>
    /// <param name="cryptoProvider"></param>
    /// <param name="tokenLib"></param>
    /// <param name="statusParams"></param>
    /// <returns></returns>
    [MethodSupportOnOSPlatformActionFilter(Windows = true)]
    [HttpPatch("{cryptoProvider}/")]
    [SwaggerOperation("Метод установки нового состояния либ")]
    [SwaggerResponse(StatusCodes.Status200OK, "Удалось установить текущее значение")]
    [SwaggerResponse(StatusCodes.Status400BadRequest, "Путь на диске не найден либо ошибка в данных")]
    [SwaggerResponse(StatusCodes.Status403Forbidden, "Нет доступа к параметрам")]
    [SwaggerResponse(StatusCodes.Status409Conflict, "Криптопровайдер КриптоПро не найден")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "Внутренняя ошибка сервера")]
    public IActionResult SetLibStatus(
        [Microsoft.AspNetCore.Mvc.FromRoute]
        [global::System.ComponentModel.DataAnnotations.Required]
        Domain.Enums.Crypto.CryptoProviderType cryptoProvider,
        [Microsoft.AspNetCore.Mvc.FromQuery]
        [global::System.ComponentModel.DataAnnotations.Required]
        IxdeTro.Interface.Base.TokenType tokenLib,
        [Microsoft.AspNetCore.Mvc.FromBody]
        [global::System.ComponentModel.DataAnnotations.Required]
        global::System.Collections.Generic.Dictionary<string, string> statusParams
    )
    {
        // The service result is returned with 200 whatever its value, so failures can only reach
        // the caller through exceptions.
        var result = _cryptoService.SetLibStatus(cryptoProvider, tokenLib, statusParams);
        return Ok(result);
    }

    /// <summary>
    /// Метод полной проверки состояния библиотек для указанного провайдера
    /// </summary>
    /// <param name="cryptoProvider"></param>
    /// <returns></returns>
    [HttpGet("{cryptoProvider}/tokenLib/checkLibStatus")]
    [MethodSupportOnOSPlatformActionFilter(Windows = true)]
    [SwaggerOperation("Метод полной проверки состояния библиотек для указанного провайдера")]
    [SwaggerResponse(StatusCodes.Status200OK,
        "Статус проверки указанного провайдера на валидность токенов в настройках криптопровайдера",
        typeof(TokenDriverValidationResult))]
    [SwaggerResponse(StatusCodes.Status409Conflict, "Криптопровайдер КриптоПро не найден")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "Внутренняя ошибка сервера")]
    public IActionResult CheckLibStatus(
        [Microsoft.AspNetCore.Mvc.FromRoute]
        [global::System.ComponentModel.DataAnnotations.Required]
        Domain.Enums.Crypto.CryptoProviderType cryptoProvider
    )
    {
        // This is the only action that uses the token driver service. Its validation outcome is
        // wrapped as IsValid in a TokenDriverValidationResult and always sent with 200.
        return Ok(new TokenDriverValidationResult
        {
            IsValid = _tokenDriverService.ValidateTokenDriver(cryptoProvider)
        });
    }

    /// <summary>
    /// Shared by the install and update actions.
    /// </summary>
    private IActionResult CheckInstallationResult(CryptoProviderInstallationResult installationResult)
    {
        // Success gives 200 and NotSupported gives 422. Any other enum value, including values
        // added to the enum later, throws a generic Exception, so the response is left to the
        // class-level SwExceptionFilter and the rest of the pipeline.
        return installationResult switch
        {
            CryptoProviderInstallationResult.Success => Ok(),
            CryptoProviderInstallationResult.NotSupported => StatusCode(StatusCodes.Status422UnprocessableEntity),
            _ => throw new Exception("Ошибка при установке криптопровайдера")
        };
    }
}
