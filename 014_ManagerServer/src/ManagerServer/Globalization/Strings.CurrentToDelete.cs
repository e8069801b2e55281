/*
 * Supplies localized interface labels as internal static string properties. Each getter reads
 * LanguageInfo.Current.Name on every access and returns a hard-coded translation when the name
 * matches a case exactly. For any other name it returns English text. Nothing is cached, so a
 * change to the current language shows up on the next read without any reset or reload step. The
 * set of languages differs from property to property, so a single screen can mix translated labels
 * with English ones when a language lacks an entry for some of them.
 */
namespace ManagerServer.Globalization {
	internal static partial class Strings {
		
		/// <summary>
		/// Matching uses C#'s switch on string, which is ordinal and case-sensitive. "zh-CN" hits
		/// the Chinese case, but "zh-cn", "zh-TW" and regional tags such as "pt-BR" or "de-AT" fall
		/// through to the English default. Only neutral names like "pt" or "de" reach the other
		/// cases.
		/// </summary>
		internal static string Current {
			get {
				// This switch runs on each evaluation of the getter, and there is no shared lookup
				// table. Adding a language therefore means adding a case to every property that
				// should translate it; every other property keeps returning English for that
				// language.
				switch (LanguageInfo.Current.Name) {
				case "af":
					return "Huidige";
				case "ar":
					return "الحالي";
				case "az":
					return "Cari";
				case "bg":
					return "Текущи";
				case "bn":
					return "বর্তমান";
				case "bs":
					return "Trenutno";
				case "da":
					return "Aktuel";
				case "de":
					return "Aktuell";
				case "dv":
					return "ކަރަންޓް";
				case "el":
					return "Τρέχων";
				case "es":
					return "Actual";
				case "et":
					return "Maksetähtaeg saabumata";
				case "fa":
					return "جاری";
				case "fi":
					return "Nykyinen";
				case "fr":
					return "Solde actuel";
				case "fy":
					return "Hjoeddeistige";
				case "gl":
					return "Actual";
				case "he":
					return "נוכחי";
				case "hi":
					return "वर्तमान";
				case "hr":
					return "Tekući";
				case "hu":
					return "Aktuális";
				case "id":
					return "Saat ini";
				case "is":
					return "Staða";
				case "it":
					return "Attuale";
				case "ka":
					return "მიმდინარე";
				case "lt":
					return "Dabartinis";
				case "mk":
					return "Тековен";
				case "ml":
					return "നിലവിലുള്ള";
				case "ms":
					return "Semasa";
				case "ne":
					return "हाल";
				case "nl":
					return "Huidig";
				case "no":
					return "Nåværende";
				case "pl":
					return "Stan obecny";
				case "pt":
					return "Atual";
				case "ro":
					return "Curent";
				case "ru":
					return "Текущие";
				case "sl":
					return "Trenutno";
				case "sr":
					return "Trenutno";
				case "sv":
					return "Nuvarande";
				case "ta":
					return "நடப்பு";
				case "th":
					return "ปัจจุบัน";
				case "uk":
					return "Поточна заборгованість";
				case "ur":
					return "موجودہ";
				case "vi":
					return "Hiện tại";
				case "zh-CN":
					return "当前";
				// Reached for any name without a case, including plain "en" and a null Name,
				// because a switch on a null string matches no case constant. English is therefore
				// the fallback for every unlisted language.
				default:
					return "Current";
				}
			}
		}
		
		/// <summary>
		/// This singular label and the plural Customers below list slightly different languages.
		/// "ro" and "sv" appear only in Customers, so under Romanian or Swedish the singular comes
		/// back in English while the plural is translated.
		/// </summary>
		internal static string Customer {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "العميل";
				case "bg":
					return "Клиент";
				case "bs":
					return "Kupac";
				case "cs":
					return "Zákazník";
				case "da":
					return "Kunde";
				case "de":
					return "Kunde";
				case "dv":
					return "ކަސްޓަމަރ";
				case "el":
					return "Πελάτης";
				case "es":
					return "Cliente";
				case "et":
					return "Klient";
				case "fa":
					return "خریدار";
				case "fi":
					return "Asiakas";
				case "fr":
					return "Client";
				case "hr":
					return "Kupac";
				case "hu":
					return "Ügyfél";
				case "id":
					return "Pelanggan";
				case "is":
					return "Viðskiptavinur";
				case "it":
					return "Cliente";
				case "lt":
					return "Pirkėjas";
				case "mk":
					return "Клиент";
				case "ms":
					return "Pelanggan";
				case "nl":
					return "Klant";
				case "no":
					return "Kunde";
				case "pl":
					return "Klient";
				case "pt":
					return "Cliente";
				case "ru":
					return "Покупатель";
				case "sk":
					return "Zákazník";
				case "sl":
					return "Kupec";
				case "sr":
					return "Klijent";
				case "ta":
					return "வாடிக்கையாளர்";
				case "th":
					return "ลูกค้า";
				case "tr":
					return "Müşteri";
				case "uk":
					return "Клієнт";
				case "vi":
					return "Khách hàng";
				default:
					return "Customer";
				}
			}
		}
		
		/// <summary>
		/// Only nine languages are translated here. For names such as "fr", "es" or "pt", the
		/// getter returns the English default exactly as written, with its lower-case second word.
		/// </summary>
		internal static string CustomerCredits {
			get {
				switch (LanguageInfo.Current.Name) {
				case "de":
					return "Kundenguthaben";
				case "el":
					return "Πιστώσεις πελάτη";
				case "et":
					return "Kliendi krediidid";
				case "is":
					return "Inneign viðskiptavinar";
				case "it":
					return "Crediti Cliente";
				case "nl":
					return "Klantenkrediet";
				case "no":
					return "Kundekreditter";
				case "ru":
					return "Авансовые платежи покупателей";
				case "ta":
					return "வாடிக்கையாளர் பற்று";
				default:
					return "Customer credits";
				}
			}
		}
		
		/// <summary>
		/// Several languages return exactly the same text as the singular Customer, for example
		/// "id", "ms", "th" and "vi". Code that needs to tell singular from plural therefore cannot
		/// do so by comparing the two returned strings.
		/// </summary>
		internal static string Customers {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "العملاء";
				case "bg":
					return "Клиенти";
				case "bs":
					return "Kupci";
				case "cs":
					return "Zákazníci";
				case "da":
					return "Kunders";
				case "de":
					return "Kunden";
				case "dv":
					return "ކަސްޓަމަރުން";
				case "el":
					return "Πελάτες";
				case "es":
					return "Clientes";
				case "et":
					return "Kliendid";
				case "fa":
					return "خریداران";
				case "fi":
					return "Asiakkaat";
				case "fr":
					return "Clients";
				case "hr":
					return "Kupci";
				case "hu":
					return "Vevők";
				case "id":
					return "Pelanggan";
				case "is":
					return "Viðskiptavinir";
				case "it":
					return "Clienti";
				case "lt":
					return "Klientai";
				case "mk":
					return "Клиенти";
				case "ms":
					return "Pelanggan";
				case "nl":
					return "Klanten";
				case "no":
					return "Kunder";
				case "pl":
					return "Klienci";
				case "pt":
					return "Clientes";
				case "ro":
					return "Clienți";
				case "ru":
					return "Покупатели";
				case "sk":
					return "Zákazníci";
				case "sl":
					return "Stranke";
				case "sr":
					return "Kupci";
				case "sv":
					return "Kunder";
				case "ta":
					return "வாடிக்கையாளர்கள்";
				case "th":
					return "ลูกค้า";
				case "tr":
					return "Müşteriler";
				case "uk":
					return "Клієнти";
				case "vi":
					return "Khách hàng";
				default:
					return "Customers";
				}
			}
		}
		
		/// <summary>
		/// Returns a fixed literal with no format placeholders, so the value can be shown directly
		/// and needs no string.Format call. Languages without a case here, such as "bg" or "uk",
		/// get the title-case English default.
		/// </summary>
		internal static string CustomerStatement {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "كشف حساب العميل";
				case "da":
					return "Kundeopgørelse";
				case "de":
					return "Kundenrechnung";
				case "dv":
					return "ކަސްޓަމަރ ސްޓޭޓްމަންޓް";
				case "el":
					return "Καρτέλα Πελάτη";
				case "es":
					return "Estado del Cliente";
				case "et":
					return "kliendi kontoväljavõte";
				case "fi":
					return "Asiakaspalaute";
				case "fr":
					return "Relevé de compte client";
				case "hu":
					return "Vevő kimutatás";
				case "id":
					return "Laporan Pelanggan";
				case "is":
					return "Reikningsyfirlit viðskiptavinar";
				case "it":
					return "Movimenti Cliente";
				case "nl":
					return "Rekeningoverzicht Klant";
				case "no":
					return "Kunde Erklæring";
				case "pl":
					return "Oświadczenie nabywcy";
				case "pt":
					return "Declaração do cliente";
				case "ru":
					return "Взаиморасчеты с контрагентом";
				case "sr":
					return "Izjava klijenta";
				case "ta":
					return "வாடிக்கையாளர் அறிக்கை";
				case "vi":
					return "Bảng kê khách hàng";
				default:
					return "Customer Statement";
				}
			}
		}
		
		/// <summary>
		/// Covers more languages than the singular CustomerStatement. "bg", "bs", "fa", "hr", "mk",
		/// "ms", "ne" and "uk" appear only here. Under those languages a list of statements is
		/// labelled in translation while a single statement's label stays English.
		/// </summary>
		internal static string CustomerStatements {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "كشوفات حساب العملاء";
				case "bg":
					return "Отчети по клиенти";
				case "bs":
					return "Izjave kupaca";
				case "da":
					return "Kunde data";
				case "de":
					return "Kundenrechnungen";
				case "dv":
					return "ކަސްޓަމަރުގެ ސްޓޭޓްމަންޓުތައް";
				case "el":
					return "Ενημερώσεις Πελατών";
				case "es":
					return "Estado de cuentas de Clientes";
				case "et":
					return "Kliendi aruanded";
				case "fa":
					return "گزارش حساب مشتری";
				case "fi":
					return "Asiakkaan tiliotteet";
				case "fr":
					return "Relevés de compte client";
				case "hr":
					return "Izjava kupca";
				case "hu":
					return "Vevő kimutatások";
				case "id":
					return "Pernyataan Pelanggan";
				case "is":
					return "Yfirlit viðskiptavinar";
				case "it":
					return "Situazione Cliente";
				case "mk":
					return "Извештаи за Клиенти";
				case "ms":
					return "Penyata Pelanggan";
				case "ne":
					return "ग्राहक विवरण";
				case "nl":
					return "Rekeningoverzichten Klant";
				case "no":
					return "Kontoutdrag for kunde";
				case "pl":
					return "Wyciąg z konta klienta";
				case "pt":
					return "Extratos de Cliente";
				case "ru":
					return "Отчеты по покупателям";
				case "sr":
					return "Izjava mušterije";
				case "ta":
					return "வாடிக்கையாளர் அறிக்கைகள்";
				case "uk":
					return "Звіт по клієнту";
				case "vi":
					return "Bản kê khách hàng";
				default:
					return "Customer Statements";
				}
			}
		}
		
		/// <summary>
		/// Has the same language set as CustomFields below, key for key. A custom-field screen in
		/// any of these languages therefore shows both forms translated, or both in English for any
		/// other language. "id" returns identical text for the singular and the plural.
		/// </summary>
		internal static string CustomField {
			get {
				switch (LanguageInfo.Current.Name) {
				case "da":
					return "Brugertilrettet felt";
				case "de":
					return "benutzerdefiniertes Feld";
				case "dv":
					return "ކަސްޓަމް ފީލްޑް";
				case "el":
					return "Προσαρμοσμένο Πεδίο";
				case "es":
					return "Campo Personalizado";
				case "et":
					return "Lisaväli";
				case "fi":
					return "Muunneltava kenttä";
				case "fr":
					return "Champs personnalisé";
				case "hu":
					return "Egyéni mező";
				case "id":
					return "Buatan Sendiri";
				case "is":
					return "Sérstilltur reitur";
				case "lt":
					return "Naudotojo sukurtas laukas";
				case "nl":
					return "Eigen Veld";
				case "no":
					return "Egendefinert Felt";
				case "pt":
					return "Campo Personalizado";
				case "ta":
					return "தனிப்பயன் புலம்";
				case "vi":
					return "Phạm vi tùy chỉnh";
				default:
					return "Custom Field";
				}
			}
		}
		
		/// <summary>
		/// Keeping these cases aligned with CustomField preserves the pairing described there. If a
		/// language is added to only one of the two, that language would show one form translated
		/// and the other in English.
		/// </summary>
		internal static string CustomFields {
			get {
				switch (LanguageInfo.Current.Name) {
				case "da":
					return "Brugertilrettede felter";
				case "de":
					return "benutzerdefinierte Felder";
				case "dv":
					return "ކަސްޓަމް ފީލްޑްސްތައް";
				case "el":
					return "Προσαρμοσμένα Πεδία";
				case "es":
					return "Campos Personalizados";
				case "et":
					return "Lisaväljad";
				case "fi":
					return "Muunneltavat kentät";
				case "fr":
					return "Champs personnalisés";
				case "hu":
					return "Egyéni mezők";
				case "id":
					return "Buatan Sendiri";
				case "is":
					return "Sérstilltir reitir";
				case "lt":
					return "Naudotojo sukurti laukai";
				case "nl":
					return "Eigen Velden";
				case "no":
					return "Egendefinerte Felt";
				case "pt":
					return "Campos Personalizados";
				case "ta":
					return "தனிப்பயன் புலங்கள்";
				case "vi":
					return "Các phạm vi tùy chỉnh";
				default:
					return "Custom Fields";
				}
			}
		}
		
		/// <summary>
		/// The only property here keyed by a region-specific English name. An exact "en-GB" returns
		/// the British spelling, while "en", "en-US" or any other English variant reaches the
		/// default American spelling.
		/// </summary>
		internal static string Customize {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "تخصيص";
				case "az":
					return "Tənzimlə";
				case "bg":
					return "Персонализиране";
				case "bn":
					return "কাস্টমাইজ করুন";
				case "bs":
					return "Prilagodi";
				case "da":
					return "Tilpas";
				case "de":
					return "Anpassen";
				case "dv":
					return "ކަސްޓަމައިޒް";
				case "el":
					return "Προσαρμογή";
				// Exact match only. "en-AU", "en-IE" and other English regions are not mapped to
				// this case, so they receive the American spelling from the default.
				case "en-GB":
					return "Customise";
				case "es":
					return "Personalizar";
				case "et":
					return "Kohanda";
				case "fa":
					return "شخصی سازی";
				case "fi":
					return "Muokkaa";
				case "fr":
					return "Personnaliser";
				case "fy":
					return "Oanpasse";
				case "gl":
					return "Personalizar";
				case "hr":
					return "Prilagodi";
				case "hu":
					return "Testre szabás";
				case "id":
					return "Kustom";
				case "is":
					return "Sérsníða";
				case "it":
					return "Personalizza";
				case "lt":
					return "Tinkinti";
				case "mk":
					return "Прилагоди";
				case "nl":
					return "Veranderen";
				case "no":
					return "Tilpasse";
				case "pl":
					return "Modyfikuj";
				case "pt":
					return "Personalizar";
				case "ro":
					return "Personalizează";
				case "ru":
					return "Настроить";
				case "sk":
					return "Upraviť";
				case "sl":
					return "Prilagodi";
				case "sr":
					return "Uredi";
				case "sv":
					return "Anpassa";
				case "ta":
					return "விருப்பப்படி மாற்ற";
				case "th":
					return "ปรับแต่ง";
				case "tr":
					return "Kişiselleştir";
				case "uk":
					return "Налаштувати";
				case "vi":
					return "Tuỳ chỉnh";
				default:
					return "Customize";
				}
			}
		}
		
		/// <summary>
		/// A plain label with no placeholders. Languages without a case, for example "it" or "ja",
		/// get the English default, which keeps the abbreviation in capitals.
		/// </summary>
		internal static string CvvNumber {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "الأرقام الثلاث خلف البطاقة";
				case "da":
					return "CVV nummer";
				case "de":
					return "Kreditkartenprüfnummer";
				case "dv":
					return "ސީވީވީ ނަމްބަރ";
				case "el":
					return "Κωδικός αριθμός ασφαλείας (CVV)";
				case "es":
					return "Número de CVV";
				case "et":
					return "CVV number";
				case "fi":
					return "CVV numero";
				case "fr":
					return "Code de sécurité (CCV)";
				case "id":
					return "Nomor CVV";
				case "is":
					return "CVV númer - Sjá bakhlið á kreditkorti";
				case "mk":
					return "CCV Број";
				case "nl":
					return "CVV nummer";
				case "no":
					return "CVV nummer";
				case "pl":
					return "Kod CVV";
				case "pt":
					return "V.V.Nº Cartão";
				case "ru":
					return "CVV код";
				case "sl":
					return "CVV številka";
				case "sr":
					return "CVV broj";
				case "ta":
					return "CVV எண்";
				case "vi":
					return "Số thẻ xác nhận giá trị";
				default:
					return "CVV number";
				}
			}
		}
		
		/// <summary>
		/// Many languages share the same literal, such as "Datum" or "Data". Each still needs its
		/// own case because the switch compares whole names, not language families or prefixes.
		/// </summary>
		internal static string Date {
			get {
				switch (LanguageInfo.Current.Name) {
				case "af":
					return "Datum";
				case "ar":
					return "تاريخ";
				case "az":
					return "Tarix";
				case "bg":
					return "Дата";
				case "bn":
					return "তারিখ";
				case "bs":
					return "Datum";
				case "cs":
					return "Datum";
				case "da":
					return "Dato";
				case "de":
					return "Datum";
				case "dv":
					return "ތާރީޙް";
				case "el":
					return "Ημερομηνία";
				case "es":
					return "Fecha";
				case "et":
					return "Kuupäev";
				case "fa":
					return "تاریخ";
				case "fi":
					return "Päivämäärä";
				case "fr":
					return "Date";
				case "fy":
					return "Datum";
				case "gl":
					return "Data";
				case "gu":
					return "તારીખ";
				case "he":
					return "תאריך";
				case "hi":
					return "तारीख";
				case "hr":
					return "Datum";
				case "hu":
					return "Dátum";
				case "hy":
					return "Ամսաթիվ";
				case "id":
					return "Tanggal";
				case "is":
					return "Dags";
				case "it":
					return "Data";
				case "ja":
					return "日";
				case "ka":
					return "თარიღი";
				case "kk":
					return "Күні";
				case "kn":
					return "ದಿನಾಂಕ";
				case "ko":
					return "날짜";
				case "ku":
					return "بەروار";
				case "lt":
					return "Data";
				case "lv":
					return "Datums";
				case "mk":
					return "Датум";
				case "ml":
					return "തീയതി";
				case "mn":
					return "Огноо";
				case "ms":
					return "Tarikh";
				case "mt":
					return "Data";
				case "ne":
					return "मिति";
				case "nl":
					return "Datum";
				case "no":
					return "Dato";
				case "pl":
					return "Data";
				case "pt":
					return "Data";
				case "ro":
					return "Data";
				case "ru":
					return "Дата";
				case "sk":
					return "Dátum";
				case "sl":
					return "Datum";
				case "sq":
					return "Data";
				case "sr":
					return "Datum";
				case "sv":
					return "Datum";
				case "sw":
					return "Tarehe";
				case "ta":
					return "திகதி";
				case "te":
					return "తేదీ";
				case "th":
					return "วันที่";
				case "tr":
					return "Tarih";
				case "uk":
					return "Дата";
				case "ur":
					return "تاریخ";
				case "vi":
					return "Ngày";
				case "zh-CN":
					return "日期";
				// Traditional Chinese has its own case with the same characters as "zh-CN".
				// Without it, "zh-TW" would fall through to English, because the two names share
				// no prefix matching.
				case "zh-TW":
					return "日期";
				default:
					return "Date";
				}
			}
		}
		
		/// <summary>
		/// Only the label is localized. The getter formats no dates or numbers and reads no culture
		/// settings beyond the language name.
		/// </summary>
		internal static string DateAndNumberFormat {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "صيغة التاريخ والأرقام";
				case "bg":
					return "Формат на дата и час";
				case "bs":
					return "Format datuma i brojeva";
				case "da":
					return "Format for dato og numre";
				case "de":
					return "Datums- und Zeitformat";
				case "dv":
					return "ތާރީޙާއި ނަމްބަރ ފޯމެޓް";
				case "el":
					return "Μορφή ημερομηνίας και αριθμών";
				case "es":
					return "Formato de Fecha y Número";
				case "et":
					return "Kuupäeva ja numbri formaat";
				case "fi":
					return "Päiväys- ja numeromuotoilut";
				case "fr":
					return "Format de date et nombre";
				case "hu":
					return "Dátum és szám formátumok";
				case "id":
					return "Format Tanggal dan Penomoran";
				case "is":
					return "Daga og tímasnið";
				case "it":
					return "Formato numero e data";
				case "lt":
					return "Datos ir skaičių formatas";
				case "mk":
					return "Формат на дата и број";
				case "nl":
					return "Datum en nummer formattering";
				case "no":
					return "Dato og nummer format";
				case "pl":
					return "Format czasu i daty";
				case "pt":
					return "Data e formato numérico";
				case "ru":
					return "Формат даты и чисел";
				case "sl":
					return "Oblika številk in datuma";
				case "sr":
					return "Format datuma i broja";
				case "ta":
					return "திகதி மற்றும் இலக்க\u00A0வடிவம்";
				case "tr":
					return "Tarih ve Sayı Formatı";
				case "vi":
					return "Ngày và số định dạng";
				default:
					return "Date and number format";
				}
			}
		}
		
		/// <summary>
		/// Returns only a caption and formats no date. The text has no placeholder, so a sample
		/// date cannot be passed in through string.Format.
		/// </summary>
		internal static string DateExample {
			get {
				switch (LanguageInfo.Current.Name) {
				case "da":
					return "Dato eksempel";
				case "de":
					return "Beispieldatum";
				case "dv":
					return "ތާރީޚް މިސާލު";
				case "el":
					return "Παράδειγμα ημερομηνίας";
				case "es":
					return "Ejemplo de Fecha";
				case "et":
					return "Kuupäevaformaadi näide";
				case "fi":
					return "Päiväys esimerkki";
				case "hu":
					return "Dátum minta";
				case "id":
					return "Contoh format penanggalan";
				case "is":
					return "Dagsetning, dæmi";
				case "lt":
					return "Datos pavyzdys";
				case "nl":
					return "Voorbeelddatum";
				case "no":
					return "Dato Eksempel";
				case "pt":
					return "Ex. Data";
				case "sr":
					return "Primer datuma";
				case "ta":
					return "தேதி எடுத்துக்காட்டு";
				case "tr":
					return "Örnek tarih";
				case "vi":
					return "Ví dụ ngày";
				default:
					return "Date example";
				}
			}
		}
		
		/// <summary>
		/// A fixed label whose English default is in sentence case. Languages with no case here,
		/// such as "it", "pl" or "bg", show that English text.
		/// </summary>
		internal static string DateOfDisposal {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "تاريخ التخلص";
				case "da":
					return "Dato for bortskaffelse";
				case "de":
					return "Zeitpunkt der Veräußerung";
				case "dv":
					return "ޑޭޓް އޮފް ޑިސްޕޯސަލް";
				case "el":
					return "Ημερομηνία διάθεσης";
				case "es":
					return "Fecha de Desincorporación";
				case "et":
					return "Võõrandamise kuupäev";
				case "fi":
					return "Poistopäivämäärä";
				case "fr":
					return "Date de mise au rebut";
				case "hu":
					return "Teljesítés dátuma";
				case "id":
					return "Tanggal Penjualan/Penghapusan";
				case "is":
					return "Dagsetning ráðstöfunar";
				case "nl":
					return "Datum van vervreemding";
				case "no":
					return "Datoen for avhendelse";
				case "pt":
					return "Data de eliminação";
				case "ru":
					return "Дата списания";
				case "sr":
					return "Datum otpisa";
				case "ta":
					return "அப்புறப்படுத்தும் நாள்";
				case "vi":
					return "Ngày thanh lý";
				default:
					return "Date of disposal";
				}
			}
		}
		
		/// <summary>
		/// Under "id", "is" and "vi" this returns the same text as Date. The two labels cannot be
		/// told apart in those languages, so a screen showing both will repeat one word.
		/// </summary>
		internal static string Day {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "اليوم";
				case "bg":
					return "Ден";
				case "da":
					return "Dag";
				case "de":
					return "Tag";
				case "dv":
					return "ދުވަސް";
				case "el":
					return "Ημέρα";
				case "es":
					return "Día";
				case "et":
					return "Päev";
				case "fi":
					return "Päivä";
				case "fr":
					return "Jour";
				case "hu":
					return "Nap";
				case "id":
					return "Tanggal";
				case "is":
					return "Dags";
				case "it":
					return "Giorno";
				case "lt":
					return "Diena";
				case "mk":
					return "Ден";
				case "nl":
					return "Dag";
				case "no":
					return "Dag";
				case "pl":
					return "Dzień";
				case "pt":
					return "Dia";
				case "ru":
					return "День";
				case "sl":
					return "Dan";
				case "sr":
					return "Dan";
				case "ta":
					return "நாள்";
				case "tr":
					return "Gün";
				case "vi":
					return "Ngày";
				default:
					return "Day";
				}
			}
		}
		
		/// <summary>
		/// Returns a composite format string with a {0} slot for the day count, not finished text.
		/// For example, string.Format(Strings.DaysAgo, 3) gives "vor 3 Tagen" under "de" and "3
		/// days ago" for any unlisted language. The slot sits at different positions in different
		/// languages, so the count is inserted through formatting rather than joined on. Formatting
		/// it with no argument makes string.Format throw a FormatException.
		/// </summary>
		internal static string DaysAgo {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "\u200E{0}\u200E أيام سابقة";
				case "bg":
					return "Преди {0} дни.";
				case "bs":
					return "prije {0} dana";
				case "cs":
					return "před {0} dny";
				case "da":
					return "{0} dage siden";
				case "de":
					return "vor {0} Tagen";
				case "dv":
					return "{0} ދުވަސް ކުރިން";
				case "el":
					return "{0} μέρες πριν";
				case "es":
					return "Hace {0} días";
				case "et":
					return "{0} päeva tagasi";
				case "fa":
					return "{0} روز قبل";
				case "fi":
					return "{0} päivää sitten";
				case "fr":
					return "Il y a {0} jours";
				case "hr":
					return "Prije {0} dana";
				case "hu":
					return "{0} napja";
				case "id":
					return "{0} hari yang lalu";
				case "is":
					return "Fyrir {0} dögum";
				case "it":
					return "{0} giorni fa";
				case "lt":
					return "Prieš {0} dienų";
				case "mk":
					return "Пред {0} дена";
				case "ms":
					return "{0} hari yang lalu";
				case "nl":
					return "{0} dagen geleden";
				case "no":
					return "{0} dager siden";
				case "pl":
					return "{0} dni temu";
				case "pt":
					return "Há {0} dia(s)";
				case "ro":
					return "acum {0} zile";
				case "ru":
					return "{0} дня(-ей) назад";
				case "sk":
					return "Pred {0} dňami";
				case "sl":
					return "{0}dni nazaj";
				case "sr":
					return "pre {0} dana";
				case "ta":
					return "{0} நாட்கள் முன்பு";
				case "th":
					return "{0} วันก่อน";
				case "tr":
					return "{0} gün önce";
				case "uk":
					// Here the number comes last, after a colon, rather than inside the phrase. A
					// count of 3 yields "днів тому: 3".
					return "днів тому: {0}";
				case "vi":
					return "{0} ngày trước";
				default:
					return "{0} days ago";
				}
			}
		}
		
		/// <summary>
		/// A plain accounting label with no placeholders. It covers "zh-CN" but not "zh-TW", so
		/// Traditional Chinese gets the English default here, although Date and Delete translate
		/// it.
		/// </summary>
		internal static string Debit {
			get {
				switch (LanguageInfo.Current.Name) {
				case "af":
					return "Debiet";
				case "ar":
					return "مدين";
				case "az":
					return "Borc";
				case "bg":
					return "Дебит";
				case "bn":
					return "ডেবিট";
				case "bs":
					return "Zaduženja";
				case "cs":
					return "Dluh";
				case "da":
					return "Debet";
				case "de":
					return "Lastschrift";
				case "dv":
					return "ޑެބިޓް";
				case "el":
					return "Χρέωση";
				case "es":
					return "Débito";
				case "et":
					return "Deebet";
				case "fa":
					return "بدهکار";
				case "fi":
					return "Debet";
				case "fr":
					return "Débit";
				case "fy":
					return "Debet";
				case "gl":
					return "Cargo";
				case "he":
					return "חוב";
				case "hi":
					return "(धन) ऋणांकन";
				case "hr":
					return "Duguje";
				case "hu":
					return "Tartozik";
				case "id":
					return "Debet";
				case "is":
					return "Debet";
				case "it":
					return "Debito";
				case "ka":
					return "დებიტი";
				case "ku":
					return "دابەزاندن";
				case "lt":
					return "Debetas";
				case "mk":
					return "Должи";
				case "mn":
					return "Дебит";
				case "ms":
					return "Debit";
				case "nl":
					return "Debet";
				case "no":
					return "Debet";
				case "pl":
					return "Uznanie (Debit)";
				case "pt":
					return "Débito";
				case "ro":
					return "Debit";
				case "ru":
					return "Дебет";
				case "sk":
					return "Debet";
				case "sl":
					return "Breme";
				case "sr":
					return "Zaduženje";
				case "sv":
					return "Debet";
				case "ta":
					return "பற்று";
				case "th":
					return "เดบิต";
				case "tr":
					return "Borç";
				case "uk":
					return "Д-т";
				case "ur":
					return "واجب الادا";
				case "vi":
					return "Nợ";
				case "zh-CN":
					return "借项";
				default:
					return "Debit";
				}
			}
		}
		
		/// <summary>
		/// Capitalization follows each stored translation. "fi", "hr" and "no" return lower-case
		/// month names, while most others start with a capital letter. "vi" returns a phrase that
		/// contains the digits 12.
		/// </summary>
		internal static string December {
			get {
				switch (LanguageInfo.Current.Name) {
				case "ar":
					return "ديسمبر (كانون الأول)";
				case "bg":
					return "Декември";
				case "da":
					return "December";
				case "de":
					return "Dezember";
				case "dv":
					return "ޑިސެމްބަރ";
				case "el":
					return "Δεκέμβριος";
				case "es":
					return "Diciembre";
				case "et":
					return "Detsember";
				case "fi":
					return "joulukuu";
				case "fr":
					return "Décembre";
				case "hr":
					return "prosinac";
				case "hu":
					return "December";
				case "id":
					return "Desember";
				case "is":
					return "Desember";
				case "it":
					return "Dicembre";
				case "kk":
					return "Желтоқсан";
				case "lt":
					return "Gruodis";
				case "mk":
					return "Декември";
				case "nl":
					return "December";
				case "no":
					return "desember";
				case "pl":
					return "Grudzień";
				case "pt":
					return "Dezembro";
				case "ru":
					return "Декабрь";
				case "sk":
					return "December";
				case "sl":
					return "December";
				case "sr":
					return "Decembar";
				case "ta":
					return "டிசம்பர்";
				case "tr":
					return "Aralık";
				case "vi":
					return "Tháng 12";
				default:
					return "December";
				}
			}
		}
		
		/// <summary>
		/// Lists the same language names as Date. Unlike Date, the "zh-CN" and "zh-TW" texts
		/// differ, so the two Chinese names could not share one case label.
		/// </summary>
		internal static string Delete {
			get {
				switch (LanguageInfo.Current.Name) {
				case "af":
					return "Verwyder";
				case "ar":
					return "حذف";
				case "az":
					return "Sil";
				case "bg":
					return "Изтрий";
				case "bn":
					return "মুছে ফেলুন";
				case "bs":
					return "Izbriši";
				case "cs":
					return "Vymazat";
				case "da":
					return "Slet";
				case "de":
					return "Löschen";
				case "dv":
					return "ފުހެލާ";
				case "el":
					return "Διαγραφή";
				case "es":
					return "Borrar";
				case "et":
					return "Kustuta";
				case "fa":
					return "حذف";
				case "fi":
					return "Poista";
				case "fr":
					return "Supprimer";
				case "fy":
					return "Fuortsmite";
				case "gl":
					return "Borrar";
				case "gu":
					return "કાઢી નાખો";
				case "he":
					return "מחיקה";
				case "hi":
					return "हटाना";
				case "hr":
					return "Izbrisati";
				case "hu":
					return "Töröl";
				case "hy":
					return "Ջնջել";
				case "id":
					return "Hapus";
				case "is":
					return "Eyða";
				case "it":
					return "Elimina";
				case "ja":
					return "削除";
				case "ka":
					return "წაშლა";
				case "kk":
					return "Кетіру";
				case "kn":
					return "ಅಳಿಸು";
				case "ko":
					return "삭제";
				case "ku":
					return "سڕینەوە";
				case "lt":
					return "Panaikinti";
				case "lv":
					return "Dzēst";
				case "mk":
					return "Избриши";
				case "ml":
					return "നീക്കം ചെയ്യുക";
				case "mn":
					return "Устгах";
				case "ms":
					return "Padam";
				case "mt":
					return "Ħassar";
				case "ne":
					return "हटाउनुहोस";
				case "nl":
					return "Verwijderen";
				case "no":
					return "Slett";
				case "pl":
					return "Usuń";
				case "pt":
					return "Apagar";
				case "ro":
					return "Ştergeți";
				case "ru":
					return "Удалить";
				case "sk":
					return "Vymazať";
				case "sl":
					return "Izbriši";
				case "sq":
					return "Fshij";
				case "sr":
					return "Izbriši";
				case "sv":
					return "Radera";
				case "sw":
					return "Kufuta";
				case "ta":
					return "நீக்கு";
				case "te":
					return "తొలగించు";
				case "th":
					return "ลบ";
				case "tr":
					return "Sil";
				case "uk":
					return "Видалити";
				case "ur":
					return "حذف کریں";
				case "vi":
					return "Xóa";
				case "zh-CN":
					return "删除";
				case "zh-TW":
					return "刪除";
				default:
					// Returned for every name not listed above, including every English variant
					// and any regional tag such as "fr-CA".
					return "Delete";
				}
			}
		}
	}
}
