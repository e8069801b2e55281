/*
 * Returns translated text for a run of accounting-report and settings labels. Each label is a
 * read-only static property whose getter switches on the Name of LanguageInfo.Current and falls
 * back to an English default. No state is kept and nothing needs to be set up first: every read
 * runs the switch again, so the text always matches whatever language is current at that moment.
 * The properties are independent of one another. Each carries its own set of language cases, and
 * any code missing from a given property's switch gets that property's English string.
 */
namespace ManagerServer.Globalization {
	internal static partial class Strings {
		/// <summary>
		/// Keys are compared with exact, case-sensitive string equality, so only a Name of exactly
		/// "ar", "de" and so on selects a translation. A Name such as "de-DE" or "DE" matches no
		/// case, and the getter returns "Accounts receivable". A null Name also reaches the default
		/// branch, because a switch on a null string matches none of the constant string cases.
		/// </summary>
		internal static string Accounts_receivable {
			get {
				// LanguageInfo.Current is read on each access rather than cached, which is what
				// lets the same property return different text after the current language changes.
				// A caller that copies the result into a static field keeps the language that was
				// current when it copied.
				switch (LanguageInfo.Current.Name) {
					case "ar": return "ذمم مدينة"; //Arabic
					case "az": return "Ödəniş etməli olan müştərilər"; //Azerbaijani
					case "bg": return "Вземания"; //Bulgarian
					case "bn": return "দেনাদার হিসাব"; //Bengali
					case "bs": return "Potraživanja"; //Bosnian
					case "da": return "Tilgodehavender"; //Danish
					case "de": return "Konten einzahlbar"; //German
					case "dv": return "އެކައުންޓްސް ރިސީވަބްލް"; //Divehi
					case "el": return "Εισπρακτέοι λογαριασμοί"; //Greek
					case "es": return "Cuentas por Cobrar"; //Spanish
					case "et": return "Debitoorne võlgnevus"; //Estonian
					case "fa": return "حساب های دریافتنی"; //Farsi
					case "fi": return "Myyntisaamiset"; //Finnish
					case "fr": return "Comptes recevables"; //French
					case "fy": return "Debiteuren"; //Frisian
					case "gl": return "Contas a cobrar"; //Galician
					case "hr": return "Prihodovni računi"; //Croatian
					case "hu": return "Vevők"; //Hungarian
					case "id": return "Piutang Usaha"; //Indonesian
					case "is": return "Viðskiptakröfur"; //Icelandic
					case "it": return "Crediti a Clienti"; //Italian
					case "mk": return "Побарувања"; //Macedonian
					case "ms": return "Akaun belum terima"; //Malay
					case "nl": return "Debiteuren"; //Dutch
					case "no": return "Ventet Inntekt"; //Norwegian
					case "pl": return "Należności"; //Polish
					case "pt": return "Contas a receber"; //Portuguese
					case "ru": return "Дебиторская задолженность"; //Russian
					case "sl": return "Terjatve"; //Slovenian
					case "sr": return "Račun potraživanja"; //Serbian
					case "sv": return "Kundfordringar"; //Swedish
					case "ta": return "பெறத்தக்க கணக்குகள்"; //Tamil
					case "th": return "ลูกหนี้การค้า"; //Thai
					case "tr": return "Alacak Hesabı"; //Turkish
					case "uk": return "Дебіторська заборгованість"; //Ukrainian
					case "vi": return "Tài khoản phải thu"; //Vietnamese
					// Every code not listed above lands here. For example, Romanian ("ro") has no
					// case in this switch even though Accrual_basis translates it, so a Name of
					// "ro" gets this English text next to a Romanian accrual label.
					default: return "Accounts receivable";
				}
			}
		}
		/// <summary>
		/// Adding a language means adding one case line. Keys must stay unique within a switch,
		/// because C# rejects a repeated case label. The alphabetical order of the keys does not
		/// change which branch runs, since each key can match only one case.
		/// </summary>
		internal static string Accrual_basis {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "قاعدة الاستحقاق المحاسبي"; //Arabic
					case "az": return "Xərcin və ya Gəlirin yaranması əsasında"; //Azerbaijani
					case "bg": return "Текущо начисляване"; //Bulgarian
					case "bn": return "অগ্রিম ভিত্তিক"; //Bengali
					case "da": return "Periodiseret"; //Danish
					case "de": return "nach Zeitraum"; //German
					case "dv": return "އެކްރުއަލް ބޭސިސް"; //Divehi
					case "el": return "Δεδουλευμένα έσοδα / έξοδα"; //Greek
					case "es": return "Base acumulativa"; //Spanish
					case "et": return "Tekkepõhine"; //Estonian
					case "fa": return "حسابهای غیر نقدی"; //Farsi
					case "fi": return "Suoriteperusteinen"; //Finnish
					// The apostrophe is stored as the HTML numeric character reference &#x27;
					// rather than as a literal character. The text reads as intended only where
					// the string is emitted into HTML without being encoded again.
					case "fr": return "Comptabilité d&#x27;exercice"; //French
					case "fy": return "Transaksjebasis"; //Frisian
					case "gl": return "Réxime de competencia"; //Galician
					case "hr": return "Obračunska osnova"; //Croatian
					case "hu": return "Eredményelszámolás elve alapján"; //Hungarian
					case "id": return "Berdasarkan Akrual"; //Indonesian
					case "is": return "Reikningsskil á rekstrargrunni"; //Icelandic
					case "it": return "per competenza"; //Italian
					case "mk": return "Пресметковна основа"; //Macedonian
					case "ms": return "Asas akruan"; //Malay
					case "nl": return "Transactiebasis"; //Dutch
					case "no": return "Periodiseringsgrunnlag"; //Norwegian
					case "pl": return "Międzyokresowe"; //Polish
					case "pt": return "Acréscimos Atuais"; //Portuguese
					case "ro": return "Bazat pe provizioane"; //Romanian
					case "ru": return "Методом начислений"; //Russian
					case "sl": return "Po zaračunani realizaciji"; //Slovenian
					case "sr": return "Osnovno razgraničenje"; //Serbian
					case "sv": return "Periodiserad rapport"; //Swedish
					case "ta": return "இயல்பு அடிப்படை"; //Tamil
					case "tr": return "Tahakkuk Esaslı"; //Turkish
					case "uk": return "За принципом нарахування"; //Ukrainian
					case "vi": return "Cơ sở phát sinh"; //Vietnamese
					default: return "Accrual basis";
				}
			}
		}
		/// <summary>
		/// This switch covers fewer languages than the two above. It has no case for "az", "bg",
		/// "it", "pl" or "tr", so a Name of "it" gets a translated Accounts_receivable but
		/// "Accumulated Depreciation" here.
		/// </summary>
		internal static string AccumulatedDepreciation {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "الاستهلاك المتراكم"; //Arabic
					case "da": return "Akkumulerede afskrivninger"; //Danish
					case "de": return "Kumulierte Abschreibungen"; //German
					case "dv": return "އެކުމުލޭޓަޑް ޑިޕްރިސިއޭޝަން"; //Divehi
					case "el": return "Συσσωρευμένες Αποσβέσεις"; //Greek
					case "es": return "Depreciación Acumulada"; //Spanish
					case "et": return "Akumuleeritud kulum"; //Estonian
					case "fi": return "Poistokertymä"; //Finnish
					case "fr": return "Amortissement cumulé"; //French
					case "id": return "Akumulasi Penyusutan"; //Indonesian
					case "is": return "Afskrifað"; //Icelandic
					// "lt" has a case here but none in Accounts_receivable or Accrual_basis. A
					// Name of "lt" therefore gets this label in Lithuanian while those two return
					// English.
					case "lt": return "Amortizacija"; //Lithuanian
					case "nl": return "Cumulatieve Afschrijvingen"; //Dutch
					case "pt": return "Amortizações Acumuladas"; //Portuguese
					case "ru": return "Аккумулированная аммортизация"; //Russian
					case "ta": return "கூட்டு தேய்மானம்"; //Tamil
					case "vi": return "Khấu hao lũy kế"; //Vietnamese
					default: return "Accumulated Depreciation";
				}
			}
		}
		/// <summary>
		/// Returns only label text. It reads and formats no date, so the same string comes back
		/// whatever value is shown beside it. "sr" and "hu" have cases here but not in
		/// AccumulatedDepreciation, so those two labels can appear in different languages for the
		/// same Name.
		/// </summary>
		internal static string AcquisitionDate {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "تاريخ الاقتناء"; //Arabic
					case "da": return "Erhvervelses dato"; //Danish
					case "de": return "Kauf-Datum"; //German
					case "dv": return "އެކުއިޒިޝަން ތާރީޚް"; //Divehi
					case "el": return "Ημερομηνία απόκτησης"; //Greek
					case "es": return "Fecha de Adquisición"; //Spanish
					case "et": return "Omandamise kuupäev"; //Estonian
					case "fi": return "Hankintapäivämäärä"; //Finnish
					// The apostrophe uses the decimal reference &#39;, while Accrual_basis uses
					// the hexadecimal &#x27;. Both denote the same character (39 decimal equals
					// 0x27). Either form depends on the text being rendered as HTML.
					case "fr": return "Date d&#39;acquisition"; //French
					case "hu": return "Teljesítés (Beszerzés) dátuma"; //Hungarian
					case "id": return "Tanggal Transaksi Pembelian"; //Indonesian
					case "is": return "Kaup dags"; //Icelandic
					case "nl": return "Verwervingsdatum"; //Dutch
					case "pt": return "Data de aquisição"; //Portuguese
					case "ru": return "Дата приобретения"; //Russian
					case "sr": return "Datum kupovine"; //Serbian
					case "ta": return "உரிமையாக்கிக்கொள்ளும் நாள்"; //Tamil
					case "vi": return "Ngày mua lại"; //Vietnamese
					default: return "Acquisition Date";
				}
			}
		}
		/// <summary>
		/// Every code in Accounts_receivable's switch also appears here, plus "cs", "ka", "lt",
		/// "ne", "ro", "sk" and "ur". So any Name that translates that label translates this one as
		/// well, but not the other way round.
		/// </summary>
		internal static string Add_Business {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "إضافة نشاط"; //Arabic
					case "az": return "Şirkət əlavə et"; //Azerbaijani
					case "bg": return "Добавете предприятие"; //Bulgarian
					case "bn": return "নতুন ব্যবসায় যুক্ত করুন"; //Bengali
					case "bs": return "Dodaj posao"; //Bosnian
					case "cs": return "Přidat firmu"; //Czech
					case "da": return "Opret NYT regnskab"; //Danish
					case "de": return "Unternehmen hinzufügen"; //German
					case "dv": return "ވިޔަފާރިއެއް އިތުރުކުރޭ"; //Divehi
					case "el": return "Προσθήκη εταιρείας"; //Greek
					case "es": return "Agregar Negocio"; //Spanish
					case "et": return "Lisa ettevõte"; //Estonian
					case "fa": return "ایجاد شرکت جدید"; //Farsi
					case "fi": return "Lisää yritys"; //Finnish
					case "fr": return "Ajouter une entreprise"; //French
					case "fy": return "Bedriuw taheakje"; //Frisian
					case "gl": return "Engadir Negocio"; //Galician
					case "hr": return "Dodaj tvrtku"; //Croatian
					case "hu": return "Könyv nyitása"; //Hungarian
					case "id": return "Tambah Perusahaan"; //Indonesian
					case "is": return "Nýtt fyrirtæki"; //Icelandic
					case "it": return "Aggiungi Impresa"; //Italian
					case "ka": return "ბიზნესის დამატება"; //Georgian
					case "lt": return "Pridėti verslą"; //Lithuanian
					case "mk": return "Додади фирма"; //Macedonian
					case "ms": return "Tambah Perniagaan"; //Malay
					case "ne": return "व्यवसाय थप्नुहोस"; //Nepali
					case "nl": return "Bedrijf Toevoegen"; //Dutch
					case "no": return "Opprett firma"; //Norwegian
					case "pl": return "Dodaj firmę"; //Polish
					case "pt": return "Adicionar Negócio"; //Portuguese
					case "ro": return "Adăugați o afacere"; //Romanian
					case "ru": return "Добавить бизнес"; //Russian
					case "sk": return "Pridaj firmu"; //Slovak
					case "sl": return "Dodaj podjetje"; //Slovenian
					case "sr": return "Dodaj firmu"; //Serbian
					case "sv": return "Lägg till företag"; //Swedish
					case "ta": return "வர்த்தகத்தை சேர்க்க"; //Tamil
					case "th": return "เพิ่มธุรกิจ"; //Thai
					case "tr": return "İş ekle"; //Turkish
					case "uk": return "Додати бізнес"; //Ukrainian
					case "ur": return "کاروبار کا اضافہ کریں"; //Urdu
					case "vi": return "Thêm doanh nghiệp"; //Vietnamese
					default: return "Add Business";
				}
			}
		}
		/// <summary>
		/// Only thirteen codes have cases here: da, de, dv, el, es, et, fi, id, is, nl, no, ta and
		/// vi. A Name of "fr", "ar", "pt" or "ru" therefore returns "Add comparative column" even
		/// though those languages translate most other labels here.
		/// </summary>
		internal static string AddComparativeColumn {
			get {
				switch (LanguageInfo.Current.Name) {
					case "da": return "Tilføj kolonne til sammenligning"; //Danish
					case "de": return "Vergleichende Spalte hinzufügen"; //German
					case "dv": return "ކޮމްޕެރެޓިވް ކޮލަމް އިތުރުކުރޭ"; //Divehi
					case "el": return "Προσθήκη συγκριτικής στήλης"; //Greek
					case "es": return "Añadir columna comparativa"; //Spanish
					case "et": return "Lisa võrdluse veerg"; //Estonian
					case "fi": return "Lisää vertailusarake"; //Finnish
					case "id": return "Tambah Kolom Perbandingan"; //Indonesian
					case "is": return "Bæta við samanburðar dálki"; //Icelandic
					case "nl": return "Voeg kolom toe voor vergelijking"; //Dutch
					case "no": return "Legg komparativ kolonne"; //Norwegian
					case "ta": return "ஒப்பு நோக்கு நெடுவரிசையை சேர்"; //Tamil
					case "vi": return "Thêm cột so sánh"; //Vietnamese
					default: return "Add comparative column";
				}
			}
		}
		/// <summary>
		/// "pl", "ru" and "sr" have cases here but not in AddComparativeColumn. Adding a
		/// translation to one property never affects another, because each getter holds its own
		/// switch.
		/// </summary>
		internal static string AddComponent {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "أضف محتوى"; //Arabic
					case "da": return "Tilføj komponent"; //Danish
					case "de": return "Komponente hinzufügen"; //German
					case "dv": return "ކޮމްޕޮނެންޓް އިތުރުކުރޭ"; //Divehi
					case "el": return "Προσθήκη Συστατικού"; //Greek
					case "es": return "Añadir Componente"; //Spanish
					case "et": return "Lisa komponent"; //Estonian
					case "fi": return "Lisää komponentti"; //Finnish
					case "fr": return "Ajouter un élément"; //French
					case "hu": return "Összetevő hozzáadása"; //Hungarian
					case "id": return "Tambah Komponen"; //Indonesian
					case "is": return "Færa inn einingu"; //Icelandic
					case "lt": return "Pridėti komponentę"; //Lithuanian
					case "nl": return "Voeg Component Toe"; //Dutch
					case "no": return "Legg til Komponent"; //Norwegian
					case "pl": return "Dodaj wtyczkę."; //Polish
					case "pt": return "Novo Componente"; //Portuguese
					case "ru": return "Добавить модуль"; //Russian
					case "sr": return "Dodajte komponentu"; //Serbian
					case "ta": return "உறுப்பினை சேர்"; //Tamil
					case "vi": return "Thêm thành phần"; //Vietnamese
					default: return "Add Component";
				}
			}
		}
		/// <summary>
		/// "bs", "hr", "sl" and "sr" all return the same text. Stacking those case labels over a
		/// single return would give identical output, since each key still maps to the same string.
		/// </summary>
		internal static string Additional_information {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "معلومات إضافية"; //Arabic
					case "az": return "Əlavə məlumat"; //Azerbaijani
					case "bg": return "Допълнителна информация"; //Bulgarian
					case "bn": return "অতিরিক্ত তথ্য"; //Bengali
					case "bs": return "Dodatne informacije"; //Bosnian
					case "cs": return "Doplňkové informace"; //Czech
					case "da": return "Yderligere information"; //Danish
					case "de": return "Zusätzliche Informationen"; //German
					case "dv": return "އިތުރު މަޢުލޫމާތު"; //Divehi
					case "el": return "Πρόσθετες πληροφορίες"; //Greek
					case "es": return "Información adicional"; //Spanish
					case "et": return "Lisainfo"; //Estonian
					case "fa": return "اطلاعات تکمیلی"; //Farsi
					case "fi": return "Lisätietoja"; //Finnish
					case "fr": return "Information additionnelle"; //French
					case "fy": return "Addisjonele ynformaasje"; //Frisian
					case "gl": return "Información adicional"; //Galician
					case "hr": return "Dodatne informacije"; //Croatian
					case "hu": return "Kiegészítő információk"; //Hungarian
					case "id": return "Informasi tambahan"; //Indonesian
					case "is": return "Aðrar upplýsingar"; //Icelandic
					case "it": return "Informazioni Aggiuntive"; //Italian
					case "ka": return "დამატებითი ინფორმაცია"; //Georgian
					case "lt": return "Papildoma informacija"; //Lithuanian
					case "mk": return "Забелешки"; //Macedonian
					case "ms": return "Maklumat tambahan"; //Malay
					case "ne": return "थप जानकारी"; //Nepali
					case "nl": return "Extra informatie"; //Dutch
					case "no": return "Ytterligere informasjon"; //Norwegian
					case "pl": return "Dodatkowe informacje"; //Polish
					// The Portuguese entry is the only text for "pt". A Name carrying a region
					// suffix such as "pt-BR" does not reach it and gets the English default
					// instead.
					case "pt": return "Observações"; //Portuguese
					case "ro": return "Informații adiționale"; //Romanian
					case "ru": return "Дополнительная информация"; //Russian
					case "sk": return "Dodatočné informácie"; //Slovak
					case "sl": return "Dodatne informacije"; //Slovenian
					case "sr": return "Dodatne informacije"; //Serbian
					case "sv": return "Ytterligare information"; //Swedish
					case "ta": return "கூடுதல் தகவல்"; //Tamil
					case "th": return "ข้อมูลเพิ่มเติม"; //Thai
					case "tr": return "Ek Bilgiler"; //Turkish
					case "uk": return "Додаткова інформація"; //Ukrainian
					case "vi": return "Thông tin bổ sung"; //Vietnamese
					default: return "Additional information";
				}
			}
		}
		/// <summary>
		/// "tr" has a case here but not in AccumulatedDepreciation or AcquisitionDate. A Turkish
		/// Name therefore gets this label translated while those two stay in English.
		/// </summary>
		internal static string Additions {
			get {
				switch (LanguageInfo.Current.Name) {
					case "da": return "Tillæg"; //Danish
					case "de": return "Zugänge"; //German
					case "dv": return "އެޑިޝަންސް"; //Divehi
					case "el": return "Προσθήκες"; //Greek
					case "es": return "Incrementos"; //Spanish
					case "et": return "Täiendused"; //Estonian
					case "fi": return "Lisäykset"; //Finnish
					case "fr": return "Acquisitions"; //French
					case "hu": return "Kiegészítések"; //Hungarian
					case "id": return "Pertambahan"; //Indonesian
					case "is": return "Viðbætur"; //Icelandic
					case "nl": return "Uitbreidingen"; //Dutch
					case "pt": return "Acréscimos"; //Portuguese
					case "ru": return "Дополнения"; //Russian
					case "ta": return "இணைப்புகள்"; //Tamil
					case "tr": return "İlaveler"; //Turkish
					case "vi": return "Các tài sản bổ sung"; //Vietnamese
					default: return "Additions";
				}
			}
		}
		/// <summary>
		/// Together with Additional_information, this has one of the longest case lists here. "kk"
		/// has a case only in this property among those shown, so a Name of "kk" gets a translated
		/// Address while every other label returns English.
		/// </summary>
		internal static string Address {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "العنوان"; //Arabic
					case "az": return "Ünvan"; //Azerbaijani
					case "bg": return "Адрес"; //Bulgarian
					case "bn": return "ঠিকানা:"; //Bengali
					case "bs": return "Adresa"; //Bosnian
					case "cs": return "Adresa"; //Czech
					case "da": return "Adresse"; //Danish
					case "de": return "Adresse"; //German
					case "dv": return "އެޑްރެސް"; //Divehi
					case "el": return "Διεύθυνση"; //Greek
					case "es": return "Dirección"; //Spanish
					case "et": return "Aadress"; //Estonian
					case "fa": return "آدرس"; //Farsi
					case "fi": return "Osoite"; //Finnish
					case "fr": return "Adresse"; //French
					case "fy": return "Adres"; //Frisian
					case "gl": return "Enderezo"; //Galician
					case "hr": return "Adresa"; //Croatian
					case "hu": return "Cím"; //Hungarian
					case "id": return "Alamat"; //Indonesian
					case "is": return "Heimilisfang"; //Icelandic
					case "it": return "Indirizzo"; //Italian
					case "ka": return "მისამართ"; //Georgian
					case "kk": return "Мекен-жай"; //Kazakh
					case "lt": return "Adresas"; //Lithuanian
					case "mk": return "Адреса"; //Macedonian
					// "mn" appears here and in the two aged-report properties, but nowhere else in
					// this class.
					case "mn": return "Хаяг"; //Mongolian
					case "ms": return "Alamat"; //Malay
					case "ne": return "ठेगाना"; //Nepali
					case "nl": return "Adres"; //Dutch
					case "no": return "Adresse"; //Norwegian
					case "pl": return "Adres"; //Polish
					case "pt": return "Endereço"; //Portuguese
					case "ro": return "Adresă"; //Romanian
					case "ru": return "Адрес"; //Russian
					case "sk": return "Adresa"; //Slovak
					case "sl": return "Naslov"; //Slovenian
					case "sr": return "Adresa"; //Serbian
					case "sv": return "Adress"; //Swedish
					case "ta": return "முகவரி"; //Tamil
					case "th": return "ที่อยู่"; //Thai
					case "tr": return "Adres"; //Turkish
					case "uk": return "Адреса"; //Ukrainian
					case "ur": return "پتہ"; //Urdu
					case "vi": return "Địa chỉ"; //Vietnamese
					default: return "Address";
				}
			}
		}
		/// <summary>
		/// This switch is independent of AddressPaddingDescription despite the similar name. "dv"
		/// has a case here but not in the description, so a Name of "dv" gets a Divehi label above
		/// English descriptive text.
		/// </summary>
		internal static string AddressPadding {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "العنوان"; //Arabic
					case "da": return "Adresse plads"; //Danish
					case "de": return "Adressen-Abstand"; //German
					case "dv": return "އެޑްރެސްގެ ދޭތެރެ ދުރުމިން"; //Divehi
					case "el": return "Περιθώρια κειμένου διεύθυνσης"; //Greek
					case "es": return "Ubicación de la dirección"; //Spanish
					case "et": return "Aadressvälja nihutamine"; //Estonian
					case "fi": return "Osoitteen paikka"; //Finnish
					case "id": return "Alamat Tambahan"; //Indonesian
					case "is": return "Heimili - færslur"; //Icelandic
					case "nl": return "Adres positionering"; //Dutch
					case "no": return "Adresse utfylling"; //Norwegian
					case "pl": return "Odstęp adresu"; //Polish
					case "pt": return "Preenchimento endereço"; //Portuguese
					case "ru": return "Отступы адреса"; //Russian
					case "ta": return "முகவரி நிரப்பல்"; //Tamil
					case "vi": return "Địa chỉ đệm"; //Vietnamese
					default: return "Address padding";
				}
			}
		}
		/// <summary>
		/// Returns a full instruction sentence rather than a short label, so each entry carries its
		/// own closing punctuation. Sixteen codes have cases; a code such as "ru", which
		/// AddressPadding translates, falls through to the English sentence.
		/// </summary>
		internal static string AddressPaddingDescription {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "أدخل كم يجب ان يبتعد النص من اليسار ومن الاعلى لكي يظهر عنوان العميل في المغلف ذو النافذه الشفافة"; //Arabic
					case "da": return "Indtast hvor langt fra venstre kant og top kant, kundeadressen skal printes på fakturaer. Nyttig ved konvolutter med vindue."; //Danish
					case "de": return "Bitte geben Sie ein wie weit von links und oben ausgehend die Kundenadresse auf den Rechnungen ausgedruckt werden soll. Nützlich für Fensterumschläge."; //German
					case "el": return "Εισάγετε πόσο μακριά από αριστερά και από την κορυφή θα πρέπει η διεύθυνση του πελάτη να εκτυπώνετα στα τιμολόγια. Χρήσιμο για φακέλους με παράθυρο."; //Greek
					case "es": return "Ingrese a qué distancia de la izquierda y de la parte superior debe ser impresa en las facturas la dirección del cliente. Útil para sobres con ventana."; //Spanish
					case "et": return "Kliendi kontaktandmete kaugus postiümbriku akna vaskust ja ülemisest servast."; //Estonian
					case "fi": return "Osoitekentän paikka laskussa vasemmalta ja ylhäältä katsottuna. Käytetään ikkunakirjekuorissa."; //Finnish
					// The apostrophe is held as the reference &#39;, like the French
					// AcquisitionDate text, so it renders as an apostrophe only through HTML.
					case "fr": return "Entrer à quelle distance, depuis la gauche et le haut, vous voulez afficher l&#39;adresse du client sur vos factures (utile pour les enveloppes à fenêtre)"; //French
					case "id": return "Masukkan batas margin dari kiri dan atas untuk mencetak alamat pelanggan dalam faktur. Berguna untuk amplop dengan jendela."; //Indonesian
					case "is": return "Breyttu hér hversu langt frá vinstri- og  efstu brún skjals upplýsingar um viðskiptamann eiga að prentast á reikninga"; //Icelandic
					case "nl": return "Voer in hoe ver van links en van boven het klantadres moet worden afgedrukt op facturen. Handig voor raam enveloppen."; //Dutch
					case "no": return "Angi hvor langt fra venstre og fra toppen der kundens adresse skal skrives ut på fakturaer. Nyttig for vindu på konvolutter."; //Norwegian
					case "pl": return "Wpisz w jakiej odległości od lewej i od góry powinno drukować się adres odbiorcy na fakturach. Jest to przydatne w przypadku kopert okienkowych."; //Polish
					case "pt": return "Altere a distância da esquerda e o topo o endereço do cliente será imprimido nas faturas. Útil para uso no envelope."; //Portuguese
					case "ta": return "வாடிக்கையாளரின் முகவரி, விவரப்பட்டியல்களில் எவ்வளவு தூரம் இடமிருந்து மற்றும் மேலிருந்து அச்சிடப்பட வேண்டுமென்பதை பதியவும்.  இது சாளர கடித உறைகளுக்கு உதவியாக இருக்கும்."; //Tamil
					case "vi": return "Nhập địa chỉ của khách hàng tại vị trí cách lề trái và lề trên một khoảng vừa đủ khi in ra trên hóa đơn. Hữu ích dành cho những phong bì có ô trong suốt phía ngoài"; //Vietnamese
					default: return "Enter how far from the left and from the top should customer address be printed on invoices. Useful for window faced envelopes.";
				}
			}
		}
		/// <summary>
		/// Several cases ("da", "de", "nl", "no", "pl", "sl", "sr") return exactly the default
		/// string "Administrator". Deleting them would change no output for those codes, because
		/// the default branch returns the same text.
		/// </summary>
		internal static string Administrator {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "المدير"; //Arabic
					case "bg": return "Администратор"; //Bulgarian
					case "da": return "Administrator"; //Danish
					case "de": return "Administrator"; //German
					case "dv": return "އެޑްމިނިސްޓްރޭޓަރ"; //Divehi
					case "el": return "Διαχειριστής"; //Greek
					case "es": return "Administrador"; //Spanish
					case "et": return "Administraator"; //Estonian
					case "fi": return "Pääkäyttäjä"; //Finnish
					case "fr": return "Administrateur"; //French
					// This differs from the default only in its lowercase first letter. Unlike the
					// cases that repeat "Administrator" exactly, removing it would change what a
					// Name of "hr" gets.
					case "hr": return "administrator"; //Croatian
					case "hu": return "Adminisztrátor"; //Hungarian
					case "id": return "Admin"; //Indonesian
					case "is": return "Stjórnandi"; //Icelandic
					case "it": return "Amministratore"; //Italian
					case "lt": return "Administratorius"; //Lithuanian
					case "mk": return "Администратор"; //Macedonian
					case "nl": return "Administrator"; //Dutch
					case "no": return "Administrator"; //Norwegian
					case "pl": return "Administrator"; //Polish
					case "pt": return "Administrador"; //Portuguese
					case "ru": return "Администратор"; //Russian
					case "sl": return "Administrator"; //Slovenian
					case "sr": return "Administrator"; //Serbian
					case "ta": return "நிர்வாகி"; //Tamil
					case "tr": return "Yönetici"; //Turkish
					case "vi": return "Quản trị viên"; //Vietnamese
					default: return "Administrator";
				}
			}
		}
		/// <summary>
		/// "sk" has a case here but "cs" does not. A Name of "cs" gets a Czech Add_Business label
		/// but the English "Advertising and promotion".
		/// </summary>
		internal static string Advertising_and_promotion {
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar": return "الإعلان والترويج"; //Arabic
					case "az": return "Reklam və marketinq xərcləri"; //Azerbaijani
					case "bg": return "Маркетинг и реклама"; //Bulgarian
					case "bn": return "বিজ্ঞাপন ও প্রচার"; //Bengali
					case "bs": return "Oglašavanje i promocija"; //Bosnian
					case "da": return "Annoncer og PR"; //Danish
					case "de": return "Werbung und Verkaufsförderung"; //German
					case "dv": return "އިޝްތިހާރާއި ޕްރޮމޯޝަން"; //Divehi
					case "el": return "Διαφήμιση και προώθηση"; //Greek
					case "es": return "Publicidad y promociones"; //Spanish
					case "et": return "Reklaam ja promo"; //Estonian
					case "fa": return "تبلیغات و بازارسازی"; //Farsi
					case "fi": return "Mainonta- ja edustuskulut"; //Finnish
					case "fr": return "Frais de promotion et de publicité"; //French
					case "fy": return "Advertinsjes en promoasje"; //Frisian
					case "gl": return "Publicidade e promoción"; //Galician
					case "hr": return "Oglašavanje i promocija"; //Croatian
					case "hu": return "Reklám és promóciós költségek"; //Hungarian
					case "id": return "Beban Iklan dan Promosi"; //Indonesian
					case "is": return "Auglýsingar og markaðsmál"; //Icelandic
					case "it": return "Pubblicità e promozione"; //Italian
					case "mk": return "Маркетинг и промоции"; //Macedonian
					case "ms": return "Pengiklanan dan promosi"; //Malay
					case "nl": return "Reclame en promotie"; //Dutch
					case "no": return "Reklame og markedsføring"; //Norwegian
					case "pl": return "Promocja i reklama"; //Polish
					case "pt": return "Publicidade e promoções"; //Portuguese
					case "ro": return "Publicitate"; //Romanian
					case "ru": return "Реклама и маркетинг"; //Russian
					case "sk": return "Reklama a propagácia"; //Slovak
					case "sl": return "Oglaševanje in promocija"; //Slovenian
					case "sr": return "Reklamiranje i promocija"; //Serbian
					case "sv": return "Reklam och marknadsföring"; //Swedish
					case "ta": return "விளம்பரப்படுத்துதல் மற்றும் மேலாக்கம்"; //Tamil
					case "th": return "โฆษณาและการส่งเสริมการขาย"; //Thai
					case "tr": return "Reklam ve Tanıtım"; //Turkish
					case "uk": return "Реклама і просування"; //Ukrainian
					case "vi": return "Quảng cáo và khuyến mãi"; //Vietnamese
					default: return "Advertising and promotion";
				}
			}
		}
		/// <summary>
		/// This is the first property here to handle "af", "hi", "ml" and "zh-CN". A Name with one
		/// of those codes gets this label translated, while most labels above return English for
		/// the same Name.
		/// </summary>
		internal static string Aged_payables {
			get {
				switch (LanguageInfo.Current.Name) {
					case "af": return "bejaardes krediteure"; //Afrikaans
					case "ar": return "ذمم دائنة قديمة"; //Arabic
					case "az": return "Gecikmiş xərclər"; //Azerbaijani
					case "bg": return "Просрочени задължения"; //Bulgarian
					case "bn": return "পাওনাদার"; //Bengali
					case "bs": return "Zastarjele obaveze"; //Bosnian
					case "da": return "Overskredne betalinger"; //Danish
					case "de": return "befristete Verbindlichkeiten"; //German
					case "dv": return "އޭޖްޑް ޕޭޔަބްލްސް"; //Divehi
					case "el": return "Καθυστερημένοι πληρωτέοι λογαριασμοί"; //Greek
					case "es": return "Cuentas por pagar"; //Spanish
					case "et": return "Maksetähtaja ületanud ostuarved"; //Estonian
					case "fa": return "حسابهای پرداختنی معوق"; //Farsi
					case "fi": return "Erääntyneet ostovelat"; //Finnish
					case "fr": return "Comptes fournisseurs en retard"; //French
					case "fy": return "Âlde Skulden"; //Frisian
					case "gl": return "Deudas antigas"; //Galician
					case "hi": return "वृद्ध देय"; //Hindi
					case "hr": return "Dospjela i neodmirena dugovanja"; //Croatian
					case "hu": return "Lejárt kötelezettségek"; //Hungarian
					case "id": return "Umur Hutang"; //Indonesian
					case "is": return "Eldri skuldir"; //Icelandic
					case "it": return "Scadenziario Fornitori"; //Italian
					case "mk": return "Застарени Обврски"; //Macedonian
					// "ml" has a case only here, not in Aged_receivables. A Name of "ml" gets a
					// translated payables label but the English "Aged Receivables".
					case "ml": return "കൊടുക്കേണ്ടതായ"; //Malayalam
					case "mn": return "Хугацаа хэтэрсэн өр"; //Mongolian
					case "ms": return "Pemiutang Lama"; //Malay
					case "nl": return "Verouderde Schulden"; //Dutch
					case "no": return "Forfalt leverandørgjeld"; //Norwegian
					case "pl": return "Przeterminowane zobowiązania"; //Polish
					case "pt": return "Dívidas Vencidas"; //Portuguese
					case "ro": return "Datorii restante"; //Romanian
					case "ru": return "Истекшие входящие счета"; //Russian
					case "sl": return "Pregled obveznosti"; //Slovenian
					case "sr": return "Zastarele obaveze"; //Serbian
					case "sv": return "Föråldrade skulder"; //Swedish
					case "ta": return "நாட்பட்ட பற்று"; //Tamil
					case "th": return "เจ้าหนี้การค้าค้างจ่าย"; //Thai
					case "tr": return "Eski Borçlar"; //Turkish
					case "uk": return "Вік кредиторської заборгованості"; //Ukrainian
					case "ur": return "زائد المیعاد واجب الادا"; //Urdu
					case "vi": return "Các khoản phải trả"; //Vietnamese
					// The only key with a region suffix. It matches a Name of exactly "zh-CN";
					// "zh", "zh-TW" or "zh-cn" match nothing and return "Aged Payables".
					case "zh-CN": return "账龄应付款项"; //Chinese
					default: return "Aged Payables";
				}
			}
		}
		/// <summary>
		/// Uses the same codes as Aged_payables apart from "ml", so the two aged reports are
		/// labelled in the same language for every other listed code.
		/// </summary>
		internal static string Aged_receivables {
			get {
				switch (LanguageInfo.Current.Name) {
					case "af": return "bejaardes debiteure"; //Afrikaans
					case "ar": return "ذمم مدينة قديمة"; //Arabic
					case "az": return "Gecikmiş mədaxil"; //Azerbaijani
					case "bg": return "Просрочени взимания"; //Bulgarian
					case "bn": return "দেনাদার"; //Bengali
					case "bs": return "Zastarjela potraživanja"; //Bosnian
					case "da": return "Overskredne tilgodehavender"; //Danish
					case "de": return "befristete Forderungen"; //German
					case "dv": return "އޭޖްޑް ރިސީވަބްލްސް"; //Divehi
					case "el": return "Καθυστερημένοι εισπρακτέοι λογαριασμοί"; //Greek
					case "es": return "Cuentas por cobrar"; //Spanish
					case "et": return "Maksetähtaja ületanud müügiarved"; //Estonian
					case "fa": return "حسابهای دریافتنی معوق"; //Farsi
					case "fi": return "Erääntyneet myyntisaamiset"; //Finnish
					case "fr": return "Comptes clients en retard"; //French
					case "fy": return "Âlde Foardering"; //Frisian
					case "gl": return "Recebíveis antigos"; //Galician
					case "hi": return "वृद्ध रेसिवब्लेस"; //Hindi
					case "hr": return "Dospjela i nenaplaćena potraživanja"; //Croatian
					case "hu": return "Lejárt követelések"; //Hungarian
					case "id": return "Umur Piutang"; //Indonesian
					case "is": return "Eldri pantanir"; //Icelandic
					case "it": return "Scadenziario Clienti"; //Italian
					case "mk": return "Застарени Побарувања"; //Macedonian
					case "mn": return "Хугацаа хэтэрсэн авлага"; //Mongolian
					case "ms": return "Penghutang Lama"; //Malay
					case "nl": return "Verouderde Vorderingen"; //Dutch
					case "no": return "Forfalt leverandørbetalinger"; //Norwegian
					case "pl": return "Przeterminowane należności"; //Polish
					case "pt": return "Recebimentos Vencidos"; //Portuguese
					case "ro": return "Creanțe restante"; //Romanian
					case "ru": return "Истекшие исходящие счета"; //Russian
					case "sl": return "Pregled terjatev"; //Slovenian
					case "sr": return "Zastarela potraživanja"; //Serbian
					case "sv": return "Föråldrade fordringar"; //Swedish
					case "ta": return "நாட்பட்ட நிலுவை"; //Tamil
					case "th": return "ลูกหนี้การค้าค้างจ่าย"; //Thai
					case "tr": return "Eski Alacaklar"; //Turkish
					case "uk": return "Вік дебіторської заборгованості"; //Ukrainian
					case "ur": return "زائد المیعاد واجب الوصول"; //Urdu
					case "vi": return "Các khoản phải thu"; //Vietnamese
					// As in Aged_payables, only the exact string "zh-CN" selects this text. Any
					// other Chinese Name reaches the English default below.
					case "zh-CN": return "账龄应收款项"; //Chinese
					// Returned for every unlisted code, including "ml", as well as for a null or
					// empty Name.
					default: return "Aged Receivables";
				}
			}
		}
	}
}
