/*
 * Supplies localized UI text for a set of labels, report titles and messages, with one read-only
 * property per entry in the partial static class Strings. Each getter reads
 * global::Manager.Globalization.LanguageInfo.Current.Name at the moment it is called and matches
 * it against a fixed list of language codes in a switch. It returns the text for the exact match,
 * or falls through to a built-in English string when no case matches. Nothing is cached or shared
 * between properties, and no call order is needed. Each property carries its own list of
 * languages, so neighbouring labels can resolve to different languages under the same current
 * setting.
 */
using System;

namespace ManagerServer.Globalization {
	internal static partial class Strings {
		/// <summary>
		/// Resolves the label afresh on each read, so changing LanguageInfo.Current between two
		/// reads changes what the second one returns. A caller that stores the string keeps the
		/// language it was read in. Example: with Name "de" the switch returns "gesamte
		/// Forderungen". With "de-DE" no case matches, and the English text below is returned.
		/// </summary>
		internal static string Total_credits {
			get {
				// A C# switch on a string compares ordinally and case-sensitively, so "DE" or
				// "de-AT" match nothing here. A null Name also matches no case and reaches the
				// English return instead of throwing.
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "إجمالي دائن";
					case "az": return "Cəmi avans";
					case "bg": return "Общо кредит";
					case "bn": return "মোট ক্রেডিট";
					case "bs": return "Ukupan kredit";
					case "da": return "Total indtægt / passiv";
					case "de": return "gesamte Forderungen";
					case "dv": return "ޖުމްލަ ކްރެޑިޓް";
					case "el": return "Σύνολο πιστώσεων";
					case "es": return "Créditos totales";
					case "et": return "Kreedit kokku";
					case "fa": return "مانده بستانکاری";
					case "fi": return "Kredit yhteensä";
					case "fr": return "Total des crédits";
					case "fy": return "Totaal kredyt";
					case "gl": return "Créditos totais";
					case "hr": return "Ukupno duguje";
					case "hu": return "Tartozik összesen";
					case "id": return "Total Kredit";
					case "is": return "Alls kredits";
					case "it": return "Totale crediti";
					case "ka": return "კრედიტების საერთო რაოდენობა";
					case "lt": return "Viso kredito";
					case "mk": return "Вкупно Побарува";
					case "ms": return "Jumlah kredit";
					case "nl": return "Totaal krediet";
					case "no": return "Sum kredit";
					case "pl": return "Suma obciążeń";
					case "pt": return "Total dos créditos";
					case "ro": return "Total creanțe";
					case "ru": return "Всего кредит";
					case "sk": return "Celkové kredity";
					case "sl": return "Skupaj v dobro";
					case "sr": return "Ukupan kredit";
					case "sv": return "Totala krediter";
					case "ta": return "மொத்த வரவு";
					case "th": return "รวมเครดิต";
					case "tr": return "Toplam Alacak";
					case "uk": return "Усього к-т";
					case "ur": return "کُل کریڈٹ";
					case "vi": return "Tổng có";
					// "zh-CN" is the only code in this list written with a region, so the name
					// must arrive in exactly that form. "zh" or "zh-TW" skip this case and get the
					// English label.
					case "zh-CN": return "贷项总额";
				}

				// Default for every language code not listed above, including an empty name.
				return "Total credits";
			}
		}

		/// <summary>
		/// Lists exactly the same language codes as Total_credits. A credits label and a debits
		/// label read under the same language therefore always come back together, either both
		/// translated or both in English.
		/// </summary>
		internal static string Total_debits {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "إجمالي مدين";
					case "az": return "Cəmi borc";
					case "bg": return "Общо дебит";
					case "bn": return "মোট ডেবিট";
					case "bs": return "Ukupna zaduženja";
					case "da": return "Total udgift / aktiv";
					case "de": return "gesamte Lastschriften";
					case "dv": return "ޖުމްލަ ޑެބިޓް";
					case "el": return "Σύνολο χρεώσεων";
					case "es": return "Débitos totales";
					case "et": return "Deebet kokku";
					case "fa": return "مانده بدهکاری";
					case "fi": return "Debet yhteensä";
					case "fr": return "Total des débits";
					case "fy": return "Totaal ôfskriuwingen";
					case "gl": return "Débitos totais";
					case "hr": return "Ukupno potražuje";
					case "hu": return "Összes követel";
					case "id": return "Total Debet";
					case "is": return "Alls debits";
					case "it": return "Totale debiti";
					case "ka": return "დებიტების საერთო რაოდენობა";
					case "lt": return "Viso debeto";
					case "mk": return "Вкупно Должи";
					case "ms": return "Jumlah debit";
					case "nl": return "Totaal debet";
					case "no": return "Sum debet";
					case "pl": return "Suma uznań";
					case "pt": return "Total dos débitos";
					case "ro": return "Total datorii";
					case "ru": return "Всего дебет";
					case "sk": return "Celkové debety";
					case "sl": return "Skupaj v breme";
					case "sr": return "Ukupno zaduženje";
					case "sv": return "Totala debiteringar";
					case "ta": return "மொத்த பற்று";
					case "th": return "รวมเดบิต";
					case "tr": return "Toplam Borç";
					case "uk": return "Усього д-т";
					case "ur": return "کُل ڈابٹ";
					case "vi": return "Tổng nợ";
					case "zh-CN": return "借项总额";
				}

				return "Total debits";
			}
		}

		/// <summary>
		/// Its language list differs from the credit and debit labels: it has "mn" but no "ka" or
		/// "lt". With Name "ka", Total_credits and Total_debits return Georgian while this property
		/// returns "Total equity". With "mn" the pattern is reversed.
		/// </summary>
		internal static string Total_equity {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "إجمالي الحقوق";
					case "az": return "Cəmi səhmlər";
					case "bg": return "Общо собствен капитал";
					case "bn": return "মোট তহবিল/মূলধন";
					case "bs": return "Ukupan kapital";
					case "da": return "Netto passiver";
					case "de": return "Gesamtes Eigenkapital";
					case "dv": return "ޖުމްލަ އެކުއިޓީ";
					case "el": return "Σύνολο ιδίων κεφαλαίων";
					case "es": return "Total patrimonial";
					case "et": return "Omakapital kokku";
					case "fa": return "سرمایه کل";
					case "fi": return "Oma pääoma yhteensä";
					case "fr": return "Capitaux propres";
					case "fy": return "Totaal billikens";
					case "gl": return "Totalidade do capital propio";
					case "hr": return "Ukupni kapital";
					case "hu": return "Összes tőke";
					case "id": return "Total Ekuitas";
					case "is": return "Samt. eignir";
					case "it": return "Capitale Totale";
					case "mk": return "Вкупно Капитал";
					case "mn": return "Нийт хөрөнгө";
					case "ms": return "Jumlah Ekuiti";
					case "nl": return "Totaal eigen vermogen";
					case "no": return "Sum egenkapital";
					case "pl": return "Kapitał w sumie";
					case "pt": return "Capital Total";
					case "ro": return "Total capital propriu";
					case "ru": return "Собственный капитал";
					case "sk": return "Celkové imanie";
					case "sl": return "Poslovni izid";
					case "sr": return "Ukupan kapital";
					case "sv": return "Summa på eget kapital";
					case "ta": return "மொத்த பங்கு";
					case "th": return "รวมส่วนของเจ้าของ";
					case "tr": return "Toplam Öz Kaynak";
					case "uk": return "Усього капітал";
					case "ur": return "کُل سرمایہ";
					case "vi": return "Tổng giá trị tài sản";
					case "zh-CN": return "权益合计";
				}

				return "Total equity";
			}
		}

		/// <summary>
		/// Returns a composite format template with one placeholder, {0}, rather than finished
		/// text. The value must be filled in with string.Format or an equivalent before display.
		/// The position of the placeholder depends on the language, so the value does not always
		/// follow the word for total.
		/// </summary>
		internal static string Total_XXX {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "الإجمالي {0}\u200E";
					case "az": return "Cəmi {0}";
					case "bg": return "Обща сума {0}";
					case "bn": return "মোট {0}";
					case "bs": return "Ukupno {0}";
					case "da": return "Total {0}";
					case "de": return "Gesamt {0}";
					case "dv": return "ޖުމްލަ {0}";
					case "el": return "Σύνολο {0}";
					case "es": return "Total {0}";
					case "et": return "Kokku {0}";
					case "fa": return "مجموع {0}";
					// Finnish puts the value first: formatting this template with "Sales" gives
					// "Sales yhteensä", while the "de" template gives "Gesamt Sales". The "hu" and
					// "sk" entries follow the same value-first order.
					case "fi": return "{0} yhteensä";
					case "fr": return "Total des {0}";
					case "fy": return "Totaal {0}";
					case "gl": return "Total {0}";
					case "hr": return "Ukupno {0}";
					case "hu": return "{0} összesen";
					case "id": return "Jumlah {0}";
					case "is": return "Alls {0}";
					case "it": return "Totale {0}";
					case "ka": return "სრული {0}";
					case "lt": return "Iš viso {0}";
					case "mk": return "Вкупно {0}";
					case "mn": return "Нийт дүн {0}";
					case "ms": return "Jumlah {0}";
					case "nl": return "Totaal {0}";
					case "no": return "Sum {0}";
					case "pl": return "Suma {0}";
					case "pt": return "Total {0}";
					case "ro": return "Total {0}";
					case "ru": return "Всего {0}";
					case "sk": return "{0} celkom";
					case "sl": return "Skupaj {0}";
					case "sr": return "Ukupno {0}";
					case "sv": return "Totalt {0}";
					case "ta": return "மொத்தம் {0}";
					case "th": return "ทั้งหมด {0}";
					case "tr": return "Toplam {0}";
					// The Ukrainian template adds a colon between the word and the value, so
					// formatting with "Sales" yields "Усього: Sales".
					case "uk": return "Усього: {0}";
					// Urdu surrounds the placeholder with left-to-right marks, one before it and
					// two after it. The Arabic entry uses a single trailing mark instead.
					case "ur": return "کُل \u200E{0}\u200E\u200E";
					case "vi": return "Tổng {0}";
					// No space separates the word from the placeholder, so formatting with "X"
					// yields "合计X".
					case "zh-CN": return "合计{0}";
				}

				// An edited template must keep its placeholder index within the arguments the
				// formatter receives, or string.Format throws FormatException. For the same
				// reason, a literal brace in the text has to be doubled as {{ or }}.
				return "Total {0}";
			}
		}

		/// <summary>
		/// Covers one language fewer than TotalSales, having no "fr" case. Every other code here
		/// also appears in TotalSales. With Name "fr", TotalSales returns "Total des ventes" while
		/// this property returns "Total Purchases".
		/// </summary>
		internal static string TotalPurchases {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "إجمالي المشتريات";
					case "da": return "Total køb";
					case "de": return "alle Einkäufe";
					case "dv": return "ޖުމްލަ ޕަރޗޭސްތައް";
					case "el": return "Σύνολο Αγορών";
					case "es": return "Total Compras";
					case "et": return "Ost kokku";
					case "fi": return "Ostot yhteensä";
					case "hu": return "Összes kiadás";
					case "id": return "Total Pembelian";
					case "is": return "Samtals";
					case "nl": return "Totaal Aankopen";
					case "no": return "Den Totale Kjøpesummen";
					case "pl": return "Suma zakupów";
					case "pt": return "Total de Compras";
					case "ru": return "Всего закупок";
					case "sr": return "Ukupne kupovine";
					case "ta": return "மொத்த கொள்முதல்";
					case "tr": return "Toplam Alışlar";
					case "vi": return "Tổng số mua";
				}

				// Returned for every code missing above, "fr" included.
				return "Total Purchases";
			}
		}

		internal static string TotalSales {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "إجمالي المبيعات";
					case "da": return "Salg i alt";
					case "de": return "Verkäufe insgesamt";
					case "dv": return "ޖުމްލަ ސޭލްސް";
					case "el": return "Σύνολο Πωλήσεων";
					case "es": return "Total Ventas";
					case "et": return "Müük kokku";
					case "fi": return "Myynti yhteensä";
					case "fr": return "Total des ventes";
					case "hu": return "Összes értékesítés";
					case "id": return "Total Penjualan";
					case "is": return "Samtals";
					case "nl": return "Totale Omzet";
					case "no": return "Det Totale Salget";
					case "pl": return "Suma sprzedaży";
					case "pt": return "Total de Vendas";
					case "ru": return "Всего продаж";
					case "sr": return "Ukupna prodaja";
					case "ta": return "மொத்த விற்பனை";
					case "tr": return "Toplam Satışlar";
					case "vi": return "Tổng doanh số";
				}

				return "Total Sales";
			}
		}

		/// <summary>
		/// Lists the same language codes as TrackingCodes, so the singular and plural labels always
		/// resolve in one language together. Under any other code, such as "fr" or "pl", both fall
		/// back to English.
		/// </summary>
		internal static string TrackingCode {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da": return "Sporingskode";
					case "de": return "Tracking Code";
					case "dv": return "ޓްރެކިންގ ކޯޑް";
					case "el": return "Παρακολούθηση Κωδικού";
					case "es": return "Código de Seguimiento";
					case "et": return "Jälgimiskood";
					case "fi": return "Seurantakoodi";
					case "hu": return "Követési kód";
					case "id": return "Kode Pelacakan";
					case "is": return "Leitar kóði";
					case "nl": return "Traceercode";
					case "no": return "Sporingskode";
					case "pt": return "Código de Rastreio";
					case "ru": return "Трекинг-код";
					case "ta": return "பின் தொடர் குறியீடு";
					case "tr": return "Takip Kodu";
					case "vi": return "Mã theo dõi";
				}

				return "Tracking Code";
			}
		}

		/// <summary>
		/// For "id" and "vi", this returns the same text that TrackingCode returns for that
		/// language.
		/// </summary>
		internal static string TrackingCodes {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da": return "Post sporingskoder";
					case "de": return "Tracking Codes";
					case "dv": return "ޓްރެކިންގ ކޯޑްތައް";
					case "el": return "Παρακολούθηση Κωδικών";
					case "es": return "Códigos de Seguimiento";
					case "et": return "Jälgimiskoodid";
					case "fi": return "Seurantakoodit";
					case "hu": return "Követési kódok";
					case "id": return "Kode Pelacakan";
					case "is": return "Mæli kóðar";
					case "nl": return "Traceercodes";
					case "no": return "Sporingskoder";
					case "pt": return "Códigos de Rastreio";
					case "ru": return "Трекинг-коды";
					case "ta": return "பின் தொடர் குறியீடுகள்";
					case "tr": return "Takip Kodları";
					case "vi": return "Mã theo dõi";
				}

				return "Tracking Codes";
			}
		}

		/// <summary>
		/// Field label that pairs with TradingNameDescription, and the two lists differ by one
		/// code. "dv" has a label here but no description case, so under "dv" the label shows in
		/// Dhivehi while its help text comes back in English.
		/// </summary>
		internal static string TradingName {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "الإسم التجاري";
					case "da": return "Firmanavn";
					case "de": return "Handelsname";
					case "dv": return "ވިޔަފާރި ނަން";
					case "el": return "Εμπορική επωνυμία";
					case "es": return "Nombre Comercial";
					case "et": return "Ärinimi";
					case "fi": return "Liikenimi";
					case "fr": return "Nom commercial";
					case "hu": return "Kereskedelmi név";
					case "id": return "Nama Perusahaan";
					case "is": return "Nafn";
					case "nl": return "Handelsnaam";
					case "no": return "Handelsnavn";
					case "pl": return "Nazwa handlowa";
					case "pt": return "Nome comercial";
					case "ru": return "Торговое название";
					case "sr": return "Poslovno ime";
					case "ta": return "வர்த்தக பெயர்";
					case "vi": return "Tên thương mại";
				}

				return "Trading name";
			}
		}

		/// <summary>
		/// Help text for the trading-name field, a full sentence rather than a label. Its language
		/// codes are those of TradingName minus "dv".
		/// </summary>
		internal static string TradingNameDescription {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "أدخل الإسم التجاري كما يجي أن يظهر في أعلى الفواتير التي تقوم بطباعتها أو إرسالها بالبريد الإلكتروني";
					case "da": return "Indtast firmanavn til toppen af de fakturaer du printer eller sender";
					case "de": return "Gebe den Handelsnamen ein, der oben auf allen gedruckten und gesendeten Rechnungen erscheinen soll";
					case "el": return "Εισάγετε την εμπορική επωνυμία όπως θα θέλατε να εμφανίζεται στην πάνω πλευρά όλων των τιμολογίων που εκτυπώνετε ή στέλνετε";
					case "es": return "Introduzca el nombre comercial como debe aparecer en la parte superior de todas las facturas que imprima o envíe";
					case "et": return "Sisesta ettevõtte nimetus, mida soovid näha trükitud või saadetud arvetel";
					case "fi": return "Liikenimi niinkuin haluat tulevan laskun yläosaan.";
					// This text already contains the HTML entity &#39; rather than an apostrophe,
					// so it is meant to be written into markup as it stands. Passing it through an
					// HTML encoder would show "&#39;" literally on the page.
					case "fr": return "Entrer le nom commercial tel qu&#39;il doit apparaître sur l&#39;en-tête des factures à imprimer ou à envoyer";
					case "hu": return "Adja meg azt a kereskedelmi nevet, mely a számlákon és egyéb bizonylatokon  jelenik meg.";
					case "id": return "Masukkan nama perusahaan yang akan muncul di bagian atas semua tagihan yang Anda cetak atau kirim";
					case "is": return "Færðu inn viðskiptaupplýsingar eins og þær eiga að birtast efst á hverjum reikningi sem þú sendir frá fyrirtækinu.";
					case "nl": return "Voer de handelsnaam in zoals deze boven in alle facturen, die worden uitgeprint of verstuurt, moet verschijnen";
					case "no": return "Skriv inn et handelsnavn slik det skal vises på toppen av alle fakturaer du skriver ut eller sender";
					case "pl": return "Wpisz swoją nazwę handlową która pojawi się na wszystkich drukowanych i wysłanych fakturach.";
					case "pt": return "Digite o nome comercial como ele deve aparecer na parte superior de todas as faturas que imprimir ou enviar";
					case "ru": return "Введите торговое название так, как оно должно появиться на заголовке счетов-фактур, которые вы отправляете или распечатываете";
					case "sr": return "Unesite poslovno ime onako kako ono treba da bude odštampano u zaglavlju računa koje štampate ili šaljete";
					case "ta": return "அச்சடிக்கப்படும் அல்லது அனுப்பப்படும் எல்லா விவரப்பட்டியல்களின் ஆரம்பத்தில் வியாபாரப் பெயர் வருவதற்கு, அதனைப் பதியவும்.";
					case "vi": return "Nhập tên thương mại, nó sẽ xuất hiện tại đầu của tất cả hóa đơn mà bạn in hoặc gửi";
				}

				// The English fallback contains no '&', so HTML encoding leaves it unchanged. Only
				// the "fr" entry above reads differently depending on whether it is encoded.
				return "Enter trading name as it should appear at the top of all invoices you print or send";
			}
		}

		/// <summary>
		/// Singular label. Every code listed here also appears in Transactions, but Transactions
		/// adds "bs", "fa", "ms", "sk", "th" and "uk". Under those codes this property returns
		/// "Transaction" in English while the plural comes back translated.
		/// </summary>
		internal static string Transaction {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "الحركة";
					case "bg": return "Транзакция";
					case "da": return "Transaktion";
					case "de": return "Transaktion";
					case "dv": return "ޓްރާންސެކްޝަން";
					case "el": return "Κίνηση";
					case "es": return "Transacción";
					case "et": return "Tehing";
					case "fi": return "Tapahtuma";
					case "fr": return "Transaction";
					case "hr": return "transakcija";
					case "hu": return "Tranzakció";
					case "id": return "Transaksi";
					case "is": return "Viðskipti";
					case "it": return "Transazione";
					case "lt": return "Transakcija";
					case "mk": return "Трансакција";
					case "nl": return "Transactie";
					case "no": return "Transaksjon";
					case "pl": return "Transakcja";
					case "pt": return "Transação";
					case "ru": return "Транзакция";
					case "sl": return "Transakcije";
					case "sr": return "Transakcija";
					case "ta": return "பரிவர்த்தனை";
					case "tr": return "İşlem";
					case "vi": return "Giao dịch";
				}

				return "Transaction";
			}
		}

		/// <summary>
		/// Under "hu", "id", "sl" and "vi", the text returned here equals the text Transaction
		/// returns for the same code.
		/// </summary>
		internal static string Transactions {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "الحركات";
					case "bg": return "Транзакции";
					case "bs": return "Transakcija";
					case "da": return "Transaktioner";
					case "de": return "Transaktionen";
					case "dv": return "ޓްރާންސެކްޝަންތައް";
					case "el": return "Κινήσεις";
					case "es": return "Transacciones";
					case "et": return "Tehingud";
					case "fa": return "عملکردها";
					case "fi": return "Tapahtumat";
					case "fr": return "Transactions";
					case "hr": return "Transakcije";
					case "hu": return "Tranzakció";
					case "id": return "Transaksi";
					case "is": return "Færsla";
					case "it": return "Transazioni";
					case "lt": return "Operacijos";
					case "mk": return "Трансакции";
					case "ms": return "Transaksi";
					case "nl": return "Transacties";
					case "no": return "Transaksjoner";
					case "pl": return "Transakcje";
					case "pt": return "Transações";
					case "ru": return "Транзакции";
					case "sk": return "Transakcie";
					case "sl": return "Transakcije";
					case "sr": return "Transakcije";
					case "ta": return "பரிவர்த்தனைகள்";
					case "th": return "รายการทางบัญชี";
					case "tr": return "İşlemler";
					case "uk": return "Операції";
					case "vi": return "Giao dịch";
				}

				return "Transactions";
			}
		}

		/// <summary>
		/// Its language codes match those of Transactions, except that it has "ro" and lacks "sk".
		/// </summary>
		internal static string TransferMoney {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "تحويل";
					case "bg": return "Прехвърли пари";
					case "bs": return "Prebaci novac";
					case "da": return "Overfør beløb";
					case "de": return "Geld transferieren";
					case "dv": return "ޓްރާންސްފަރ ކުރާ ލާރި";
					case "el": return "Μεταφορά";
					case "es": return "Montos Transferidos";
					case "et": return "Ülekanne";
					case "fa": return "انتقال وجه";
					case "fi": return "Tilisiirto";
					// Holds the HTML entity &#39; like the other pre-encoded entries in this file,
					// so it is meant to be written into markup unencoded.
					case "fr": return "Transférer de l&#39;argent";
					case "hr": return "Prijenos sredstava";
					case "hu": return "Átvezetés";
					case "id": return "Transfer Dana";
					case "is": return "Millifæra fjármuni";
					case "it": return "Trasferisci denaro";
					case "lt": return "Persiųsti pinigai";
					case "mk": return "Префрлување на пари";
					case "ms": return "Hantar wang";
					case "nl": return "Geld overmaken";
					case "no": return "Overfør penger";
					case "pl": return "Transferuj pieniądze";
					case "pt": return "Dinheiro da transferir";
					case "ro": return "Transferă bani";
					case "ru": return "Перевести деньги";
					case "sl": return "Prenos denarja";
					case "sr": return "Transfer novca";
					case "ta": return "பண மாற்றம்";
					case "th": return "โอนเงิน";
					case "tr": return "Para Transferi";
					case "uk": return "Перемістити гроші";
					case "vi": return "Chuyển tiền";
				}

				// Fallback, also returned under "sk", which Transactions translates.
				return "Transfer money";
			}
		}

		/// <summary>
		/// Compared with Translators, this list has "it", which Translators lacks. Translators has
		/// "hr", "lt" and "tr", which this list lacks.
		/// </summary>
		internal static string TranslationProgress {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "تنفيذ الترجمة";
					case "bg": return "Напредък на превода";
					case "bs": return "Napredak prijevoda";
					case "da": return "Oversættelses status";
					case "de": return "Übersetzungs-Fortschritt";
					case "dv": return "ޓްރާންސްލޭޝަންގެ ޕްރޮގްރެސް";
					case "el": return "Πρόοδος Μετάφρασης";
					case "es": return "Estado de la Traducción";
					case "et": return "Tõlkeprotsess pooleli";
					case "fi": return "Käännöstilanne";
					case "fr": return "Avancement de la traduction";
					case "hu": return "Fordítás folyamatban";
					case "id": return "Perkembangan Hasil Terjemahan";
					case "is": return "Þýðingar hamur";
					case "it": return "Progresso Traduzione";
					case "mk": return "Напредок за Превод";
					case "nl": return "Vertalingsvoortgang";
					case "no": return "Oversettelses prossess";
					case "pl": return "Postęp tłumaczenia";
					case "pt": return "Progresso de Tradução";
					case "ru": return "Прогресс перевода";
					case "sl": return "Stanje prevoda";
					case "sr": return "Napredak prevodjenja";
					case "ta": return "மொழிபெயர்ப்பு முன்னேற்றம்";
					case "vi": return "Tiến độ dịch";
				}

				return "Translation Progress";
			}
		}

		/// <summary>
		/// Under "it" this returns the English "Translators", while TranslationProgress returns
		/// Italian for the same code.
		/// </summary>
		internal static string Translators {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "أسماء المترجمين";
					case "bg": return "Преводачи";
					case "bs": return "Prevodioci";
					case "da": return "Oversættere";
					case "de": return "Übersetzer";
					case "dv": return "ތަރުޖަމާނުން";
					case "el": return "Μεταφραστές";
					case "es": return "Traductores";
					case "et": return "Tõlkijad";
					case "fi": return "Kääntäjät";
					case "fr": return "Traducteurs";
					case "hr": return "prevoditelji";
					case "hu": return "Fordítók";
					case "id": return "Penterjemah";
					case "is": return "Þýðendur";
					case "lt": return "Vertėjai";
					case "mk": return "Преведувачи";
					case "nl": return "Vertalers";
					case "no": return "Oversettere";
					case "pl": return "Tłumacze";
					case "pt": return "Tradutores";
					case "ru": return "переводчики";
					case "sl": return "Prevajalci";
					case "sr": return "Prevodioci";
					case "ta": return "மொழிபெயர்ப்பாளர்";
					case "tr": return "Çevirenler";
					case "vi": return "Dịch";
				}

				return "Translators";
			}
		}

		/// <summary>
		/// Report title whose list lacks "ka", "ro", "sk", "sv", "ur" and "zh-CN" compared with
		/// Total_credits, and adds none of its own. With Name "zh-CN", the credit and debit totals
		/// come back in Chinese while this title is "Trial Balance".
		/// </summary>
		internal static string Trial_balance {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "ميزان الحساب";
					case "az": return "Yoxlama əməliyyatı üçün balans";
					case "bg": return "Междинен отчет";
					case "bn": return "রেওয়া মিল";
					case "bs": return "Probni bilans";
					case "da": return "Test balance";
					case "de": return "Probebilanz";
					case "dv": return "ޓްރަޔަލް ބެލެންސް";
					case "el": return "Ισοζύγιο";
					case "es": return "Balance de prueba";
					case "et": return "Vahebilanss";
					case "fa": return "تراز آزمایشی";
					case "fi": return "Koetase";
					case "fr": return "Balance générale (provisoire)";
					case "fy": return "Saldibalâns";
					case "gl": return "Balance de proba";
					case "hr": return "Probna bilanca";
					case "hu": return "Főkönyvi kivonat";
					case "id": return "Neraca Percobaan";
					case "is": return "Prófjöfnuður";
					case "it": return "Bilancio di Verifica";
					case "lt": return "Bandomasis balansas";
					case "mk": return "Состојба на Сметки";
					case "ms": return "Imbangan Duga";
					case "nl": return "Saldibalans";
					case "no": return "Balanse";
					case "pl": return "Bilans próbny";
					case "pt": return "Balanço de Saldos";
					case "ru": return "Оборотно-сальдовая ведомость";
					case "sl": return "Bruto bilanca";
					case "sr": return "Probni bilans";
					case "ta": return "சோதனை இருப்பு";
					case "th": return "งบทดลอง";
					case "tr": return "Geçici Bilanço";
					case "uk": return "Оборотно-сальдова відомість";
					case "vi": return "Bảng cân đối tạm thời";
				}

				return "Trial Balance";
			}
		}

		/// <summary>
		/// Promotional sentence. Some entries carry HTML entities such as &amp;#39; or &amp;quot;,
		/// while others use plain punctuation. All of them come out of the same property, so
		/// whatever writes this text applies one encoding choice to every language.
		/// </summary>
		internal static string TryCloudEditionForMultiUserAccessAndOtherBenefits {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "جرّب النسخة السحابيه في الموقع لتفعيل أكثر من مستخدم للبرنامج وميزات أخرى.";
					case "da": return "Prøv cloud-løsningen for flerbrugerløsningen og andre fordele.";
					case "de": return "Teste die Cloud-Version mit Mehrbenutzer-Zugriff und weiteren Vorteilen";
					case "dv": return "ކްލައުޑް އެޑިޝަން ބޭނުންކުރަށްވާ";
					case "el": return "Δοκιμάστε την έκδοση για το σύννεφο για πρόσβαση πολλών χρηστών και άλλα οφέλη.";
					case "es": return "Pruebe cloud edition para acceso a múltiples usuarios y otros beneficios.";
					case "et": return "Proovi pilvelahendust mitme kasutaja funktsionaalsuse ja teiste kasulike omaduste saamiseks!";
					case "fi": return "Yritä käyttää pilviversiota monikäyttäjäympäristössä";
					// Mixes a literal ’ with the entity &#39;. Only the entity depends on the text
					// reaching the page without further HTML encoding.
					case "fr": return "Essayez la version en ligne pour l’accès multi-utilisateurs et d&#39;autres fonctionnalités.";
					case "hu": return "Próbálja ki a Felhő változatot a több felhasználói mód eléréséhez";
					case "id": return "Cobalah edisi cloud untuk akses multi-user dan manfaat lainnya.";
					// &quot; here and in the "lt" and "no" entries below are HTML entities, so
					// these strings are meant to be emitted as raw markup.
					case "is": return "Prófaðu &quot;Cloud&quot; útgáfu sem leyfir fjölnotkun og aðra möguleika";
					case "lt": return "Išbandykite &quot;debesijos&quot; versiją daugiavartotojiškam darbui ir kitiems programos privalumams.";
					case "mk": return "Пробајте ја интернет верзијата за пристап за повеќе корисници и други бенефити";
					case "nl": return "Probeer de cloud editie voor toegang met meerdere gebruikers en andere voordelen.";
					case "no": return "Prøv &quot;Cloud Edition&quot; for tilgang for flere brukere og fordeler";
					case "pl": return "Wypróbuj wersję w chmurze aby zakładac więcej kont użytkowników i skorzystać z innych dodatków";
					case "pt": return "Tente a edição cloud para acesso multi-usuário e outros benefícios.";
					case "ru": return "Воспользуйтесь Cloud Edition для многопользовательского доступа и других преимуществ";
					case "sr": return "Isprobajte cloud verziju za pristup više korisnika i ostale benefite";
					case "ta": return "பல பயனர் அணுக்கம் மற்றும் பிற வசதிகளுக்கு, மேகக் கணிமை பதிப்பினை முயற்சி செய்யவும்.";
					case "vi": return "Thử phiên bản đám mây cho truy cập đa người dùng và những lợi ích khác.";
				}

				// The English fallback holds no '&', '<' or quote characters, so it reads the same
				// whether or not it is HTML-encoded.
				return "Try cloud edition for multi-user access and other benefits.";
			}
		}

		/// <summary>
		/// Short label with one of the smaller language lists. Under codes such as "fr" or "pl" it
		/// returns "Type", which is also the text the "da" and "nl" cases return.
		/// </summary>
		internal static string Type {
			get {
				switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar": return "نوع";
					case "da": return "Type";
					case "de": return "Typ";
					case "dv": return "ޓައިޕް";
					case "el": return "Τύπος";
					case "es": return "Tipo";
					case "et": return "Tüüp";
					case "fi": return "Tyyppi";
					case "hu": return "Típus";
					case "id": return "Ketik";
					case "is": return "Gerð";
					case "lt": return "Tipas";
					case "nl": return "Type";
					case "pt": return "Tipo";
					case "ru": return "Тип";
					case "sr": return "Tip";
					case "ta": return "வகை";
					case "vi": return "Loại";
				}

				// Like every other property in this part of the class, the getter returns only
				// string literals, so the result is never null.
				return "Type";
			}
		}

	}
}
