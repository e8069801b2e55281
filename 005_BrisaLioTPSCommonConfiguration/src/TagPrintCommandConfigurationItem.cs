/*
 * Base for commands placed on a tag: each has an X and Y position read from configuration, and a
 * command type that only subclasses set, in their constructors.
 */
using System;
using BrisaLio.Core.Configuration;
using System.Xml.Linq;
using BrisaLio.Core;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public class TagPrintCommandConfigurationItem : XConfigurationItem
	{
		decimal _x = 0.0M;
		decimal _y = 0.0M;

		public TagPrintCommandType PrintCommandType { get; protected set; }

		[XConfigurationProperty("", true)]
		public decimal X
		{
			get { return _x; }
		}

		[XConfigurationProperty("", true)]
		public decimal Y
		{
			get { return _y; }
		}

	}
}
