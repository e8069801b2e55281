using System.Text.Json.Serialization;

namespace MasterHost.Abstractions.Models
{
	/// <summary>
	///		Информация о пути установки приложения
	/// </summary>
	public class InstallPathInfo
	{
		/// <summary>
		///		Полный путь
		/// </summary>
		[JsonPropertyName("installPath")]
		public string InstallPath { get; set; }
	}
}
