/*
 * Reports the installed Rutoken driver version at
 * api/v{version}/system/software/driver/rutoken/version, an endpoint limited to Windows by the
 * platform filter. The version is read from the injected IDataCollector's software info and
 * returned in a RutokenInfo, or 204 is returned when no version is present.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using TA.Api.Attributes.Filters;
using TA.Api.Abstractions.Models;
using TA.SW.Abstractions.Models.Software.Driver;
using Telbenix.SystemData.Abstractions;

namespace TA.SW.Controllers.Versions.v1.System.Software;

/// <summary>
/// Контроллер драйверов
/// </summary>
[ApiVersion("1.0")]
[Route("api/v{version:apiVersion}/system/software/[controller]")]
[ApiController]
[SwExceptionFilter]
public class DriverController : ControllerBase
{
    /// <summary>
    /// Holds the collector that the constructor receives under the name rutokenProvider.
    /// </summary>
    private readonly IDataCollector _dataCollector;

    /// <param name="rutokenProvider">Провайдер рутокен</param>
    public DriverController(IDataCollector rutokenProvider)
    {
        _dataCollector = rutokenProvider;
    }

    /// <summary>
    /// Получить версию драйвера рутокен
    /// </summary>
    /// <returns></returns>
    [MethodSupportOnOSPlatformActionFilter(Windows = true)]
    [HttpGet("rutoken/version")]
    [SwaggerOperation("Метод получения версии драйвера Рутокен")]
    [SwaggerResponse(StatusCodes.Status200OK, "Успех, получена версия драйвера Рутокен", typeof(RutokenInfo))]
    [SwaggerResponse(StatusCodes.Status204NoContent, "Данные не найдены")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "Неожиданная ошибка при работе метода", typeof(ErrorDescription))]
    public IActionResult GetRutokenVersion()
    {
        // With the null-conditional chain, a missing software info, drivers or RuToken entry
        // yields null instead of throwing.
        string version = _dataCollector.GetSoftwareInfo?.Drivers?.RuToken?.Version;

        // A null version and an empty string are treated the same way, as "not found".
        if (string.IsNullOrEmpty(version))
        {
            return NoContent();
        }

        return Ok(new RutokenInfo{RutokenDriverVersion = version});
    }
}
