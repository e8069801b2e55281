/*
 * Returns user-interface text in the language named by LanguageInfo.Current.Name, with one
 * read-only static property per message. Every getter follows the same pattern: it reads the
 * current language name on each call, switches on it using exact matches of short codes such as
 * "de" or "ta", and returns a fixed literal. Any name that is not listed gets an English default.
 * Nothing is cached and no state is kept, so a change of current language shows up on the next
 * property read. Some entries are composite-format templates with a {0} slot that a caller fills
 * with a count.
 */
namespace ManagerServer.Globalization {
	internal static partial class Strings {
		/// <summary>
		/// Title text for payments without a category. Its language list differs from
		/// UncategorizedPaymentsCount: "bg", "hu" and "tr" have a case here but none there. A
		/// Bulgarian session therefore gets a Bulgarian title next to the English default count
		/// sentence.
		/// </summary>
		internal static string UncategorizedPayments {
			// Getter only, with no setter and no backing field, so the text can change only by
			// editing these literals.
			get {
				// A switch on a string compares ordinally and case-sensitively. "DE", or a
				// regional name such as "pt-BR", matches no case and falls to the default. A null
				// Name also reaches the default, because there is no case null.
				switch (LanguageInfo.Current.Name) {
				case "ar": return "دفعات غير مصنفة";
				case "bg": return "Неопределени плащания";
				case "da": return "Betalinger uden kategori";
				case "de": return "Unkategorisierte Belege";
				// Thaana is written right to left. The literal is stored in logical order, and the
				// rendering layer decides its display direction, not this getter.
				case "dv": return "ކެޓަގަރައިޒް ނުކުރާ ޕޭމަންޓްތައް";
				case "el": return "Πληρωμές χωρίς κατηγορία";
				case "es": return "Pagos sin categorizar";
				case "et": return "Kategoriseerimata maksed";
				case "fi": return "Luokittelemattomat maksut";
				case "fr": return "Règlements non-catégorisés";
				case "hu": return "Nem kategorizált ügyletek";
				case "id": return "Pembayaran Tak Terkategori";
				case "is": return "Óflokkaðar greiðslur";
				case "lt": return "Nepriskirti mokėjimai";
				case "mk": return "Некатегоризирани плаќања";
				case "nl": return "Niet gecatagoriseerde betalingen";
				case "no": return "Ukategoriserte betalinger";
				case "pl": return "Nieskategoryzowane płatności";
				case "pt": return "Pagamentos sem categoria";
				case "ru": return "Некатегоризированные платежи";
				case "sr": return "Nekategorisana plaćanja";
				case "ta": return "வகைப்படுத்தப்படாத கொடுப்பனவுகள்";
				case "tr": return "Kategorilenmemiş ödemeler";
				case "vi": return "Thanh toán chưa được phân loại";
				// Fallback for every unlisted language, including a null name. Every path ends in
				// a literal, so the property never returns null.
				default: return "Uncategorized payments";
				}
			}
		}
		/// <summary>
		/// A composite-format template, not finished text: the {0} slot takes the count. With the
		/// default case, string.Format(Strings.UncategorizedPaymentsCount, 7) gives "This bank
		/// account contains 7 uncategorized payments". The getter does no formatting and picks no
		/// plural form, so 1 and 7 get the same wording.
		/// </summary>
		internal static string UncategorizedPaymentsCount {
			get {
				// Same exact-match rule as the title property, with its own separate case list.
				// Adding a language to one switch does not add it to the other.
				switch (LanguageInfo.Current.Name) {
				// The Arabic template places {0} inside right-to-left text with no direction
				// marks. How the digits sit is left to the bidirectional rules of whatever renders
				// the formatted string.
				case "ar": return "هذا الحساب البنكي يحتوي على {0} دفعات غير مصنفة.";
				case "da": return "Denne bankkonto indeholder {0} ikke kategoriserede betalinger";
				case "de": return "Dieses Bank-Konto enthält {0} unkategorisierte Zahlungen";
				case "dv": return "މި އެކައުންޓުގައި ކެޓަގަރައިޒް ނުކުރާ \u200E{0}\u200E ޕޭމަންޓް އެބައިން.";
				case "el": return "Αυτός ο τραπεζικός λογαριασμός περιέχει {0} πληρωμές χωρίς κατηγορία";
				case "es": return "Esta cuenta bancaria tiene {0} pagos sin categorizar";
				case "et": return "See pangakonto sisaldab {0} kategoriseerimata makset";
				case "fi": return "Tällä pankkitilillä on {0} luokittelematonta tapahtumaa";
				case "fr": return "Ce compte bancaire comprend {0} règlements non catégorisés";
				case "id": return "Akun bank ini berisi {0} pembayaran uncategorized";
				case "is": return "Þessi bankareikningur inniheldur {0} óflokkað greiðslur";
				case "lt": return "Ši banko sąskaita turi {0} nepriskirtus mokėjimus";
				case "mk": return "Оваа банкарска сметка содржи {0} некатегоризирани плаќања";
				case "nl": return "Deze bank rekening bevat {0} nog niet gecatagoriseerde betalingen";
				case "no": return "Denne bankkontoen inneholder {0} ukategoriserte betalinger";
				case "pl": return "Ten rachunek ma {0} nieskategoryzowanych wypływów.";
				case "pt": return "Esta conta bancária contém{0}pagamentos não categorizados";
				case "ru": return "На банковском счету {0} некатегоризированных платежей";
				case "sr": return "Ovaj bankovni račun sadrži {0} nekategorisanih plaćanja";
				case "ta": return "உங்கள் வங்கி கணக்கில் {0} வகைப்படுத்தப்படாத பண வழங்கல்கள் உள்ளன.";
				case "vi": return "Tài khoản ngân hàng này có chứa {0} thanh toán chưa được phân loại";
				// English template used when no case matches. Any caller that formats this
				// property must supply exactly one argument for index 0, otherwise string.Format
				// throws a FormatException.
				default: return "This bank account contains {0} uncategorized payments";
				}
			}
		}
		/// <summary>
		/// Receipts counterpart of UncategorizedPayments with its own case list. "ru" has no case
		/// here, so a Russian session gets the English default here while UncategorizedPayments
		/// returns Russian.
		/// </summary>
		internal static string UncategorizedReceipts {
			get {
				// Reads LanguageInfo.Current.Name again rather than sharing a value with the
				// payments getters. Two properties read at different moments could therefore
				// reflect different languages if the current language changes in between.
				switch (LanguageInfo.Current.Name) {
				case "ar": return "سندات استلام غير مصنفة";
				case "bg": return "Неопределени постъпления";
				case "da": return "Kvitteringer uden kategori";
				case "de": return "unkategorisierte Belege";
				case "dv": return "ކެޓަގަރައިޒް ނުކުރާ ރިސިޕްޓްތައް";
				case "el": return "Εισπράξεις χωρίς κατηγορία";
				case "es": return "Recibos sin categorizar";
				case "et": return "Kategoriseerimata kirjed";
				case "fi": return "Luokittelemattomat kuitit";
				case "fr": return "Reçus non-catégorisés";
				case "hu": return "Nem kategorizált bizonylatok";
				case "id": return "Penerimaan Tak Terkategori";
				case "is": return "Óflokkaðir reikningar";
				case "lt": return "Nepriskirti gavimai";
				case "mk": return "Некатегоризирани примања";
				case "nl": return "Niet gecatagoriseerde stortingen";
				case "no": return "Ukategoriserte kvitteringer";
				case "pl": return "Nieskategoryzowane pokwitowania receipts";
				case "pt": return "Recibos sem categoria";
				case "sr": return "Nekategorisani računi";
				case "ta": return "வகைப்படுத்தப்படாத வரவுகள்";
				case "tr": return "Kategorilenmemiş makbuzlar";
				case "vi": return "Biên nhận chưa được phân loại";
				default: return "Uncategorized receipts";
				}
			}
		}
		/// <summary>
		/// Same {0} contract as UncategorizedPaymentsCount. Under the default, formatting with a
		/// count of 0 gives "This bank account contains 0 uncategorized receipts", because there is
		/// no separate zero-count wording. "ru", "bg", "hu" and "tr" have no case here, so they get
		/// that English text.
		/// </summary>
		internal static string UncategorizedReceiptsCount {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar": return "هذا الحساب البنكي يحتوي على {0} سندات قبض غير مصنفة.";
				case "da": return "Denne bankkonto indeholder {0} ikke kategoriserede poster";
				case "de": return "Dieses Bankkonto enthält {0} unkategorisierte Belege";
				// Uses the same left-to-right marks as the payments count template, so the number
				// is bracketed the same way in both Thaana count sentences.
				case "dv": return "މި އެކައުންޓުގައި ކެޓަގަރައިޒް ނުކުރާ \u200E{0}\u200E ރިސިޕްޓް އެބައިން.";
				case "el": return "Αυτός ο τραπεζικός λογαριασμός περιέχει {0} εισπράξεις χωρίς κατηγορία";
				case "es": return "Esta cuenta bancaria contiene {0} recibos sin categorizar";
				case "et": return "See pangakonto sisaldab {0} kategoriseerimata kirjet";
				case "fi": return "Tällä pankkitilillä on {0} luokittelematonta tapahtumaa";
				case "fr": return "Ce compte bancaire comprend {0} reçus non catégorisés";
				case "id": return "Akun bank ini berisi {0} penerimaan uncategorized";
				case "is": return "Þessi bankareikningur inniheldur  {0} óflokkað kvittanir";
				case "lt": return "Ši banko sąskaita turi {0} nepriskirtus gavimus";
				case "mk": return "Оваа банкарска сметка содржи {0} некатегоризирани примања";
				case "nl": return "Deze bank rekening bevat {0} nog niet gecatagoriseerde stortingen";
				case "no": return "Denne bankkontoen inneholder {0} ukategoriserte kvitteringer";
				case "pl": return "Ten rachunek ma {0} nieskategoryzowanych pokwitowań (receipts)";
				case "pt": return "Esta conta bancária contém{0}recibos não categorizados";
				case "sr": return "Ovaj bankovni račun sadrži {0} nekategorisanih računa";
				case "ta": return "உங்கள் வங்கி கணக்கில் {0} வகைப்படுத்தப்படாத வரவுகள் உள்ளன.";
				case "vi": return "Tài khoản ngân hàng này có chứa {0} biên nhận chưa được phân loại";
				// English fallback template with a single {0} slot, matching the placeholder index
				// every listed case uses.
				default: return "This bank account contains {0} uncategorized receipts";
				}
			}
		}
		/// <summary>
		/// Label for the undo action. "sl" has a case here but is absent from the four
		/// uncategorized properties above. Each property keeps an independent language list and has
		/// to be checked on its own when a language is added.
		/// </summary>
		internal static string Undo {
			get {
				// There are no placeholders in any of these literals, so the result can be shown
				// directly without string.Format.
				switch (LanguageInfo.Current.Name) {
				case "ar": return "تراجع";
				case "da": return "Fortryde";
				case "de": return "Rückgängig";
				case "dv": return "އަންޑޫ";
				case "el": return "Αναίρεση";
				case "es": return "Deshacer";
				case "et": return "Tühista";
				case "fi": return "Peru";
				case "fr": return "Annuler";
				case "hu": return "Visszavon";
				case "id": return "Batalkan";
				case "is": return "Eldra";
				case "lt": return "Atšaukti";
				case "nl": return "Ongedaan maken";
				case "no": return "Angre";
				case "pl": return "Cofnij";
				case "pt": return "Desfazer";
				case "ru": return "аннулировать";
				case "sl": return "Razveljavi";
				case "sr": return "Korak nazad";
				case "ta": return "மீளமை / முன்செயல் நீக்கு";
				case "tr": return "Geri al";
				case "vi": return "Hoàn tác";
				default: return "Undo";
				}
			}
		}
		/// <summary>
		/// Covers more languages than the earlier properties here, adding codes such as "cs", "sv",
		/// "th" and "uk". Coverage grows per property, not across the class.
		/// </summary>
		internal static string Unit_price {
			get {
				// A language absent from this list, for example "zh", falls to the English default
				// even though Update lists "zh-CN". A near match does not carry over between
				// properties.
				switch (LanguageInfo.Current.Name) {
				case "ar": return "السعر الإفرادي";
				case "az": return "Unitprice";
				case "bg": return "Единична цена";
				case "bs": return "Jedinična cijena";
				case "cs": return "Jednotková cena";
				case "da": return "Enhedspris";
				case "de": return "Einzelpreis";
				case "dv": return "ޔުނިޓް ޕްރައިސް";
				case "el": return "Τιμή Μονάδας";
				case "es": return "Precio unitario";
				case "et": return "Hind";
				case "fa": return "قیمت واحد";
				case "fi": return "á hinta";
				case "fr": return "Prix unitaire";
				case "gl": return "Precio Unitario";
				case "hr": return "Jedinična cijena";
				case "hu": return "Egységár";
				case "id": return "Harga Satuan";
				case "is": return "Ein. verð";
				case "it": return "Prezzo unitario";
				case "lt": return "Vieneto kaina";
				case "mk": return "Цена";
				case "ms": return "Harga unit";
				case "nl": return "Eenheidsprijs";
				case "no": return "Enhetspris";
				case "pl": return "Cena jednostkowa";
				case "pt": return "Preço Unitário";
				case "ro": return "Preț";
				case "ru": return "Цена";
				case "sk": return "Cena za kus";
				case "sl": return "Cena na enoto";
				case "sr": return "Cena po jedinici";
				case "sv": return "Styckpris";
				case "ta": return "அலகு விலை";
				case "th": return "ราคาต่อหน่วย";
				case "tr": return "Birim Fiyat";
				case "uk": return "Ціна за од.";
				case "vi": return "Đơn giá";
				// Returned for any code not listed above, including regional forms of listed
				// languages such as "de-AT".
				default: return "Unit price";
				}
			}
		}
		/// <summary>
		/// Returns one fixed word per language, independent of the item it labels. Two reads under
		/// the same language give the same string, so any numbering that tells several unnamed
		/// items apart has to be added by the caller.
		/// </summary>
		internal static string Unnamed {
			get {
				// Among the largest case lists in this class. A Name that appears in no other
				// switch, such as "ka" or "ne", still gets localized text here while most other
				// properties return English for it.
				switch (LanguageInfo.Current.Name) {
				case "ar": return "بدون إسم";
				case "az": return "Adsız";
				case "bg": return "Без име";
				case "bn": return "নামহীন";
				case "bs": return "Neimenovan";
				case "cs": return "Nepojmenováno";
				case "da": return "Intet navn";
				case "de": return "Unbenannt";
				case "dv": return "ނަމެއްނެތް";
				case "el": return "Ανώνυμο";
				case "es": return "Sin nombre";
				case "et": return "Nimetu";
				case "fa": return "بدون نام";
				case "fi": return "Nimetön";
				case "fr": return "sans titre";
				case "fy": return "Nammeleas";
				case "gl": return "Sen nome";
				case "hr": return "Neimenovano";
				case "hu": return "Névtelen";
				case "id": return "Tanpa Nama";
				case "is": return "Ónefnt skjal";
				case "it": return "Senza nome";
				case "ka": return "უსახელო";
				case "lt": return "Be pavadinimo";
				case "mk": return "Без име";
				case "ms": return "Tiada Nama";
				case "ne": return "बेनाम";
				case "nl": return "Naamloos";
				case "no": return "Uten navn";
				case "pl": return "Bez_nazwy";
				case "pt": return "Sem Nome";
				case "ro": return "Fără nume";
				case "ru": return "Без названия";
				case "sk": return "Bez názvu";
				case "sl": return "Neimenovan";
				case "sr": return "Neimenovano";
				case "sv": return "Namnlös";
				case "ta": return "பெயரிடப்படாத";
				case "th": return "ไม่มีชื่อ";
				case "tr": return "İsimsiz";
				case "uk": return "Без імені";
				case "ur": return "نا معلوم";
				case "vi": return "Tên mặc định";
				// Fallback when the current language name has no case above.
				default: return "Unnamed";
				}
			}
		}
		/// <summary>
		/// Heading text for unpaid invoices, with no {0} slot. "it" has a case here but not in the
		/// uncategorized properties, so an Italian session sees Italian here and English there.
		/// </summary>
		internal static string UnpaidInvoices {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar": return "فاتورة غير مدفوعة";
				case "da": return "Ubetalte fakturaer";
				case "de": return "Unbezahlte Rechnungen";
				case "dv": return "ފައިސާ ނުދައްކާ އިންވޮއިސްތައް";
				case "el": return "Ανεξόφλητα τιμολόγια";
				case "es": return "Facturas sin pagar";
				case "et": return "Tasumata arved";
				case "fi": return "Maksamattomat laskut";
				case "fr": return "Factures impayées";
				case "hu": return "Kifizetetlen számlák";
				case "id": return "Faktur belum dibayar";
				case "is": return "Ógreiddir reikningar";
				case "it": return "Fatture non pagate";
				case "lt": return "Neapmokėtos sąskaitos";
				case "nl": return "Onbetaalde facturen";
				case "no": return "Ubetalte fakturaer";
				case "pt": return "Faturas por pagar";
				case "ru": return "Неоплаченные счета-фактуры";
				case "sr": return "Neplaćeni računi";
				case "ta": return "கொடுபடா விவரப்பட்டியல்கள்";
				case "tr": return "Ödenmeyen Faturalar";
				case "vi": return "Hóa đơn chưa thanh toán";
				// English default returned for any language name not matched by a case above.
				default: return "Unpaid invoices";
				}
			}
		}
		/// <summary>
		/// Label for an end bound. The returned length varies widely by language, from two letters
		/// to a multi-word phrase, so any layout that places it beside a value has to allow for the
		/// longer forms.
		/// </summary>
		internal static string Until {
			get {
				// Evaluated on every read, so a label built once and cached by a caller will not
				// follow a later language change.
				switch (LanguageInfo.Current.Name) {
				case "ar": return "حتى";
				case "az": return "Qeyd edilən tarixədək";
				case "bg": return "До";
				case "bn": return "পর্যন্ত";
				case "bs": return "Do";
				case "da": return "Indtil";
				case "de": return "Bis";
				case "dv": return "އަށް";
				case "el": return "Μέχρι τις";
				case "es": return "Hasta";
				case "et": return "Kuni";
				case "fa": return "تا تاریخ";
				case "fi": return "Saakka";
				case "fr": return "jusqu&#x27;à";
				case "fy": return "Oant";
				case "gl": return "Ata";
				case "hr": return "do";
				case "hu": return "Időpontig";
				case "id": return "Sampai Tanggal";
				case "is": return "Þar til";
				case "it": return "Fino a";
				case "kk": return "Дейін";
				case "lt": return "Iki";
				case "mk": return "До";
				case "ms": return "Sehingga";
				case "ne": return "सम्म";
				case "nl": return "Tot";
				case "no": return "Frem til";
				case "pl": return "Do";
				case "pt": return "Até";
				case "ro": return "Până la";
				case "ru": return "До";
				case "sk": return "Do";
				case "sl": return "Do";
				case "sr": return "Do";
				case "sv": return "Tills";
				case "ta": return "வரைக்கும்";
				case "th": return "จนถึง";
				case "tr": return "Tarihine kadar";
				case "uk": return "До";
				case "ur": return "جب تک";
				case "vi": return "Cho đến";
				default: return "Until";
				}
			}
		}
		/// <summary>
		/// The only property here with a region-qualified case. Every other case in this switch is
		/// a bare two-letter code.
		/// </summary>
		internal static string Update {
			get {
				switch (LanguageInfo.Current.Name) {
				case "af": return "Update";
				case "ar": return "تحديث";
				case "az": return "Yeniləmə";
				case "bg": return "Актуализирай";
				case "bn": return "হালনাগাদ করুন";
				case "bs": return "Ažuriraj";
				case "cs": return "Aktualizovat";
				case "da": return "Opdater";
				case "de": return "Aktualisieren";
				case "dv": return "އަޕްޑޭޓްކުރޭ";
				case "el": return "Ενημέρωση";
				case "es": return "Actualizar";
				case "et": return "Värskenda";
				case "fa": return "بروزرسانی";
				case "fi": return "Päivitä";
				case "fr": return "Mise à jour";
				case "fy": return "Fernije";
				case "gl": return "Actualizar";
				case "hr": return "Dopuna";
				case "hu": return "Frissít";
				case "id": return "Perbaharui";
				case "is": return "Uppfæra";
				case "it": return "Aggiorna";
				case "ka": return "განახლება";
				case "kk": return "Жаңала";
				case "lt": return "Atnaujinti";
				case "mk": return "Ажурирај";
				case "mn": return "Шинэчлэх";
				case "ms": return "Kemaskini";
				case "nl": return "Bijwerken";
				case "no": return "Oppdater";
				case "pl": return "Aktualizuj";
				case "pt": return "Atualizar";
				case "ro": return "Actualizare";
				// Only the "ru" case is reached for Russian. A Name of "ru-RU" does not match and
				// returns the English default.
				case "ru": return "Изменить";
				case "sk": return "Aktualizovať";
				case "sl": return "Posodobitev";
				case "sr": return "Ažuriraj podatke";
				case "sv": return "Uppdatera";
				case "ta": return "மேம்படுத்தல்";
				case "th": return "อัพเดท";
				case "tr": return "Güncelle";
				case "uk": return "Зберігти";
				case "ur": return "تصیحح کریں";
				case "vi": return "Cập nhật";
				// Matching is exact, so "zh-CN" gets this text while "zh" or "zh-TW" fall to the
				// English default below.
				case "zh-CN": return "更新";
				default: return "Update";
				}
			}
		}
		/// <summary>
		/// A full-sentence message about a file that was used by a newer version of the
		/// application. It contains no placeholders and no braces, so no version number is
		/// inserted, and passing it through string.Format with no arguments returns it unchanged.
		/// </summary>
		internal static string Upgrade_necessary {
			get {
				// Same exact-match switch as the short labels. The length of the literal has no
				// effect on selection; only the language name decides which sentence is returned.
				switch (LanguageInfo.Current.Name) {
				case "ar": return "يبدو أنك تحاول فتح ملف سبق استخدامه عبر نسخة أحدث من برنامج Manager. قم بالتحديث إلى الإصدار الأخير من برنامج Manager وحاول فتح هذا الملف مرة أخرى.";
				case "az": return "Managerversionoffile";
				case "bg": return "Вие се опитвате да отворите файл, който вече е бил използван от по-нова версия на Мениджър. Актуализирайте Мениджър до най-новата версия и се опитайте да отворите файла отново.";
				case "bs": return "Izgleda da pokušavate otvoriti datoteku koja je već otvorena u novijoj verziji Menadžera. Nadogradite (ažurirajte) na najnoviju verziju Menadžera, zatim ponovo pokušajte da otvorite ovu datoteku.";
				case "da": return "Det lader til at du forsøger at åbne en fil der er gemt med en nyere version af Manager. Opdater til seneste version af Manager og prøv at åbne filen igen.";
				case "de": return "Es scheint du versuchst eine Datei zu öffnen welche bereits mit einer neueren Version von Manager geöffnet wurde. Aktualisiere auf die neueste Version von Manager und versuche die Datei erneut zu öffnen.";
				case "dv": return "ފަހުގެ އަޕްޑޭޓް ކުރޭ";
				case "el": return "Το αρχείο που προσπαθείτε να ανοίξετε, έχει δημιουργηθεί με μια νεότερη έκδοση του Manager. Παρακαλούμε αναβαθμίστε στην τελευταία έκδοση και προσπαθήστε ξανά.";
				case "es": return "Parece que está tratando de abrir un archivo que ya ha sido abierto por una versión más actualizada de Manager. Actualice a la última versión de Manager e intente abrir el archivo nuevamente.";
				case "et": return "Sa proovid avada faili, mis on juba avatud Manager&#39;i uuema versiooni poolt. Uuenda Manager uusimaks versiooniks ja proovi uuesti.";
				case "fa": return "به نظر می آید شما در حال تلاش برای دسترسی به پرونده ای هستید که با نسخه ای بروزتر از Manager مشاهده و بازبینی شده. لطفاً نسخه Manager خود را بروزرسانی نموده و مجدداً جهت دستری به این پرونده اقدام نمائید.";
				case "fi": return "Näyttää siltä, että yrität avata tiedostoa, joka on jo ollut jo käytössä uudemmalla Managerilla. Päivitä uusimpaan Manager -versioon ja yritä avata tiedosto uudelleen.";
				case "fr": return "Il semblerait que vous essayez d&#39;ouvrir un fichier qui a été ouvert avec une version plus récente de Manager. Mettez votre version de Manager à jour et ré-essayez.";
				case "hr": return "Čini se da pokušavate otvoriti datoteku kojoj već pristupa nova verzija Managera. Nadogradite Manager na najnoviju verziju i pokušajte ponovno otvoriti datoteku.";
				case "hu": return "Egy már újabb kiadású Manager szoftverrel frissített fájlt akar megnyitni. Frissítse a szoftverét a legújabb verzióra a megnyitáshoz.";
				case "id": return "Anda mencoba membuka file yang telah diakses Manager versi terbaru. Lakukan pengkinian Manager versi terbaru dan coba untuk membuka lagi file tersebut.";
				case "is": return "Þú ert að gera tilraun við að opna skjal sem tilheyrir nýrri útgáfu af Manager. - Uppfærðu Manager upp í nýjustu útgáfu og reyndu aftur.";
				case "it": return "Sembra che tu stia provando ad aprire un file che è già stato aggiornato ad una nuova versione di Manager. Aggiorna all&#39;ultima versione e riprova ad aprirlo.";
				case "lt": return "Galimai Jūs bandote atverti bylą, naudojamą naujos Manager versijos. Atnaujinkite Manager programą ir tada vėl bandykite atverti bylą.";
				case "mk": return "Се чини дека се обидувате да отворете фајл кој е веќе отворен од понова верзија на Manager. Надградете го Мanager со најновата верзија и обидете се повторно.";
				case "ms": return "Kelihatan anda sedang mencuba untuk membuka fail yang telah diakses oleh versi Manager terbaharu. Naik taraf ke Manager versi terkini dan cuba buka fail ini semula";
				case "nl": return "Kennelijk probeer je een bestand te openen dat al geopend is geweest in een nieuwere versie van Manager. Installeer de laatste versie van Manager en probeer het opnieuw.";
				case "no": return "Det virker som om du prøver å åpne en fil som er allerede er åpnet av nyere versjon av Manager. Oppgradere til den nyeste versjonen av Manager og prøv å åpne filen på nytt.";
				case "pl": return "Wygląda na to, że próbujesz otworzyć plik utworzony w nowszej wersji programu Manager. Zaktualizuj program Manager do najnowszej wersji i spróbuj ponownie otworzyć ten plik.";
				case "pt": return "Parece que está tentar abrir um ficheiro que já foi alterado com uma versão mais recente do Manager.Faça o Upgrade da versão mais recente e tente abrir o ficheiro de novo.";
				case "ro": return "Se pare că încercați să deschideți un fișier care a fost deja accesate cu o versiune mai nouă de Manager. Faceti o actualizare la cea mai recentă versiune de Manager și încercați să deschideți din nou acest fișier.";
				case "ru": return "Кажется, вы пытаетесь открыть файл, который уже был доступен в новой версии Manager. Обновите до последней версии Manager и попробуйте открыть файл заново";
				case "sl": return "Kot kaže poskušate odpreti datoteko, do katere že dostopa novejša verzija Managerja. Izvedite nadgradnjo na novejšo verzijo Managerja in poskusite odpreti to datoteko ponovno.";
				case "sr": return "Izgleda da pokušavate da otvorite dokument kome je već pristupila nova verzija Manager-a. Nadogradite na poslednju verziju Manager-a i probajte ponovo da otvorite dokument.";
				case "sv": return "Du försöker öppna en fil som använts i en senare version av Manager. Uppdatera till senaste versionen och försök igen.";
				case "ta": return "நீங்கள் திறக்க முயற்சி செய்யும் கோப்பு ஏற்கனவே புதிய பதிப்பான Manager மூலம் சேமிக்கப்பட்டது. Manager இன் சமீபத்திய பதிப்பிற்கு மேம்படுத்திய பிறகு மீண்டும் இந்த கோப்பை திறக்க முயற்சி செய்யவும்.";
				case "th": return "คุณกำลังเปิดไฟล์ที่ใช้กับเวอร์ชั่นใหม่ ให้ทำการอัพเกรด Manager เป็นเวอร์ชั่นใหม่และทำการเปิดไฟล์นี้อีกครั้ง";
				case "uk": return "Ви намагаєтсь відкрити файл, який вже був відкритий більш новою версією програми Manager. Зробіто оновлення програми і спробуйте ще раз.";
				case "vi": return "Có vẻ như bạn đang cố gắng để mở một tập tin mà đã được đã được truy cập bởi phiên bản mới hơn của phần mềm. Nâng cấp lên phiên bản mới nhất của phần mềm và cố gắng để mở tập tin này một lần nữa.";
				// English fallback sentence, returned whenever the current language name matches
				// none of the cases above.
				default: return "It appears you are trying to open a file which has been already accessed by newer version of Manager. Upgrade to the latest version of Manager and try to open this file again.";
				}
			}
		}
		/// <summary>
		/// Label for a setting that selects an SMTP server. The getter only returns text; it reads
		/// and changes no mail configuration.
		/// </summary>
		internal static string UseCustomSmtpServer {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar": return "استخدم خادم رئيس آخر";
				case "da": return "Brug særlig SMTP server";
				case "de": return "Verwende benutzerdefinierten SMTP Server";
				case "dv": return "އަމިއްލަ އެސްއެމްޕީޓީ ސަރވަރ";
				case "el": return "Χρησιμοποιήστε προσαρμοσμένο διακομιστή SMTP";
				case "es": return "Usar servidor SMTP personalizado";
				case "et": return "Kasuta oma SMTP serverit";
				case "fi": return "Asiakaskohtainen SMTP -palvelin";
				case "fr": return "Utiliser un serveur SMTP personnalisé";
				case "id": return "Gunakan server SMTP kustom";
				case "is": return "Nota sérsniðna SMTP miðlara";
				case "nl": return "Stel zelf een SMTP server in";
				case "no": return "Bruk SMTP Server";
				case "pl": return "Użyj własnych ustawień SMTP";
				case "pt": return "Usar o servidor SMTP personalizado";
				case "ru": return "Использовать другой SMTP сервер";
				case "sr": return "Koristi uobičajeni SMTP server";
				case "ta": return "தனிப்பயன் SMTP சேவையகத்தை உபயோகிக்கவும்.";
				case "vi": return "Máy chủ SNTP tùy chỉnh sử dụng";
				// Default English label, also returned for a null or unlisted language name.
				default: return "Use custom SMTP server";
				}
			}
		}
		/// <summary>
		/// Label that names ISO 8601 with a date pattern in parentheses. The getter produces only
		/// this label and applies no date formatting itself. Fewer languages are listed here, so
		/// "fr" and "ru", for example, get the English default.
		/// </summary>
		internal static string UseISO8601 {
			get {
				// The pattern text inside the parentheses is part of each literal. Changing the
				// pattern shown to users means editing every case, not one shared value.
				switch (LanguageInfo.Current.Name) {
				case "da": return "Brug ISO 8601 til at formattere datoer (dd-mm-yyyy)";
				case "de": return "Verwende ISO 8601 für Datumsangaben (JJJJ-MM-TT)";
				case "dv": return "ތާރީޚްގައިި އައި އެސް އޯ 8601 ފޯމެޓް  (yyyy-mm-dd)";
				case "el": return "Χρησιμοποιήστε το ISO 8601 με μορφή ημερομηνίας (εεεε-μμ-ηη)";
				case "es": return "Aplique ISO 8601 para formato de fechas (aaaa-mm-dd)";
				case "et": return "Kasuta ISO 8601 kuupäeva formaadiks (yyyy-mm-dd)";
				case "fi": return "Käytä ISO 8601 päiväesitykseen vvvv-mm-pp)";
				case "id": return "Gunakan format penanggalan ISO 8601 (tttt-bb-hh)";
				case "is": return "Nota ISO 8601 til að ákveða  snið: (yyyy-mm-dd)";
				case "nl": return "Gebruik ISO 8601 om datums te formatteren (yyyy-mm-dd)";
				case "no": return "Bruk ISO 8601 til å formatere datoer (yyyy-mm-dd)";
				case "pt": return "Usar ISO 8601 para formatar datas (aaaa-mm-dd)";
				case "ta": return "தேதிகளை (yyyy-mm-dd) ஆக முறைப்படுத்த, ISO 8601 ஐ உபயோகப்படுத்தவும்";
				case "vi": return "Dùng ISO 8601 để định dạng ngày tháng (yyyy-mm-dd)";
				default: return "Use ISO 8601 to format dates (yyyy-mm-dd)";
				}
			}
		}
		/// <summary>
		/// Single-word label for a user. Like every property here, it reads
		/// LanguageInfo.Current.Name on each access, so two reads can differ if the current
		/// language changes between them.
		/// </summary>
		internal static string User {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar": return "المستخدم";
				case "da": return "Bruger";
				case "de": return "Benutzer";
				case "dv": return "ޔޫސަރ";
				case "el": return "Χρήστης";
				case "es": return "Usuario";
				case "et": return "Kasutaja";
				case "fi": return "Käyttäjä";
				case "fr": return "Utilisateur";
				case "hr": return "korisnik";
				case "hu": return "Felhasználó";
				case "id": return "Pengguna";
				case "is": return "Notandi";
				case "lt": return "Naudotojas";
				case "mk": return "Корисник";
				case "nl": return "Gebruiker";
				case "no": return "Bruker";
				case "pl": return "Użytkownik";
				case "pt": return "Usuário";
				case "ru": return "Пользователь";
				case "sl": return "Uporabnik";
				case "sr": return "Korisnik";
				case "ta": return "பயனர்";
				case "tr": return "Kullanıcı";
				case "vi": return "Người dùng";
				// Reached for any unlisted language, so the caller always receives a non-null
				// string.
				default: return "User";
				}
			}
		}
	}
}
