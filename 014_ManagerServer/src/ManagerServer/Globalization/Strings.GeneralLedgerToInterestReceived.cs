#pragma warning disable 1591

namespace ManagerServer.Globalization {
	internal static partial class Strings {
		
		/// <summary>
		/// The label is computed on every read, so a caller that stores the returned string keeps
		/// the old language after LanguageInfo.Current changes. Re-read the property to follow a
		/// language switch.
		/// </summary>
		internal static string General_ledger
        {
            get
            {
                // A string switch compares with ordinal, case-sensitive equality, so the name must
                // match a case label exactly. "de" returns "Hauptbuch", but "DE" or "de-DE"
                // matches nothing and gets the English default. A null name also lands in the
                // default branch, because a null string equals none of the constant labels.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "دفتر الأستاذ";
                    case "az": return "Başlıca uçot kitabı";
                    case "bg": return "Счетоводство";
                    case "bn": return "খতিয়ান";
                    case "bs": return "Glavna knjiga";
                    case "cs": return "Hlavní účetní kniha";
                    case "da": return "Resultatopgørelse og Status";
                    case "de": return "Hauptbuch";
                    case "dv": return "ޖެނެރަލް ލެޖަރ";
                    case "el": return "Γενικό Καθολικό";
                    case "es": return "Libro mayor";
                    case "et": return "Pearaamat";
                    case "fa": return "دفتر معین";
                    case "fi": return "Pääkirja";
                    case "fr": return "Grand livre";
                    case "fy": return "Grutboek";
                    case "gl": return "Borde xeral";
                    case "hi": return "सामान्य खाता";
                    case "hr": return "Glavna knjiga";
                    case "hu": return "Főkönyv";
                    case "id": return "Buku Besar";
                    case "is": return "Fjárhagur";
                    case "it": return "Contabilità Generale";
                    case "ka": return "მთავარი წიგნი";
                    case "kk": return "Жалпы кітап";
                    case "lt": return "Didžioji knyga";
                    case "mk": return "Главна Книга";
                    case "ms": return "Lejar Am";
                    case "nl": return "Grootboek";
                    case "no": return "Finans";
                    case "pl": return "Księga główna";
                    case "pt": return "Registros Gerais";
                    case "ro": return "Registrul tranzacțiilor";
                    case "ru": return "Оборотно-сальдовая ведомость";
                    case "sl": return "Glavna knjiga";
                    case "sr": return "Glavna knjiga";
                    case "ta": return "பொது பேரேடு";
                    case "th": return "บัญชีแยกประเภท";
                    case "tr": return "Defteri Kebir";
                    case "uk": return "Головна книга";
                    case "ur": return "عام بہی تطبیق کھاتا";
                    case "vi": return "Sổ cái kế toán";
                    // This and zh-TW in Income are the only labels in the file with a region
                    // suffix. Chinese matches only when the current name is exactly "zh-CN". A
                    // bare "zh" falls through to English.
                    case "zh-CN": return "总分类账簿";
                    // The default branch is the fallback for every unlisted language. The property
                    // therefore never returns null and always yields a non-empty label, whatever
                    // the name holds.
                    default: return "General Ledger";
                }
            }
        }

        /// <summary>
        /// Uses the same lookup scheme as General_ledger, but the languages covered differ from
        /// property to property. For example, "mn" is present here but absent from General_ledger.
        /// The same language can get a translation in one label and English in the next.
        /// </summary>
        internal static string General_Ledger_Summary
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "ملخص الأستاذ العام";
                    case "az": return "Başlıca uçot kitabının xülasəsi";
                    case "bg": return "Обобщение по сметки";
                    case "bn": return "খতিয়ান সারসংক্ষেপ";
                    case "bs": return "Sažetak glavne knjige";
                    case "da": return "Regnskab";
                    case "de": return "Hauptbuch Zusammenfassung";
                    case "dv": return "ޖެނެރަލް ލެޖަރ ސަމަރީ";
                    case "el": return "Σύνοψη Γενικού Καθολικού";
                    case "es": return "Resumen del Libro Mayor";
                    case "et": return "Pearaamatu väljavõte";
                    case "fa": return "گزارش دفاتر";
                    case "fi": return "Pääkirjan yhteenveto";
                    case "fr": return "Sommaire du grand livre";
                    case "fy": return "Grutboekgearfetting";
                    case "gl": return "Resume xeral da contabilidade";
                    case "hr": return "Sažetak glavne knjige";
                    case "hu": return "Főkönyvi összesítő";
                    case "id": return "Ikhtisar Buku Besar Umum";
                    case "is": return "Fjárhags yfirlit";
                    case "it": return "Sommario Contabilità Generale";
                    case "lt": return "Didžiosios knygos suvestinė";
                    case "mk": return "Преглед на Главна Книга";
                    case "mn": return "Ерөнхий дэвтэрийн хураангуй";
                    case "ms": return "Kesimpulan Lejar Am";
                    case "nl": return "Grootboek Samenvatting";
                    case "no": return "Hovedbok sammendrag";
                    case "pl": return "Podsumowanie księgi głównej";
                    case "pt": return "Sumário Geral de Contas";
                    case "ro": return "Rezumatul registrului de tranzacții";
                    case "ru": return "Главная бухгалтерская книга";
                    case "sl": return "Povzetek Glavne knjige";
                    case "sr": return "Kratak pregled glavne knjige";
                    case "ta": return "பொது பேரேடு சுருக்கம்";
                    case "tr": return "Genel Muhasebe Özeti";
                    case "uk": return "Звіт по головній книзі";
                    case "ur": return "عام بہی کھاتہ کا خلاصہ";
                    case "vi": return "Tổng hợp sổ cái kế toán";
                    default: return "General Ledger Summary";
                }
            }
        }

        /// <summary>
        /// Covers fewer languages than the two ledger labels above it. Under "ru", for instance,
        /// all three are translated, but under "az" this one falls back to English while the other
        /// two do not.
        /// </summary>
        internal static string GeneralLedgerTransactions
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "حركات الأستاذ العام";
                    case "da": return "Transaktioner i kassekladden";
                    case "de": return "Hauptbuch-Transaktionen";
                    case "dv": return "ޖެނެރަލް ލެޖަރ ޓްރާންސެކްޝަންސް";
                    case "el": return "Κινήσεις Γενικού Καθολικού";
                    case "es": return "Transacciones del Mayor General";
                    case "et": return "Pearaamatu tehingud";
                    case "fi": return "Pääkirjatapahtumat";
                    case "fr": return "Écritures du Grand livre";
                    case "hu": return "Főkönyvi tranzakciók";
                    case "id": return "Transaksi Buku Besar";
                    case "is": return "Heildar yfirlit  viðskipta";
                    case "lt": return "Didžiosios Knygos operacijos";
                    case "nl": return "Grootboek Transacties";
                    case "no": return "Hovedbok Transaksjoner";
                    case "pl": return "Transakcje księgi głównej";
                    case "pt": return "Registro geral de transações";
                    case "ru": return "Транзакции по оборотно-сальдовой ведомости";
                    case "sr": return "Transakcije glavne knjige";
                    case "ta": return "பொது பேரேடு பரிமாற்றங்கள்";
                    case "vi": return "Giao dịch sổ cái kế toán";
                    default: return "General Ledger Transactions";
                }
            }
        }
		
		/// <summary>
		/// Has the shortest language list so far. A language missing from it, such as "fr", returns
		/// "Guides" in English.
		/// </summary>
		internal static string Guides
        {
            get
            {
                // Case labels inside one switch must be distinct string constants, or the build
                // fails. The order of the labels has no effect on which one is chosen.
                switch(LanguageInfo.Current.Name)
                {
                    case "da": return "Vejledninger";
					case "de": return "Anleitungen";
					case "el": return "Οδηγίες";
					case "es": return "Guías";
                    case "et": return "Juhendid";
                    case "fi": return "Oppaat";
                    case "hu": return "Útmutató";
					case "is": return "Skrár";
					case "it": return "Guide";
					case "nl": return "Gids";
					case "sr": return "Vodič";
					case "ta": return "வழிமுறைகள்";
					case "vi": return "Hướng dẫn";
                    default: return "Guides";
                }
            }
        }
		
		/// <summary>
		/// Several languages share the same text; "da", "de" and "no" all return "Gruppe". Each
		/// still needs its own case, because matching is by exact name.
		/// </summary>
		internal static string Group
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
					case "da": return "Gruppe";
					case "de": return "Gruppe";
					case "dv": return "ގްރޫޕް";
					case "el": return "Ομάδα";
					case "es": return "Grupo";
                    case "et": return "Grupp";
                    case "fi": return "Ryhmä";
                    case "fr": return "Groupe";
                    case "hu": return "Csoport";
                    case "id": return "Grup";
                    case "is": return "Hópur";
                    case "lt": return "Grupė";
                    case "nl": return "Groep";
                    case "no": return "Gruppe";
					case "sr": return "Grupa";
					case "ta": return "தொகுதி";
                    case "tr": return "Grup";
					case "vi": return "Nhóm";
					default: return "Group";
                }
            }
        }
		
		/// <summary>
		/// Returns a two-slot composite format template. {0} takes the count of hidden rows and {1}
		/// the value they lack. For example, string.Format(HiddenRowsCount, 3, "abc") under the
		/// default language gives "3 rows hidden because they don&amp;#39;t contain abc". Supplying
		/// fewer than two format arguments makes string.Format throw a FormatException.
		/// </summary>
		internal static string HiddenRowsCount
        {
            get
            {
                // Translations place the two placeholders in different orders within the sentence,
                // so callers must pass arguments by index (count first, value second) and must not
                // build the text by concatenation.
                switch(LanguageInfo.Current.Name)
                {
					case "ar": return "{0} أسطر مخفية لأنها لا تحتوي على {1}";
					case "da": return "{0} rækker er skjult fordi de ikke indeholder {1}";
					case "de": return "{0} versteckt weil diese nicht {1} enthalten";
					case "dv": return "\u200E{1}\u200E ނެތުމުގެ ސަބަބުން \u200E{0}\u200E ފޮޅުވަތް ފޮރުވިފައި";
					case "el": return "{0} κρυφές σειρές γιατί δεν περιέχουν {1}";
					case "es": return "{0} filas ocultas debido a que no contienen {1}";
					case "mk": return "{0} редови се скриени поради тоа што не содржат {1}";
					case "nl": return "{0} rijen verborgen omdat ze {1} niet bevatten";
					case "no": return "{0} rader skjult fordi de ikke inneholder {1}";
					case "pl": return "{0} wierszy zostało ukrytych w związku z niezawieraniem {1}";
					case "pt": return "{0}linhas ocultas, porque eles não contêm{1}";
					// This case comes after "pt" and breaks the alphabetical order. Placement does
					// not change matching, but it does mean a visual scan for a missing language
					// can mislead.
					case "et": return "{0} rida on peidetud, sest need ei sisalda {1}";
					case "fi": return "{0} rivit on piilotettu, koska ne eivät sisällä {1}";
					case "fr": return "{0} lignes cachées car elles ne contiennent pas {1}";
					case "id": return "{0} baris disembunyikan, karena tidak memuat {1}";
					case "is": return "{0} línur í felum, þar sem þær innihalda ekki {1}";
					case "lt": return "{0} įrašai paslėpti, kadangi jie neturi {1}";
					case "sr": return "{0} redova je sakriveno, jer ne sadrže {1}";
					case "ta": return "{0} வரிசைகள் மறைந்துள்ளன ஏனெனில் அவற்றில் {1} இல்லை.";
					case "vi": return "{0} hàng ẩn vì chúng không chứa {1}";
					// The apostrophe is written as the HTML character reference &#39;, so this
					// text is meant to be inserted into markup without further encoding. If it is
					// HTML-encoded again, the reference shows up literally.
					default: return "{0} rows hidden because they don&#39;t contain {1}";
                }
            }
        }

        /// <summary>
        /// Several languages return the English word unchanged. A non-English result therefore
        /// cannot be used to tell whether a language was matched.
        /// </summary>
        internal static string Host
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "الخادم الرئيس المضيف";
                    case "da": return "Host";
                    case "de": return "Host";
                    case "dv": return "ހޯސްޓް";
                    case "el": return "Εξυπηρετητής DNS";
                    case "es": return "Host";
                    case "et": return "Host";
                    case "fi": return "Isäntäpalvelin";
                    case "fr": return "Serveur DNS";
                    case "id": return "Host";
                    case "is": return "Hýsingaraðili";
                    case "nl": return "Host";
                    case "no": return "Host";
                    case "pl": return "Nazwa hosta";
                    case "pt": return "Host";
                    case "ru": return "Адрес сервера";
                    case "ta": return "புரவலர் (Host)";
                    case "vi": return "Máy chủ";
                    default: return "Host";
                }
            }
        }

        /// <summary>
        /// Uses the same per-read switch with an English fallback. "ru" is translated here, while
        /// "ru" is missing from Guides and Group.
        /// </summary>
        internal static string HourlyRate
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
					case "ar": return "الأجر بالساعة";
					case "da": return "Timepris";
					case "de": return "Stundensatz";
					case "dv": return "ގަޑިއަކަށްޖެހޭ ރޭޓް";
					case "el": return "Τιμή ώρας";
					case "es": return "Precio por hora";
                    case "et": return "Tunnitasu";
                    case "fi": return "Tuntiveloitus";
					case "fr": return "Taux horaire";
					case "hu": return "Óradíj";
					case "id": return "Tarif per jam";
					case "is": return "Pr. klst";
					case "nl": return "Uurtarief";
					case "no": return "Timepris";
					case "pt": return "Taxa Horária";
                    case "ru": return "Стоимость часа";
					case "ta": return "மணிநேர வீதம்";
					case "vi": return "Tiền công theo giờ";
                    default: return "Hourly rate";
                }
            }
        }
		
		/// <summary>
		/// A plain label with no placeholders. Text shown beside a number must be composed by the
		/// caller, since nothing here includes a count.
		/// </summary>
		internal static string Hours
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
					case "ar": return "ساعات";
					case "da": return "Timer";
					case "de": return "Stunden";
					case "dv": return "ގަޑިއިރު";
					case "el": return "Ώρες";
					case "es": return "Horas";
					case "et": return "Tunnid";
                    // Returns the translation exactly as written, with no case adjustment. Some
                    // entries here start in lowercase, so any capitalization the display needs
                    // must be applied by the caller.
                    case "fi": return "tuntia";
					case "fr": return "Heures";
					case "hu": return "Órák";
					case "id": return "jam";
					case "is": return "Tímar";
                    case "kk": return "Сағат";
					case "lt": return "Valandos";
					case "nl": return "Uren";
					case "no": return "Timer";
					case "pt": return "Horas";
                    case "ru": return "Часов";
					case "sr": return "Sati";					
					case "ta": return "மணி";
					case "tr": return "Saat";
					case "vi": return "Giờ";
                    default: return "Hours";
                }
            }
        }
		
		/// <summary>
		/// This has the widest language coverage among the import labels. Some entries end with
		/// three periods and others with none.
		/// </summary>
		internal static string Import
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
					case "ar": return "تحميل";
                    case "az": return "İmport";
					case "bg": return "Импортиране на...";
					case "bn": return "আমদানি";
					case "bs": return "Uvoz ...";
					case "da": return "Import...";
					case "de": return "Importieren";
					case "dv": return "އިންޕޯރޓް...";
					case "el": return "Εισαγωγή ...";
					case "es": return "Importar ...";
                    case "et": return "Importimine";
					case "fa": return "وارد سیستم نمودن";
					case "fi": return "Tuo ...";
					case "fr": return "Importer";
					case "fy": return "Ymportearje ...";
					case "gl": return "Importar";
					case "hr": return "Uvoz";
					case "hu": return "Import";
					case "id": return "Import data";
					case "is": return "Færa inn....";
					case "it": return "Importa ...";
					case "ka": return "იმპორტირება";
					case "kk": return "Импорт";
					case "lt": return "Importuoti ...";
					case "mk": return "Импортирај ...";
					case "mn": return "Импорт";
					case "ms": return "Import";
					case "ne": return "तान्नुहोस...";
					case "nl": return "Importeren ...";
					case "no": return "Importer ...";
					case "pl": return "Importuj ...";
					case "pt": return "Importar ...";
					case "ro": return "Importați ...";
					case "ru": return "Импорт";
					case "sl": return "Uvozi ...";
					case "sr": return "Uvezi fajl...";
					case "sv": return "Importera ...";
					case "ta": return "இறக்குமதி செய் ...";
					case "th": return "นำเข้า";
					case "tr": return "İçe aktar";
					case "uk": return "Імпорт ...";
					case "ur": return "درآمد کریں";
                    case "vi": return "Nhập...";
                    case "zh-CN": return "导入";
					// The default ends in a single ellipsis character, not three periods. Code
					// that compares, trims or measures this label must allow for both forms.
					default: return "Import …";
                }
            }
        }
		
        /// <summary>
        /// Each case returns directly, so the unusually deep indentation of the labels has no
        /// effect on behaviour.
        /// </summary>
        internal static string ImportBackup {
            get {
				switch(LanguageInfo.Current.Name)
                {
									case "ar": return "استيراد نسخة احتياطية";
									// The Danish text is the same string that Import returns for
									// "da". Code that tells the two labels apart by their text
									// cannot distinguish them in that language.
									case "da": return "Import...";
									case "de": return "Sicherung importieren";
									case "dv": return "ބެކަޕް އަކުން އިންޕޯޓްކުރޭ";
									case "el": return "Εισαγωγή Αντιγράφου Ασφαλείας";
									case "es": return "Importar Copia de Respaldo";
									case "et": return "Impordi tagavarakoopia";
									case "fi": return "Lue varmuuskopio";
									case "fr": return "Importer une sauvegarde";
									case "hu": return "Mentés visszaállítás";
									case "id": return "Import Data Cadangan";
									case "is": return "Innsetja afrit";
									case "it": return "Importa Backup";
									case "lt": return "Importuoti Kopiją";
									case "nl": return "Importeer Backup";
									case "no": return "Importer Sikkerhetskopi";
									case "pt": return "Importar Cópia de Segurança";
									case "ru": return "Импорт резервной копии";
									case "ta": return "இறக்குமதி காப்பு";
									case "vi": return "Nhập sao lưu";
									default: return "Import Backup";
				}
			}
		}

		/// <summary>
		/// Covers a different language set from ImportBackup. For example, "bg", "hr" and "th" are
		/// translated here but get English there.
		/// </summary>
		internal static string ImportBankStatement {
            get {
				switch(LanguageInfo.Current.Name)
                {
                	case "ar": return "احضار كشف حساب بنكي";
					case "bg": return "Импортирай банково извлечение";
					case "bs": return "Uvezi izvod iz banke";
					case "da": return "Importer konto udtog";
					case "de": return "Bankauszug importieren";
					case "dv": return "އިންޕޯރޓް ބެންކުު ސްޓޭޓްމަންޓް";
					case "el": return "Εισαγωγή Κίνησης Τράπεζας";
					case "es": return "Importar Extractos de Cuenta";
                    case "et": return "Importi pangakonto väljavõte";
					case "fa": return "وارد نمودن پرینت بانکی";
					case "fi": return "Lue tiliote";
					case "fr": return "Importer un relevé bancaire";
					case "hr": return "Uvezi bankovni izvod";
					case "hu": return "Bankszámla kivonat import";
					case "id": return "Impor Rekening Bank";
					case "is": return "Áríðandi banka upplýsingar";
					// The Italian entry returns the same text as Import does for "it". Both labels
					// read alike in that language.
					case "it": return "Importa ...";
					case "mk": return "Внеси банкарски извод";
					case "ms": return "Import penyata bank";
					case "ne": return "बैंकेा विवरण तन्नुहेास्";
					case "nl": return "Importeer bank overzicht";
					case "no": return "Importer kontoutskrift";
					case "pl": return "Importuj wyciąg bankowy";
					case "pt": return "Importar extrato bancário";
					case "ru": return "Импорт банковсой выписки";
					case "sl": return "Uvozi bančni izpisek";
					case "sr": return "Uvoz bankarskih izvoda";
					case "ta": return "வங்கி இறக்குமதி அறிக்கை";
					case "th": return "นำเข้ารายการเดินบัญชีธนาคาร";
					case "uk": return "Імпорт банківської виписки";
                    case "vi": return "Nhập sao kê ngân hàng";
                    default: return "Import bank statement";
                }
            }
        }

        /// <summary>
        /// This is a full sentence meant as a message, not a short label. The English default has
        /// no apostrophe and no placeholders.
        /// </summary>
        internal static string ImportedFileInvalid {
            get {
                switch(LanguageInfo.Current.Name)
                {
        					case "ar": return "الملف الذي تحاول تحميله غير صحيح";
        					case "da": return "Den fil du forsøger at importere er ikke valid";
        					case "de": return "Die Datei ist ungültig";
        					case "dv": return "ތިޔަ އިމްޕޯޓް ކުރުމަށް މަސައްކަތްކުރާ ފައިލް ވެލިޑް އެއް ނޫން";
        					case "el": return "Το αρχείο που προσπαθείτε να εισάγετε δεν είναι συμβατό";
        					case "es": return "El archivo que trata de importar es inválido";
        					case "et": return "See fail, mida imporditakse, on vigane!";
        					case "fi": return "Tiedossa, jota yrität tuoda, on virhe";
        					// The French apostrophes are written as the HTML reference &#39;. Like
        					// the default in HiddenRowsCount, this text displays correctly only
        					// when inserted into markup without being encoded again. Encoding it
        					// again makes the reference appear literally.
        					case "fr": return "Le fichier que vous essayez d&#39;importer n&#39;est pas valide";
        					case "hu": return "Az importált fájl nem kompatibilis";
        					case "id": return "File yang Anda coba import salah";
        					case "is": return "Skjalið sem þú reynir að færa inn er ógilt.";
        					case "lt": return "Byla, kurią norite importuoti, yra bloga";
        					case "mk": return "Фајлот што се обидовте да го вметнете е невалиден";
        					case "nl": return "Het bestand dat u probeert te importeren is ongeldig.";
        					case "no": return "Filen du prøver å importere er ugyldig";
        					case "pl": return "Plik który próbujesz zaimportowac jest nieprawidłowy";
        					case "pt": return "O arquivo que você está tentando importar é inválido";
        					case "sr": return "Dokument koji pokušavate da uvezete je nevažeći";
        					case "ta": return "நீங்கள் தரவிறக்கம் செய்ய முயலும் கோப்பு செல்லுபடியாகாதது.";
        					case "vi": return "Tập tin mà bạn đang cố nhập vào là không hợp lệ";
        					default: return "The file you are trying to import is invalid";
                }
            }
        }
		
		/// <summary>
		/// Pairs with InBuiltTaxCodesCannotBeEdited below, and both cover the same language set.
		/// Adding a language to one without the other leaves that language half translated.
		/// </summary>
		internal static string InBuiltTaxCode
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
					case "da": return "Standard moms kode";
					case "de": return "Integriertes Steuerkennzeichen";
					case "dv": return "އިން-ބިލްޓް ޓެކްސް ކޯޑު";
					case "el": return "Ενσωματωμένος Κωδικός Φόρου";
					case "es": return "Código de Impuesto Predeterminado";
					case "et": return "Sisseehitatud maksukood";
                    case "fi": return "Oletus Alv -koodi";
                    case "fr": return "Code TVA par défaut";
					case "hu": return "Beépített adó azonosító";
					case "id": return "Standard Kode Pajak";
					case "is": return "VSK innifalinn";
					case "nl": return "Ingebouwde BTW Tarieven";
					case "no": return "Innebygd skatteklasse";
					case "pl": return "Wbudowany kod podatkowy";
					case "pt": return "Código Fiscal Inato";
					case "ru": return "Встроенные коды налогов";
					case "ta": return "உள்ளீர்ந்த வரிக் குறியீடு";
					case "vi": return "Mã số thuế tích hợp";
                    default: return "In-built Tax Code";
                }
            }
        }
		
		/// <summary>
		/// The message is returned as plain text. Any check that blocks editing of in-built tax
		/// codes is not part of this property.
		/// </summary>
		internal static string InBuiltTaxCodesCannotBeEdited
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
					case "da": return "Standard moms koder kan ikke ændres";
					case "de": return "Vorgegebene Steuerkennzeichen können nicht bearbeitet werden";
					case "dv": return "އިން-ބިލްޓް ޓެކްސް ކޯޑު ޑިލީޓެއް ނުކުރެވޭނެ";
					case "el": return "Δεν μπορείτε να επεξεργαστείτε τους ενσωματωμένους κωδικούς φόρου";
					case "es": return "Los códigos de impuestos predeterminados no pueden ser editados";
					case "et": return "Sisseehitatud maksukoodi ei saa muuta";
                    case "fi": return "Oletus Alv -koodia ei voi muuttaa";
                    case "fr": return "Le Code de TVA par défaut ne peut être changé";
					case "hu": return "A beépített adó azonosító nem változtathatóak meg";
					case "id": return "Standard Kode Pajak tidak bisa dirubah";
					case "is": return "Inniföldum virðisaukaskatti, er ekki hægt að breyta";
					case "nl": return "Ingebouwde BTW Tarieven kunnen niet worden aangepast";
					case "no": return "Innebygd skatteklasse kan ikke bli redigert";
					case "pl": return "Wbudowane kody podatkowe nie mogą być edytowane";
					case "pt": return "Os códigos fiscais inatos não podem ser editados";
					case "ru": return "Встроенные коды налогов нельзя редактировать";
					case "ta": return "உள்ளீர்ந்த வரிக் குறியீடுகளை திருத்த முடியாது";
					case "vi": return "Các mã số thuế được tích hợp không thể sửa đổi";
                    default: return "In-built tax codes cannot be edited";
                }
            }
        }
		
		/// <summary>
		/// A one-slot format template where {0} is filled with a tax or item name. For example,
		/// string.Format(Includes_XXX, "VAT") gives "Includes VAT" under the default. Some
		/// translations put the name first ("fr", "tr"), so callers should only substitute into the
		/// slot.
		/// </summary>
		internal static string Includes_XXX
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
					case "ar": return "يتضمن {0}\u200E";
                    case "az": return "{0} daxil";
					case "bg": return "Включва {0}";
					case "bn": return "{0} অন্তর্ভুক্ত";
					case "bs": return "Uključuje {0}";
					case "da": return "Iberegnet {0}";
					case "de": return "Enthält {0}";
					case "dv": return "އިންކްލޫޑްސް {0}";
					case "el": return "Συμπεριλαμβάνει {0}";
                    case "es": return "Incluye {0}";
                    case "et": return "Sisaldab {0}";
					case "fa": return "شامل {0}";
					case "fi": return "Sisältää {0}";
                    // The placeholder comes before the word here, so the result starts with the
                    // inserted value rather than a translated word.
                    case "fr": return "{0} incluses";
					case "fy": return "Befet {0}";
					case "gl": return "Inclúe {0}";
					case "hr": return "{0} uključen";
					case "hu": return "{0} áfával";
					case "id": return "Termasuk {0}";
					case "is": return "Þar af {0}";
					case "it": return "Include {0}";
					case "lt": return "Įskaičiuota {0}";
					case "mk": return "Вклучува {0}";
					case "mn": return "{0} орсон";
					case "ms": return "Termasuk {0}";
					case "nl": return "Inclusief {0}";
					case "no": return "Inklusive {0}";
					case "pl": return "Zawiera {0}";
					case "pt": return "Inclui {0}";
					case "ro": return "Include {0}";
					case "ru": return "Включая {0}";
					case "sk": return "Zahŕňa {0}";
					case "sl": return "Vključuje {0}";
					case "sr": return "Uključujući {0}";
					case "sv": return "Inkluderar {0}";
					case "ta": return "உள்ளடங்கிய {0}";
					case "tr": return "{0} içerir";
					case "uk": return "У т. ч. {0}";
					case "vi": return "Bao gồm {0}";
                    default: return "Includes {0}";
                }
            }
        }
		
		/// <summary>
		/// This property has the longest language list in the file and includes languages found
		/// nowhere else here, such as "af", "ja" and "ko". Under those languages this label is
		/// translated while most others in the file stay in English.
		/// </summary>
		internal static string Income
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
					case "af": return "Inkomste";
					case "ar": return "الدخل";
					case "az": return "Mədaxil";
					case "bg": return "Доход";
					case "bn": return "আয়";
					case "bo": return "ཡོང་འབབ།";
					case "bs": return "Prihod";
                    case "cs": return "Příjem";
					case "da": return "Indtægter";
					case "de": return "Einkommen";
					case "dv": return "އާމްދަނީ";
					case "el": return "Εισόδημα";
					case "es": return "Ingresos";
					case "et": return "Tulud";
                    case "fa": return "درآمد";
					case "fi": return "Tulo";
					case "fr": return "Revenu";
					case "fy": return "Ynkommen";
					case "gl": return "Ingresos";
					case "gu": return "આવક";
					case "he": return "הכנסה";
					case "hi": return "आय";
					case "hr": return "Prihod";
					case "hu": return "Jövedelem";
					case "hy": return "Եկամուտ";
					case "id": return "Pendapatan";
					case "is": return "Tekjur";
					case "it": return "Reddito";
					case "ja": return "利益";
					case "ka": return "შემოსავალი";
					case "kk": return "Табыс";
					case "kn": return "ಆದಾಯ";
					case "ko": return "수입";
					case "ku": return "داهات";
					case "lt": return "Pajamos";
					case "lv": return "Ienākumu";
					case "mk": return "Приход";
					case "ml": return "വരുമാനം";
					case "mn": return "Орлого";
					case "ms": return "Pendapatan";
					case "mt": return "Dħul";
					case "ne": return "आम्दानी";
					case "nl": return "Inkomsten";
					case "no": return "Inntekt";
					case "pl": return "Dochód";
					case "pt": return "Receita";
					case "ro": return "Venituri";
					case "ru": return "Доход";
					case "sk": return "Príjem";
					case "sl": return "Prihodki";
					case "sq": return "Të ardhura";
					case "sr": return "Prihod";
					case "sv": return "Inkomster";
					case "sw": return "Mapato ya";
					case "ta": return "வருமானம்";
					case "te": return "రాబడి";
					case "th": return "รายได้";
					case "tr": return "Gelir";
					case "uk": return "Дохід";
					case "ur": return "آمدن";
					case "vi": return "Thu nhập";
					// Both Chinese variants return identical text. They are still separate cases
					// because matching is exact on the full name, and a bare "zh" gets English.
					case "zh-CN": return "收入";
					case "zh-TW": return "收入";
					default: return "Income";
                }
            }
        }
		
		/// <summary>
		/// Covers a smaller set than Income. Under "fr" this returns English while Income returns
		/// "Revenu".
		/// </summary>
		internal static string Inflows
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
					case "da": return "Indtægter";
					case "de": return "Zuflüsse";
					case "dv": return "އިންފްލޯސް";
					case "el": return "Εισροές";
					case "es": return "Entradas";
					case "et": return "Sissetulekud";
                    case "fi": return "Tuleva raha";
                    case "id": return "Pemasukan";
					case "is": return "Innstreymi";
					case "lt": return "Įplaukos";
					case "nl": return "instromen";
					case "no": return "Inngående";
					case "sr": return "Priliv";
					case "ta": return "உள்வரவுகள்";
                    case "tr": return "Girişler";
					case "vi": return "Dòng vốn";
					default: return "Inflows";
                }
            }
        }
		
        /// <summary>
        /// Case labels and returns are written without a space after the colon, and the indentation
        /// is mixed. This has no effect on matching.
        /// </summary>
        internal static string Interest_received {
            get {
                switch(LanguageInfo.Current.Name)
                {
                   case "ar":return "الفوائد المقبوضة";
		   case "az":return "Alınmış faizlər";
		   case "bg":return "Получени лихви";
                   case "bn":return "সুদ প্রাপ্তি";
                   case "bs":return "Primljene kamate";
                   case "da":return "Modtaget renteindtægter";
                   case "de":return "Zinsen erhalten";
                   case "dv":return "އިންޓްރެސްޓް ރިސީވްޑް";
                   case "el":return "Έσοδα απο επιτόκια";
                   case "es":return "Intereses recibidos";
                   case "et":return "Laekunud intress";
                   case "fa":return "سود دریافت شده";
                   case "fi":return "Korkotulot";
                   case "fr":return "Intérêts reçus";
                   case "fy":return "Rinte ûntfange";
                   case "gl":return "Intereses recibidos";
                   case "hr":return "Odobrene kamate";
                   case "hu":return "Kapott kamat";
                   case "id":return "Pendapatan Bunga";
                   case "is":return "Vaxtatekjur";
                   case "it":return "Interessi attivi";
                   case "ka":return "მიღებული პროცენტი";
                   case "mk":return "Камати";
                   case "ms":return "Faedah diterima";
                   case "nl":return "Ontvangen rente";
                   case "no":return "Renter opptjent";
                   case "pl":return "Odsetki otrzymane";
                   case "pt":return "Juros recebidos";
                   case "ro":return "Interese primite";
                   case "ru":return "Получен доход";
                   case "sl":return "Prejete obresti";
                   case "sr":return "Primljene kamate";
                   case "sv":return "Mottagen ränta";
                   case "ta":return "பெறப்பட்ட வட்டி";
                   case "th":return "ดอกเบี้ยรับ";
                   case "tr":return "Alınan Faiz";
                   case "uk":return "Проценти банку отримані";
                   case "vi":return "Lợi nhuận";
		   // The fallback here also applies to languages that appear in other properties but not
		   // in this one. Examples are "cs", "hi" and "zh-CN", which all get "Interest received".
		   default: return "Interest received";
		}
            }
        }
		
    }
}
