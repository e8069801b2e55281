/*
 * Holds the configuration for one printer: the name of its printer model and the connection
 * parameters used to reach it. The name, friendly name and description are passed on to the
 * XConfigurationItem base. The internal constructor sets every value at once. The public
 * parameterless constructor leaves the model name empty and the connection parameters null until
 * the internal setters assign them.
 */
using System;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable]
	public class PrinterConfigurationItem : XConfigurationItem
	{
		#region Private Fields

		/// <summary>
		/// Stays null when the parameterless constructor is used; any concrete subclass can be held
		/// here, such as the serial or TCP parameters.
		/// </summary>
		ConnectionParameters				_connectionParameters;
		string								_modelName = string.Empty;

		#endregion Private Fields

		#region Internal Methods

		internal PrinterConfigurationItem(
			string				name,
			string				friendlyName,
			string				description,
			string				modelName,
			ConnectionParameters connectionParameters
			)
			: base(name, friendlyName, description)
		{
			_modelName = modelName;
			_connectionParameters = connectionParameters;
		}
		public PrinterConfigurationItem() {}

		#endregion Internal Methods

		#region Configuration Properties

		#region ModelName Property

		/// <summary>
		/// Gets the name of the printer model associated with this printer.
		/// </summary>
		[XConfigurationProperty("", true)]
		public string ModelName
		{
			get { return _modelName; }
			internal set { _modelName = value; }
		}

		#endregion

		#region ConnectionParameters Property

		[XConfigurationProperty("", true)]
		public ConnectionParameters ConnectionParameters
		{
			get { return _connectionParameters; }
			internal set { _connectionParameters = value; }
		}

		#endregion

		#endregion Configuration Properties
	}
}
