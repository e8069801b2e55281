/*
 * Shared layout settings for receipt commands that print text: alignment, the column to align at,
 * field width, and the width and character of left padding. All are read-only with declared
 * defaults. Each subclass decides what PrintValue returns.
 */
using System;
using BrisaLio.Core.Configuration;
using BrisaLio.Core;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable()] 
	public abstract class TextBasedReceiptPrintCommandConfigurationItem : ReceiptPrintCommandConfigurationItem
	{
		int _alignmentColumn = -1;
		ReceiptAlignment _alignment = ReceiptAlignment.Left;
		int _fieldWidth = 0;
		int _leftPaddingWidth = 0;
		char _leftPaddingCharacter = ' ';

		protected TextBasedReceiptPrintCommandConfigurationItem()
		{
		}

		[XConfigurationProperty("", false, DefaultValue="Left", PickListValues = @"Left,Center,Right")]
		public ReceiptAlignment Alignment
		{
			get { return _alignment; }
		}

		[XConfigurationProperty("", false, DefaultValue="-1")]
		public int AlignmentColumn
		{
			get { return _alignmentColumn; }
		}

		[XConfigurationProperty("", false, DefaultValue="0")]
		public int FieldWidth
		{
			get { return _fieldWidth; }
		}

		[XConfigurationProperty("", false, DefaultValue="0")]
		public int LeftPaddingWidth
		{
			get { return _leftPaddingWidth; }
		}

		[XConfigurationProperty("", false, DefaultValue=" ")]
		public char LeftPaddingCharacter
		{
			get { return _leftPaddingCharacter; }
		}

		/// <summary>
		/// TextReceiptPrintCommandConfigurationItem returns its configured Value here, while
		/// TextFieldReceiptPrintCommandConfigurationItem returns text set at run time.
		/// </summary>
		public abstract string PrintValue { get; }
	}
}
