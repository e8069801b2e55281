namespace ManagerServer.Globalization
{
	using System.Resources;
	
	internal static partial class Strings
	{
		internal static string NoTabsHidden { get {
			switch (LanguageInfo.Current.Name) {
				case "da": return "Ingen faner skjult";
				case "de": return "Keine Reiter ausgeblendet";
				case "dv": return "ނޯ ޓެބްސް ހިޑަން";
				case "el": return "Καμία καρτέλα κρυφή";
				case "es": return "No hay pestañas ocultas";
				case "et": return "Kõik nupud on nähtaval";
				case "fi": return "Ei piilotettuja sarakemerkkejä";
				case "fr": return "Pas d&#39;onglet caché";
				case "id": return "Tak ada Tab tersembunyi";
				case "is": return "Allir flibbar sýnilegir";
				case "nl": return "Geen verborgen menu opties";
				case "no": return "Ingen skjulte faner";
				case "pt": return "Sem separadores escondidos";
				case "ru": return "Нет спрятанных закладок";
				case "ta": return "எந்தக் கீற்றும் மறைக்கப்படவில்லை";
				case "tr": return "Gizli sekme yok";
				case "vi": return "Không có tab ẩn";
				default: return "No tabs hidden";
			}
		} }
		
		internal static string OneTabHidden { get {
			switch (LanguageInfo.Current.Name) {
				case "da": return "1 fane skjult";
				case "de": return "1 Reiter ausgeblendet";
				case "dv": return "1 ޓެބް (ފޮރުވިފައި)";
				case "el": return "1 καρτέλα κρυφή";
				case "es": return "1 pestaña oculta";
				case "et": return "1 nupp on peidetud";
				case "fi": return "1 piilotettu sarakemerkki";
				case "fr": return "1 onglet caché";
				case "hu": return "1 elem elrejtve";
				case "id": return "1 Tab tersembunyi";
				case "is": return "1 flibbi falinn";
				case "nl": return "1 menu optie verborgen";
				case "no": return "1 fane er skjult";
				case "pt": return "1 separador escondido";
				case "ru": return "1 закладка спрятана";
				case "ta": return "1 கீற்று மறைக்கப்பட்டுள்ளது";
				case "tr": return "1 sekme gizli";
				case "vi": return "1 tab ẩn";
				default: return "1 tab hidden";
			}
		} }
		
		internal static string OneReportHidden { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "التقرير مخفي";
				case "da": return "1 skjult rapport";
				case "de": return "1 Bericht ausgeblendet";
				case "dv": return "1 ރިޕޯޓް (ފޮރުވިފައި)";
				case "el": return "1 κρυφή αναφορά";
				case "es": return "1 reporte oculto";
				case "et": return "1 aruanne peidetud";
				case "fi": return "1 piilotettu raportti";
				case "hu": return "1 rejtett riport";
				case "id": return "1 laporan tersembunyi";
				case "is": return "1 skilaboð falin";
				case "lt": return "1 atskaita paslėpta";
				case "nl": return "1 verborgen rapport";
				case "no": return "1 skjult rapport";
				case "pt": return "1 relatório escondido";
				case "ta": return "1 அறிக்கை மறைக்கப்பட்டுள்ளது";
				case "tr": return "1 rapor gizli";
				case "vi": return "1 báo cáo ẩn";
				default: return "1 report hidden";
			}
		} }
		
		internal static string OnlyAdministratorsHavePermissionToManageUsers { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "إدارة المستخدمين هي من صلاحيات المدير فقط";
				case "da": return "Kun administratorer har adgang til at redigere brugere";
				case "de": return "Nur Administratoren haben die Berechtigung um Benutzer zu verwalten";
				case "dv": return "ހަަމައެކަނި ބަދަލުކުރެވޭނީ އެޑްމިން އަށް";
				case "el": return "Μόνο διαχειριστές έχουν δικαίωμα να διαχειρίζονται χρήστες";
				case "es": return "Solo los administradores tienen permiso para administrar usuarios";
				case "et": return "Ainult admin omab õiguseid kasutajate ja nende õiguste muutmiseks!";
				case "fi": return "Vain pääkäyttäjä voi hallinnoida käyttäjiä";
				case "fr": return "Seuls les administrateurs ont le droit de gérer les utilisateurs";
				case "hu": return "Csak adminisztrátori szinten lehetséges a felhasználók kezelése";
				case "id": return "Hanya Administrator yang memiliki izin untuk mengelola pengguna";
				case "is": return "Aðeins Stjórnendur (administrators) hafa leyfi fyrir að breyta notkunarleyfum";
				case "lt": return "Tik Administratoriai turi teisę tvarkyti Naudotojų paskyras";
				case "mk": return "Само администраторите имаат дозвола за измена на корисниците";
				case "nl": return "Alleen administrators kunnen gebruikers beheren";
				case "no": return "Kun Administratorer har tilgang til å administrere brukere";
				case "pl": return "Tylko administrator może zarządzać użytkownikami";
				case "pt": return "Apenas administradores têm permissão para gerenciar usuários";
				case "ru": return "Только администраторы могут руководить пользователями";
				case "sl": return "Samo Administratorji lahko upravljajo z uporabniki";
				case "sr": return "Samo administratori imaju dozvolu da upravljaju korisnicima";
				case "ta": return "பயனர்களை நிர்வகிக்கும் அனுமதி\u00A0நிர்வாகிகளுக்கு மட்டுமே உண்டு";
				case "vi": return "Chỉ quản trị viên được phép quản lý người dùng";
				default: return "Only administrators have permission to manage users";
			}
		} }
		
		internal static string OnlyAdminsCanRenameBusinessName { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "فقط يمكن للمدير إعادة تسمية النشاط (الشركة).";
				case "da": return "Der er kun administratorer der kan ændre firmanavn.";
				case "de": return "Nur Administratoren können den Firmennamen umbenennen.";
				case "dv": return "ވިޔަފާރި ނަން ބަދަލުކުރެވޭނީ ހަމައެކަނި އެޑްމިނިސްޓްރޭޓަރުންނަށެވެ.";
				case "el": return "Μόνο οι διαχειριστές μπορούν να αλλάξουν το όνομα της επιχείρησης.";
				case "es": return "Solo los administradores pueden cambiar el nombre del negocio";
				case "et": return "Ainult admin võib ettevõtte nime muuta!";
				case "fi": return "Vain järjestelmänvalvojat voivat muuttaa yrityksen nimen,";
				case "fr": return "Seuls les administrateurs peuvent modifier la dénomination sociale de l&#39;entreprise.";
				case "hu": return "Csak adminisztrátori szinten lehetséges az átnevezés";
				case "id": return "Hanya administrator dapat mengubah nama perusahaan.";
				case "is": return "Stjórnendur einir geta breytt nafni fyrirtækisins";
				case "nl": return "Alleen administrators kunnen de bedrijfsnaam aanpassen.";
				case "no": return "Kun Administratorer kan endre firma navnet";
				case "pl": return "Trylko administrator może zmienic nazwę firmy.";
				case "pt": return "Somente os administradores podem renomear o nome do negócio.";
				case "ru": return "Только администраторы могут переименовать бизнес здесь";
				case "sr": return "Samo administratori mogu da preimenuju poslovno ime";
				case "ta": return "வணிக பெயரை நிர்வாகிகள் மட்டுமே மாற்றியமைக்க முடியும்.";
				case "vi": return "Chỉ quản trị viên mới có thể đổi tên doanh nghiệp";
				default: return "Only administrators can rename business name.";
			}
		} }
		
		internal static string NoTax { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "لا توجد ضريبة";
				case "bg": return "Без данък";
				case "bs": return "Bez poreza";
				case "da": return "Ingen moms";
				case "de": return "Keine Steuer";
				case "dv": return "ޓެކްސް ނެތް";
				case "el": return "Κανένας φόρος";
				case "es": return "Sin Impuesto";
				case "et": return "Maksuvaba";
				case "fi": return "Veroton";
				case "fr": return "Non taxé";
				case "hr": return "neoporezivo";
				case "hu": return "Adómentes";
				case "id": return "Tanpa Pajak";
				case "is": return "Án VSK";
				case "mk": return "Без Данок";
				case "ms": return "Tiada Cukai";
				case "nl": return "Geen BTW";
				case "no": return "Ingen MVA";
				case "pl": return "Bez podatku";
				case "pt": return "Sem imposto";
				case "ru": return "Без налогов";
				case "sl": return "Ni davka";
				case "sr": return "Bez PDV-a";
				case "ta": return "வரியில்லை";
				case "vi": return "Không có mã số thuế";
				default: return "No tax";
			}
		} }
		
		internal static string Opening_balance { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "الرصيد الإفتتاحي";
				case "az": return "İlkin balans";
				case "bg": return "Начално салдо";
				case "bn": return "প্রারম্ভিক ব্যালেন্স";
				case "bs": return "Početno stanje";
				case "da": return "Åbningsbalance";
				case "de": return "Eröffnungsbilanz";
				case "dv": return "ހުޅުވާ ބެލެންސް";
				case "el": return "Αρχικό υπόλοιπο";
				case "es": return "Saldo inicial";
				case "et": return "Algsaldo";
				case "fa": return "مانده اولیه";
				case "fi": return "Alkusaldo";
				case "fr": return "Solde d&#x27;ouverture";
				case "fy": return "Ynsetsaldo";
				case "gl": return "Balance de apertura";
				case "hr": return "Početna bilanca";
				case "hu": return "Nyitó egyenleg";
				case "id": return "Saldo awal";
				case "is": return "Opnunar staða";
				case "it": return "Bilancio d&#x27;apertura";
				case "lt": return "Pradinis balansas";
				case "mk": return "Почетна Состојба";
				case "mn": return "Эхний үлдэгдэл";
				case "ms": return "Baki awal";
				case "nl": return "Beginsaldo";
				case "no": return "Inngående balanse";
				case "pl": return "Saldo początkowe";
				case "pt": return "Balanço de Abertura";
				case "ro": return "Sold iniţial";
				case "ru": return "Баланс открытия";
				case "sk": return "Počiatočný stav";
				case "sl": return "Otvoritveni saldo";
				case "sr": return "Početno stanje";
				case "sv": return "Ingående summa";
				case "ta": return "தொடக்க இருப்பு";
				case "th": return "ยอดยกมา";
				case "tr": return "Açılış Bakiyesi";
				case "uk": return "Початкове сальдо";
				case "ur": return "افتتاحی بقایا";
				case "vi": return "Số dư đầu kỳ";
				default: return "Opening balance";
			}
		} }
		
		internal static string OpeningBalances { get {
			switch (LanguageInfo.Current.Name) {
				case "da": return "Åbningsbalance";
				case "de": return "Anfangsbestände";
				case "dv": return "ހުޅުވާ ބެލެންސަސް";
				case "el": return "Αρχικά Υπόλοιπα";
				case "es": return "Balances de Apertura";
				case "et": return "Algsaldod";
				case "fi": return "Alkusaldot";
				case "fr": return "Balances d&#39;ouverture";
				case "hu": return "Nyitó egyenleg";
				case "is": return "Opnun á stöður";
				case "nl": return "Beginsaldo";
				case "no": return "Åpningsbalanse";
				case "ru": return "Начальные остатки";
				case "sr": return "Početni saldo";
				case "ta": return "தொடக்க இருப்புகள்";
				case "tr": return "Açılış Bakiyeleri";
				case "vi": return "Số dư đầu kỳ";
				default: return "Opening Balances";
			}
		} }
		
		internal static string Opening { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "الرصيد الإفتتاحي";
				case "da": return "Åbning";
				case "de": return "Eröffnungsbilanz";
				case "dv": return "ހުޅުވުން";
				case "el": return "Άνοιγμα";
				case "es": return "Inicio";
				case "et": return "Avamine";
				case "fi": return "Alkusaldo";
				case "fr": return "Balance d&#39;ouverture";
				case "hu": return "Nyitó";
				case "id": return "Saldo awal";
				case "is": return "Opnun";
				case "nl": return "Opening";
				case "pt": return "Abertura";
				case "ru": return "Открытие";
				case "sr": return "Otvaranje";
				case "ta": return "தொடக்க";
				case "tr": return "Açılış";
				case "vi": return "Cuối kỳ";
				default: return "Opening";
			}
		} }
		
		internal static string OpeningBalanceTransactions { get {
			switch (LanguageInfo.Current.Name) {
				case "da": return "Åbningsbalance bevægelse";
				case "de": return "Anfangsbestands-Transaktionen";
				case "dv": return "އޯޕަނިންގ ބެލެންސް ޓްރާންސެކްޝަންތައް";
				case "el": return "Συναλλαγές Αρχικού Υπόλοιπου";
				case "es": return "Transacciones de Balance de Apertura";
				case "et": return "Algsaldo tehingud";
				case "fi": return "Avaavan taseen tapahtumat";
				case "hu": return "Nyitó egyenleg tranzakciók";
				case "is": return "Opnun á Viðskiptastöður";
				case "nl": return "Beginsaldo transacties";
				case "ru": return "Транзакции по начальным остаткам";
				case "ta": return "தொடக்க இருப்பு பரிமாற்றங்கள்";
				case "tr": return "Açılış Bakiyesi İşlemleri";
				case "vi": return "Giao dịch số dư đầu kỳ";
				default: return "Opening Balance Transactions";
			}
		} }
		
		internal static string Optional { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "إختياري";
				case "bg": return "По избор";
				case "bs": return "Po izboru";
				case "cs": return "Volitelné";
				case "da": return "Valgfrit";
				case "de": return "Optional";
				case "dv": return "އޮޕްޝަނަލް";
				case "el": return "Προαιρετικό";
				case "es": return "Opcional";
				case "et": return "Valikuline";
				case "fa": return "انتخابی";
				case "fi": return "Vaihtoehtoinen";
				case "fr": return "Optionnel";
				case "hr": return "Neobavezno";
				case "hu": return "Nem kötelező";
				case "id": return "Pilihan";
				case "is": return "Valfærsla";
				case "it": return "Opzionale";
				case "mk": return "Незадолжително";
				case "ms": return "Pilihan";
				case "nl": return "Optioneel";
				case "no": return "Valgfritt";
				case "pl": return "Opcjonalne";
				case "pt": return "Opcional";
				case "ro": return "Opțional";
				case "ru": return "Опционально";
				case "sk": return "Volitelné";
				case "sl": return "Izbirno";
				case "sr": return "Opciono";
				case "ta": return "விரும்பின்";
				case "th": return "ไม่จำเป็น";
				case "uk": return "Необов&#39;язково";
				case "vi": return "Tùy chọn";
				default: return "Optional";
			}
		} }
		
		internal static string NumberOfTransactionsAlreadyImported { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "عدد الحركات التي تم تحميلها فعلاً";
				case "da": return "Antal transaktioner der allerede er importeret";
				case "de": return "Anzahl der bereits importierten Transaktionen";
				case "dv": return "އިމްޕޯޓްކުރެވުނު ޓްރާންސެކްޝަންގެ އަދަދު";
				case "el": return "Αριθμός κινήσεων που έχουν ήδη εισαχθεί";
				case "es": return "Número de transacciones ya importadas";
				case "et": return "Tehingud on juba imporditud";
				case "fi": return "Tuotujen tapahtumien määrä";
				case "fr": return "Nombre d’écritures déjà importer";
				case "hu": return "Már importált tranzakciók száma";
				case "id": return "Jumlah transaksi yang sudah di import";
				case "is": return "Fjöldi færsla sem hafa verið færðar inn";
				case "lt": return "Importuotų transakcijų skaičius";
				case "mk": return "Број на трансакции веќе внесени";
				case "nl": return "Het aantal reeds geïmporteerde transacties";
				case "no": return "Antall transaksjoner som allerede har blitt importert";
				case "pl": return "Liczna transakcji już zaimportowanych";
				case "pt": return "Número de transações já importadas";
				case "sr": return "Broj već uvezenih transakcija";
				case "ta": return "தரவிறக்கம் செய்த பரிமாற்றங்களின் எண்ணிக்கை";
				case "vi": return "Số của giao dịch đã nhập vào";
				default: return "Number of transactions already imported";
			}
		} }
		
		internal static string NumberOfTransactionsInTheFile { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "عدد الحركات في الملف";
				case "da": return "Antal transaktioner i filen";
				case "de": return "Anzahl der Transaktionen in der Datei";
				case "dv": return "ފައިލްގައިވާ ޓްރާންސެކްޝަންގެ އަދަދު";
				case "el": return "Αριθμός κινήσεων στο αρχείο";
				case "es": return "Número de transacciones en el archivo";
				case "et": return "Tehingute arv failis";
				case "fi": return "Tapahtumien määrä tiedostossa";
				case "fr": return "Nombre d’écritures dans le fichier";
				case "hu": return "A fájlban lévő importált tranzakciók száma";
				case "id": return "Jumlah transaksi pada data";
				case "is": return "Fjöldi færsla í skjali";
				case "lt": return "Transakcijų skaičius byloje";
				case "mk": return "Број на трансакции во фајл";
				case "nl": return "Het aantal transacties in het bestand";
				case "no": return "Antall transaksjoner i filen";
				case "pl": return "Liczba transakcji w pliku";
				case "pt": return "Número de transações no arquivo";
				case "sr": return "Broj transakcija u dokumentu";
				case "ta": return "கோப்பில் உள்ள பரிமாற்றங்களின் எண்ணிக்கை";
				case "vi": return "Số của giao dịch trong tập tin";
				default: return "Number of transactions in the file";
			}
		} }
		
		internal static string NumberOfTransactionsToImport { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "عدد الحركات التي سيتم تحميلها";
				case "da": return "Antal transaktioner til import";
				case "de": return "Anzahl zu importierender Transaktionen";
				case "dv": return "އިމްޕޯޓް ކުރަންވީ ޓްރާންސެކްޝަންގެ އަދަދު";
				case "el": return "Αριθμός κινήσεων για εισαγωγή";
				case "es": return "Número de transacciones a importar";
				case "et": return "Tehingute arv importimiseks";
				case "fi": return "Tuotavien tapahtumien määrä";
				case "fr": return "Nombre d’écritures à importer";
				case "hu": return "Importált tranzakciók száma";
				case "id": return "Jumlah transaksi yang akan di import";
				case "is": return "Fjöldi færsla til innfærslu";
				case "lt": return "Importuojamų transakcijų skaičius";
				case "mk": return "Број на трансакции за внес";
				case "nl": return "Het aantal te importeren transacties";
				case "no": return "Antall transaksjoner å importere";
				case "pl": return "Liczba transakcji do zaimportowania";
				case "pt": return "Número de transações a importar";
				case "ru": return "количество сделок для импорта";
				case "sr": return "Broj transakcija za uvoz";
				case "ta": return "தரவிறக்கம் செய்ய வேண்டிய பரிமாற்றங்களின் எண்ணிக்கை";
				case "vi": return "Số của giao dịch để nhập vào";
				default: return "Number of transactions to import";
			}
		} }
		
		internal static string Notes { get {
			switch (LanguageInfo.Current.Name) {
				case "af": return "Notas";
				case "ar": return "ملاحظات";
				case "az": return "Qeydlər";
				case "bg": return "Бележки";
				case "bn": return "নোট";
				case "bs": return "Bilješke";
				case "cs": return "Poznámky";
				case "da": return "Noter";
				case "de": return "Notizen";
				case "dv": return "ނޯޓް";
				case "el": return "Σημειώσεις";
				case "es": return "Notas";
				case "et": return "Märkused";
				case "fa": return "یادداشت ها";
				case "fi": return "Huomautuksia";
				case "fr": return "Notes";
				case "fy": return "Notysje";
				case "gl": return "Anotacións";
				case "gu": return "નોંધો";
				case "he": return "הערות";
				case "hi": return "टिप्पणी";
				case "hr": return "Bilješke";
				case "hu": return "Megjegyzések";
				case "hy": return "Նշումներ";
				case "id": return "Catatan";
				case "is": return "Skýringar";
				case "it": return "Note";
				case "ja": return "ノート";
				case "ka": return "შენიშვნები";
				case "kn": return "ಟಿಪ್ಪಣಿಗಳು";
				case "ko": return "노트";
				case "ku": return "تێبینیەکان";
				case "lt": return "Pažymi,";
				case "lv": return "Piezīmes";
				case "mk": return "Белешки";
				case "mn": return "Тэмдэглэл";
				case "ms": return "Nota";
				case "mt": return "Noti";
				case "nl": return "Opmerkingen";
				case "no": return "Merknader";
				case "pl": return "Uwagi";
				case "pt": return "Notas";
				case "ro": return "Note";
				case "ru": return "Примечания";
				case "sk": return "Poznámky";
				case "sl": return "Zapiski";
				case "sq": return "Shënime";
				case "sr": return "Napomena:";
				case "sv": return "Anteckningar";
				case "sw": return "Vidokezo";
				case "ta": return "குறிப்புகள்";
				case "te": return "గమనికలు";
				case "th": return "หมายเหตุ";
				case "tr": return "Notlar";
				case "uk": return "Примітки";
				case "ur": return "یاداشت";
				case "vi": return "Ghi chú";
				case "zh-CN": return "注释";
				case "zh-TW": return "註釋";
				default: return "Notes";
			}
		} }
		
		internal static string November { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "نوفمبر (تشرين الثاني)";
				case "bg": return "Ноември";
				case "da": return "November";
				case "de": return "November";
				case "dv": return "ނޮވެމްބަރ";
				case "el": return "Νοέμβριος";
				case "es": return "Noviembre";
				case "et": return "November";
				case "fi": return "marraskuu";
				case "fr": return "Novembre";
				case "hr": return "studeni";
				case "hu": return "November";
				case "id": return "Nopember";
				case "is": return "Nóvember";
				case "it": return "Novembre";
				case "kk": return "Қараша";
				case "lt": return "Lapkritis";
				case "mk": return "Ноември";
				case "nl": return "November";
				case "no": return "november";
				case "pl": return "Listopad";
				case "pt": return "Novembro";
				case "ru": return "Ноябрь";
				case "sk": return "November";
				case "sl": return "November";
				case "sr": return "Novembar";
				case "ta": return "நவம்பர்";
				case "tr": return "Kasım";
				case "vi": return "Tháng 11";
				default: return "November";
			}
		} }
		
		internal static string October { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "أكتوبر (تشرين الأول)";
				case "bg": return "Октомври";
				case "da": return "Oktober";
				case "de": return "Oktober";
				case "dv": return "އޮކްޓޯބަރ";
				case "el": return "Οκτώβριος";
				case "es": return "Octubre";
				case "et": return "Oktoober";
				case "fi": return "lokakuu";
				case "fr": return "Octobre";
				case "hr": return "listopad";
				case "hu": return "Október";
				case "id": return "Oktober";
				case "is": return "Október";
				case "it": return "Ottobre";
				case "kk": return "Қазан";
				case "lt": return "Spalis";
				case "mk": return "Октомври";
				case "nl": return "Oktober";
				case "no": return "oktober";
				case "pl": return "Październik";
				case "pt": return "Outubro";
				case "ru": return "Октябрь";
				case "sk": return "Október";
				case "sl": return "Oktober";
				case "sr": return "Oktobar";
				case "ta": return "அக்டோபர்";
				case "tr": return "Ekim";
				case "vi": return "Tháng 10";
				default: return "October";
			}
		} }
		
		internal static string OrderNumberPrefix { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "رمز أمر الشراء";
				case "da": return "Ordre nummer præfix";
				case "de": return "Bestellnummer-Präfix";
				case "dv": return "އޯޑަރ ނަމްބަރ ޕްރެފިކްސް";
				case "el": return "Πρόθεμα αριθμού παραγγελίας";
				case "es": return "Número de orden";
				case "et": return "Tellimuse numbri eesliide";
				case "fi": return "Tilausnumeron etuliite";
				case "fr": return "Préfixe de numéro de commande";
				case "hu": return "Rendelésszám előtag";
				case "id": return "Awalan Nomor Permintaan";
				case "is": return "Forskeyti fyrir pöntunar númer.";
				case "nl": return "Ordernummer voorvoegsel";
				case "no": return "Ordre nummer prefix";
				case "pl": return "Prefix numerów zamówień";
				case "pt": return "Número de prefixo de encomenda";
				case "ru": return "Префикс номера заказа";
				case "sr": return "Prefix broja porudžbine";
				case "ta": return "ஆணை எண் முன்னொட்டு";
				case "vi": return "Tiền tố số thứ tự";
				default: return "Order number prefix";
			}
		} }
		
		internal static string OrderNumber { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "رقم الأمر";
				case "bg": return "Номер на поръчка";
				case "da": return "Ordrenummer";
				case "de": return "Auftrags-Nummer";
				case "dv": return "އޯޑަރ ނަމްބަރ";
				case "el": return "Αριθμός Παραγγελίας";
				case "es": return "Número de Orden";
				case "et": return "Tellimuse number";
				case "fi": return "Tilausnumero";
				case "fr": return "Bon de commande N°";
				case "hu": return "Rendelésszám";
				case "id": return "Nomor permintaan";
				case "is": return "Pöntun nr.";
				case "mk": return "Број на Нарачка";
				case "nl": return "Bestelnummer";
				case "no": return "Ordre Nummer";
				case "pl": return "Numer zamówienia";
				case "pt": return "Encomenda Nr.";
				case "ru": return "номер заказа";
				case "sl": return "Številka naročila";
				case "sr": return "Broj porudžbine";
				case "ta": return "கட்டளை\u00A0எண்";
				case "tr": return "Sipariş Numarası";
				case "vi": return "Số thứ tự";
				default: return "Order number";
			}
		} }
		
		internal static string NumberExample { get {
			switch (LanguageInfo.Current.Name) {
				case "da": return "Nummer eksempel";
				case "de": return "Beispielnummer";
				case "dv": return "ނަމްބަރ މިސާލު";
				case "el": return "Παράδειγμα αριθμού";
				case "es": return "Ejemplo de número";
				case "et": return "Numbriformaadi näide";
				case "fi": return "Numero esimerkki";
				case "hu": return "Szám minta";
				case "id": return "Contoh format nomor";
				case "is": return "Númer, dæmi";
				case "lt": return "Skaičiaus pavyzdys";
				case "nl": return "Voorbeeldgetal";
				case "no": return "Nummer eksempel";
				case "pt": return "Ex. Número";
				case "sr": return "Primer broja";
				case "ta": return "எண் உதாரணம்";
				case "tr": return "Örnek sayı";
				case "vi": return "Ví dụ số";
				default: return "Number example";
			}
		} }
	}
}
