/*
 * Returns interface text in the language named by LanguageInfo.Current, with one static read-only
 * property per phrase. Each getter reads the current language name at the moment it is called. It
 * then runs an exact, case-sensitive string switch over short language keys. A match returns the
 * text held in that case. Anything else falls through to the English text in the default branch,
 * including a name carrying a region suffix that has no case of its own. Nothing is cached, and
 * the only state the getters share is what LanguageInfo.Current reports, so the properties can be
 * read in any order.
 */
using DotLiquid;

namespace ManagerServer.Globalization {
	static partial class Strings {

		/// <summary>
		/// Label for a sales invoice template. A language without a case here, such as "it", gets
		/// the English text from the default branch.
		/// </summary>
		internal static string SalesInvoiceTemplate {
			get {
				// The whole name is compared with each case label by ordinal, case-sensitive
				// equality. So "de" returns the German text, while "DE" or "de-DE" matches nothing
				// and yields "Sales Invoice Template". A null name also matches no case label and
				// reaches the default branch.
				switch(LanguageInfo.Current.Name)
				{
					case "ar": return "نموذج فاتورة البيع";
					case "da": return "Faktura skabelon";
					case "de": return "Ausgangsrechnuns-Vorlage";
					case "dv": return "ސޭލްސް އިންވޮއިސް ޓެމްޕްލޭޓް";
					case "el": return "Πρότυπο Τιμολογίου Πώλησης";
					case "es": return "Plantilla de Factura de Ventas";
					case "et": return "Müügiarve mall";
					case "fi": return "Laskupohja";
					case "fr": return "Modèle de facture";
					case "hu": return "Vevői számla sablon";
					case "id": return "Template Invoice Penjualan";
					case "is": return "Sniðmáti fyrir sölureikninga";
					case "mk": return "Изглед на Фактура";
					case "nl": return "Verkoopfactuur Sjabloon";
					case "no": return "Faktura Mal";
					case "pl": return "Wzór faktury sprzedaży";
					case "pt": return "Modelo Fatura de Vendas";
					case "ru": return "Шаблон счета-фактуры";
					case "sr": return "Obrazac izlazne fakture";
					case "ta": return "விற்பனை விவரப்பட்டியல் முன் வடிவு";
					case "tr": return "Satış Faturası Şablonu";
					case "vi": return "Bản mẫu hóa đơn bán hàng";
					// The default branch is the only way a language outside the listed keys gets
					// text. Without it the getter would not compile, because not every path
					// through the switch would return a value.
					default: return "Sales Invoice Template";
				}
			}
		}

		/// <summary>
		/// Heading for sales of inventory items. Its keys differ from SalesInvoiceTemplate: "fr",
		/// "mk" and "pl" have no case here. With "fr" current, this returns "Sales of inventory
		/// items" while SalesInvoiceTemplate returns the French text.
		/// </summary>
		internal static string SalesOfInventoryItems {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "ar": return "المبيعات من أصناف المخزون";
				case "da": return "Salg af lagervarer";
				case "de": return "Verkäufe aus Vorratsvermögen";
				case "dv": return "އިންވެންޓްރީ އައިޓަމްތަކުގެ ސޭލްސް";
				case "el": return "Πωλήσεις ειδών απογραφής";
				case "es": return "Ventas de Artículos de Inventario";
				case "et": return "Laoartiklite müük";
				case "fi": return "Varastotuotteiden myynti";
				case "hu": return "Eszköz értékesítés";
				case "id": return "Penjualan dari Persediaan Barang";
				case "is": return "Sölur frá lager";
				case "nl": return "Verkoop van voorraad";
				case "no": return "Salg av lager varer";
				case "pt": return "Venda de bens em stock";
				case "ru": return "Продажи товаров";
				case "sr": return "Prodaja stavki sa inventara";
				case "ta": return "விற்பனை செய்யப்பட்ட சரக்குகள்";
				case "tr": return "Satılan Mallar";
				case "vi": return "Doanh số mục hàng tồn kho";
				// No case in this part handles "en", so English readers always get their text from
				// a default branch like this one.
				default: return "Sales of inventory items";
				}
			}
		}

		/// <summary>
		/// Singular label for a sales order. "ar" has no case here, so Arabic readers see the
		/// English fallback. "lt" does have a case, although neither template property carries it.
		/// </summary>
		internal static string SalesOrder {
			get {
				switch(LanguageInfo.Current.Name)
				{
					case "da": return "Ordre";
					case "de": return "Verkaufsauftrag";
					case "dv": return "ސޭލްސް އޯޑަރ";
					case "el": return "Παραγγελία Πώλησης";
					case "es": return "Orden de Venta";
					case "et": return "Müügitellimus";
					case "fi": return "Myyntitilaus";
					case "hu": return "Vevői rendelés";
					case "id": return "Order Penjualan";
					case "is": return "Pöntun";
					case "lt": return "Pardavimų sąskaita";
					case "nl": return "Verkoop order";
					case "no": return "Ordre";
					case "ru": return "Заказ покупателя";
					case "sr": return "Nalog za prodaju";
					case "ta": return "விற்பனை ஆணை";
					case "tr": return "Alınan Sipariş";
					case "vi": return "Đơn đặt hàng";
					default: return "Sales Order";
				}
			}
		}
		
		/// <summary>
		/// Plural counterpart of SalesOrder, with exactly the same set of keys. For "no" and "id"
		/// it returns the same text that SalesOrder returns ("Ordre" and "Order Penjualan"). In
		/// those two languages the singular and plural labels cannot be told apart by their text.
		/// </summary>
		internal static string SalesOrders {
			get {
				switch(LanguageInfo.Current.Name)
				{
					case "da": return "Ordrebeholdninger";
					case "de": return "Verkaufsaufträge";
					case "dv": return "ސޭލްސް އޯޑަރތައް";
					case "el": return "Παραγγελίες Πωλήσεων";
					case "es": return "Órdenes de Ventas";
					case "et": return "Müügitellimused";
					case "fi": return "Myyntitilaukset";
					case "hu": return "Vevői rendelések";
					case "id": return "Order Penjualan";
					case "is": return "Pantanir";
					case "lt": return "Pardavimų sąskaitos";
					case "nl": return "Verkoop orders";
					case "no": return "Ordre";
					case "ru": return "Заказы покупателей";
					case "sr": return "Nalozi za prodaju";
					case "ta": return "விற்பனை ஆணைகள்";
					case "tr": return "Alınan Siparişler";
					case "vi": return "Các đơn đặt hàng";
					default: return "Sales Orders";
				}
			}
		}

		/// <summary>
		/// Singular label for a sales quote. It adds a case for "sl", which none of the properties
		/// above carry. With "sl" current, this returns its own text while SalesOrder and
		/// SalesOrders fall back to English.
		/// </summary>
		internal static string SalesQuote {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "ar": return "عرض أسعار";
				case "da": return "Salgs overslag";
				case "de": return "Verkaufsangebot";
				case "dv": return "ސޭލްސް ކުއޯޓް";
				case "el": return "Προσφορά Πώλησης";
				case "es": return "Cotización";
				case "et": return "Müügikalkulatsioon";
				case "fi": return "Tarjous";
				case "fr": return "Devis";
				case "hu": return "Ajánlat";
				case "id": return "Kuota Penjualan";
				case "is": return "Nýtt sölutilboð";
				case "mk": return "Понуда";
				case "nl": return "Verkoopofferte";
				case "no": return "Pristilbud";
				case "pl": return "Oferta";
				case "pt": return "Orçamento de Vendas";
				case "ru": return "Коммерческое предложение";
				case "sl": return "Prodajna ponudba";
				case "sr": return "Finansijska ponuda klijentu";
				case "ta": return "விற்பனை மேற்கோள்";
				case "tr": return "Satış Teklifi";
				case "vi": return "Định giá hàng bán";
				default: return "Sales Quote";
				}
			}
		}
		
		/// <summary>
		/// Plural of SalesQuote, with a wider key set that adds keys such as "bg", "th" and "uk",
		/// which SalesQuote lacks. For "ta", "et", "fr" and "mk" it returns word for word the same
		/// text as SalesQuote, so singular and plural coincide there.
		/// </summary>
		internal static string SalesQuotes {
			get {
				switch(LanguageInfo.Current.Name)
				{
					case "ar": return "عروض الأسعار";
					case "bg": return "Оферирани цени";
					case "bs": return "Kotacije prodaje";
					case "da": return "Salgsresultater";
					case "de": return "Verkaufsquoten";
					case "dv": return "ސޭލްސް ކޯޓޭޝަން";
					case "el": return "Προτάσεις Πωλήσεων";
					case "es": return "Cotizaciones";
					case "et": return "Müügikalkulatsioon";
					case "fa": return "پیش فاکتور";
					case "fi": return "Tarjoukset";
					case "fr": return "Devis";
					case "hr": return "Prodajna količina";
					case "hu": return "Értékesítési tervek";
					// This "id" text is identical to what SalesOrder and SalesOrders return for
					// "id". In that language the quote list label and the order labels read the
					// same.
					case "id": return "Order Penjualan";
					case "is": return "Sölutilboð";
					case "lt": return "Įvertinimai";
					case "mk": return "Понуда";
					case "ms": return "Kuota Jualan";
					case "nl": return "Verkoopoffertes";
					case "no": return "Tilbud";
					case "pl": return "Oferty";
					case "pt": return "Cotações das Vendas";
					case "ro": return "Oferte de preț";
					case "ru": return "Коммерческие предложения";
					case "sk": return "Cenové ponuky";
					case "sl": return "Prodajne ponudbe";
					case "sr": return "Ponude";
					case "ta": return "விற்பனை மேற்கோள்";
					case "th": return "อ้างอิง";
					case "tr": return "Satış Teklifleri";
					case "uk": return "Комерційні пропозиції";
					case "vi": return "Báo giá hoạt động bán hàng";
					default: return "Sales Quotes";
				}
			}
		}

		/// <summary>
		/// Label for a sales quote template. It has exactly the same keys as SalesInvoiceTemplate,
		/// so for any given language the two template labels are either both translated or both
		/// English.
		/// </summary>
		internal static string SalesQuoteTemplate {
			get {
				switch(LanguageInfo.Current.Name)
				{
					case "ar": return "نموذج عرض السعر";
					case "da": return "Salgs overslag template";
					case "de": return "Angebotsvorlage";
					case "dv": return "ސޭލްސް ކޯޓޭޝަން ޓެމްޕްލޭޓް";
					case "el": return "Πρότυπο Προσφοράς";
					case "es": return "Plantilla de Presupuesto de Ventas";
					case "et": return "Müügikalkulatsiooni mall";
					case "fi": return "Tarjouspohja";
					case "fr": return "Modèle de devis";
					case "hu": return "Ajánlat sablon";
					case "id": return "Template Cuplikan Penjualan";
					case "is": return "Sölu staðfestingar. Sniðmáti";
					case "mk": return "Изглед на Понуда";
					case "nl": return "Verkoopofferte sjabloon";
					case "no": return "Pristilbuds Mal";
					case "pl": return "Wzór oferty sprzedaży";
					case "pt": return "Modelo Cotação de Vendas";
					case "ru": return "Шаблон коммерческого предолжения";
					case "sr": return "Obrazac ponude klijentu";
					case "ta": return "விற்பனை விலைப்புள்ளி முன் வடிவு";
					case "tr": return "Satış Teklifi Şablonu";
					case "vi": return "Bản mẫu định giá hàng bán";
					default: return "Sales Quote Template";
				}
			}
		}

		/// <summary>
		/// Label for a search action, with a wide key set. With "it" current, this returns Italian
		/// while every sales label above returns English. A screen that shows both kinds of
		/// property can therefore mix two languages.
		/// </summary>
		internal static string Search {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "ar": return "إبحث";
				case "bg": return "Търсене";
				case "bs": return "Traži";
				case "cs": return "Hledat";
				case "da": return "Søg";
				case "de": return "Suche";
				case "dv": return "ހޯދާ";
				case "el": return "Αναζήτηση";
				case "es": return "Buscar";
				case "et": return "Otsi";
				case "fa": return "جستجو";
				case "fi": return "Etsi";
				case "fr": return "Recherche";
				case "hr": return "Pretraži";
				case "hu": return "Keres";
				case "id": return "Cari";
				case "is": return "Leita";
				case "it": return "Cerca";
				case "kk": return "Ізденіс";
				case "lt": return "Ieškoti";
				case "mk": return "Барај";
				case "ms": return "Cari";
				case "nl": return "Zoeken";
				case "no": return "Søk";
				case "pl": return "Wyszukaj";
				case "pt": return "Procurar";
				case "ru": return "Поиск";
				case "sk": return "Hľadať";
				case "sl": return "Išči";
				case "sr": return "Pretraži";
				case "ta": return "தேடு";
				case "th": return "ค้นหา";
				case "tr": return "Ara";
				case "uk": return "Пошук";
				case "vi": return "Tìm kiếm";
				default: return "Search";
				}
			}
		}
		/// <summary>
		/// Progress form of Search. Any ellipsis is part of the stored string, and it varies
		/// between cases: "de" returns "Suchen ..." with a space, "es" returns "Buscando..."
		/// without one, and "ar", "is" and "tr" carry no ellipsis at all.
		/// </summary>
		internal static string Searching {
			get {
				switch(LanguageInfo.Current.Name)
				{
					case "ar": return "بحث";
					case "da": return "Søger...";
					case "de": return "Suchen ...";
					case "dv": return "ހޯދަމުން ދަނީ...";
					case "el": return "Αναζήτηση ...";
					case "es": return "Buscando...";
					case "et": return "Otsin ...";
					case "fi": return "Etsitään ...";
					case "hu": return "Keres...";
					case "id": return "Mencari...";
					case "is": return "Leitar";
					case "it": return "Ricerca in corso..";
					case "lt": return "Ieškoma...";
					case "nl": return "Op zoek...";
					case "no": return "Søker ...";
					case "pl": return "Szukam ...";
					case "pt": return "Procurando...";
					case "ru": return "Поиск ...";
					case "sr": return "Pretražuje...";
					case "ta": return "தேடுகிறது ...";
					case "tr": return "Aranıyor";
					case "vi": return "Đang tìm kiếm...";
					default: return "Searching ...";
				}
			}
		}
		
		/// <summary>
		/// Prompt to choose a file from the local computer. Its keys include ones such as "bn",
		/// "ka", "ne" and "ur", which appear in only a few properties in this part. Languages those
		/// keys cover get translated text here even where the sales labels stay English.
		/// </summary>
		internal static string SelectFileFromYourComputer {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "ar": return "اختيار ملف من الجهاز";
				case "az": return "Kompyuterinizdən faylı seçin";
				case "bg": return "Изберете файл";
				case "bn": return "আপনার কম্পিউটার থেকে ফাইল নির্বাচন করুন";
				case "bs": return "Odaberite datoteku sa vašeg računala";
				case "cs": return "Vyberte soubory z počítače";
				case "da": return "Vælg fil fra din computer";
				case "de": return "Wähle Datei von deinem Computer";
				case "dv": return "ފައިސް ސިލެކްޓް ކުރޭ";
				case "el": return "Επιλέξτε τοπικό αρχείο";
				case "es": return "Seleccionar archivo de su computadora";
				case "et": return "Vali fail arvutist";
				case "fa": return "پرونده را از رایانه خود انتخاب کنید";
				case "fi": return "Valitse tiedosto tietokoneeltasi";
				case "fr": return "Sélectionner le fichier de votre ordinateur";
				case "fy": return "Bestân kieze fan dyn kompjûter";
				case "gl": return "Seleccione un ficheiro do seu ordenador";
				case "hr": return "Odaberite datoteku sa svog računala";
				case "hu": return "Válassza ki a fájlt a számítógépéről";
				case "id": return "Pilih File dari komputer anda";
				case "is": return "Veldu skjal á tölvu";
				case "it": return "Seleziona un file dal computer";
				case "ka": return "აიჩიეთ ფაილი თქვენი კომპიუტერიდან";
				case "lt": return "Pasirinkite failą";
				case "mk": return "Избери фајл од компјутер";
				case "ms": return "Pilih fail dari komputer anda";
				case "ne": return "तपाईको कम्प्युटरबाट फाइल छान्नुहोस्";
				case "nl": return "Selecteer bestand op computer";
				case "no": return "Velg en fil fra datamaskinen";
				case "pl": return "Wybierz plik z komputera";
				case "pt": return "Selecionar ficheiro no seu computador";
				case "ro": return "Alege un fișier de pe computer";
				case "ru": return "Выберите файл на вашем компьютере";
				case "sk": return "Vyberte súbor z vašeho počítača";
				case "sl": return "Izberite datoteko iz vašega računalnika";
				case "sr": return "Učitaj fajl sa računara";
				case "sv": return "Välj fil från din dator";
				case "ta": return "உங்கள் கணினியில் இருந்து கோப்பை தேர்வு செய்க";
				case "th": return "เลือกจากคอมพิวเตอร์ของคุณ";
				case "tr": return "Bilgisayardan Dosya Seç";
				// The Ukrainian text contains the HTML character reference &#x27; instead of a
				// plain apostrophe. The getter returns it unchanged, so how it appears depends on
				// whether the caller renders the string as HTML.
				case "uk": return "Виберіть файл з вашого комп&#x27;ютера";
				case "ur": return "اپنے کمپیوٹر سے سلیکٹ کریں";
				case "vi": return "Chọn tập tin từ máy tính của bạn";
				default: return "Select file from your computer";
				}
			}
		}

		/// <summary>
		/// Prompt to select a built-in tax code, with a small key set. For languages such as "ar",
		/// "sr" or "tr" this returns the English default, even though Search and Send have cases
		/// for them.
		/// </summary>
		internal static string SelectInBuiltTaxCode {
			get {
				switch(LanguageInfo.Current.Name)
				{
					case "da": return "Vælg standard moms-kode";
					case "de": return "Vorgegebenes Steuerkennzeichen auswählen";
					case "el": return "Επιλέξτε ενσωματωμένη κατηγορία Φ.Π.Α.";
					case "es": return "Seleccione código de impuesto predeterminado";
					case "et": return "Vali sisseehitatud maksukood";
					case "fi": return "Valitse oletus Alv -koodi";
					case "fr": return "Sélectionner le code de TVA par défault";
					case "hu": return "Beépített adó azonosító kiválasztása";
					case "id": return "Pilih Standard Kode Pajak";
					case "is": return "Vinna við innifalinn VSK";
					case "nl": return "Selecteer ingebouwd BTW tarief.";
					case "no": return "Velg innebygd skatteklasse";
					case "pl": return "Wybierz wbudowany kod podatkowy";
					case "pt": return "Selecione o código fiscal inato";
					case "ru": return "Выберите код налога";
					case "ta": return "உள்ளீர்ந்த வரிக் குறியீட்டினை தேர்ந்தெடு";
					case "vi": return "Chọn mã số thuế có sẵn";
					default: return "Select in-built tax code";
				}
			}
		}

		/// <summary>
		/// Label for a send action. For "da", "no" and "ro" the stored text equals the English
		/// default. Those cases return what the fallback would return anyway, so their output does
		/// not change if the current name misses them.
		/// </summary>
		internal static string Send {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "ar": return "إرسال";
				case "az": return "Göndər";
				case "bg": return "Изпрати";
				case "bs": return "Poštalji";
				case "cs": return "Odeslat";
				case "da": return "Send";
				case "de": return "Senden";
				case "dv": return "ފޮނުވާ";
				case "el": return "Αποστολή";
				case "es": return "Enviar";
				case "et": return "Saatma";
				case "fa": return "ارسال";
				case "fi": return "Lähetä";
				case "fr": return "Envoyer";
				case "fy": return "Ferstjoere";
				case "gl": return "Enviar";
				case "hr": return "Poslano";
				case "hu": return "Küldés";
				case "id": return "Kirim Email";
				case "is": return "Senda";
				case "it": return "Invia";
				case "lt": return "Siųsti";
				case "mk": return "Испрати";
				case "ms": return "Hantar";
				case "nl": return "Verstuur";
				case "no": return "Send";
				case "pl": return "Wyślij";
				case "pt": return "Enviar";
				case "ro": return "Send";
				case "ru": return "Отправить";
				case "sk": return "Odoslať";
				case "sl": return "Poslano";
				case "sr": return "Pošalji";
				case "sv": return "Skicka";
				case "ta": return "அனுப்பு";
				case "th": return "ส่ง";
				case "tr": return "Gönder";
				case "uk": return "Відправити";
				case "vi": return "Gửi đi";
				default: return "Send";
				}
			}
		}
		
		/// <summary>
		/// The fallback here is the single word "Email" rather than a phrase built from the member
		/// name. An unlisted language therefore gets a short noun label. The keys cover roughly the
		/// same wide set as Send, though not identically: "gl" is present in Send but absent here.
		/// </summary>
		internal static string Send_email {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "ar": return "البريد الإلكتروني";
				case "az": return "Email";
				case "bg": return "е-Адрес";
				case "bs": return "Email";
				case "cs": return "E-mail";
				case "da": return "E-mail";
				case "de": return "E-Mail";
				case "dv": return "އީމެއިލް";
				case "el": return "Ηλ.Ταχυδρομείο";
				case "es": return "Correo electrónico";
				case "et": return "Meilima";
				case "fa": return "ارسال ایمیل";
				case "fi": return "Sähköposti";
				case "fr": return "Email";
				case "fy": return "E-mail";
				case "hr": return "Elektronska pošta";
				case "hu": return "Email";
				case "id": return "Email.";
				case "is": return "Tölvupóstur";
				case "it": return "Email";
				case "kk": return "Email";
				case "lt": return "El. paštas";
				case "mk": return "Прати E-mail";
				case "ms": return "Emel";
				case "nl": return "E-mail";
				case "no": return "E-post";
				case "pl": return "E-mail";
				case "pt": return "e-mail";
				case "ro": return "E-mail";
				case "ru": return "Email";
				case "sk": return "Email";
				case "sl": return "E-pošta";
				case "sr": return "Elektronska pošta";
				case "sv": return "E-postadress";
				case "ta": return "மின்னஞ்சல்";
				case "th": return "อีเมล์";
				case "tr": return "E-Posta";
				case "uk": return "Email";
				case "vi": return "Thư điện tử";
				default: return "Email";
				}
			}
		}

		/// <summary>
		/// Label for sending customer statements. Its keys exclude "ru", "no" and "tr". Those
		/// readers get English here while SalesOrder and SalesOrders are translated for them.
		/// </summary>
		internal static string SendCustomerStatements {
			get {
				switch(LanguageInfo.Current.Name)
				{
					case "da": return "Send kundedata";
					case "de": return "Kundenrechnungen senden";
					case "dv": return "ކަސްޓަމަރ ސްޓޭޓްމަންޓް ފޮނުވާ";
					case "el": return "Καρτέλες Πελατών";
					case "es": return "Enviar Estados de Clientes";
					case "et": return "Saada kliendi kontoväljavõte";
					case "fi": return "Lähetä asiakastiliotteet";
					case "hu": return "Vevő kimutatás elküldése";
					case "id": return "Kirim Ikhtisar Pelanggan";
					case "is": return "Senda viðskiptavini skilaboð";
					case "nl": return "Verstuur Rekeningoverzichten Klant";
					case "pt": return "Enviar Extratos de Cliente";
					case "sr": return "Pošaljite izjavu klijentu";
					case "ta": return "வாடிக்கையாளர் அறிக்கைகளை அனுப்பவும்";
					case "vi": return "Gửi báo cáo khách hàng";
					default: return "Send Customer Statements";
				}
			}
		}

		/// <summary>
		/// Month name, returned with the capitalisation stored in each case and never adjusted
		/// here. "fi", "hr" and "no" are lowercase, while the other Latin and Cyrillic entries
		/// start with a capital letter. A caller that needs a particular case form must change it
		/// itself.
		/// </summary>
		internal static string September {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "ar": return "سبتمبر (أيلول)";
				case "bg": return "Септември";
				case "da": return "September";
				case "de": return "September";
				case "dv": return "ސެޕްޓެމްބަރ";
				case "el": return "Σεπτέμβριος";
				case "es": return "Septiembre";
				case "et": return "September";
				case "fi": return "syyskuu";
				case "fr": return "Septembre";
				case "hr": return "rujan";
				case "hu": return "Szeptember";
				case "id": return "September";
				case "is": return "September";
				case "it": return "Settembre";
				case "kk": return "Қыркүйек";
				case "lt": return "Rugsėjis";
				case "mk": return "Септември";
				case "nl": return "September";
				case "no": return "september";
				case "pl": return "Wrzesień";
				case "pt": return "Setembro";
				case "ru": return "Сентябрь";
				case "sk": return "September";
				case "sl": return "September";
				case "sr": return "Septembar";
				case "ta": return "செப்டம்பர்";
				case "tr": return "Eylül";
				case "vi": return "Tháng 9";
				default: return "September";
				}
			}
		}
		
		/// <summary>
		/// Label for setting a conversion date. Like SelectInBuiltTaxCode it has a small key set.
		/// With "fr", "ar" or "pl" current, this returns the English default.
		/// </summary>
		internal static string SetConversionDate {
			get {
				switch(LanguageInfo.Current.Name)
				{
					case "da": return "Konvertering af balancer";
					case "de": return "Setze Umstellungsdatum";
					case "dv": return "ކޮންވާޝަން ތާރީޚް ސެޓުކުރޭ";
					case "el": return "Ορίστε Ημερομηνία Μεταφοράς";
					case "es": return "Establecer Fecha de Conversión";
					case "et": return "Konventeerimise kuupäeva seadmine";
					case "fi": return "Aseta muutospäivämäärä";
					case "hu": return "Átváltás napjának beállítása";
					case "id": return "Tentukan Tanggal Konversi";
					case "is": return "Færa inn dagsetningu";
					case "nl": return "Stel de Overgangsdatum in.";
					case "no": return "Set Konverterings Date";
					case "pt": return "Definir Data de Conversão";
					case "ru": return "Установить дату конверсии";
					case "ta": return "மாற்றி வைக்கும் நாள்";
					case "vi": return "Thiết lập chuyển đổi ngày";
					default: return "Set Conversion Date";
				}
			}
		}
		
		/// <summary>
		/// Settings label with one of the widest key sets in this part. Besides two-letter keys, it
		/// has the region-qualified keys "zh-CN" and "zh-TW". Its only rival in coverage is
		/// Signature.
		/// </summary>
		internal static string Settings {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "af": return "Stellings";
				case "ar": return "إعدادات";
				case "az": return "Tənzimləmələr";
				case "bg": return "Настройки";
				case "bn": return "সেটিংস";
				case "bs": return "Postavke";
				case "cs": return "Nastavení";
				case "da": return "Indstillinger";
				case "de": return "Einstellungen";
				case "dv": return "ސެޓިންގްސް";
				case "el": return "Ρυθμίσεις";
				case "es": return "Configuración";
				case "et": return "Seaded";
				case "fa": return "تنظیمات";
				case "fi": return "Asetukset";
				case "fr": return "Paramètres";
				case "fy": return "Ynstellingen";
				case "gl": return "Configuracións";
				case "gu": return "સેટિંગ્સ";
				case "he": return "הגדרות";
				case "hi": return "व्यवस्था";
				case "hr": return "Postavke";
				case "hu": return "Beállítások";
				case "hy": return "Կառավարում";
				case "id": return "Pengaturan";
				case "is": return "Stillingar";
				case "it": return "Impostazioni";
				case "ja": return "設定";
				case "ka": return "პარამეტრები";
				case "kk": return "Параметрлер";
				case "kn": return "ಸೆಟ್ಟಿಂಗ್ಗಳು";
				case "ko": return "설정";
				case "lt": return "Nustatymai";
				case "lv": return "Uzstādījumi";
				case "mk": return "Подесувања";
				case "mn": return "Тохиргоо";
				case "ms": return "Tetapan";
				case "mt": return "Settings";
				case "nl": return "Instellingen";
				case "no": return "Innstillinger";
				case "pl": return "Ustawienia";
				case "pt": return "Configurações";
				case "ro": return "Setări";
				case "ru": return "Настройки";
				case "sk": return "Nastavenia";
				case "sl": return "Nastavitve";
				case "sq": return "Cilësimet";
				case "sr": return "Podešavanja";
				case "sv": return "Inställningar";
				case "sw": return "Mazingira";
				case "ta": return "அமைப்புகள்";
				case "te": return "సెట్టింగులు";
				case "th": return "การตั้งค่า";
				case "tr": return "Ayarlar";
				case "uk": return "Установки";
				case "ur": return "ترتیبات";
				case "vi": return "Cài đặt";
				// These two keys match only a current name spelled exactly "zh-CN" or "zh-TW". A
				// bare "zh" matches neither and returns "Settings". A lower-case "zh-cn" also
				// misses, because the comparison is case-sensitive.
				case "zh-CN": return "设置";
				case "zh-TW": return "設置";
				default: return "Settings";
				}
			}
		}
		/// <summary>
		/// Label for showing account codes. "lt" has a case here, while "fr", "pt" and "ru" are
		/// absent and fall back to "Show account codes".
		/// </summary>
		internal static string ShowAccountCodes {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "da": return "Vis konto koder";
				case "de": return "Kontoschlüssel anzeigen";
				case "dv": return "އެކައުންޓް ކޯޑުތައް ދައްކާ";
				case "el": return "Εμφάνιση κωδικών λογαριασμού";
				case "es": return "Mostrar códigos de cuentas";
				case "et": return "Kuva konto koodid";
				case "fi": return "Näytä tilikoodit";
				case "hu": return "Számla azonosítók mutatása";
				case "id": return "Perlihatkan Kode Akun";
				case "is": return "Sýna reiknings kóða";
				case "lt": return "Rodyti  sąskaitų kodus";
				case "nl": return "Toon rekening codes";
				case "no": return "Vis kontokoder";
				case "ta": return "கணக்குக் குறியீடுகளைக் காட்டு";
				case "vi": return "Hiển thị mã số tài khoản";
				default: return "Show account codes";	
				}
			}
		}

		/// <summary>
		/// Signature label. Its keys are exactly those of Settings plus "ku" and "ne". With "ku"
		/// current, this returns its own entry while Settings returns "Settings".
		/// </summary>
		internal static string Signature {
			get {
				switch(LanguageInfo.Current.Name)
				{
				case "af": return "Handtekening";
				case "ar": return "التوقيع";
				case "az": return "İmza";
				case "bg": return "Подпис";
				case "bn": return "স্বাক্ষর";
				case "bs": return "Potpis";
				case "cs": return "Podpis";
				case "da": return "Underskrift";
				case "de": return "Unterschrift";
				case "dv": return "ސޮއި";
				case "el": return "Υπογραφή";
				case "es": return "Firma";
				case "et": return "Allkiri";
				case "fa": return "امضا";
				case "fi": return "Allekirjoitus";
				case "fr": return "Signature";
				case "fy": return "Hântekening";
				case "gl": return "Sinatura";
				case "gu": return "સહી";
				case "he": return "חתימה";
				case "hi": return "हस्ताक्षर";
				case "hr": return "Potpis";
				case "hu": return "Aláírás";
				case "hy": return "Ստորագրություն";
				case "id": return "Tanda tangan";
				case "is": return "Undirskrift";
				case "it": return "Firma";
				case "ja": return "シグネチャ";
				case "ka": return "ხელმოწერა";
				case "kk": return "Қол";
				case "kn": return "ಸಹಿ";
				case "ko": return "서명";
				case "ku": return "ئیمزا";
				case "lt": return "Parašas";
				case "lv": return "Paraksts";
				case "mk": return "Потпис";
				case "mn": return "Гарын үсэг";
				case "ms": return "Tandatangan";
				case "mt": return "Firma";
				case "ne": return "हस्ताक्षर";
				case "nl": return "Handtekening";
				case "no": return "Signatur";
				case "pl": return "Podpis";
				case "pt": return "Assinatura";
				case "ro": return "Semnătură";
				case "ru": return "Подпись";
				case "sk": return "Podpis";
				case "sl": return "Podpis";
				case "sq": return "Nënshkrim";
				case "sr": return "Potpis";
				case "sv": return "Namnteckning";
				case "sw": return "Sahihi";
				case "ta": return "கையொப்பம்";
				case "te": return "సంతకము";
				case "th": return "ลายเซ็น";
				case "tr": return "İmza";
				case "uk": return "Підпис";
				case "ur": return "دستخط";
				case "vi": return "Chữ ký";
				// Same exact-match rule as in Settings: these two entries are reached only when
				// the current name is precisely "zh-CN" or "zh-TW", in that case.
				case "zh-CN": return "签名";
				case "zh-TW": return "簽名";
				// The default branch also covers "en" and every region variant without its own
				// key, such as "pt-BR", which matches no case label even though "pt" exists.
				default: return "Signature";	
				}
			}
		}
	}
}
