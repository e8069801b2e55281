/*
 * Gives the word for "Yesterday" in the current display language by switching on
 * LanguageInfo.Current.Name and returning a fixed string for each listed two-letter code.
 */
namespace ManagerServer.Globalization {
	static partial class Strings {
		internal static string Yesterday {
			get {
				// The switch compares the whole name exactly and case-sensitively, so a
				// region-qualified name such as "pt-BR" would not reach the "pt" case.
				switch (LanguageInfo.Current.Name) {
					case "ar": return "أمس";
					case "bg": return "Вчера";
					case "bs": return "Juče";
					case "cs": return "Včera";
					case "da": return "I går";
					case "de": return "Gestern";
					case "dv": return "އިއްުޔެ";
					case "el": return "Χθές";
					case "es": return "Ayer";
					case "et": return "Eile";
					case "fa": return "دیروز";
					case "fi": return "Eilen";
					case "fr": return "Hier";
					case "hr": return "Jučer";
					case "hu": return "Tegnap";
					case "id": return "Yang Lalu";
					case "is": return "Í gær";
					case "it": return "Ieri";
					case "kk": return "Кеше";
					case "lt": return "Vakar";
					case "mk": return "Вчера";
					case "ms": return "Semalam";
					case "nl": return "Gisteren";
					case "no": return "igår";
					case "pl": return "Wczoraj";
					case "pt": return "Ontem";
					case "ro": return "Ieri";
					case "ru": return "Вчера";
					case "sk": return "Včera";
					case "sl": return "Včeraj";
					case "sr": return "Juče";
					case "ta": return "நேற்று";
					case "th": return "เมื่อวานนี้";
					case "tr": return "Dün";
					case "uk": return "Вчора";
					case "vi": return "Hôm qua";
					// Any other name returns English, including codes listed in
					// TranslationProgress such as "sv", "ja" or "en-GB".
					default: return "Yesterday";
				}
			}
		}
	}
}
