namespace TA.OS.AutoImport.Helpers
{
  using System;
  using System.Net;
  using Abstractions.Enums;
  using global::Helpers.Network;

  /// <summary>
  /// Расширения для кодов статуса HTTP.
  /// </summary>
  public static class HttpStatusCodeExtensions
  {
    /// <summary>
    /// Метод возвращает последствия статуса ответа.
    /// </summary>
    /// <param name="httpStatusCode">Статус ответа сервера.</param>
    /// <returns>Последствия статуса ответа.</returns>
    /// <exception cref="ArgumentException">Не обнаружен необходимый статус ответа.</exception>
    public static ResponseStatus ToResponseStatus(this HttpStatusCode httpStatusCode)
    {
      // Auth errors are tested first, so a code counted both as an auth error and as a client
      // error maps to AuthError.
      if (httpStatusCode.IsAuthError())
      {
        return ResponseStatus.AuthError;
      }

      if (httpStatusCode.IsGoodHttpCode())
      {
        return ResponseStatus.OK;
      }

      if (httpStatusCode.IsClientError())
      {
        return ResponseStatus.BadRequest;
      }

      // Anything outside these four groups, such as informational or redirect codes unless the
      // helpers cover them, throws ArgumentException.
      if (httpStatusCode.IsServerError())
      {
        return ResponseStatus.ServerError;
      }

      throw new ArgumentException($"Получен необрабатываемый код ответа: [{(int) httpStatusCode}]");
    }
  }
}
