using System.Collections.Generic;
using System.Linq;
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.PrintServer.Fonts;

namespace BrisaLio.TPS.PrintServer.TagPrinters
{
	/// <summary>
	/// Loads a Repository of Fonts associated to Tag Names
	/// </summary>
	public class TagFontRepository
	{

		private static Dictionary<PrinterDpi, TagFontRepository> tagFontRepositoryByDpi
			= new Dictionary<PrinterDpi, TagFontRepository>();

		protected Dictionary<string, List<PrinterFont>> _printerFontsByTagName
			= new Dictionary<string, List<PrinterFont>>();

		private static object _lock = new object();


		/// <summary>
		/// Verify and initialize fonts used for the tags of the specified dpi
		/// </summary>
		/// <param name="dpi">Printer dpi of the tags</param>
		/// <param name="errors">Errors found while processing the tags</param>
		protected TagFontRepository ( PrinterDpi dpi, ref PrintServerErrors errors )
		{
			PreprocessTags ( Config.Tags.Where ( t => t.Dpi == dpi ).ToList (), ref errors );
		}

		public static TagFontRepository Initialize ( PrinterDpi dpi, ref PrintServerErrors errors )
		{

			// The lock keeps two threads from building the same dpi and hitting a duplicate key in
			// Add.
			lock ( _lock )
			{
				TagFontRepository requestedTagFontRepository;

				// Repositories are cached per dpi for the process lifetime; later configuration
				// changes are not seen for a dpi already stored.
				if ( tagFontRepositoryByDpi.TryGetValue ( dpi, out requestedTagFontRepository ) )
				{
					return requestedTagFontRepository;
				}
				else
				{
					// Building the repository appends any tag errors to the caller's errors.
					requestedTagFontRepository = new TagFontRepository ( dpi, ref errors );

					// If there are errors, do not store in the dictionary
					if ( ( errors != null ) && ( errors.Count > 0 ) )
						return null;

					tagFontRepositoryByDpi.Add ( dpi, requestedTagFontRepository );

					return requestedTagFontRepository;
				}
			}
		}

		/// <summary>
		/// Get list of Fonts required by a given Tag
		/// </summary>
		/// <param name="tagName">Tag name (supposed to be unique)</param>
		/// <returns>List of printer fonts</returns>
		public IEnumerable<PrinterFont> GetFonts ( string tagName )
		{
			List<PrinterFont> printerFonts;
			// Returns null when the tag is unknown or its TagMedia was missing, not an empty list.
			_printerFontsByTagName.TryGetValue ( tagName, out printerFonts );
			return printerFonts;
		}

		/// <summary>
		/// Preprocess Tags and initialize dictionary for fonts by tag name
		/// </summary>
		/// <param name="tagConfigurationItems">Tags configuration items</param>
		/// <returns>True if no error was found</returns>
		protected bool PreprocessTags ( IEnumerable<TagConfigurationItem> tagConfigurationItems, ref PrintServerErrors errors )
		{
			bool result = true;

			foreach ( var tagConfigurationItem in tagConfigurationItems )
			{
				var tagMedia = Config.TagMedia
					.FirstOrDefault ( tc => tc.Name == tagConfigurationItem.TagMediaName );

				// If TagMedia missing, error
				if ( tagMedia == null )
				{

					PrintServerErrors.Append ( ref errors, string.Format ( "The property value of TagMediaName '{0}' of Tag '{1}' is not valid.",
						tagConfigurationItem.TagMediaName, tagConfigurationItem.Name ) );
					// Other tags are still processed so every error is reported in one pass.
					result = false;
				}

				// Do a single pass of fonts per tag for memory optimization
				else
				{
					// A tag name that appears twice for one dpi is processed only the first time;
					// later entries with the same name are skipped.
					if ( !_printerFontsByTagName.ContainsKey ( tagConfigurationItem.Name ) )
					{
						var fontNameByPrinterFonts = new Dictionary<string, PrinterFont> ();
						foreach ( var tagPrintCommandConfigurationItem in tagConfigurationItem.PrintCommands )
						{
							// Load font name and rotation from Text and TextBox commands only
							var fontName = string.Empty;
							var fontRotation = Rotation.Rotation0;
							switch ( tagPrintCommandConfigurationItem.PrintCommandType )
							{
								case TagPrintCommandType.Text:
								case TagPrintCommandType.TextBox1:
								case TagPrintCommandType.TextBox2:
								case TagPrintCommandType.TextBox3:
									fontName = ( ( TextBasedTagPrintCommandConfigurationItem ) tagPrintCommandConfigurationItem ).FontName;
									// Take care of the sum of tag rotation and font rotation
									fontRotation = RotationHelper.ActualRotation ( ( ( TextBasedTagPrintCommandConfigurationItem ) tagPrintCommandConfigurationItem ).Rotation,
						                    TagOriginCornerHelper.GetBaseRotation ( tagConfigurationItem.OriginCorner ) );
									break;
								default:
									break;
							}

							// If font used by a tag is empty => no printing
							if ( !string.IsNullOrWhiteSpace ( fontName ) )
							{
								// Verify if the font used exists in the configuration
								var fontConfigurationItem = Config.Fonts.FirstOrDefault ( f => f.Name == fontName );
								// No such font configuration exists in the application settings
								if ( fontConfigurationItem == null )
								{
									
									PrintServerErrors.Append ( ref errors, string.Format ( "Print Command '{0}' of Tag '{1}' uses an unknown Font '{2}'.",
							 tagPrintCommandConfigurationItem.Name, tagConfigurationItem.Name, fontName ) );
									result = false;
								}
								// Prepare font to be printed
								else
								{
									PrinterFont printerFont;
									// If Font already created in dictionary, update font rotation if needed
									if(fontNameByPrinterFonts.TryGetValue(fontName, out printerFont ))
									{
										// A font used by several commands of one tag is kept once;
										// its rotation widens to cover every use, so a tag with
										// text at 0 and at 90 ends with 2.
										printerFont.CharacterRotation = _GetCharacterRotation ( printerFont.CharacterRotation, fontRotation );
									}
									else
									{
										// Otherwise, create a new entry in the dictionary
										printerFont = new PrinterFont ( fontName, fontConfigurationItem,-1);
										// The new font starts at -1, so this sets 0 or 1 from the
										// first orientation.
										printerFont.CharacterRotation = _GetCharacterRotation ( printerFont.CharacterRotation, fontRotation );
										fontNameByPrinterFonts.Add ( fontName, printerFont );
									}
								}
							}
						}

						// Store list of fonts for Tag Name
						_printerFontsByTagName.Add ( tagConfigurationItem.Name, fontNameByPrinterFonts.Values.ToList () );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Merges a new orientation into a font's character rotation: -1 means none yet, 0
		/// horizontal, 1 vertical, 2 both. Horizontal after vertical (or the reverse) gives 2, and
		/// 2 never goes back. Any other fontRotation value also gives 2.
		/// </summary>
		private int _GetCharacterRotation ( int currentCharacterRotation, Rotation fontRotation )
		{
			switch(fontRotation)
			{
					
				case Rotation.Rotation0:
				case Rotation.Rotation180:
					switch(currentCharacterRotation)
					{
						case -1:
						case 0:
							return 0;
					}
					break;
				case Rotation.Rotation90:
				case Rotation.Rotation270:
					switch(currentCharacterRotation)
					{
						case -1:
						case 1:
							return 1;
					}
					break;
			}
			return 2;
		}
	}
}
