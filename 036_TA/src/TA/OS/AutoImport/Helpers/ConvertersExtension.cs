using TA.DB.Abstractions.Models;
using TA.OS.AutoImport.Abstractions.Models.DB;
using AuthDataToOrg = TA.OS.AutoImport.Abstractions.Models.DB.AuthDataToOrg;

namespace TA.OS.AutoImport.Helpers
{
  using System.Net.Http;
  using AuthorizationService.Abstractions.Dto;


  /// <summary>
  /// Расширения для преобразования данных.
  /// </summary>
  public static class ConvertersExtension
  {
    /// <summary>
    /// Метод преобразования данных об аутентификации из БД.
    /// </summary>
    /// <param name="obj">Информация из БД.</param>
    /// <returns>Данные об аутентификации.</returns>
    public static AuthDataToOrg ConvertToAuthDataToOrg(this OrgAuthInfo obj)
    {
      return new AuthDataToOrg()
      {
        IsExpired = obj.IsExpired,
        AccessToken = obj.AccessToken,
        RefreshTokenExpTime = obj.RefreshTokenExpTime,
        RefreshToken = obj.RefreshToken,
        AccessTokenExpTime = obj.AccessTokenExpTime
      };
    }


    /// <summary>
    /// Метод преобразования данных об аутентификации с сервера аунтентификации.
    /// </summary>
    /// <param name="serverInfo">Информация с сервера.</param>
    /// <returns>Данные об аутентификации.</returns>
    public static AuthDataToOrg ConvertToAuthDataToOrg(this TokenOperationResponse serverInfo)
    {
      // Tokens just issued by the server are marked not expired; the expiry fields carry the
      // server's ExpiresIn values unchanged.
      return new AuthDataToOrg()
      {
        AccessTokenExpTime = serverInfo.ExpiresIn,
        AccessToken = serverInfo.AccessToken,
        RefreshToken = serverInfo.RefreshToken,
        RefreshTokenExpTime = serverInfo.RefreshExpiresIn,
        IsExpired = false
      };
    }
  }
}
