/*
 * Supplies localized display text for a set of labels. Each label is a read-only static property
 * that picks its text from the current language name when it is read. Every getter follows the
 * same path: it reads LanguageInfo.Current.Name into a local, switches on it against fixed
 * language codes, and returns the matching literal, with English text in the default branch. The
 * properties share no state and cache nothing, so they can be read in any order, and a change of
 * current language shows up on the next read. Each property keeps its own list of codes, so one
 * language can get translated text from one property and English from another. Due_in_XXX_days
 * differs from the rest because it returns a composite format string that the caller must fill
 * with a day count.
 */
namespace ManagerServer.Globalization
{
	internal static partial class Strings
	{
		/// <summary>
		/// Returns the label for a due date. This list includes af, kk, he and ur but not lt. So
		/// for a current name of "lt" this property yields the English default while
		/// Due_in_XXX_days yields its Lithuanian text. A language added to one property has to be
		/// added to each property where it is wanted.
		/// </summary>
		internal static string Due_date
		{
			get
			{
				// The name is read again on every get, so the text follows whatever
				// LanguageInfo.Current reports at that moment. A value a caller stored earlier
				// keeps the old language.
				string lang = LanguageInfo.Current.Name;

				// A C# switch on a string uses ordinal, case-sensitive equality, so only an exact
				// code matches. "de" selects German, but "DE" or "de-DE" fall through to the
				// English default. A null name also reaches the default branch rather than
				// throwing, because no case label is null.
				switch(lang)
				{
					// The "af" code is matched only here and in Edit within this file; every other
					// property returns English for it.
					case "af": return "vervaldatum"; // Africaans
					case "ar": return "تاريخ الاستحقاق"; // Arabic
					case "az": return "Son tarix"; // Azerbaijani
					case "bg": return "Дата на падеж"; // Bulgarian
					case "bn": return "নির্দিষ্ট তারিখ"; // Bengali
					case "bs": return "Plativo do"; // Bosnian
					case "da": return "Forfaldsdato"; // Danish
					case "de": return "Fälligkeitsdatum"; // German
					case "dv": return "މުއްދަތު ހަމަވާ ތާރީޙް"; // Maldivian/Dhivehi
					case "el": return "Ημερομηνία λήξης"; // Greek
					case "es": return "Fecha de Vencimiento"; // Spanish
					case "et": return "Maksetähtaeg"; // Estonian
					case "fa": return "تاریخ بازپرداخت"; // Persian
					case "fi": return "Eräpäivä"; // Finish
					case "fr": return "Date d&#x27;échéance"; // French
					case "fy": return "Ferfaldei"; // Frisian
					case "gl": return "Data de vencimento"; // Galicain
					case "he": return "בתוקף עד"; // Hebrew
					case "hi": return "भुगतान तिथि"; // Hindi
					case "hr": return "Datum dospijeća"; // Croatian
					case "hu": return "Esedékesség dátuma"; // Hungarian
					case "id": return "Tanggal jatuh tempo"; // Indonesian
					case "is": return "Gjalddagi"; // Icelandic
					case "it": return "Scadenza"; // Italian
					case "ka": return "გადახდის თარიღი"; // Georgian
					case "kk": return "Төлемақының мерзімі"; // Kazakh
					case "mk": return "Рок на плаќање до"; // Macedonian
					case "mn": return "Төлбөрийн хугацаа"; // Mongolian
					case "ms": return "Tarikh Akhir"; // Malay
					case "nl": return "Vervaldatum"; // Dutch
					case "no": return "Forfallsdato"; // Norwegian
					case "pl": return "Płatne do"; // Polish
					case "pt": return "Data de Vencimento"; // Portuguese
					case "ro": return "Data scadentă"; // Romanian
					case "ru": return "Дата оплаты"; // Russian
					case "sk": return "Dátum splatnosti"; // Slovak
					case "sl": return "Datum zapadlosti"; // Slovenian
					case "sr": return "Valuta"; // Serbian
					case "sv": return "Förfallodatum"; // Swedish
					case "ta": return "செலுத்தவேண்டிய திகதி"; // Tamil
					case "th": return "วันครบกำหนด"; // Thai
					case "tr": return "Bitiş Tarihi"; // Turkish
					case "uk": return "Строк сплати"; // Ukrainian
					case "ur": return "تاریخ ادائیگی"; // Urdu
					case "vi": return "Ngày kỳ hạn"; // Vietnamese
					// Only the exact name "zh-CN" matches. Other Chinese codes such as "zh-TW" or
					// plain "zh" are not listed here and get the English text.
					case "zh-CN": return "到期日"; // Chinese (Simplified)
					// Every name not listed above ends here, for example "lt", "ja" or "de-DE", so
					// each of them gets the English label.
					default: return "Due Date"; // English or any unknown
				}
			}
		}
		
		/// <summary>
		/// Returns a composite format string rather than finished text, so the caller must replace
		/// the {0} placeholder with the number of days, for example through string.Format. With the
		/// name "de" and 5 days, string.Format(Due_in_XXX_days, 5) gives "Überfällig in 5 Tagen".
		/// With the default text and 3 it gives "Due in 3 days".
		/// </summary>
		internal static string Due_in_XXX_days
		{
			get
			{
				string lang = LanguageInfo.Current.Name;
				
				// Every text in this switch has exactly one {0} and no other braces. Any literal
				// braces added to a text would need doubling as {{ and }}, or string.Format throws
				// a FormatException.
				switch(lang)
				{ // {0} is number of days
					case "ar": return "مستحق خلال {0} يوم"; // Arabic
					// The position of {0} depends on the language: it comes first in the az, mn,
					// tr and zh-CN texts and last in the uk text. Callers must therefore insert
					// the number by formatting, not by joining strings.
					case "az": return "{0} tarixinədək ödənilməlidir"; // Azerbaijani
					case "bg": return "Падеж след {0} дни"; // Bulgarian
					case "bn": return "মেয়াদ উত্তীর্ণ {0} দিনে"; // Bengali
					case "bs": return "Dospijeva za {0} dana"; // Bosnian
					case "da": return "Forfalder om {0} dage"; // Danish
					case "de": return "Überfällig in {0} Tagen"; // German
					case "dv": return "މުއްދަތު ހަމަވަން {0} ދުވަސް"; // Maldivian/Dhivehi
					case "el": return "Λήγει σε {0} μέρες"; // Greek
					case "es": return "Vence en {0} días"; // Spanish
					case "et": return "Maksetähtaeg on {0} päeva pärast"; // Estonian
					case "fa": return "قابل پرداخت تا {0} روز"; // Persian
					case "fi": return "Erääntyy {0} päivän kuluttua"; // Finish
					case "fr": return "Vient à échéance dans {0} jours"; // French
					case "fy": return "Ferfalt yn {0} dagen"; // Frisian
					case "gl": return "Vencimento en {0} días"; // Galicain
					case "hi": return "अगले {0} दिनो मे देय"; // Hindi
					case "hr": return "Dospijeva za {0} dana"; // Croatian
					case "hu": return "Esedékes  {0} napon belül"; // Hungarian
					case "id": return "Jatuh tempo dalam {0} hari"; // Indonesian
					case "is": return "Gjaldfallið eftir {0} daga"; // Icelandic
					case "it": return "Scade in {0} giorni"; // Italian
					case "ka": return "გადასახდელია {0} დღეში"; // Georgian
					case "lt": return "Už {0} dienų"; // Lithuanian
					case "mk": return "Рок на плаќање {0} дена"; // Macedonian
					case "mn": return "{0} хоногийн дараа дуусна"; // Mongolian
					case "ms": return "Matang dalam {0} hari"; // Malay
					case "nl": return "Vervalt in {0} dagen"; // Dutch
					case "no": return "Forfaller om {0} dager"; // Norwegian
					case "pl": return "Płatne za {0} dni"; // Polish
					case "pt": return "Vence-se em {0} dia(s)"; // Portuguese
					case "ro": return "Scadent în {0} zile"; // Romanian
					case "ru": return "Оплата через {0} дней"; // Russian
					case "sk": return "Splatné o {0} dní"; // Slovak
					case "sl": return "v {0} dneh"; // Slovenian
					case "sr": return "Valuta plaćanja {0} dana"; // Serbian
					case "sv": return "Förfaller om {0} dagar"; // Swedish
					case "ta": return "செலுத்தவேண்டும் {0} நாட்களில்"; // Tamil
					case "th": return "ครบกำหนดใน {0} วัน"; // Thai
					case "tr": return "{0} gün içinde son"; // Turkish
					case "uk": return "Строк сплати, днів: {0}"; // Ukrainian
					case "vi": return "Kỳ hạn trong {0} ngày"; // Vietnamese
					case "zh-CN": return "{0}日内到期"; // Chinese (Simplified)
					// Names such as "he", "ur", "af" and "kk" are translated by Due_date but not
					// here, so they fall through to this English format.
					default: return "Due in {0} days"; // English or any unknown
				}
			}
		}
		
		/// <summary>
		/// Returns finished text with no placeholder, so it can be shown directly; passing it
		/// through string.Format leaves it unchanged because none of its texts contains braces.
		/// This list has ur and lt but not he, while Due_tomorrow has he and not ur. So the two
		/// neighbouring labels can come out in different languages for the same current name.
		/// </summary>
		internal static string Due_today
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "ar": return "مستحق اليوم"; // Arabic
					case "az": return "Bu gün ödənilməlidir"; // Azerbaijani
					case "bg": return "Падежът е днес"; // Bulgarian
					case "bn": return "আজকে মেয়াদ উত্তীর্ণ"; // Bengali
					case "bs": return "Dospijeva danas"; // Bosnian
					case "da": return "Forfalder i dag"; // Danish
					case "de": return "Heute überfällig"; // German
					case "dv": return "މިއަދު މުއްދަތު ހަމަވާ"; // Maldivian/Dhivehi
					case "el": return "Λήγει σήμερα"; // Greek
					case "es": return "Vence hoy"; // Spanish
					case "et": return "Maksetähtaeg on täna"; // Estonian
					case "fa": return "سررسید شده"; // Persian
					case "fi": return "Erääntyy tänään"; // Finish
					case "fr": return "Vient à échéance aujourd&#39;hui"; // French
					case "fy": return "Ferfalt hjoed"; // Frisian
					case "gl": return "Vence hoxe"; // Galicain
					case "hi": return "आज देय"; // Hindi
					case "hr": return "Dospijeva danas"; // Croatian
					case "hu": return "Ma esedékes"; // Hungarian
					case "id": return "Jatuh Tempo Hari Ini"; // Indonesian
					case "is": return "Til greiðslu í dag"; // Icelandic
					case "it": return "Scadenza oggi"; // Italian
					case "ka": return "გადახდის ვადა იწურება დღეს"; // Georgian
					case "lt": return "Šiandien"; // Lithuanian
					case "mk": return "До денес"; // Macedonian
					case "mn": return "Өнөөдөр дуусна"; // Mongolian
					case "ms": return "Dijangka Hari Ini"; // Malay
					case "nl": return "Vervalt vandaag"; // Dutch
					case "no": return "Forfaller i dag"; // Norwegian
					case "pl": return "Płatne dziś"; // Polish
					case "pt": return "Vence-se hoje"; // Portuguese
					case "ro": return "Scadent astăzi"; // Romanian
					case "ru": return "Сегодня"; // Russian
					case "sk": return "Splatné dnes"; // Slovak
					case "sl": return "Do danes"; // Slovenian
					case "sr": return "Valuta danas"; // Serbian
					case "sv": return "Förfaller idag"; // Swedish
					case "ta": return "இன்று செலுத்தவேண்டும்"; // Tamil
					case "th": return "ครบกำหนดวันนี้"; // Thai
					case "tr": return "Bugün son"; // Turkish
					case "uk": return "Строк сплати сьогодні"; // Ukrainian
					case "ur": return "واجب الادا آج"; // Urdu
					case "vi": return "Hôm nay đến hạn phải trả"; // Vietnamese
					case "zh-CN": return "今日到期"; // Chinese (Simplified)
					// Reached for "he" among other names, even though Due_tomorrow just below
					// translates it.
					default: return "Due today"; // English or any unknown
				}
			}
		}
		
		/// <summary>
		/// Like Due_today, this is a complete label with no {0}. A caller choosing among Due_today,
		/// Due_tomorrow and Due_in_XXX_days must decide by the day count itself, because nothing
		/// here compares dates.
		/// </summary>
		internal static string Due_tomorrow
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "ar": return "مستحق غداً"; // Arabic
					case "az": return "Sabah ödənilməlidir"; // Azerbaijani
					case "bg": return "Падежа е утре"; // Bulgarian
					case "bn": return "আগামীকাল মেয়াদ উত্তীর্ণ"; // Bengali
					case "bs": return "Dospijeva sutra"; // Bosnian
					case "da": return "Forfalder i morgen"; // Danish
					case "de": return "Morgen überfällig"; // German
					case "dv": return "މާދަމާ މުއްދަތު ހަމަވާ"; // Maldivian/Dhivehi
					case "el": return "Λήγει αύριο"; // Greek
					case "es": return "Vence mañana"; // Spanish
					case "et": return "Maksetähtaeg on homme"; // Estonian
					case "fa": return "قابل پرداخت تا فردا"; // Persian
					case "fi": return "Erääntyy huomenna"; // Finish
					case "fr": return "Vient à échéance demain"; // French
					case "fy": return "Ferfalt moarn"; // Frisian
					case "gl": return "Vence mañá"; // Galicain
					case "he": return "בתוקף עד מחר"; // Hebrew
					case "hi": return "कल देय"; // Hindi
					case "hr": return "Dospijeva sutra"; // Croatian
					case "hu": return "Holnap esedékes"; // Hungarian
					case "id": return "Jatuh Tempo Besok"; // Indonesian
					case "is": return "Til greiðslu á morgun"; // Icelandic
					case "it": return "Scadenza domani"; // Italian
					case "ka": return "გადახდის ვადა იწურება ხვალ"; // Georgian
					case "lt": return "Iki rytojaus"; // Lithuanian
					case "mk": return "До утре"; // Macedonian
					// This text writes the single day as a fixed digit instead of a placeholder,
					// so it is plain text and takes no format argument.
					case "mn": return "1 хоногийн дараа дуусна"; // Mongolian
					case "ms": return "Dijangka Esok"; // Malay
					case "nl": return "Vervalt morgen"; // Dutch
					case "no": return "Forfaller i morgen"; // Norwegian
					case "pl": return "Płatne do jutra"; // Polish
					case "pt": return "Vence-se amanhã"; // Portuguese
					case "ro": return "Scadent mâine"; // Romanian
					case "ru": return "Завтра"; // Russian
					case "sk": return "Splatné zajtra"; // Slovak
					case "sl": return "Do jutri"; // Slovenian
					case "sr": return "Valuta sutra"; // Serbian
					case "sv": return "Förfaller imorgon"; // Swedish
					case "ta": return "நாளை செலுத்தவேண்டும்"; // Tamil
					case "th": return "ครบกำหนดพรุ่งนี้"; // Thai
					case "tr": return "Yarın son"; // Turkish
					case "uk": return "Строк сплати завтра"; // Ukrainian
					case "vi": return "Ngày mai đến hạn phải trả"; // Vietnamese
					case "zh-CN": return "明日到期"; // Chinese (Simplified)
					default: return "Due tomorrow"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Has the widest language list in this file. It is the only property here with a "zh-TW"
		/// case, and it also lists codes such as ja and ko that no other property handles. A name
		/// of "zh-TW" therefore gets Chinese text from this label but English from every other
		/// property in the file.
		/// </summary>
		internal static string Edit
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "af": return "Verander"; // Africaans
					case "ar": return "تحرير"; // Arabic
					case "az": return "Redaktə et"; // Azerbaijani
					case "bg": return "Редактирай"; // Bulgarian
					case "bn": return "সম্পাদন করুন"; // Bengali
					case "bs": return "Uredi"; // Bosnian
					case "cs": return "Upravit"; // Czech
					case "da": return "Rediger"; // Danish
					case "de": return "Bearbeiten"; // German
					case "dv": return "އެޑިޓް"; // Maldivian/Dhivehi
					case "el": return "Επεξεργασία"; // Greek
					case "es": return "Editar"; // Spanish
					case "et": return "Muuda"; // Estonian
					case "fa": return "ویرایش"; // Persian
					case "fi": return "Muokkaa"; // Finish
					case "fr": return "Modifier"; // French
					case "fy": return "Bewurkje"; // Frisian
					case "gl": return "Editar"; // Galician
					case "gu": return "ફેરફાર કરો"; // Gujarati
					case "he": return "לערוך"; // Hebrew
					case "hi": return "संपादित करें"; // Hindi
					case "hr": return "Uredi"; // Croatian
					case "hu": return "Szerkesztés"; // Hungarian
					case "hy": return "Խմբագրել"; // Armenian
					case "id": return "Ubah"; // Indonesian
					case "is": return "Breyta"; // Icelandic
					case "it": return "Modifica"; // Italian
					case "ja": return "編集"; // Japanese
					case "ka": return "რედაქტირება"; // Georgian
					case "kk": return "Редакциялау"; // Kazakh
					case "kn": return "ಸಂಪಾದಿಸಿ"; // Kannada
					case "ko": return "편집"; // Korean
					case "lt": return "Redaguoti"; // Lithuanian
					case "lv": return "Rediģēt"; // Latvian
					case "mk": return "Измени"; // Macedonian
					case "ml": return "തിരുത്തുക"; // Malayalam
					case "mn": return "Засах"; // Mongolian
					case "ms": return "Sunting"; // Malay
					// This case returns the same text as the default, so removing it would not
					// change the result for "mt".
					case "mt": return "Edit"; // Maltese
					case "ne": return "सम्पादन"; // Nepali
					case "nl": return "Bewerk"; // Dutch
					case "no": return "Rediger"; // Norwegian
					case "pl": return "Edytuj"; // Polish
					case "pt": return "Editar"; // Portuguese
					case "ro": return "Editează"; // Romanian
					case "ru": return "Редактировать"; // Russian
					case "sk": return "Upraviť"; // Slovak
					case "sl": return "Uredi"; // Slovenian
					case "sq": return "Redaktoj"; // Albanian
					case "sr": return "Uređivanje"; // Serbian
					case "sv": return "Redigera"; // Swedish
					case "sw": return "Hariri"; // Swahili
					case "ta": return "திருத்த"; // Tamil
					case "te": return "మార్చు"; // Telugu
					case "th": return "แก้ไข"; // Thai
					case "tr": return "Düzenle"; // Turkish
					case "uk": return "Редагувати"; // Ukrainian
					case "ur": return "ترمیم کریں"; // Urdu
					case "vi": return "Chỉnh sửa"; // Vietnamese
					case "zh-CN": return "编辑"; // Chinese (Simplified)
					case "zh-TW": return "編輯"; // Chinese (Taiwan)
					// This default has no trailing note but works as in the other properties: any
					// name not listed, including "en", returns this English word.
					default: return "Edit";
				}
			}
		}

		/// <summary>
		/// Returns a tax-rate label with a shorter language list, so names that other properties
		/// translate, such as "it" or "sv", get the English text here.
		/// </summary>
		internal static string EffectiveTaxRate
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "da": return "Nuværende momssats"; // danish
					case "de": return "Effektiver Steuersatz";
					case "dv": return "އެފެކްޓިވް ޓެކްސް ރޭޓް";
					case "el": return "Πραγματικός συντελεστής φόρου";
					case "es": return "Tasa Efectiva de Impuestos";
					case "et": return "Maksumäär";
					case "fi": return "Veroprosentti";
					case "fr": return "Taxe réelle";
					case "hu": return "Adómérték";
					case "id": return "Tarif Pajak Efektif";
					case "is": return "Virkt VSK gjald"; // icelandic
					case "nl": return "Effectief Belastingtarief";
					case "no": return "Effektiv Skattesats"; // norwegian
					case "pl": return "Realna stawka podatkowa";
					case "pt": return "Taxa de Imposto real";
					case "ru": return "Начисляемый налог";
					case "sr": return "Primenjena stopa poreza"; // serbian
					case "ta": return "செயல் விளைவு வரி விகிதம்";
					case "vi": return "Thuế suất thực tế";
					default: return "Effective Tax Rate"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Uses a different brace and indentation layout from its neighbours but the same logic:
		/// read the current name, match it exactly, and fall back to English.
		/// </summary>
		internal static string Electricity {
            get {
				string lang = LanguageInfo.Current.Name;

                switch (lang) {
                    case "ar": return "كهرباء"; // Arabic
                    case "az": return "Elektrik"; // Azerbaijani
                    case "bg": return "Електричество"; // Bulgarian
                    case "bn": return "বিদ্যুৎ"; // Bengali
                    case "bs": return "Električna energija"; // Bosnian
                    case "da": return "Elektricitet"; // Danish
                    case "de": return "Elektrizität"; // German
                    case "dv": return "ކަރަންޓު"; // Maldivian/Dhivehi
                    case "el": return "Ενέργεια"; // Greek
                    case "es": return "Electricidad"; // Spanish
                    case "et": return "Elekter"; // Estonian
                    case "fa": return "برق"; // Persian
                    case "fi": return "Sähkö"; // Finish
                    case "fr": return "Électricité"; // French
                    case "fy": return "Elektrisiteit"; // Frisian
                    case "gl": return "Electricidade"; // Galicain
                    case "hr": return "Električna energija"; // Croatian
                    case "hu": return "Villamos közmű"; // Hungarian
                    case "id": return "Beban Listrik"; // Indonesian
                    case "is": return "Rafmagn"; // Icelandic
                    case "it": return "Elettricità"; // Italian
                    case "kk": return "Электр"; // Kazakh
                    case "lt": return "Elektros energija";
                    case "mk": return "Струја"; // Macedonian
                    case "ms": return "Elektrik"; // Malay
                    case "ne": return "बिजुली"; // Nepali
                    case "nl": return "Elektriciteit"; // Dutch
                    case "no": return "Elektrisitet"; // Norwegian
                    case "pl": return "Elektryczność"; // Polish
                    case "pt": return "Eletricidade"; // Portuguese
                    case "ro": return "Electricitate"; // Romanian
                    case "ru": return "Электричество"; // Russian
                    case "sk": return "Elektrika"; // Slovak
                    case "sl": return "Elektrika"; // Slovenian
                    case "sr": return "Struja"; // Serbian
                    case "sv": return "Elektricitet"; // Swedish
                    case "ta": return "மின்சாரம்"; // Tamil
                    case "th": return "ไฟฟ้า"; // Thai
                    case "tr": return "Elektrik"; // Turkish
                    case "uk": return "Електрика"; // Ukrainian
                    case "vi": return "Điện"; // Vietnamese
                    default: return "Electricity"; // English or any unknown
                }
            }
        }

		/// <summary>
		/// Returns a short field label with no placeholder. Its list includes cs, which appears
		/// elsewhere in this file only in Edit.
		/// </summary>
		internal static string EmailAddress
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "ar": return "عنوان البريد الإلكتروني"; // Arabic
					case "bg": return "е-Адрес"; // Bulgarian
					case "bs": return "Email adresa"; // Bosnian
					case "cs": return "E-mailová adresa"; // Czech
					case "da": return "Email adresse"; // Danish
					case "de": return "Email Adresse"; // German
					case "dv": return "އީމެއިލް އެޑްރެސް"; // Maldivian/Dhivehi
					case "el": return "Διεύθυνση Ηλ. Ταχυδρομείου"; // Greek
					case "es": return "Dirección de Correo electrónico"; // Spanish
					case "et": return "E-maili aadress"; // Estonian
					case "fa": return "آدرس ایمیل"; // Persian
					case "fi": return "Sähköpostiosoite"; // Finish
					case "fr": return "Adresse courriel"; // French
					case "hr": return "Adresa elektronske pošte"; // Croatian
					case "hu": return "Email cím"; // Hungarian
					case "id": return "Alamat Email"; // Indonesian
					case "is": return "Póstfang"; // Icelandic
					case "it": return "Indirizzo Email"; // Italian
					case "kk": return "Email мекенжай"; // Kazakh
					case "lt": return "El. pašto adresas";
					case "mk": return "Е-пошта"; // Macedonian
					case "ms": return "Alamat e-mel"; // Malay
					case "nl": return "E-mail adres"; // Dutch
					case "no": return "E-post adresse"; // Norwegian
					case "pl": return "Adres e-mail"; // Polish
					case "pt": return "Endereço de e-mail"; // Portuguese
					case "ro": return "Adresă de email"; // Romanian
					case "ru": return "Адрес e-mail"; // Russian
					case "sk": return "E-mail"; // Slovak
					case "sl": return "E-poštni naslov"; // Slovenian
					case "sr": return "E-mail adresa"; // Serbian
					case "ta": return "மின்னஞ்சல் முகவரி"; // Tamil
					case "th": return "อีเมล์"; // Thai
					case "tr": return "E-Posta Adresi"; // Turkish
					case "uk": return "Адреса email"; // Ukrainian
					case "vi": return "Địa chỉ email"; // Vietnamese
					default: return "Email address"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Returns one long sentence of help text, not a label or a format string; it contains no
		/// braces, so callers can show it as it is. Only seventeen codes are matched here, so many
		/// codes that other properties translate, such as "fr" or "it", get this English sentence.
		/// </summary>
		internal static string EmailAddressDescription
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "ar": return "قم بتحديد البريد الإلكتروني الذي سيام إرسال الفواتير وعروض الأسعار والتقارير وغيرها من الوثائق إليه عند استخدام خاصية الإرسال بالبريد الإلكتروني."; // arabic
					case "da": return "Sæt e-mail adresse som fakturaer, varer, ordrer, reporter og andre dokumenter skal sendes fra, når E-mail funktionen benyttes."; // danish
					case "de": return "Setze die Email-Adresse von der Rechnungen, Angebote, Aufträge, Berichte und andere Dokumente gesendet werden sollen, wenn die Email-Funktion verwendet wird.";
					case "dv": return "އިންވޮއިސް، ކޯޓޭޝަން، އޯޑަރ އަދި ރިޕޯޓުތަކުގައި ހިމަނަންބޭނުންވާ އީމެއިލް އެޑްރެސް.";
					case "el": return "Ρυθμίστε τη διεύθυνση ηλεκτρονικού ταχυδρομείου από την οποία τα τιμολόγια, οι προσφορές, οι παραγγελίες, οι αναφορές και άλλα έγγραφα θα στέλνονται όταν χρησιμοποιείτε τη λειτουργία Email.";
					case "es": return "Configure la dirección de correo electrónico desde donde las facturas, presupuestos, pedidos, informes y otros documentos deben ser enviados cuando se utiliza la función de correo electrónico.";
					case "fi": return "Anna sähköpostiosoite, josta laskut, tarjoukset, tilaukset, raportit ja muut tiedostot lähetetään.";
					case "hu": return "Állítsa be azt az e-mail címet, melyet a számlák, ajánlatok, rendelések, kimutatások, vagy más dokumentumok küldőjeként szeretne megjeleníteni.";
					case "id": return "Atur alamat email dari mana faktur, rincian, permintaan, laporan dan dokumen lain harus dikirim ketika menggunakan fungsi Email.";
					case "is": return "Færðu inn póstfangið þitt ef þú hyggst senda út reikninga, pantanir, skilaboð og annað sem varðar viðskipti fyrirtækisins."; // icelandic
					case "nl": return "Stel een email adres in dat als afzender wordt gebruikt bij het versturen van facturen, offertes, rapporten en andere documenten middels de Email fuctie.";
					case "no": return "Set e-postadressen som fakturaer, tilbud, ordrer, rapporter og andre dokumenter skal sendes fra når du bruker e-post funksjonen.";
					case "pl": return "Wpisz adres e-mail z którego wysyłane będą faktury, oferty, zamówienia, raporty i podobne dokumenty w przypadku korzystania z funkcji e-mail.";
					case "pt": return "Definir o endereço de e-mail do qual faturas, cotações, pedidos, relatórios e outros documentos devem ser enviados de quando usando a função de E-mail.";
					case "sr": return "Podesite email adresu sa koje želite da šaljete račune, ponude, porudžbine i ostala domenta kada koristite email funkciju"; // serbian
					case "ta": return "மின்னஞ்சல் வசதியை உபயோகப்படுத்தி, விவரப்பட்டியல்கள், விலைபுள்ளிகள், ஆணைகள், அறிக்கைகள் மற்றும் இதர ஆவணங்களை அனுப்ப, மின்னஞ்சல் முகவரியை நிர்ணயிக்கவும்.";
					case "vi": return "Thiết lập địa chỉ Email mà từ đó hóa đơn, bảng báo giá, đơn đặt hàng, báo cáo và các tài liệu khác sẽ được gửi đi từ khi sử dụng chức năng email.";
					default: return "Set email address from which invoices, quotes, orders, reports and other documents should be sent from when using Email function."; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Returns an action label for sending a document by email as a PDF, using the same
		/// exact-match selection and English fallback as the other properties.
		/// </summary>
		internal static string EmailAsPdf
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "ar": return "إرسال بريد إلكتروني بصيغة PDF."; // arabic
					case "bg": return "Изпрати на е-Адрес като PDF"; // Bulgarian
					case "bs": return "Šalji mailom PDF";
					case "da": return "E-mail som PDF"; // danish
					case "de": return "Emails als PDF";
					case "dv": return "ޕީޑީއެފްކޮށް އީމެއިލްކުރުން";
					case "el": return "Αποστολή ως PDF";
					case "es": return "Adjuntar como pdf en correo electrónico";
					case "et": return "E-maili PDF manusena";
					case "fi": return "PDF sähköpostiin";
					case "fr": return "Envoyer par courriel en PDF";
					case "hr": return "email kao pdf";
					case "hu": return "Küldés e-mailben PDF formában";
					case "id": return "Emal dengan format PDF";
					case "is": return "Senda í tölvupósti sem PDF skjal"; // icelandic
					case "it": return "Email come PDF";
					case "mk": return "Прати како PDF"; // macedonian
					case "ms": return "Email sebagai PDF"; // Malay
					case "nl": return "E-mail als PDF";
					case "no": return "Send e-post som PDF"; // norwegian
					case "pl": return "Wyślij jako PDF";
					case "pt": return "Email em PDF";
					case "ru": return "Email в PDF";
					case "sl": return "Pošlji kot PDF";
					case "sr": return "Pošaljite na e-mail kao PDF"; // serbian
					case "ta": return "PDF ஆக மின்னஞ்சல் அனுப்பு";
					case "vi": return "Thư điện tử dưới dạng PDF";
					default: return "Email as PDF"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Returns a plural heading. Several cases, such as "el", "es" and "nl", return the same
		/// text as the default, so for those names the result is the same whether or not their case
		/// is present.
		/// </summary>
		internal static string Emails
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "da": return "E-mails"; // danish
					case "de": return "E-Mails"; // german
					case "dv": return "އީމެއިލް";
					case "el": return "Emails";
					case "es": return "Emails";
					case "et": return "E-kirjad";
					case "fi": return "Sähköpostit";
					case "fr": return "Courriels";
					case "hu": return "Emailek";
					case "is": return "Póstföng";
					case "lt": return "El. pašto adresai";
					case "nl": return "Emails";
					case "no": return "Epost"; // norwegian
					case "sr": return "E-mail-ovi"; // serbian
					case "ta": return "மின்னஞ்சல்கள்";
					case "vi": return "Các thư điện tử";
					// The "tr" case comes after "vi" here. A string switch matches by value, not
					// by position, so the order of cases does not change any result. Adding a case
					// with a label that is already used would not compile, which gives an early
					// check when adding a language.
					case "tr": return "E-Postalar";
					default: return "Emails"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Returns a settings heading. As in Emails, the "tr" case comes last, and its position has
		/// no effect on which text is chosen.
		/// </summary>
		internal static string EmailSettings
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "ar": return "إعدادات البريد الإلكتروني"; // arabic
					case "da": return "E-mail indstillinger"; // danish
					case "de": return "Email Einstellungen"; // german
					case "dv": return "އީމެއިލް ސެޓިންގްސް";
					case "el": return "Ρυθμίσεις Email";
					case "es": return "Configuración de email";
					case "et": return "E-maili seaded";
					case "fi": return "Sähköpostin asetukset";
					case "fr": return "Paramètres du courriel";
					case "hu": return "Email beállítások";
					case "id": return "Pengaturan Email";
					case "is": return "Póstfang, stillingar";
					case "lt": return "El. pašto nuostatos";
					case "mk": return "Подесувања за е-пошта";
					case "nl": return "E-mail instellingen";
					case "no": return "Epost Instillinger";
					case "pl": return "Ustawienia email";
					case "pt": return "Configurações e-mail";
					case "ru": return "Настройки отправки почты";
					case "sr": return "Podešavanje emaila";
					case "ta": return "மின்னஞ்சல் அமைப்புகள்";
					case "vi": return "Thiết lập Email";
					case "tr": return "E-Posta Ayarları";
					default: return "Email Settings"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Returns an account label with the smallest language list in this file, thirteen codes.
		/// For example, "fr" or "pl" get the English text here while EmailAddress translates them.
		/// </summary>
		internal static string EmployeeClearingAccount
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "da": return "Medarbejder konto"; // danish
					case "de": return "Angestellten-Verrechnungskonto"; // german
					case "el": return "Κινήσεις Μισθοδοσίας";
					case "es": return "Cuenta de compensacion para sueldos";
					case "et": return "Töötaja arveldusarve";
					case "fi": return "Palkkojen selvitystili";
					case "is": return "Uppgjör starfsmanns";
					case "nl": return "Werknemer rekening";
					case "no": return "Ansatt Lønnings Utbetaling"; // norwegian
					case "ru": return "Счет для выплат зарплат";
					case "ta": return "ஊழியர் தீர்வு கணக்கு";
					case "tr": return "Personele Borçlar Hesabı";
					case "vi": return "Tài khoản thanh toán nhân viên";
					default: return "Employee clearing account"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Returns the heading for staff. "it" and "sr" are translated here but not in
		/// EmployeeClearingAccount just above, so those two labels can differ in language.
		/// </summary>
		internal static string Employees
		{
			get
			{
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "da": return "Ansatte"; // danish
					case "de": return "Angestellte"; // german
					case "dv": return "މުވައްޒަފުން";
					case "el": return "Ανθρώπινο Δυναμικό"; // greek
					case "es": return "Empleados";
					case "et": return "Töötajad";
					case "fi": return "Työntekijät";
					case "hu": return "Alkalmazottak";
					case "is": return "Starfsmenn";
					case "it": return "Dipendenti";
					case "nl": return "Personeel";
					case "no": return "Ansatte"; // norwegian
					case "ru": return "Сотрудники";
					case "sr": return "Zaposleni"; // serbian
					case "ta": return "ஊழியர்கள்";
					case "tr": return "Personel";
					case "vi": return "Nhân viên";
					default: return "Employees"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Returns a word to display for an empty value. It is ordinary display text, not related
		/// to string.Empty, and no listed code or the default gives an empty string.
		/// </summary>
		internal static string Empty
		{
			get
			{
				string lang = LanguageInfo.Current.Name;
				
				switch(lang)
				{
					case "ar": return "فارغ";
					case "da": return "Tom"; // danish
					case "de": return "Leer"; // german
					case "dv": return "ނެތް";
					case "el": return "Κενό";
					case "es": return "Vacío";
					case "et": return "Tühi";
					case "fi": return "Tyhjä";
					case "fr": return "Vide";
					case "hu": return "Üres";
					case "id": return "Kosong";
					case "is": return "Tómt";
					case "lt": return "Tuščia";
					case "mk": return "Празно";
					case "nl": return "Leeg";
					case "no": return "Tom"; // norwegian
					case "pl": return "Puste";
					case "pt": return "Vazio";
					case "ru": return "пустой";
					case "sl": return "Prazno";
					case "sr": return "Prazno";
					case "ta": return "வெறுமையானது";
					case "tr": return "Boş";
					case "vi": return "Trống";
					default: return "Empty"; // English or any unknown
				}
			}
		}

		/// <summary>
		/// Returns a full sentence of status text about a bank account, with the English sentence
		/// as the default and no placeholder to fill.
		/// </summary>
		internal static string EnableCustomBankReconciliationDate
		{
			get
			{
				// As in every property here, the name is read on each access, so the sentence
				// follows the language that is current when it is read.
				string lang = LanguageInfo.Current.Name;

				switch(lang)
				{
					case "ar": return "الخدمات الإلكترونية غير متاحة لهذا الحساب البنكي"; // arabic
					case "da": return "internet bankkontakt er ikke tilgængelig for denne bankkonto"; // danish
					case "de": return "Internetbanking ist für dieses Bankkonto nicht verfügbar"; // german
					case "dv": return "މި އެކައުންޓްގެ އޮންލައިން ބޭންކިންގ ނެތެވެ.";
					case "el": return "Το Internet banking δεν είναι διαθέσιμο για αυτό το τραπεζικό λογαριασμό";
					case "es": return "Banca electrónica no está disponible para esta cuenta bancaria";
					case "et": return "Internetipangandus pole saadaval sellele pangakontole";
					case "fi": return "Tällä pankkitilillä ei voi käyttää internettiä";
					case "fr": return "La gestion en ligne n&#39;est pas disponible pour ce compte bancaire";
					case "hr": return "internet bankarstvo nije dostupno za ovaj račun";
					case "hu": return "Internet banki forgalmazás nem lehetséges ezen a bankszámlán";
					case "id": return "Internet Banking tidak tersedia untuk akun bank ini";
					case "is": return "Netbanki er ekki til staðar fyrir þennan bankareikning"; // islandic
					case "it": return "Home banking non è disponibile per questo conto";
					case "lt": return "Šiai sąskaitai Interneto bankininkystė negalima";
					case "mk": return "Интернет банкарство не е достапно за оваа банкарска сметка";
					case "nl": return "Internet bankieren is niet beschikbaar voor deze bank rekening";
					case "no": return "Nettbank er ikke tilgjengelig for denne bankkontoen"; // norwegian
					case "pl": return "Bankowośc internetowa nie jest dostepna dla tego rachunku bankowego.";
					case "pt": return "Internet banking não está disponível para esta conta bancária";
					case "ru": return "интернет-банкинг не доступен для этого банковского счёта";
					case "sl": return "Spletno bančništvo ni na voljo za ta bančni račun";
					case "sr": return "Internet bankarstvo nije dostupno za ovaj bankovni račun";  // serbian
					case "ta": return "இந்த வங்கி கணக்கிற்கு இணைய வழி வங்கிச் சேவைகள் கிடையாது.";
					case "tr": return "İnternet bankacılığı bu banka hesabı için geçerli değildir.";
					case "vi": return "Tài khoản này không sử dụng dịch vụ thanh toán trực tuyến";
					default: return "Internet banking is not available for this bank account"; // English or any unknown
				}
			}
		}
	}
}
