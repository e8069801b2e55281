namespace TA.OS.Abstractions.Constants;

public class OSIntegrationApiEndPoint
{
	/// <summary>
	/// Prefix for every path built by GetActualPathForPartOfPerformCommands.
	/// </summary>
	private const string _basePerformPath = "/api/v1/document-exchange";

	#region Base API

	public static string MonitorPing => "/api/v1/monitor/ping";
	public static string AuthByCert => "/api/v1/auth/certificate";
	public static string Auth => "/api/v1/auth/login";

	public static string ImportDraft => "/api/v1/documents/importDraft";
	public static string ImportDraftAsync => "/api/v1/documents/importDraftAsync";
	public static string ImportStatus => "/api/v1/import/status";
	public static string Upload => "/api/v1/import/upload";

	#endregion


	#region Agent API

	/// <summary>
	/// Product identifier, not a path; it does not go through the base prefix.
	/// </summary>
	public static string AuthProduct => "BelsaNia.AutoSign";

	/// <summary>
	/// Репортинг о неудачной отправке
	/// </summary>
	public static string Error => GetActualPathForPartOfPerformCommands("processing-error");

	/// <summary>
	/// Получение списка задач:
	/// - оформление отправки
	/// - подписание
	/// - расшифровка
	/// </summary>
	public static string GetPackageChains => GetActualPathForPartOfPerformCommands("pending-package-chains");

	/// <summary>
	/// Получение информации для расшифровки
	/// </summary>
	public static string GetDecryptionPayload => GetActualPathForPartOfPerformCommands("decryption-data?packageChainId={0}");
	/// <summary>
	/// Отправка результата расшифровки
	/// </summary>
	public static string PostDecryptionResult => GetActualPathForPartOfPerformCommands("decrypt");
	/// <summary>
	/// Получение структуры пакета на подписание
	/// </summary>
	public static string GetSignPayload => GetActualPathForPartOfPerformCommands("signing-data?packageChainId={0}{1}");
	/// <summary>
	/// Отправка результата подписания
	/// </summary>
	public static string PostSignResult => GetActualPathForPartOfPerformCommands("sign");

	/// <summary>
	/// Получение файла
	/// </summary>
	public static string GetFile => GetActualPathForPartOfPerformCommands("image-file?sessionId={0}&imageFileId={1}");

	/// <summary>
	/// Загрузка файла
	/// </summary>
	public static string UploadFile => GetActualPathForPartOfPerformCommands("image-file?sessionId={0}");
	#endregion

	/// <summary>
	/// Built per access rather than cached; the result is
	/// "/api/v1/document-exchange/performCommands".
	/// </summary>
	public static string PerformCommands => GetActualPathForPartOfPerformCommands("performCommands");

	/// <summary>
	/// Joins with one slash, so commandName must not start with '/'; "sign" gives
	/// "/api/v1/document-exchange/sign". Placeholders such as {0} stay in the result for
	/// string.Format by the caller.
	/// </summary>
	public static string GetActualPathForPartOfPerformCommands(string commandName)
	{
		return _basePerformPath + '/' + commandName;
	}
}
