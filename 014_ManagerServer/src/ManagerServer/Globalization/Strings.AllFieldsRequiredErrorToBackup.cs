using ManagerServer;

namespace ManagerServer.Globalization
{
	internal static partial class Strings
	{
		internal static string AllFieldsRequiredError
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "خطأ. فضلاً تعبئة كافة الحقول.";
					case "da": return "Fejl, udfyld venligst alle felter";
					case "de": return "Fehler. Bitte alle Felder ausfüllen.";
					case "dv": return "ޕޮއް! ހުރިހާ ތަނެއް ފިލް ކުރޭ";
					case "el": return "Σφάλμα. Παρακαλώ συμπληρώστε όλα τα πεδία.";
					case "es": return "Error. Por favor complete todos los campos.";
					case "et": return "Viga! Palun täida kõik väljad!";
					case "fi": return "Virhe. Täytä kaikki kentät.";
					case "fr": return "Erreur. Veuillez compléter tous les champs.";
					case "hr": return "pogreška. molim popunite sva polja";
					case "hu": return "Hiba. Töltse ki az összes mezőt.";
					case "id": return "Terjadi kesalahan. Isi lengkap semua data";
					case "is": return "Villa! - Vinsamlegast fyllið í alla reiti.";
					case "lt": return "Klaida. Užpildykite visus laukus.";
					case "mk": return "Грешка. Пополнете ги сите полиња.";
					case "nl": return "Fout. Vul alle velden in.";
					case "no": return "Feil. Vennligst fyll ut alle felt";
					case "pl": return "Błąd. Wypełnij wszystkie pola.";
					case "pt": return "Error. Por favor, preencha todos os campos.";
					case "ru": return "Ошибка. Пожалуйста, заполните все поля";
					case "sr": return "Greška. Molimo vas popunite sva polja.";
					case "ta": return "தவறு. அனைத்து புலங்களையும் பூர்த்தி செய்யவும்.";
					case "tr": return "Hata. Lütfen tüm alanları doldurun.";
					case "vi": return "Lỗi. Xin vui lòng hoàn chỉnh tất cả các lĩnh vực.";
					default: return "Error. Please complete all fields.";
				}
			}
		}
		
		internal static string Allocate
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "de": return "Zuweisen";
					case "el": return "Κατανομή";
					case "et": return "Määra";
					case "is": return "Ráðstafa";
					case "nl": return "Toewijzen";
					case "ru": return "Распределить";
					case "ta": return "ஒதுக்கு";
					case "vi": return "Phân bổ";
					default: return "Allocate";
				}
			}
		}
		
		internal static string Amount
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "af": return "Bedrag";
					case "ar": return "المبلغ";
					case "az": return "Məbləğ";
					case "bg": return "Стойност";
					case "bn": return "পরিমাণ";
					case "bs": return "Iznos";
					case "cs": return "Částka";
					case "da": return "Beløb";
					case "de": return "Betrag";
					case "dv": return "އަދަދު";
					case "el": return "Ποσό";
					case "es": return "Valor";
					case "et": return "Summa";
					case "fa": return "مبلغ";
					case "fi": return "Summa";
					case "fr": return "Montant";
					case "fy": return "Bedrach";
					case "gl": return "Cantidade";
					case "he": return "סכום";
					case "hi": return "राशि";
					case "hr": return "Iznos";
					case "hu": return "Összeg";
					case "id": return "Jumlah";
					case "is": return "Upphæð";
					case "it": return "Importo";
					case "ka": return "თანხა";
					case "lt": return "Suma";
					case "mk": return "Износ";
					case "ml": return "തുക";
					case "mn": return "Дүн";
					case "ms": return "Jumlah";
					case "ne": return "रकम";
					case "nl": return "Bedrag";
					case "no": return "Beløp";
					case "pl": return "Wartość";
					case "pt": return "Valor";
					case "ro": return "Sumă";
					case "ru": return "Сумма";
					case "sk": return "Suma";
					case "sl": return "Znesek";
					case "sr": return "Iznos";
					case "sv": return "Belopp";
					case "ta": return "தொகை";
					case "te": return "మొత్తం";
					case "th": return "จำนวน";
					case "tr": return "Tutar";
					case "uk": return "Сума";
					case "ur": return "رقم";
					case "vi": return "Số tiền";
					case "zh-CN": return "量";
					default: return "Amount";
				}
			}
		}
		
		internal static string Amount_credited
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "de": return "gutgeschriebener Betrag";
					case "et": return "Krediteeritud summa";
					case "is": return "Upphæð endurgreiðslu";
					case "nl": return "Bedrag toegekend";
					case "no": return "Beløp kreditert";
					case "ta": return "செலுத்தப்பட்ட தொகை";
					default: return "Amount credited";
				}
			}
		}
		
		internal static string Amount_paid
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "af": return "bedrag betaal";
					case "ar": return "المبلغ المدفوع";
					case "az": return "Ödənilmiş məbləğ";
					case "bg": return "Платена стойност";
					case "bn": return "পরিশোধিত মূল্য";
					case "bs": return "Plaćeni iznos";
					case "cs": return "Zaplacená částka";
					case "da": return "Betalte beløb";
					case "de": return "Betrag bezahlt";
					case "dv": return "ފައިސާދެއްކެވި އަދަދު";
					case "el": return "Πληρωτέο ποσό";
					case "es": return "Cantidad pagada";
					case "et": return "Makstud summa";
					case "fa": return "مبلغ پرداخت شده";
					case "fi": return "Maksettu summa";
					case "fr": return "Montant payé";
					case "fy": return "Bedrach betelle";
					case "gl": return "Cantidade a pagar";
					case "he": return "הסכום ששולם";
					case "hi": return "भुगतान की गई राशि";
					case "hr": return "Plaćeni iznos";
					case "hu": return "Fizetett összeg";
					case "id": return "Jumlah dibayarkan";
					case "is": return "Greidd upphæð";
					case "it": return "Importo pagato";
					case "ka": return "გადახდილი თანხა";
					case "lt": return "Sumokėta suma";
					case "mk": return "Платен Износ";
					case "ml": return "കൊടുത്ത പണം";
					case "mn": return "Төлсөн дүн";
					case "ms": return "Jumlah Dibayar";
					case "ne": return "भुक्तानी रकम";
					case "nl": return "Betaald Bedrag";
					case "no": return "Betalt beløp";
					case "pl": return "Wartość wpłacona";
					case "pt": return "Valor pago";
					case "ro": return "Sumă plătită";
					case "ru": return "Оплаченная сумма";
					case "sk": return "Uhradená suma";
					case "sl": return "Plačani znesek";
					case "sr": return "Plaćeni iznos";
					case "sv": return "Belopp som betalts";
					case "ta": return "செலுத்திய தொகை";
					case "te": return "మొత్తం చెల్లించిన";
					case "th": return "จำนวนเงินที่จ่าย";
					case "tr": return "Ödenen tutar";
					case "uk": return "Сплачена сума";
					case "ur": return "ادائیگی رقم";
					case "vi": return "Số tiền đã thanh toán";
					case "zh-CN": return "付款金额";
					default: return "Amount paid";
				}
			}
		}
		
		internal static string Amount_received
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "af": return "bedrag ontvang";
					case "ar": return "المبلغ المستلم";
					case "az": return "Daxil olmuş məbləğ";
					case "bg": return "Получена стойност";
					case "bn": return "প্রাপ্ত মূল্য";
					case "bs": return "Primljeni iznos";
					case "cs": return "Přijatá částka";
					case "da": return "Modtaget beløb";
					case "de": return "Betrag erhalten";
					case "dv": return "އެމައުންޓް ރިސީވްޑް";
					case "el": return "Εισπρακτέο ποσό";
					case "es": return "Cantidad recibida";
					case "et": return "Laekunud summa";
					case "fa": return "مبلغ دریافت شده";
					case "fi": return "Suoritettu";
					case "fr": return "Montant reçu";
					case "fy": return "Bedrach ûntfange";
					case "gl": return "Cantidade recivida";
					case "he": return "הסכום שהתקבל";
					case "hi": return "प्राप्त राशि";
					case "hr": return "Naplaćeni iznos";
					case "hu": return "Bevételezett összeg";
					case "id": return "Jumlah diterima";
					case "is": return "Móttekin greiðsla";
					case "it": return "Importo ricevuto";
					case "ka": return "მიღებული თანხა";
					case "lt": return "Gauta suma";
					case "mk": return "Наплатен износ";
					case "ml": return "സ്വീകരിച്ച തുക";
					case "mn": return "Авсан дүн";
					case "ms": return "Jumlah Diterima";
					case "ne": return "प्राप्त रकम";
					case "nl": return "Ontvangen Bedrag";
					case "no": return "Mottatt beløp";
					case "pl": return "Wartość otrzymana";
					case "pt": return "Valor recebido";
					case "ro": return "Suma primită";
					case "ru": return "Полученная сумма";
					case "sk": return "Suma prijatá";
					case "sl": return "Prejeti znesek";
					case "sr": return "Primljeni iznos";
					case "sv": return "Belopp som mottagits";
					case "ta": return "பெறப்பட்ட தொகை";
					case "te": return "మొత్తాన్ని అందుకుంది";
					case "th": return "จำนวนเงินที่ได้รับ";
					case "tr": return "Alınan Tutar";
					case "uk": return "Отримана сума";
					case "ur": return "وصولی رقم";
					case "vi": return "Số tiền đã nhận";
					case "zh-CN": return "收款金额";
					default: return "Amount received";
				}
			}
		}
		
		internal static string AmountsAreTaxInclusive
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "المبالغ تتضمن الضريبة";
					case "da": return "Beløbene er inklusive moms";
					case "de": return "Mengen sind inklusive Steuern";
					case "dv": return "ޓެކްސް ހިމަނައިގެން";
					case "el": return "Τα ποσά περιέχουν φόρο";
					case "es": return "Totales ya incluyen el impuesto";
					case "et": return "Summa sisaldab maksu";
					case "fi": return "Summat sisältävät Alv:n";
					case "fr": return "Toutes taxes incluses";
					case "hu": return "Adóval növelt értékek";
					case "id": return "Harga termasuk pajak";
					case "is": return "Verð með VSK";
					case "it": return "Importi comprensivi di tasse";
					case "mk": return "Вредностите вклучуваат даноци";
					case "nl": return "Bedragen zijn inclusief BTW";
					case "no": return "Beløpene inneholder skatt";
					case "pl": return "Wartości z podatkiem";
					case "pt": return "Valores com impostos incluidos";
					case "ru": return "Включая налоги";
					case "sl": return "Zneski vključujejo davek";
					case "sr": return "Iznosi uključuju porez";
					case "ta": return "வரி உள்ளடங்கிய தொகைகள்";
					case "tr": return "KDV Dahil";
					case "vi": return "Số tiền đã bao gồm thuế";
					default: return "Amounts are tax inclusive";
				}
			}
		}
		
		internal static string ApplicationData
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "بيانات التطبيق";
					case "bs": return "Podaci aplikacije";
					case "da": return "Programdata";
					case "de": return "Anwendungsdaten";
					case "dv": return "އެޕްލިކޭޝަން ޑޭޓާ";
					case "el": return "Δεδομένα Εφαρμογής";
					case "es": return "Datos de la Aplicación";
					case "et": return "Rakenduse andmed";
					case "fi": return "Sovellustiedot";
					case "fr": return "Données de l&#39;application";
					case "hr": return "podatkovne aplikacije";
					case "hu": return "Alkalmazási adatok";
					case "id": return "Data Aplikasi";
					case "is": return "Forritað dags";
					case "lt": return "Programos data";
					case "mk": return "Податоци за Апликацијата";
					case "nl": return "Applicatie Data";
					case "no": return "Applikasjonsdata";
					case "pl": return "Dane aplikacji";
					case "pt": return "Dados de aplicativos";
					case "ru": return "Данные приложения";
					case "sl": return "Aplikacijski podatki";
					case "sr": return "Podaci aplikacije";
					case "ta": return "பயன்பாட்டு தரவு";
					case "vi": return "Dữ liệu ứng dụng";
					default: return "Application Data";
				}
			}
		}
		
		internal static string April
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "أبريل (نيسان)";
					case "bg": return "Април";
					case "da": return "April";
					case "de": return "April";
					case "dv": return "އޭޕްރީލް";
					case "el": return "Απρίλιος";
					case "es": return "Abril";
					case "et": return "Aprill";
					case "fi": return "huhtikuu";
					case "fr": return "Avril";
					case "hr": return "travanj";
					case "hu": return "Április";
					case "id": return "April";
					case "is": return "Apríl";
					case "it": return "Aprile";
					case "kk": return "Сәуір";
					case "lt": return "Balandis";
					case "mk": return "Април";
					case "nl": return "April";
					case "no": return "april";
					case "pl": return "Kwiecień";
					case "pt": return "Abril";
					case "ru": return "Апрель";
					case "sk": return "Apríl";
					case "sl": return "April";
					case "sr": return "April";
					case "ta": return "ஏப்ரல்";
					case "tr": return "Nisan";
					case "vi": return "Tháng 4";
					default: return "April";
				}
			}
		}
		
		internal static string Are_you_sure
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "هل أنت متأكد؟";
					case "bg": return "Сигурни ли сте?";
					case "bs": return "Da li ste sigurni?";
					case "cs": return "Jste si jistí?";
					case "da": return "Er du sikker?";
					case "de": return "Bist du sicher?";
					case "dv": return "ހަމަ ޔަޤީން ތޯ؟";
					case "el": return "Είστε σίγουρος;";
					case "es": return "¿Está seguro?";
					case "et": return "Olete kindel?";
					case "fa": return "آیا مطمئن هستید؟";
					case "fi": return "Oletko varma?";
					case "fr": return "Êtes-vous sûr?";
					case "hr": return "Jeste li sigurni?";
					case "hu": return "Biztos benne?";
					case "id": return "Anda yakin?";
					case "is": return "Ertu viss?";
					case "it": return "Sei sicuro?";
					case "lt": return "Ar tikrai to norite?";
					case "mk": return "Дали сте сигурни?";
					case "ms": return "Adakah anda yakin?";
					case "nl": return "Weet je het zeker?";
					case "no": return "Er du sikker?";
					case "pl": return "Jesteś tego pewien?";
					case "pt": return "Tem a certeza?";
					case "ro": return "Sunteți sigur?";
					case "ru": return "Вы уверены?";
					case "sk": return "Ste si istý?";
					case "sl": return "Ali ste prepričani?";
					case "sr": return "Da li ste sigurni?";
					case "sv": return "Är du säker?";
					case "ta": return "நீங்கள் உறுதியாக இருக்கிறீர்களா?";
					case "th": return "คุณแน่ใจหรือไม่?";
					case "tr": return "Emin misin ?";
					case "uk": return "Ви впевнені?";
					case "vi": return "Bạn có chắc chắn ?";
					default: return "Are you sure?";
				}
			}
		}
		
		internal static string As_at_XXX
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "كما في {0}\u200E";
					case "az": return "{0} etibarən";
					case "bg": return "Както в {0}";
					case "bn": return "{0} তারিখ পর্যন্ত";
					case "bs": return "Zaključno sa {0}";
					case "da": return "Pr.: {0}";
					case "de": return "Stand: {0}";
					case "dv": return "މިހާތަނަށް {0}";
					case "el": return "Απο την {0}";
					case "es": return "Al {0}";
					case "et": return "Seisuga {0}";
					case "fa": return "تا تاریخ {0}";
					case "fi": return "Päivänä {0}";
					case "fr": return "En date du {0}";
					case "fy": return "Per {0}";
					case "gl": return "En {0}";
					case "hr": return "Dana {0}";
					case "hu": return "{0} nappal";
					case "id": return "Per tanggal {0}";
					case "is": return "Frá {0}";
					case "it": return "Alla data {0}";
					case "mk": return "Заклучно до {0}";
					case "ms": return "Pada {0}";
					case "nl": return "Op {0}";
					case "no": return "Per {0}";
					case "pl": return "Na dzień {0}";
					case "pt": return "Em {0}";
					case "ro": return "La data de {0}";
					case "sk": return "Ku dňu {0}";
					case "sl": return "Na dan {0}";
					case "sr": return "Kao na {0}";
					case "sv": return "Den {0}";
					case "ta": return "{0} அன்று";
					case "tr": return "{0} itibariyle";
					case "uk": return "Станом на {0}";
					case "vi": return "Đến ngày {0}";
					case "zh-CN": return "截至{0}日";
					default: return "As at {0}";
				}
			}
		}
		
		internal static string Assets
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "af": return "Bates";
					case "ar": return "الموجودات";
					case "az": return "Aktivlər";
					case "bg": return "Активи";
					case "bn": return "সম্পদের বিবরণী";
					case "bo": return "དམིགས་རྟེན་རྒྱུ་རྫས།";
					case "bs": return "Imovina";
					case "cs": return "Aktiva";
					case "da": return "Aktiver";
					case "de": return "Vermögen";
					case "dv": return "އެސެޓްތައް";
					case "el": return "Ενεργητικό";
					case "es": return "Activos";
					case "et": return "Vara";
					case "fa": return "دارایی ها";
					case "fi": return "Varat";
					case "fr": return "Actifs";
					case "fy": return "Aktiva";
					case "gl": return "Activos";
					case "gu": return "અસ્કયામતો";
					case "he": return "נכסים";
					case "hi": return "संपत्ति";
					case "hr": return "Imovina";
					case "hu": return "Eszközök";
					case "hy": return "Ակտիվներ";
					case "id": return "Aset";
					case "is": return "Eignir";
					case "it": return "Beni";
					case "ja": return "資産";
					case "ka": return "აქტივები";
					case "kn": return "ಆಸ್ತಿಗಳು";
					case "ko": return "자산";
					case "lt": return "Turtas";
					case "lv": return "Aktīvi";
					case "mk": return "Средства";
					case "ml": return "മുതല്\u200Dക്കൂട്ട്";
					case "mn": return "Хөрөнгө";
					case "ms": return "Aset";
					case "mt": return "Assi";
					case "ne": return "सम्पत्ति";
					case "nl": return "Activa";
					case "no": return "Eiendeler";
					case "pl": return "Majątek";
					case "pt": return "Ativos";
					case "ro": return "Active";
					case "ru": return "Активы";
					case "sk": return "Aktíva";
					case "sl": return "Sredstva";
					case "sq": return "Asetet";
					case "sr": return "Imovina";
					case "sv": return "Tillgångar";
					case "sw": return "Mali";
					case "ta": return "சொத்துகள்";
					case "te": return "ఆస్తులు";
					case "th": return "สินทรัพย์";
					case "tr": return "Varlıklar";
					case "uk": return "Активи";
					case "ur": return "اثاثے";
					case "vi": return "Tài sản";
					case "zh-CN": return "资产";
					case "zh-TW": return "資產";
					default: return "Assets";
				}
			}
		}
		
		internal static string AtCost
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "da": return "a pris";
					case "de": return "Anschaffungskosten";
					case "dv": return "އަގުގައި";
					case "el": return "Στο κόστος";
					case "es": return "al costo";
					case "et": return "Soetusmaksumus";
					case "fi": return "Hankintahinta";
					case "hu": return "Beszerzési ár";
					case "id": return "Biaya Riil";
					case "is": return "Á kostnaðarverði";
					case "nl": return "Kostprijs";
					case "pt": return "Preço de custo";
					case "sr": return "Po ceni";
					case "ta": return "வாங்கிய விலையில்";
					case "vi": return "Chi phí";
					default: return "At cost";
				}
			}
		}
		
		internal static string August
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "أغسطس (آب)";
					case "bg": return "Август";
					case "da": return "August";
					case "de": return "August";
					case "dv": return "އޯގަސްޓް";
					case "el": return "Αύγουστος";
					case "es": return "Agosto";
					case "et": return "August";
					case "fi": return "elokuu";
					case "fr": return "Août";
					case "hr": return "kolovoz";
					case "hu": return "Augusztus";
					case "id": return "Agustus";
					case "is": return "Ágúst";
					case "it": return "Agosto";
					case "kk": return "Тамыз";
					case "lt": return "Rugpjūtis";
					case "mk": return "Август";
					case "nl": return "Augustus";
					case "no": return "august";
					case "pl": return "Sierpień";
					case "pt": return "Agosto";
					case "ru": return "Август";
					case "sk": return "August";
					case "sl": return "August";
					case "sr": return "Avgust";
					case "ta": return "ஆகஸ்ட்";
					case "tr": return "Ağustos";
					case "vi": return "Tháng 8";
					default: return "August";
				}
			}
		}
		
		internal static string AuthorizedBy
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "أذن به";
					case "bg": return "Одобрено от";
					case "bs": return "Ovlastio";
					case "da": return "Attesteret af";
					case "de": return "Autorisiert von";
					case "dv": return "ހުއްދަ ދިން ފަރާތް";
					case "el": return "Εντολέας";
					case "es": return "Autorizado por";
					case "et": return "Lubatud";
					case "fi": return "Valtuuttaja";
					case "fr": return "Autorisé par";
					case "hr": return "Odobrio:";
					case "hu": return "Jogosultságot adta";
					case "id": return "Diotorisasi oleh";
					case "is": return "Samþykkt af";
					case "it": return "Autorizzato da";
					case "mk": return "Авторизирано од";
					case "nl": return "Geautoriseerd door";
					case "no": return "Autorisert av";
					case "pl": return "Zautoryzowane przez";
					case "pt": return "Autorizado por";
					case "ru": return "Утверждено";
					case "sl": return "Odobreno od";
					case "sr": return "Odobreno od";
					case "ta": return "அங்கீகரிபவர்";
					case "uk": return "Затверджено:";
					case "vi": return "Ủy quyền bởi";
					default: return "Authorized by";
				}
			}
		}
		
		internal static string Autogenerated
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "da": return "Automatisk udført";
					case "de": return "Auto-generiert";
					case "dv": return "އޮޓޯއިން ޖެނެރޭޓްކުރެވިފައި";
					case "el": return "Αυτοπαραγόμενο";
					case "es": return "Autogenerado";
					case "et": return "Auto-genereeritud";
					case "fi": return "Automaattisesti luotu";
					case "fr": return "Auto-généré";
					case "hu": return "Autó-generált";
					case "id": return "Terbuat automatis";
					case "is": return "Sjálfvirk framköllun";
					case "lt": return "Automatiškai sukurta";
					case "nl": return "Automatisch aangemaakt";
					case "no": return "Auto-generert";
					case "ta": return "தானாக உருவாக்கப்பட்டது";
					case "vi": return "Tự phát sinh";
					default: return "Auto-generated";
				}
			}
		}
		
		internal static string Back
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "af": return "Trug";
					case "ar": return "عودة";
					case "az": return "Geriyə";
					case "bg": return "Назад";
					case "bn": return "পিছনে যান";
					case "bs": return "Nazad";
					case "cs": return "Zpět";
					case "da": return "Tilbage";
					case "de": return "Zurück";
					case "dv": return "ފަހަތަށް";
					case "el": return "Πίσω";
					case "es": return "Atrás";
					case "et": return "Tagasi";
					case "fa": return "بازگشت";
					case "fi": return "Taaksepäin";
					case "fr": return "Précédent";
					case "fy": return "Tebek";
					case "gl": return "Atrás";
					case "hr": return "Natrag";
					case "hu": return "Vissza";
					case "id": return "Kembali";
					case "is": return "Til baka";
					case "it": return "Indietro";
					case "ka": return "უკან";
					case "kk": return "Артқа";
					case "lt": return "Atgal";
					case "mk": return "Назад";
					case "ms": return "Kembali";
					case "ne": return "फर्किनुहोस";
					case "nl": return "Terug";
					case "no": return "Tilbake";
					case "pl": return "Wróć";
					case "pt": return "Voltar";
					case "ro": return "Înapoi";
					case "ru": return "Назад";
					case "sk": return "Späť";
					case "sl": return "Nazaj";
					case "sr": return "Povratak";
					case "sv": return "Tillbaka";
					case "ta": return "பின் செல்ல";
					case "th": return "ย้อนกลับ";
					case "tr": return "Geri";
					case "uk": return "Назад";
					case "vi": return "Quay lại";
					default: return "Back";
				}
			}
		}
		
		internal static string Backup
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "نسخة إحتياطية";
					case "da": return "Backup";
					case "de": return "Sicherung";
					case "dv": return "ބެކްއަޕް";
					case "el": return "Αντίγραφο Ασφαλείας";
					case "es": return "Copia de Respaldo";
					case "et": return "Tagavarakoopia";
					case "fi": return "Varmuuskopio";
					case "fr": return "Sauvegarde";
					case "hr": return "podrška";
					case "hu": return "Biztonsági mentés";
					case "id": return "Cadangan";
					case "is": return "Afrita";
					case "lt": return "Kopija";
					case "mk": return "Бекап";
					case "nl": return "Backup";
					case "no": return "Sikkerhetskopi";
					case "pl": return "Archiwizuj";
					case "pt": return "Cópia de segurança";
					case "ru": return "Резервная копия";
					case "sl": return "Varnostna kopija";
					case "sr": return "Rezervna kopija";
					case "ta": return "காப்பு சேமிப்பு";
					case "vi": return "Sao lưu";
					default: return "Backup";
				}
			}
		}
	}
}
