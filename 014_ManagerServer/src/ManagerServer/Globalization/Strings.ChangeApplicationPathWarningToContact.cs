namespace ManagerServer.Globalization {
    
    
    /// <summary>
    ///  Strings collection
    /// </summary>
    internal static partial class Strings {
        
        /// <summary>
        ///  Changing your local storage path will not move your existing data
        /// </summary>
        internal static string ChangeApplicationPathWarning {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"تغيير مكان التخزين لن يؤثر على البيانات الحالية";
                    case "da": return @"Bemærk at de eksisterende data ikke flyttes, når du ændrer sted for backup";
                    case "de": return @"Die Änderung des lokalen Speicher-Pfades wird nicht deine existierenden Daten verschieben";
                    case "dv": return @"ލޯކަލް ސްޓޯރޭޖް ޕާތު ބަދަލުކުރިނަމަވެސް މިހާރު ހުރި ޑޭޓާ މޫވްއެއް ނުވާނެއެވެ.";
                    case "el": return @"Η αλλαγή στην τοπική διαδρομή αποθήκευσης δεν θα μετακινήσει τα υπάρχοντα δεδομένα σας";
                    case "es": return @"Cambiar la ruta de almacenamiento local no alterará los datos existentes";
                    case "et": return @"Lokaalse andmebaasi raja muutmisel ei muudeta olemasolevate andmete asukohta";
                    case "fi": return @"Hakemistopolun muuttaminen ei siirrä tietokantaa.";
                    case "fr": return @"Changer le chemin du stockage local ne déplacera pas vos données existantes";
                    case "hu": return @"A lokális elérési út változtatása nem transzferálja a létező adatokat";
                    case "id": return @"Mengubah lokasi penyimpanan lokal Anda tidak akan memindahkan data yang sudah ada";
                    case "is": return @"Þótt þú breytir skráarslóð, breytir það ekki eldri gögnum";
                    case "lt": return @"Kelio iki bylos pakeitimas Jūsų diske neperkelia pačių duomenų";
                    case "mk": return @"Промената на локалната дестинација за зачувување нема да ги премести постоечките податоци";
                    case "nl": return @"Het aanpassen van het lokale opslag pad zal de bestaande gegevens niet verplaatsen";
                    case "no": return @"Å bytte din lokale lagringsplass vil ikke flytte dine eksisterende data.";
                    case "pl": return @"Zmiana miejsca przechowywania nie przeniesie obecnych danych";
                    case "pt": return @"Mudando seu caminho de armazenamento local não irá mover os dados existentes";
                    case "sr": return @"Promena putanje vašeg lokalnog skladišta neće preneti vaše postojeće podatke";
                    case "ta": return @"உங்கள் சேமிப்பு பாதையை மாற்றும் பொழுது, தற்போதுள்ள தரவுகள் நகர்த்தப்பட மாட்டாது";
                    case "vi": return @"Thay đổi đường dẫn lưu trữ cục bộ của bạn sẽ không di chuyển dữ liệu hiện có của bạn";
                    default: return @"Changing your local storage path will not move your existing data";
                }
            }
        }
        
        /// <summary>
        ///  Chart of Accounts
        /// </summary>
        internal static string Chart_of_accounts {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"جدول الحسابات";
                    case "az": return @"Hesabların planı";
                    case "bg": return @"Сметкоплан";
                    case "bn": return @"হিসাব বিবরণীর তালিকা";
                    case "bs": return @"Kontni plan";
                    case "da": return @"Kontoplan";
                    case "de": return @"Kontenplan";
                    case "dv": return @"ޗާޓް އޮފް އެކައުންޓްސް";
                    case "el": return @"Λογιστικό σχέδιο";
                    case "es": return @"Plan de Cuentas";
                    case "et": return @"Kontoplaan";
                    case "fa": return @"ساختار حسابها";
                    case "fi": return @"Tilikartta";
                    case "fr": return @"Liste des comptes";
                    case "fy": return @"Rekkeningskema";
                    case "gl": return @"Plan de contas";
                    case "hr": return @"Kontni plan";
                    case "hu": return @"Számlatükör";
                    case "id": return @"Daftar Akun";
                    case "is": return @"Kort yfir reikninga";
                    case "it": return @"Piano dei conti";
                    case "lt": return @"Sąskaitų sąrašas";
                    case "mk": return @"Сметковен план";
                    case "mn": return @"Дансны жигсаалт";
                    case "ms": return @"Carta Akaun";
                    case "nl": return @"Rekeningschema";
                    case "no": return @"Kontoplan";
                    case "pl": return @"Plan kont";
                    case "pt": return @"Gráfico das Contas";
                    case "ro": return @"Planul de conturi";
                    case "ru": return @"План счетов";
                    case "sk": return @"Účtovná osnova";
                    case "sl": return @"Kontni načrt";
                    case "sr": return @"Kontni okvir";
                    case "sv": return @"Kontoplan";
                    case "ta": return @"கணக்கு பட்டியல்";
                    case "th": return @"แผนภูมิบัญชีผู้ใช้";
                    case "tr": return @"Hesap Tablosu";
                    case "uk": return @"План рахунків";
                    case "ur": return @"کھاتوں کی نقشہ بندی";
                    case "vi": return @"Sơ đồ tài khoản";
                    case "zh-CN": return @"会计科目表";
                    default: return @"Chart of Accounts";
                }
            }
        }
        
        /// <summary>
        ///  Classified Balance Sheet
        /// </summary>
        internal static string ClassifiedBalanceSheet {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return @"Klassificeret balance";
                    case "de": return @"Geordnete Bilanz";
                    case "dv": return @"ކްލަސިފައިޑް ބެލެންސް ޝީޓް";
                    case "el": return @"Ταξινομημένος ισολογισμός";
                    case "es": return @"Balance General Reservado";
                    case "et": return @"Klassifitseeritud bilanss";
                    case "fi": return @"Vahvistettu tase";
                    case "id": return @"Neraca Lajur";
                    case "is": return @"Flokkaður efnahagsreikningur";
                    case "nl": return @"Geclassificeerde balans";
                    case "ta": return @"வகைப்படுத்தப்பட்ட இருப்புநிலைக் குறிப்பு";
                    case "vi": return @"Phân loại bảng cân đối kế toán";
                    default: return @"Classified Balance Sheet";
                }
            }
        }
        
        /// <summary>
        ///  Clone
        /// </summary>
        internal static string Clone {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"إستنساخ";
                    case "da": return @"Klon";
                    case "de": return @"Klonen";
                    case "dv": return @"ކްލޯން/ކޮޕީ";
                    case "el": return @"Κλώνος";
                    case "es": return @"Clonar";
                    case "et": return @"Klooni";
                    case "fi": return @"Kopio";
                    case "fr": return @"Dupliquer";
                    case "hu": return @"Másol";
                    case "id": return @"Duplikasi";
                    case "is": return @"Afrita";
                    case "it": return @"Clona";
                    case "lt": return @"Kopijuoti";
                    case "mk": return @"Клонирај";
                    case "nl": return @"Kloon";
                    case "no": return @"Klone";
                    case "pl": return @"Duplikuj";
                    case "pt": return @"Duplicar";
                    case "ru": return @"Дублировать";
                    case "sl": return @"Podvoji";
                    case "sr": return @"Klonirajte";
                    case "ta": return @"நகலி";
                    case "vi": return @"Bản sao";
                    default: return @"Clone";
                }
            }
        }
        
        /// <summary>
        ///  Closing
        /// </summary>
        internal static string Closing {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"الرصيد الختامي";
                    case "da": return @"Resultat";
                    case "de": return @"Schlussbilanz";
                    case "dv": return @"ބަންދުކުރުން";
                    case "el": return @"Κλείσιμο";
                    case "es": return @"Cierre";
                    case "et": return @"Sulgemine";
                    case "fi": return @"Päättävä tase";
                    case "fr": return @"Balance de clôture";
                    case "hu": return @"Záró";
                    case "id": return @"Saldo Akhir";
                    case "is": return @"Lokun";
                    case "nl": return @"Eind";
                    case "pt": return @"Fechar";
                    case "ru": return @"Закрытие";
                    case "sr": return @"Zatvaranje";
                    case "ta": return @"முடிவு";
                    case "tr": return @"Kapanış";
                    case "vi": return @"Đầu kỳ";
                    default: return @"Closing";
                }
            }
        }
        
        /// <summary>
        ///  Closing balance
        /// </summary>
        internal static string Closing_balance {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"الرصيد الختامي";
                    case "az": return @"Son balans";
                    case "bg": return @"Затваряне на баланс";
                    case "bn": return @"জের সমাপ্ত";
                    case "bs": return @"Završno stanje";
                    case "da": return @"Resultat";
                    case "de": return @"Schlussbilanz";
                    case "dv": return @"ކްލޯސިންގ ބެލެންސް";
                    case "el": return @"Ισολογισμός κλεισίματος";
                    case "es": return @"Balance de cierre";
                    case "et": return @"Lõppsaldo";
                    case "fa": return @"بستن حساب";
                    case "fi": return @"Päättävä tase";
                    case "fr": return @"Solde de fermeture";
                    case "fy": return @"Einsaldo";
                    case "gl": return @"Balance de cerre";
                    case "hr": return @"Zatvaranje bilance";
                    case "hu": return @"Zárómérleg";
                    case "id": return @"Saldo Akhir";
                    case "is": return @"Loka staða";
                    case "it": return @"Saldo Finale";
                    case "lt": return @"Galutinis balansas";
                    case "mk": return @"Краен Износ";
                    case "mn": return @"Эцсийн үлдэгдэл";
                    case "ms": return @"Baki penutup";
                    case "nl": return @"Eindsaldo";
                    case "no": return @"Balanse ved endt periode";
                    case "pl": return @"Saldo na zamknięciu";
                    case "pt": return @"Saldo Final";
                    case "ro": return @"Sold la închidere";
                    case "ru": return @"Баланс закрытия";
                    case "sk": return @"Konečný zostatok";
                    case "sl": return @"Zaključni saldo";
                    case "sr": return @"Zaključni saldo";
                    case "sv": return @"Utgående saldo";
                    case "ta": return @"முடிவு இருப்பு";
                    case "th": return @"ยอดยกไป";
                    case "tr": return @"Kapanış Bakiyesi";
                    case "uk": return @"Кінцеве сальдо";
                    case "ur": return @"اختتامی میزان";
                    case "vi": return @"Số dư cuối kỳ";
                    case "zh-CN": return @"期终余额";
                    default: return @"Closing balance";
                }
            }
        }
        
        /// <summary>
        ///  Closing balance after import
        /// </summary>
        internal static string ClosingBalanceAfterImport {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"الرصيد الختامي بعد التحميل";
                    case "da": return @"Ultimo balance efter import";
                    case "de": return @"Schlussbilanz nach Import";
                    case "dv": return @"އިމްޕޯޓް ކުރުމުގެ ފަހުން ކްލޯސިންގ ބެލެންސް";
                    case "el": return @"Υπόλοιπο κλεισίματος μετά την εισαγωγή";
                    case "es": return @"Saldo final luego de importar";
                    case "et": return @"Lõppsaldo peale importi";
                    case "fi": return @"Päättävä tase tuonnin jälkeen";
                    case "fr": return @"Soldes de clôture après importation";
                    case "hu": return @"Importálás utáni záróegyenleg";
                    case "id": return @"Saldo akhir sesudah import";
                    case "is": return @"Loka efnahagsreikningi eftir innfærslu";
                    case "mk": return @"Крајна состојба по внес";
                    case "nl": return @"Eindsaldo na de import";
                    case "no": return @"Utgående balanse etter import";
                    case "pl": return @"Saldo zamknięcia po imporcie";
                    case "pt": return @"Saldo final depois de importar";
                    case "sr": return @"Zaključni saldo posle uvoza";
                    case "ta": return @"இறக்குமதிக்கு பின் இறுதி இருப்பு";
                    case "vi": return @"Số dư cuối kỳ sau khi nhập";
                    default: return @"Closing balance after import";
                }
            }
        }
        
        /// <summary>
        ///  What was the closing balance of {0} as at {1} as per bank statement?
        /// </summary>
        internal static string ClosingBalanceAsPerBankStatement {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"ما هو الرصيد الختامي من {0} وحتى {1} طبقاً لقوائم البنك المالية؟";
                    case "da": return @"Hvad var slutsaldoen af {0} og af {1} for hver bank opgørelse?";
                    case "de": return @"Was war die Abschlussbilanz von {0} am {1} nach dem Kontoauszug?";
                    case "dv": return "ބޭންކް ސްޓޭޓްމަންޓް ގައިވާ ގޮތުން \u200E{1}\u200E ގައި \u200E{0}\u200E ކްލޯސިންގ ބެލެންސް އަކީ؟";
                    case "el": return @"Ποιο είναι το υπόλοιπο κλεισίματος του {0} στις {1} σύμφωνα με ενημέρωση της τράπεζας;";
                    case "es": return @"¿Cuál fue el saldo final de {0} así como en {1} según el estado de cuenta bancaria?";
                    case "fi": return @"Mikä on tiliotteen {1} loppusaldo tilillä {0}?";
                    case "fr": return @"Quelle est la solde de clôture de {0} le {1} d’après le relevé bancaire?";
                    case "id": return @"Apakah saldo akhir dari {0} pada {1} sesuai rekening koran?";
                    case "is": return @"Hver var lokastaðan af {0} jafngilti hún {1} til samræmis við yfirlýsingu banka?";
                    case "mk": return @"Која беше крајната состојба на {0} со дата {1} според банковиот извод?";
                    case "nl": return @"Wat is het eind bedrag van {0} op {1} volgens de bank afschrift?";
                    case "pl": return @"Jakie było saldo {0} na dzień {1} wg wyciągów bankowych.";
                    case "pt": return @"Qual foi o saldo final de {0} como em {1} conforme o extrato bancário?";
                    case "ta": return @"{0} வங்கி கணக்கில், {1} தேதி இறுதி இருப்பு எவ்வளவு ?";
                    case "vi": return @"Số dư cuối kỳ của tài khoản {0} vào ngày {1} tại mỗi sao kê ngân hàng là gì ?";
                    default: return @"What was the closing balance of {0} as at {1} as per bank statement?";
                }
            }
        }
        
        /// <summary>
        ///  Closing balances as per your bank statement are required so Manager can determine on which specific days your transactions recorded in Manager don&#39;t match with your bank statement. After Manager collects enough closing balances, it can tell you which specific days don&#39;t reconcile with your bank statement.
        /// </summary>
        internal static string ClosingBalanceAsPerBankStatementDescription {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"الأرصدة الختامية طبقاً لقوائم البنك المالية مطلوبة حتى يتمكن برنامج Manager من تحديد أيام الحركات غير المطابقة بين سجلات البرنامج وقوائم البنك. يمكن تحديد الأيام غير المطابقة للتسوية بعد أن يقوم برنامج Manager من جمع الأرصدة الختامية الكافية.";
                    case "da": return @"Ultimosaldi fra dit kontoudtog er påkrævet, således at Manager kan bestemme hvilke dage dine transaktioner, der registreres i Manager, IKKE passer med dit kontoudtog. Efter Manager indsamler nok slutsaldi, kan systemet fortælle dig, hvilke dage der ikke stemmer med dit kontoudtog.";
                    case "de": return @"Schlusssalden wie in deinem Kontoauszug sind erforderlich, damit Manager bestimmen kann, auf welche bestimmten Tage deine in Manager aufgezeichnenten Transaktionennicht mit denen auf dem Kontoauszug übereinstimmen. Nachdem Manager genug Endsalden gesammelt hat, kann es dir mitteilen, welche bestimmten Tagen nicht mit deinem Kontoauszug in Einklang sind.";
                    case "el": return @"Το κλείσιμο των υπολοίπων σύμφωνα με την ενημέρωση της τράπεζας απαιτούνται έτσι ώστε ο Manager να καθορίσει ποιες συγκεκριμένες ημέρες οι συναλλαγές που καταγράφονται στον Manager δεν ταιριάζουν με την ενημέρωση της τράπεζας. Όταν ο Manager συλλέξει αρκετά τελικά υπόλοιπα, μπορεί να σας πει ποιες συγκεκριμένες ημέρες δεν συμφωνούν με τη ενημέρωση της τράπεζας.";
                    case "es": return @"Los saldos finales, tal y como se reflejan en su estado de cuenta bancario son requeridos de modo que Manager pueda determinar en cuáles días específicos sus transacciones registradas no coinciden con su estado de cuenta. Luego de recolectar suficientes saldos, Manager podrá decirle cuáles días específicos no concilian con su estado de cuenta.";
                    case "fi": return @"Pankin tiliotteen loppusaldoa tarvitaan, jotta Manager voi selvittää minä päivinä tapahtumat eivät täsmää pankin tiliotteisiin.";
                    case "id": return @"Saldo akhir sesuai rekening koran Anda diminta agar kami dapat menentukan transaksi hari-hari tertentu yang dicatat dalam data tidak cocok dengan rekening koran Anda. Setelah kami mengetahui saldo akhir Anda, kami dapat memberitahu hari-hari tertentu yang tidak cocok dengan rekening koran Anda.";
                    case "is": return @"Lokastöðu frá bankayfirliti þarf svo Manager geti ákvarðað á hvaða tiltekna degi/tíma greiðsla skráðist. - Núverandi staða passar ekki við gögn okkar";
                    case "mk": return @"Крајната состојба од банковите изводи е потребна за да се утврди за кои денови вашите трансакции од Menager  не одговараат со банковите изводи.";
                    case "nl": return @"Manager heeft een aantal eind saldo&#39;s zoals aangegeven op je bank afschriften nodig om te kunnen bepalen op welke dag de in Manager ingevoerde bank transacties niet overeen komen met die op je afschriften. Zodra Manager genoeg eind saldo&#39;s heeft, kan het aangeven op welke datum de ingevoerde transacties niet met de afschriften overeen komen.";
                    case "no": return @"Utgående balanse pr kontoutskriften er nødvendig, slik at Manager kan se hvilke spesifikke dager dine transaksjoner i Behandling ikke samsvarer med kontoutskriften. Etter at Manager samler nok utgående balanse, kan den fortelle deg hvilke spesifikke dager samsvarer med med kontoutskriftene dine.";
                    case "pt": return @"Saldos finais pelo seu extrato bancário são necessários para Manager poder determinar em que dias específicos as suas transações registradas no Gerenciador não combinam com o seu extrato bancário. Depois do Manager coletar os saldos finais suficientes, pode dizer-lhe em que dias específicos não se reconciliam com o seu extrato bancário.";
                    case "sr": return @"Zaključni saldo po svakom bankovnom računu je neophodan da bi Manager mogao da odredi kojim danima se vaše transakcije zabeležene u Manageru ne slažu sa bankovnim izvodima. Kada Manager prikupi dovoljno zaključnih salda, onda vam može dati informaciju koji konkretni datumi nisu usaglašeni sa vašim bankovnim izvodima";
                    case "ta": return @"எந்த குறிப்பிட்ட நாட்களில், Manager ல் பதியப்பட்ட பரிவர்த்தனைகள் உங்கள் வங்கி கணக்குப் பரிவர்த்தனைகளுடன் நல்லிணக்கம் ஆகவில்லை என்பதை Manager கண்டறிய, உங்கள் வங்கி கணக்கின்படி, இறுதி இருப்புகள் தேவைப்படுகின்றன. தேவையான இறுதி இருப்புகளை Manager பெற்றவுடன், எந்த குறிப்பிட்ட நாட்கள் உங்கள் வங்கி கணக்குடன் நல்லிணக்கம் ஆகவில்லை என்பதை Manager தெரிவிக்கும்.";
                    case "vi": return @"Số dư cuối kỳ theo mỗi bản in sao kê được yêu cầu để phần mềm có thể xác định vào những ngày nào giao dịch của bạn được ghi lại trong phần mềm không trùng khớp với báo cáo in sao kê. Sau khi phần mềm thu thập đủ số dư cuối kỳ, phần mềm có thể cho bạn biết những ngày nào không tương thích với sao kê giao dịch ngân hàng của bạn.";
                    default: return @"Closing balances as per your bank statement are required so Manager can determine on which specific days your transactions recorded in Manager don&#39;t match with your bank statement. After Manager collects enough closing balances, it can tell you which specific days don&#39;t reconcile with your bank statement.";
                }
            }
        }
        
        /// <summary>
        ///  Closing balance before import
        /// </summary>
        internal static string ClosingBalanceBeforeImport {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"الرصيد الختامي قبل التحميل";
                    case "da": return @"Ultimo balance før import";
                    case "de": return @"Schlussbilanz vor Import";
                    case "dv": return @"އިމްޕޯޓް ކުރުމުގެ ކުރިން ކްލޯސިންގ ބެލެންސް";
                    case "el": return @"Υπόλοιπο κλεισίματος πριν την εισαγωγή";
                    case "es": return @"Saldo final antes de importar";
                    case "et": return @"Lõppsaldo enne importi";
                    case "fi": return @"Päättävä tase ennen tuontia";
                    case "fr": return @"Solde de clôture avant importation";
                    case "hu": return @"Importálás előtti záróegyenleg";
                    case "id": return @"Saldo akhir sebelum import";
                    case "is": return @"Loka efnahagsreikningi áður en innfærsla fer fram";
                    case "mk": return @"Крајна состојба пред внес";
                    case "nl": return @"Eindsaldo voor de import";
                    case "no": return @"Utgående balanse før import";
                    case "pl": return @"Saldo zamknięcia przed importem";
                    case "pt": return @"Saldo final antes de importar";
                    case "sr": return @"Zaključni saldo pre uvoza";
                    case "ta": return @"இறக்குமதிக்கு முன் இறுதி இருப்பு";
                    case "vi": return @"Số dư cuối kỳ trước khi nhập";
                    default: return @"Closing balance before import";
                }
            }
        }
        
        /// <summary>
        ///  Closing balances
        /// </summary>
        internal static string ClosingBalances {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"الرصيد الختامي";
                    case "bg": return @"Крайни салда";
                    case "da": return @"Ultimosaldoer";
                    case "de": return @"Abschlusssaldi";
                    case "dv": return @"ކްލޯސިންގ ބެލެންސް";
                    case "el": return @"Υπόλοιπα κλεισίματος";
                    case "es": return @"Saldos finales";
                    case "et": return @"Lõppsaldod";
                    case "fi": return @"Tiliotteen saldot";
                    case "fr": return @"Soldes de clôture";
                    case "hr": return @"salda konti";
                    case "hu": return @"Záróegyenlegek";
                    case "id": return @"Saldo akhir";
                    case "is": return @"Stöðu lokað";
                    case "mk": return @"Крајни состојби";
                    case "nl": return @"Eind saldos";
                    case "no": return @"Sluttbalanse";
                    case "pl": return @"Saldo zamknięcia";
                    case "pt": return @"Saldo Final";
                    case "ru": return @"Баланс закрытия";
                    case "sr": return @"Zaključni saldo";
                    case "ta": return @"இறுதி இருப்புகள்";
                    case "tr": return @"Kapanış bakiyeleri";
                    case "vi": return @"Số dư cuối kỳ";
                    default: return @"Closing balances";
                }
            }
        }
        
        /// <summary>
        ///  Code
        /// </summary>
        internal static string Code {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return @"Kode";
                    case "de": return @"Kennzeichen";
                    case "dv": return @"ކޯޑް";
                    case "el": return @"Κωδικός";
                    case "es": return @"Código";
                    case "et": return @"Kood";
                    case "fi": return @"Koodi";
                    case "fr": return @"Code";
                    case "hu": return @"Azonosító";
                    case "id": return @"Kode";
                    case "is": return @"Kóða nafn fyrirtækis, valkostur";
                    case "lt": return @"Kodas";
                    case "nl": return @"Referentie code";
                    case "no": return @"Kode";
                    case "pt": return @"Código";
                    case "sr": return @"Kod";
                    case "ta": return @"குறியீடு";
                    case "tr": return @"Kod";
                    case "vi": return @"Mã nguồn";
                    default: return @"Code";
                }
            }
        }
        
        /// <summary>
        ///  CoGS
        /// </summary>
        internal static string CoGS {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return @"Vareforbrug";
                    case "de": return @"Kosten der verkauften Waren";
                    case "dv": return @"ކޯސްޓް އޮފް ގުޑްސް ސޯލްޑް";
                    case "el": return @"Κόστος Πωληθέντων";
                    case "es": return @"CMV";
                    case "et": return @"Müüdud kauba omahind";
                    case "fi": return @"Ostot varastoon";
                    case "id": return @"Harga Pokok Penjualan";
                    case "is": return @"Kostnaður vegna sölu";
                    case "nl": return @"KvVG";
                    case "pt": return @"C.B.V.";
                    case "ru": return @"Стоимость продажи товаров";
                    case "sr": return @"Troškovi prodate robe (Cost of Goods Sold)";
                    case "ta": return @"விபொகொவி";
                    case "vi": return @"Giá vốn hàng bán";
                    default: return @"CoGS";
                }
            }
        }
        
        /// <summary>
        ///  Coming due
        /// </summary>
        internal static string Coming_due {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "af": return @"kom as gevolg van";
                    case "ar": return @"الواردات المستحقة";
                    case "az": return @"Daxilolma üçün son tarix";
                    case "bg": return @"Предстоящи плащания";
                    case "bn": return @"নিকটবর্তী বকেয়া সমূহ";
                    case "bs": return @"Još za naplatiti";
                    case "cs": return @"Splatnost";
                    case "da": return @"Beløb der forfalder";
                    case "de": return @"fällig werdend";
                    case "dv": return @"ކަމިންގ ޑިއު";
                    case "el": return @"Λήγουν σύντομα";
                    case "es": return @"Próxima deuda";
                    case "et": return @"Maksta";
                    case "fi": return @"Eräpäivä";
                    case "fr": return @"Venant à échéance";
                    case "fy": return @"Ferfaldatum";
                    case "gl": return @"Vincendas";
                    case "he": return @"בקרוב";
                    case "hi": return @"आनेवाली देय";
                    case "hr": return @"Dospijeće";
                    case "hu": return @"Esedékessé váló";
                    case "id": return @"Jatuh Tempo";
                    case "is": return @"Tilkomið vegna";
                    case "mk": return @"Доспева";
                    case "mn": return @"Удахгүй төлөгдөх";
                    case "ms": return @"Tarikh matang";
                    case "nl": return @"Komt te vervallen";
                    case "no": return @"Neste forfall";
                    case "pl": return @"Nadchodzące należności";
                    case "pt": return @"A vencer-se";
                    case "ru": return @"Планируемая дата поступления";
                    case "sl": return @"Bo zapadlo";
                    case "sr": return @"Dospeće";
                    case "sv": return @"Kommande skuld";
                    case "ta": return @"வரவிருக்கும் கடன் தொகை";
                    case "th": return @"ใกล้ครบกำหนด";
                    case "tr": return @"Vadesi Gelen";
                    case "uk": return @"Строк сплати настає";
                    case "ur": return @"آنے والی واجب الادائیگی";
                    case "vi": return @"Đến hạn";
                    case "zh-CN": return @"即将到期";
                    default: return @"Coming due";
                }
            }
        }
        
        /// <summary>
        ///  Component Name
        /// </summary>
        internal static string ComponentName {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"اسم المحتوى";
                    case "da": return @"Komponent navn";
                    case "de": return @"Komponentenname";
                    case "dv": return @"ކޮމްޕޮނެންޓް ނަން";
                    case "el": return @"Όνομα Συστατικού";
                    case "es": return @"Nombre del Componente";
                    case "et": return @"Komponendi nimetus";
                    case "fi": return @"Komponentin nimi";
                    case "fr": return @"Nom de l’élément";
                    case "hu": return @"Összetevő neve";
                    case "id": return @"Nama Komponen";
                    case "is": return @"Nafn einingar";
                    case "lt": return @"Komponentės vardas";
                    case "nl": return @"Component Naam";
                    case "no": return @"Komponent Navn";
                    case "pl": return @"Nazwa pozycji";
                    case "pt": return @"Nome do Componente";
                    case "ru": return @"Название модуля";
                    case "sr": return @"Naziv komponente";
                    case "ta": return @"உறுப்பின் பெயர்";
                    case "vi": return @"Tên thành phần";
                    default: return @"Component Name";
                }
            }
        }
        
        /// <summary>
        ///  Computer equipment
        /// </summary>
        internal static string Computer_equipment {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return @"أجهزة الكمبيوتر";
                    case "az": return @"Kompyuter avadanlığı";
                    case "bg": return @"Компютърно оборудване";
                    case "bn": return @"কম্পিউটার উপকরণ";
                    case "bs": return @"Kompjuterska oprema";
                    case "da": return @"Computerudstyr";
                    case "de": return @"EDV-Anlagen";
                    case "dv": return @"ކޮންޕިއުޓަރ ސާމާނު";
                    case "el": return @"Εξοπλισμός υπολογιστών";
                    case "es": return @"Equipos informáticos";
                    case "et": return @"Arvutitehnika";
                    case "fa": return @"تجهیزات رایانه ای";
                    case "fi": return @"Atk -laitteet";
                    case "fr": return @"Équipement informatique";
                    case "fy": return @"Kompjûterapparatuer";
                    case "gl": return @"Equipos informáticos";
                    case "hr": return @"Računalna oprema";
                    case "hu": return @"Számítástechnikai eszközök";
                    case "id": return @"Peralatan Komputer";
                    case "is": return @"Tölvubúnaður";
                    case "it": return @"Materiale informatico";
                    case "lt": return @"Kompiuterinė įranga";
                    case "mk": return @"Компјутерска опрема";
                    case "ms": return @"Peralatan komputer";
                    case "nl": return @"Computerapparatuur";
                    case "no": return @"Datautstyr";
                    case "pl": return @"Wyposażenie komputerowe";
                    case "pt": return @"Equipamento de Computador";
                    case "ru": return @"Компьютерное оборудование";
                    case "sk": return @"Výpočtová technika";
                    case "sl": return @"Računalniška oprema";
                    case "sr": return @"Kompjuterska oprema";
                    case "sv": return @"Datorer och teknisk utrustning";
                    case "ta": return @"கணினி உபகரணங்கள்";
                    case "th": return @"อุปกรณ์คอมพิวเตอร์";
                    case "tr": return @"Bilgisayar Donanımları";
                    case "uk": return @"Комп&#39;ютерне обладнання";
                    case "vi": return @"Thiết bị máy tính";
                    default: return @"Computer equipment";
                }
            }
        }
        
        /// <summary>
        ///  Contact
        /// </summary>
        internal static string Contact {
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return @"Kontakt";
                    case "de": return @"Kontakt";
                    case "dv": return @"ކޮންޓެކްޓް";
                    case "el": return @"Επωνυμία";
                    case "es": return @"Contacto";
                    case "et": return @"Kontakt";
                    case "fi": return @"Yhteyshenkilö";
                    case "fr": return @"Contact";
                    case "hu": return @"Kontakt";
                    case "id": return @"Kontak";
                    case "is": return @"Hafa samband";
                    case "nl": return @"Contact";
                    case "no": return @"Kontakt";
                    case "pt": return @"Contacto";
                    case "ru": return @"Контакт";
                    case "sr": return @"Kontakt";
                    case "ta": return @"தொடர்பு";
                    case "tr": return @"İletişim";
                    case "vi": return @"Liên hệ";
                    default: return @"Contact";
                }
            }
        }
    }
}
