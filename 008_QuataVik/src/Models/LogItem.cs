using System;
using Avalonia.Media;
using QuataVik.Properties;

namespace QuataVik.Models;

/// <summary>
/// Row type shown in the same list as certificates, so it carries the same display and state
/// members.
/// </summary>
public class LogItem
{
	public Color BackgroundColor { get; set; }

	public Color ForegroundColor { get; set; }

	/// <summary>
	/// A new brush is built on every read from the current BackgroundColor.
	/// </summary>
	public IBrush BackgroundBrush => new SolidColorBrush(BackgroundColor);

	public string DisplayLeft { get; set; } = string.Empty;

	public string DisplayRightStart { get; set; } = string.Empty;

	public string DisplayRightEnd { get; set; } = string.Empty;

	/// <summary>
	/// Set when the item is created and never changed.
	/// </summary>
	public readonly DateTime TimeStamp = DateTime.Now;

	public string ClickUri { get; set; } = string.Empty;

	/// <summary>
	/// Always usable and never null, so log rows never show certificate warnings.
	/// </summary>
	public bool Usable => true;

	public bool IsNull => false;
}
