namespace MasterHost.Abstractions.Enums.System
{
	/// <summary>
	///		Результат установки корневого сертификата
	/// </summary>
	public enum InstallRootCertResult
	{
		/// <summary>
		///		Успешно
		/// </summary>
		Success,
		/// <summary>
		///		Сертификат уже установлен
		/// </summary>
		AlreadyInstalled,
		/// <summary>
		///		Неудачно
		/// </summary>
		Fail
	}
}
