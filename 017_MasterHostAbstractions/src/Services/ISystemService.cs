using MasterHost.Abstractions.Enums.System;

namespace MasterHost.Abstractions.Services
{
	/// <summary>
	///		Интерфейс для взаимодействия с системой, 
	///		для установки сертификатов
	/// </summary>
	public interface ISystemService
	{
		/// <summary>
		///		Устанавливает корневой сертификат
		/// </summary>
		InstallRootCertResult InstallRootCert();
	}
}
