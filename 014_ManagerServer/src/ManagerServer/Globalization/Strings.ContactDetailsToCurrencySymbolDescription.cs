/*
 * Supplies localized interface text as read-only static properties of the partial Strings class,
 * covering labels and prompts from contact details through the currency symbol description. Every
 * getter reads LanguageInfo.Current.Name at the moment it is called, switches on it against a
 * fixed set of language codes, and returns the matching literal. Any name without a case label
 * falls out of the switch to an English literal. Nothing is cached or stored, so a change to the
 * current language shows up on the next read without any reset. The language sets differ from
 * property to property, so one screen can mix translated and English text. Only
 * CurrencySymbolDescription returns a composite format string with a {0} placeholder that a caller
 * fills.
 */
namespace ManagerServer.Globalization
{
	using ManagerServer;

	internal static partial class Strings
	{
		/// <summary>
		/// Heading-style label. The result depends only on the current language name at the time of
		/// the read, so two reads either side of a language change can return different texts.
		/// </summary>
		internal static string ContactDetails
		{
			get
			{
				// A string switch compares ordinally and case-sensitively, so only exact labels
				// match: "ar" matches, but "AR" or "ar-SA" falls through to the English return. If
				// Name is null, no case matches and the English text is returned. If
				// LanguageInfo.Current itself is null, the read throws before the switch runs.
				switch (LanguageInfo.Current.Name)
				{
					// Each case returns directly, so there is no fall-through between labels. The
					// compiler rejects duplicate case labels, so each language code appears at
					// most once per property.
					case "ar":
						return "بيانات الإتصال";
					case "da":
						return "Kontakt detaljer";
					case "de":
						return "Kontakt-Infos";
					case "dv":
						return "ކޮންޓެކްޓް ޑީޓެއިލްސް";
					case "el":
						return "Στοιχεία επικοινωνίας";
					case "es":
						return "Detalles de contacto";
					case "et":
						return "Kontaktandmed";
					case "fi":
						return "Yhteystiedot";
					case "fr":
						return "Coordonnées";
					case "hu":
						return "Kapcsolati adatok";
					case "id":
						return "Alamat Perusahaan";
					case "is":
						return "Upplýsingar um fyrirtækið";
					case "nl":
						return "Contact gegevens";
					case "no":
						return "Kontakt detaljer";
					case "pl":
						return "Szczegóły kontaktowe";
					case "pt":
						return "Detalhes de contacto";
					case "ru":
						return "Свойства контакта";
					case "sr":
						return "Kontakt informacije";
					case "ta":
						return "தொடர்பு விபரங்கள்";
					case "tr":
						return "İletişim bilgileri";
					case "vi":
						return "Thông tin liên lạc";
				}
				// Reached for every code not listed above. For example, "it" has a case in Country
				// but not here, so an Italian reader gets "Contact details".
				return "Contact details";
			}
		}

		/// <summary>
		/// Longer sentence-form text that goes with ContactDetails; its English text asks for
		/// contact details as they should appear at the top of printed or sent invoices. It has its
		/// own language set.
		/// </summary>
		internal static string ContactDetailsDescription
		{
			get
			{
				// This switch has no "dv" or "tr" label, although ContactDetails has both. Turkish
				// and Dhivehi readers therefore get a translated heading here but the English
				// description.
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "أدخل بيانات الإتصال كما يجب أن تظهر في أعلى الفواتير التي تقوم بطباعتها أو إرسالها بالبريد الإلكتروني";
					case "da":
						return "Indtast kontaktoplysninger til at stå øverst på alle de fakturaer du printer eller sender";
					case "de":
						return "Gebe die Kontaktdaten an, wie diese oben auf allen Rechnungen erscheinen sollen, die du druckst oder sendest";
					case "el":
						return "Εισάγετε τα στοιχεία επικοινωνίας, όπως θα πρέπει να εμφανίζονται στην πάνω πλευρά όλων των τιμολογίων που εκτυπώνετε ή στέλνετε";
					case "es":
						return "Ingrese los detalles de contacto como deben aparecer en la parte superior de todas las facturas que imprima o envíe";
					case "et":
						return "Sisesta kontaktandmed, mida soovid näha trükitud või saadetud arvetel";
					case "fi":
						return "Yhteystiedot niinkuin haluat niiden tulevan laskujen yläosaan";
					case "fr":
						// The apostrophes are stored as the HTML entity &#39; rather than a plain
						// quote, so this text reads correctly only where it is emitted as markup
						// without further encoding; escaping it again would show the entity
						// literally.
						return "Entrer les coordonnées telles qu&#39;elles doivent apparaître sur l&#39;en-tête des factures à imprimer ou à envoyer";
					case "hu":
						return "Adja meg a kapcsolati adatokat abban a formában, ahogy a számlákon kívánja megjeleníteni";
					case "id":
						return "Masukkan rincian kontak yang akan muncul di bagian atas semua tagihan yang Anda cetak atau kirim";
					case "is":
						return "Færðu inn nákvæmar upplýsingar, sem birtast efst á öllum reikningum sem þú sendir frá fyrirtækinu";
					case "nl":
						return "Voer de contactgegevens in zoals deze boven in alle facturen, die worden uitgeprint of verstuurt, moet verschijnen";
					case "no":
						return "Skriv inn kontaktinformasjonen som de skal vises på toppen av alle fakturaer du skriver ut eller sender";
					case "pl":
						return "Wpisz swoje dane kontaktowe które pojawią się na wszystkich drukowanych i wysłanych fakturach.";
					case "pt":
						return "Insira detalhes de contato como eles devem aparecer no topo de todas as faturas que imprimir ou enviar";
					case "ru":
						return "Описание свойств контакта";
					case "sr":
						return "Unesite kontakt informacije onako kako one treba da budu odštampane u zaglavlju računa koje štampate ili šaljete";
					case "ta":
						return "அச்சடிக்கப்படும் அல்லது அனுப்பப்படும் எல்லா விவரப்பட்டியல்களின் ஆரம்பத்தில் தொடர்புகொள்ள வேண்டிய விவரங்கள் வருவதற்கு, அவற்றைப் பதியவும்.";
					case "vi":
						return "Nhập thông tin liên lạc, nó sẽ xuất hiện tại đầu của tất cả hóa đơn mà bạn in hoặc gửi";
				}
				// English fallback. It is a plain literal with no placeholders, so it can be shown
				// without any formatting call.
				return "Enter contact details as they should appear at the top of all invoices you print or send";
			}
		}

		/// <summary>
		/// Singular form, kept separate from ConversionBalances; each has its own switch, so their
		/// translations and coverage are maintained separately.
		/// </summary>
		internal static string ConversionBalance
		{
			get
			{
				// "et" and "ru" have cases here but not in ConversionBalances, while "no" appears
				// only there. A Norwegian reader therefore gets English for the singular and
				// Norwegian for the plural.
				switch (LanguageInfo.Current.Name)
				{
					case "da":
						return "Konverterings balance";
					case "de":
						return "Konversionsguthaben";
					case "dv":
						return "ކޮންވާޝަން ބެލެންސް";
					case "el":
						return "Αρχικό Υπόλοιπο";
					case "es":
						return "Balance de Conversión";
					case "et":
						return "Konventeerimise saldo";
					case "fi":
						return "Saldon muutos";
					case "hu":
						return "Átváltási egyenleg";
					case "id":
						return "Saldo Konversi";
					case "is":
						return "Ummyndun færsla";
					case "nl":
						return "Overgangs Balansen";
					case "pt":
						return "Saldo de Conversão";
					case "ru":
						return "Баланс конверсии";
					case "ta":
						return "மாற்றிய இருப்பு";
					case "vi":
						return "Cân bằng chuyển đổi";
				}
				// English fallback for every language not listed above, including "fr" and "pl",
				// which appear elsewhere in this class.
				return "Conversion Balance";
			}
		}

		/// <summary>
		/// Plural counterpart of ConversionBalance. A caller must pick the property that fits the
		/// context, because neither property derives its text from the other.
		/// </summary>
		internal static string ConversionBalances
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "da":
						return "Konvertering af balancer";
					// German returns the same literal as the singular property, and so do "nl" and
					// "id". For these languages the output does not show which of the two
					// properties was read.
					case "de":
						return "Konversionsguthaben";
					case "dv":
						return "ކޮންވާޝަން ބެލެންސްތައް";
					case "el":
						return "Αρχικά Υπόλοιπα";
					case "es":
						return "Balances de Conversión";
					case "fi":
						return "Alkusaldot";
					case "hu":
						return "Konverziós egyenlegek";
					case "id":
						return "Saldo Konversi";
					case "is":
						return "Umbreyttar stöður";
					case "nl":
						return "Overgangs Balansen";
					case "no":
						return "Åpningsbalanse";
					case "pt":
						return "Conversão de Balanços";
					case "ta":
						return "மாற்று இருப்புகள்";
					case "vi":
						return "Số dư chuyển đổi";
				}
				return "Conversion Balances";
			}
		}

		/// <summary>
		/// Covers fewer languages than most properties here. "fr", "pt", "ru" and "no" all reach
		/// the English return.
		/// </summary>
		internal static string ConversionDate
		{
			get
			{
				// Only the listed two-letter codes are translated. Adding a language means adding
				// a case label with its literal, placed anywhere inside the switch, because order
				// does not affect matching.
				switch (LanguageInfo.Current.Name)
				{
					case "da":
						return "Konverterings dato";
					case "de":
						return "Umstellungsdatum";
					case "dv":
						return "ކޮންވާޝަން ތާރީޚް";
					case "el":
						return "Ημερομηνία Μεταφοράς";
					case "es":
						return "Fecha de conversión";
					case "et":
						return "Muutmise kuupäev";
					case "fi":
						return "Muutospäivämäärä";
					case "hu":
						return "Átváltás napja";
					case "id":
						return "Tanggal Konversi";
					case "is":
						return "Færsludagsetning";
					case "nl":
						return "Overgangsdatum";
					case "ta":
						return "மாற்று நாள்";
					case "vi":
						return "Ngày chuyển đổi";
				}
				return "Conversion date";
			}
		}

		/// <summary>
		/// Short action label. It is the only property in this group with an "lt" case apart from
		/// Country, Create, CreateNewBusiness, Credit, Credit_card, CurrencPrefixSuffix and
		/// CurrencySymbol; every other Lithuanian lookup here falls back to English.
		/// </summary>
		internal static string CopyTo
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "da":
						return "Kopier til";
					case "de":
						return "Kopie an";
					case "dv":
						return "ކޮޕީ";
					case "el":
						return "Αντιγραφή σε";
					case "es":
						return "Copiar a";
					case "et":
						// The Estonian literal includes its trailing ellipsis as part of the text;
						// nothing in the getter adds or strips punctuation.
						return "Kopeeri...";
					case "fi":
						return "Kopioi";
					case "fr":
						return "Copier vers";
					case "hu":
						return "Másol";
					case "id":
						return "Kopi ke";
					case "is":
						return "Afrita á";
					case "lt":
						return "Kopijuoti į";
					case "nl":
						return "Kopieer naar";
					case "no":
						return "Kopier til";
					case "pt":
						return "Copiar para";
					case "sr":
						return "Kopirajte u";
					case "ta":
						return "நகலெடுத்து";
					case "vi":
						return "Sao chép vào";
				}
				return "Copy to";
			}
		}

		/// <summary>
		/// One of the widest language sets in this group. Several languages share the literal
		/// "Land", but each still needs its own case label because the switch matches one exact
		/// code per label.
		/// </summary>
		internal static string Country
		{
			get
			{
				// With this many labels, which codes are present matters more than their order.
				// Labels appear alphabetically, but a label added out of order behaves the same.
				switch (LanguageInfo.Current.Name)
				{
					case "af":
						return "Land";
					case "ar":
						return "البلد";
					case "az":
						return "Ölkə";
					case "bg":
						return "Държава";
					case "bn":
						return "দেশ";
					case "bs":
						return "Država";
					case "cs":
						return "Země";
					case "da":
						return "Land";
					case "de":
						return "Land";
					case "dv":
						return "ޤައުމު";
					case "el":
						return "Χώρα";
					case "es":
						return "País";
					case "et":
						return "Riik";
					case "fa":
						return "کشور";
					case "fi":
						return "Maa";
					case "fr":
						return "Pays";
					case "fy":
						return "Lân";
					case "gl":
						return "País";
					case "he":
						return "מדינה";
					case "hi":
						return "देश";
					case "hr":
						return "Država";
					case "hu":
						return "Ország";
					case "id":
						return "Negara";
					case "is":
						return "Land";
					case "it":
						return "Paese";
					case "ka":
						return "ქვეყანა";
					case "kk":
						return "ел";
					case "ko":
						return "국가";
					case "ku":
						return "وڵات";
					case "lt":
						return "Šalis";
					case "mk":
						return "Држава";
					case "ml":
						return "രാജ്യം";
					case "mn":
						return "Улс";
					case "ms":
						return "Negara";
					case "ne":
						return "देश";
					case "nl":
						return "Land";
					case "no":
						return "Land";
					case "pl":
						return "Kraj";
					case "pt":
						return "País";
					case "ro":
						return "Ţara";
					case "ru":
						return "Страна";
					case "sk":
						return "Krajina";
					case "sl":
						return "Država";
					case "sr":
						return "Zemlja";
					case "sv":
						return "Land";
					case "ta":
						return "நாடு";
					case "th":
						return "ประเทศ";
					case "tr":
						return "Ülke";
					case "uk":
						return "Країна";
					case "ur":
						return "ملک";
					case "vi":
						return "Quốc gia";
					// This label carries a region suffix, unlike the two-letter labels. It matches
					// only the exact name "zh-CN", so a bare "zh" or "zh-TW" gets the English
					// "Country". Create is the only property here with a "zh-TW" case.
					case "zh-CN":
						return "国家";
				}
				// English fallback for any name outside the set above, null included.
				return "Country";
			}
		}

		/// <summary>
		/// Has the broadest set of labels in this group and is the only one with both "zh-CN" and
		/// "zh-TW". Traditional and Simplified Chinese readers each get their own literal.
		/// </summary>
		internal static string Create
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "af":
						return "Skep";
					case "ar":
						return "إنشاء";
					case "az":
						return "Yarat";
					case "bg":
						return "Създай";
					case "bn":
						return "তৈরি করুন";
					case "bs":
						return "Napravi";
					case "cs":
						return "Vytvořit";
					case "da":
						return "Opret";
					case "de":
						return "Erstellen";
					case "dv":
						return "ކުރިއޭޓް";
					case "el":
						return "Δημιουργία";
					case "es":
						return "Crear";
					case "et":
						return "Salvesta";
					case "fa":
						return "ایجاد";
					case "fi":
						return "Luo";
					case "fr":
						return "Créer";
					case "fy":
						return "Oanmeitsje";
					case "gl":
						return "Crear";
					case "gu":
						return "બનાવો";
					case "he":
						return "ליצור";
					case "hi":
						return "बनाना";
					case "hr":
						return "Stvoriti";
					case "hu":
						return "Létrehoz";
					case "hy":
						return "Ստեղծել";
					case "id":
						return "Tambah, Buat";
					case "is":
						return "Búa til";
					case "it":
						return "Crea";
					case "ja":
						return "作成";
					case "ka":
						return "შექმნა";
					case "kk":
						return "жаса";
					case "kn":
						return "ರಚಿಸಿ";
					case "ko":
						return "만들기";
					case "ku":
						return "دروستکردن";
					case "lt":
						return "Kurti";
					case "lv":
						return "Izveidot";
					case "mk":
						return "Креирај";
					case "ml":
						return "സൃഷ്\u200cടിക്കുക";
					case "mn":
						return "Шинээр үүсгэх";
					case "ms":
						return "Buat";
					case "mt":
						return "Oħloq";
					case "ne":
						return "बनाउनुहोस";
					case "nl":
						return "Creëren";
					case "no":
						return "Opprett";
					case "pl":
						return "Utwórz";
					case "pt":
						return "Criar";
					case "ro":
						return "Creaţi";
					case "ru":
						return "Создать";
					case "sk":
						return "Vytvoriť";
					case "sl":
						return "Ustvari";
					case "sq":
						return "Krijo";
					case "sr":
						return "Kreiraj";
					case "sv":
						return "Skapa";
					case "sw":
						return "Kujenga";
					case "ta":
						return "உருவாக்கு";
					case "te":
						return "సృష్టించు";
					case "th":
						return "สร้าง";
					case "tr":
						return "Oluştur";
					case "uk":
						return "Створити";
					case "ur":
						return "تخلیق کریں";
					case "vi":
						return "Tạo";
					case "zh-CN":
						return "创建";
					case "zh-TW":
						return "創建";
				}
				// English fallback. Because the set is so wide, it is mostly reached by
				// region-qualified or unlisted names.
				return "Create";
			}
		}

		/// <summary>
		/// Phrase-length label. Its language set matches neither Create nor Country, so a language
		/// translated for the single word "Create" (for example "ja" or "sv") can still get this
		/// phrase in English.
		/// </summary>
		internal static string CreateNewBusiness
		{
			get
			{
				// Matching is by exact name. A Swedish reader ("sv") reaches the English fallback
				// here even though Create translates it.
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "إنشاء نشاط جديد";
					case "bg":
						return "Създай ново предприятие";
					case "bs":
						return "Napravi novi posao";
					case "cs":
						return "Vytvořit novou firmu";
					case "da":
						return "Opret ny forretning";
					case "de":
						return "Neues Unternehmen erstellen";
					case "dv":
						return "އައު ވިޔަފާރިއެއް އިތުރުކުރޭ";
					case "el":
						return "Δημιουργήστε Νέα Εταιρεία";
					case "es":
						return "Crear Nuevo Negocio";
					case "et":
						return "Lisa ettevõte";
					case "fa":
						return "ایجاد شرکت جدید";
					case "fi":
						return "Tee uusi yritys";
					case "fr":
						return "Créer une nouvelle entreprise";
					case "hr":
						return "Kreiraj novu tvrtku";
					case "hu":
						return "Új könyv létrehozása";
					case "id":
						return "Buat Perusahaan Baru";
					case "is":
						return "Stofna nýtt fyrirtæki";
					case "it":
						return "Crea Nuova Impresa";
					case "lt":
						return "Sukurti naują Verslą";
					case "mk":
						return "Создади Нов Бизнис";
					case "ms":
						return "Cipta Perniagaan Baru";
					case "nl":
						return "Creëer nieuw bedrijf";
					case "no":
						return "Opprett nytt firma";
					case "pl":
						return "Dodaj firmę";
					case "pt":
						return "Criar Novo Negócio";
					case "ro":
						return "Creaţi o afacere nouă";
					case "ru":
						return "Создать новый бизнес";
					case "sk":
						return "Vytvor novú firmu";
					case "sl":
						return "Ustvari nov posel";
					case "sr":
						return "Kreirajte novu firmu";
					case "ta":
						return "புதிய வணிகம் உருவாக்க";
					case "th":
						return "สร้างธุรกิจใหม่";
					case "tr":
						return "Yeni İş Oluştur";
					case "uk":
						return "Створити новий бізнес";
					case "vi":
						return "Tạo doanh nghiệp mới";
				}
				return "Create New Business";
			}
		}

		/// <summary>
		/// Single-word label, kept separate from Credit_card, CreditAllocation and CreditNote. The
		/// switch maps "de" to a literal that also appears in Credit_card, so the two properties
		/// return identical German text.
		/// </summary>
		internal static string Credit
		{
			get
			{
				// Nearly the same language set as Country. A code such as "ko" or "ml", which
				// Country translates, is absent here and gets "Credit".
				switch (LanguageInfo.Current.Name)
				{
					case "af":
						return "Kredit";
					case "ar":
						return "دائن";
					case "az":
						return "Kredit";
					case "bg":
						return "Кредит";
					case "bn":
						return "বকেয়া";
					case "bs":
						return "Kredit";
					case "cs":
						return "Úvěr";
					case "da":
						return "Kredit";
					case "de":
						return "Kreditkarte";
					case "dv":
						return "ކުރެޑިޓް";
					case "el":
						return "Πίστωση";
					case "es":
						return "Crédito";
					case "et":
						return "Kreedit";
					case "fa":
						return "بستانکار";
					case "fi":
						return "Kredit";
					case "fr":
						return "Crédit";
					case "fy":
						return "Kredyt";
					case "gl":
						return "Crédito";
					case "he":
						return "אשראי";
					case "hi":
						return "(धन) जमा";
					case "hr":
						return "Potražuje";
					case "hu":
						return "Követel";
					case "id":
						return "Kredit";
					case "is":
						return "Kredit";
					case "it":
						return "Credito";
					case "ka":
						return "კრედიტი";
					case "kk":
						return "кредит";
					case "lt":
						return "Kreditas";
					case "mk":
						return "Побарува";
					case "mn":
						return "Кредит";
					case "ms":
						return "Kredit";
					case "nl":
						return "Krediet";
					case "no":
						return "Kredit";
					case "pl":
						return "Obciążenie (Credit)";
					case "pt":
						return "Crédito";
					case "ro":
						return "Credit";
					case "ru":
						return "Кредит";
					case "sk":
						return "Kredit";
					case "sl":
						return "Dobro";
					case "sr":
						return "Kredit";
					case "sv":
						return "Kredit";
					case "ta":
						return "கடன்";
					case "th":
						return "เครดิต";
					case "tr":
						return "Alacak";
					case "uk":
						// The Ukrainian literal is an abbreviation with a hyphen. It is returned
						// exactly as written.
						return "К-т";
					case "ur":
						return "ادھار";
					case "vi":
						return "Có";
					case "zh-CN":
						return "贷款";
				}
				// English fallback, shared by every language without a label above.
				return "Credit";
			}
		}

		/// <summary>
		/// The member name contains an underscore, unlike its neighbours. Callers must use it
		/// exactly as written, since C# member names are case- and character-exact.
		/// </summary>
		internal static string Credit_card
		{
			get
			{
				// No "af", "bn", "he", "hi", "ka", "kk", "mn" or "ur" labels here, although Credit
				// has them, so those readers get the English "Credit card".
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "بطاقة ائتمان";
					case "az":
						return "Kredit kartı";
					case "bg":
						return "Кредитна карта";
					case "bs":
						return "Kreditna kartica";
					case "cs":
						return "Kreditní karta";
					case "da":
						return "Kreditkort";
					case "de":
						return "Kreditkarte";
					case "dv":
						return "ކުރެޑިޓް ކާޑު";
					case "el":
						return "Πιστωτική κάρτα";
					case "es":
						return "Tarjeta de crédito";
					case "et":
						return "Krediitkaart";
					case "fa":
						return "کارت اعتباری بانکی";
					case "fi":
						return "Luottokortti";
					case "fr":
						return "Carte de crédit";
					case "fy":
						return "Kredytkaart";
					case "gl":
						return "Tarxeta de crédito";
					case "hr":
						return "Kreditna kartica";
					case "hu":
						return "Hitelkártya";
					case "id":
						return "Kartu Kredit";
					case "is":
						return "Kreditkort";
					case "it":
						return "Carta di Credito";
					case "lt":
						return "Kreditinė kortelė";
					case "mk":
						return "Кредитна Картичка";
					case "ms":
						return "Kad kredit";
					case "nl":
						return "Creditcard";
					case "no":
						return "Kredittkort";
					case "pl":
						return "Karta kredytowa";
					case "pt":
						return "Cartão de Crédito";
					case "ro":
						return "Carte de credit";
					case "ru":
						return "Кредитная карта";
					case "sk":
						return "Kreditná karta";
					case "sl":
						return "Kreditna kartica";
					case "sr":
						return "Kreditna kartica";
					case "sv":
						return "Kredit- och bankkort";
					case "ta":
						return "கடன் அட்டை";
					case "th":
						return "เครดิตการ์ด";
					case "tr":
						return "Kredi Kartı";
					case "uk":
						return "Кредитна картка";
					case "vi":
						return "Thẻ tín dụng";
				}
				return "Credit card";
			}
		}

		/// <summary>
		/// Has only seven language cases, so most readers get the English text. Adding a
		/// translation means adding one case label with its literal.
		/// </summary>
		internal static string CreditAllocation
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "de":
						return "Kreditzuweisung";
					case "el":
						return "Πιστώσεις";
					case "et":
						return "Krediidi määramine";
					case "is":
						return "Credit úthlutun";
					case "nl":
						return "Krediet toewijzing";
					case "ru":
						return "Распределение авансовых денежных средств";
					case "ta":
						return "பற்று ஒதுக்கீடு";
				}
				// English fallback, including for languages such as "fr" and "es" that are
				// translated elsewhere in this class.
				return "Credit allocation";
			}
		}

		/// <summary>
		/// Singular form. Its language set differs from CreditNotes: "fa", "hr", "sl" and "uk" are
		/// translated only in the plural.
		/// </summary>
		internal static string CreditNote
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "ملاحظة الإئتمان";
					case "bg":
						return "Кредитна нота";
					case "da":
						return "Kreditnota";
					case "de":
						return "Gutschrift";
					case "dv":
						return "ކުރެޑިޓް ނޯޓް";
					case "el":
						return "Πιστωτικό Σημείωμα";
					case "es":
						return "Nota de Crédito";
					case "et":
						return "Kreeditaviis";
					case "fi":
						return "Hyvityslasku";
					case "fr":
						return "Avoir";
					case "hu":
						return "Visszatérítés";
					case "id":
						return "Nota Kredit";
					case "is":
						return "Skýring afsláttar";
					case "it":
						return "Nota di Credito";
					case "mk":
						return "Книжно Одобрение";
					case "ms":
						return "Nota Kredit";
					case "nl":
						return "Creditnota";
					case "no":
						return "Kreditnota";
					case "pl":
						return "Nota kredytowa";
					case "pt":
						return "Nota de Crédito";
					case "ru":
						return "Списание с продажи";
					case "sr":
						return "Dokument o odobrenju";
					case "ta":
						return "வரவு குறிப்பு";
					case "tr":
						return "Alacak Dekontu";
					case "vi":
						return "Giấy báo có";
				}
				return "Credit Note";
			}
		}

		/// <summary>
		/// Plural counterpart of CreditNote. "et" and "vi" return the same literal in both
		/// properties, so for those languages singular and plural read the same.
		/// </summary>
		internal static string CreditNotes
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "ملاحظات الائتمان";
					case "bg":
						return "Кредитни ноти";
					case "da":
						return "Kreditnotaer";
					case "de":
						return "Gutschriften";
					case "dv":
						return "ކްރެޑިޓް ނޯޓުތަށް";
					case "el":
						return "Πιστωτικά Τιμολόγια";
					case "es":
						return "Notas de Créditos";
					case "et":
						return "Kreeditaviis";
					case "fa":
						return "یادداشت اعتبار";
					case "fi":
						return "Hyvityslaskut";
					case "fr":
						return "Notes de crédit";
					case "hr":
						return "Knjižna obavijest";
					case "hu":
						return "Visszatérítések";
					case "id":
						return "Nota Kredit";
					case "is":
						return "Kredit reikningar";
					case "it":
						return "Note di Credito";
					case "mk":
						return "Белешка за Одобрување";
					case "ms":
						return "Nota Kredit";
					case "nl":
						return "Crediteringen";
					case "no":
						return "Kreditnota";
					case "pl":
						return "Noty kredytowe";
					case "pt":
						return "Notas de Crédito";
					case "ru":
						return "Списания с продаж";
					case "sl":
						return "Poročilo o preplačilu";
					case "sr":
						return "Dokumenti o odobrenju";
					case "ta":
						return "கடன் குறிப்புகள்";
					case "tr":
						return "Alacak Dekontları";
					case "uk":
						return "Кредитні ноти";
					case "vi":
						return "Giấy báo có";
				}
				return "Credit Notes";
			}
		}

		/// <summary>
		/// The parentheses in these literals are plain characters. The getter returns the text
		/// unformatted, so they need no escaping unless a caller later passes the text through a
		/// formatting call.
		/// </summary>
		internal static string CurrencyGainsLosses
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "da":
						return "Kursgevist (tab)";
					case "de":
						return "Währungsgewinne (Verluste)";
					case "dv":
						return "ކަރަންސީ ގެއިންސް (ގެއްލުން)";
					case "el":
						return "Συναλλαγματικά κέρδη (ζημίες)";
					case "es":
						return "Ganancias (Pérdidas) de Moneda";
					case "et":
						return "Kursimuutuse kasum (kahjum)";
					case "fi":
						return "Valuuttavoitot ja -tappiot";
					case "hu":
						return "Árfolyamnyereség (veszteség)";
					case "is":
						return "Gengishagnaður (tap)";
					case "nl":
						return "Valuta winsten (verliezen)";
					case "no":
						return "Valutagevinster (Tapt)";
					case "sr":
						return "Kursne razlike (dobitak / gubitak)";
					case "ta":
						return "நாணய லாபம் ( நஷ்டம்)";
					case "tr":
						return "Döviz kazançları ( kayıpları )";
					case "vi":
						return "Lãi (lỗ) tiền tệ";
				}
				// English fallback. It carries no {0}, so it is complete as returned.
				return "Currency gains (losses)";
			}
		}

		/// <summary>
		/// Returns a field label, not a format string; none of its literals contain a placeholder.
		/// Use the member name as spelled. For "de" it returns the same literal as CurrencySymbol.
		/// </summary>
		internal static string CurrencPrefixSuffix
		{
			get
			{
				// "no" maps to a one-word literal that differs from the "no" text in
				// CurrencySymbol. Each property's translations are independent even where the
				// concepts overlap.
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "العملة";
					case "da":
						return "Valuta forkortelse";
					case "de":
						return "Währungszeichen";
					case "dv":
						return "ފައިސާ ޕްރެފިކްސް / ސަފިކްސް";
					case "el":
						return "Πρόθεμα / Επίθεμα Νομίσματος";
					case "es":
						return "Prefijo / Sufijo de la Divisa";
					case "et":
						return "Valuuta ees-/järelliide";
					case "fi":
						return "Valuutan merkki";
					case "fr":
						return "Code et symbole monétaire";
					case "id":
						return "Awalan / akhiran mata uang";
					case "is":
						return "Gjaldmiðill Forskeyti / Ending";
					case "lt":
						return "Valiutos kodas";
					case "mk":
						return "Префикс/Суфикс на Валута";
					case "nl":
						return "Valuta Voorvoegsel / Achtervoegsel";
					case "no":
						return "Valuta";
					case "pl":
						return "Prefix/Sufix waluty";
					case "pt":
						return "Moeda prefixo / sufixo";
					case "ru":
						return "Префикс/суффикс валюты";
					case "sr":
						return "Prefiks/ Sufiks valute";
					case "ta":
						return "நாணய முன்ஒட்டு / பின்னொட்டு";
					case "vi":
						return "Tiền tố / Hậu tố của tiền tệ";
				}
				return "Currency Prefix / Suffix";
			}
		}

		/// <summary>
		/// Short label that goes with CurrencySymbolDescription. This label has no placeholder,
		/// while the description has one.
		/// </summary>
		internal static string CurrencySymbol
		{
			get
			{
				// This switch has no "it" or "ms" label, for example, so those readers get the
				// English "Currency symbol".
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "رمز العملة";
					case "da":
						return "Valuta symbol";
					case "de":
						return "Währungszeichen";
					case "dv":
						return "ފައިސާގެ ސިމްބަލް";
					case "el":
						return "Σύμβολο νομίσματος";
					case "es":
						return "Símbolo de moneda";
					case "et":
						return "Valuuta sümbol";
					case "fi":
						return "Valuutan symboli";
					case "fr":
						return "Symbole monétaire";
					case "hu":
						return "Devizanem szimbólum";
					case "id":
						return "Simbol Mata Uang";
					case "is":
						return "Kr.";
					case "lt":
						return "Valiutos simbolis";
					case "nl":
						return "Valuta symbool";
					case "no":
						return "Valuta symbol";
					case "pl":
						return "Symbol waluty";
					case "pt":
						return "Símbolo de moeda";
					case "ru":
						return "Символ валюты";
					case "sr":
						return "Simbol valute";
					case "ta":
						return "நாணயச் சின்னம்";
					case "tr":
						return "Para birimi simgesi";
					case "vi":
						return "Ký hiệu tiền tệ";
				}
				return "Currency symbol";
			}
		}

		/// <summary>
		/// Returns a composite format string. Every literal in this switch, English included,
		/// contains exactly one {0} and no other braces. A caller fills the placeholder with a
		/// formatting call. Shown unformatted, the text displays {0} literally. Passed to a
		/// formatting call without an argument, it throws a FormatException.
		/// </summary>
		internal static string CurrencySymbolDescription
		{
			get
			{
				// Same switch pattern as the other properties. Because every branch carries {0}, a
				// caller can format whichever literal is chosen with the same single argument.
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "أدخل رمز العملة مثل {0} إذا رغبت في ظهوره في الفواتير";
					case "da":
						return "Indtast valuta symbol som {0} hvis det kræves til at blive vist på fakturaer";
					case "de":
						return "Geben Sie das Währungspräfix oder Währungssuffix wie z.B. {0} an wenn es auf den Rechnungen auftauchen soll.";
					case "el":
						return "Εισάγετε το σύμβολο του νομίσματος πρόθεμα και/ή επίθεμα όπως {0} εάν πρέπει να εμφανίζεται στα τιμολόγια";
					case "es":
						return "Ingrese el símbolo de moneda, en sufijo o prefijo, tal como {0}, si se requiere mostrar en las facturas";
					case "fi":
						return "Anna valuutan merkki kuten {0}, jos sen on näyttävä laskulla.";
					case "fr":
						// The French text uses &#39; entities, as in the French contact
						// description. Formatting does not change them because they contain no
						// braces, so a formatted result still needs to be emitted as markup.
						return "Entrez le préfixe du symbole de monnaie et/ou le suffixe tel que {0} s&#39;il est requis dans l&#39;affichage des factures";
					case "hu":
						return "Adja meg a deviza elő-, illetve utótagot mint például {0}, a számlán való pontos megjelenítéshez.";
					case "id":
						return "Masukkan awalan atau akhiran simbol mata uang {0} jika diperlukan untuk ditampilkan pada faktur";
					case "is":
						// Here the placeholder comes first in the text. Formatting with "$"
						// produces "$ =Kr.". Placeholder position does not matter to the
						// formatting call.
						return "{0} =Kr.";
					case "nl":
						return "Voer het valuta symbool voorvoegsel en/of achtervoegsel zoals {0} als deze op de factuur getoond moet worden in.";
					case "no":
						return "Skriv inn valutasymbol prefiks og / eller suffiks som {0} hvis det er nødvendig for å bli vist på fakturaer";
					case "pl":
						return "Wpisz symbol waluty jak na przykład {0} jeśli potrzebujesz pokazać ją na fakturach";
					case "pt":
						return "Digite o prefixo do símbolo de moeda e/ou sufixo como {0} se necessário para ser mostrado nas facturas";
					case "ru":
						return "Описание символа валюты {0}";
					case "sr":
						return "Unesite simbol valute, prefiks i/ili sufiks poput {0}, ukoliko je to neophodno da bude prikazano na računu";
					case "ta":
						return "நாணய சின்னத்தின் முன்னொட்டு மற்றும் / அல்லது பின்னொட்டு சேர்க்கவும் அதாவது {0} விவரப்பட்டியல்\u00A0மீது காண்பிக்கப்பட தேவையானால்";
					case "vi":
						return "Nhập ký hiệu tiền tệ tiền tố và/ hoặc hậu tố như {0} nếu cần thiết để thấy trên hóa đơn";
				}
				// English fallback. Formatting it with "$" produces "Enter currency symbol prefix
				// and/or suffix such as $ if required to be shown on invoices".
				return "Enter currency symbol prefix and/or suffix such as {0} if required to be shown on invoices";
			}
		}
	}
}
