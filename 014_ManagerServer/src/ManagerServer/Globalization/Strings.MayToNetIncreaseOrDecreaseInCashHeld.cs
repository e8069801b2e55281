/*
 * Supplies localized display text for one group of user-facing labels used by the accounting
 * server. Each property reads the name held by LanguageInfo.Current at the moment it is called and
 * switches on that exact string to pick a hard-coded translation. Any name with no matching case
 * falls through to an English default. Nothing is cached, so the same property can return
 * different text as the current language changes between calls. A caller that stores a returned
 * string keeps the wording of the language active when it was read.
 */
namespace ManagerServer.Globalization {
	using System;

	static partial class Strings {
    /// <summary>
    /// Month label. The switch compares the whole language name with ordinal equality, so "es"
    /// returns "Mayo" but a value such as "es-MX" or "ES" matches no case and gets the default
    /// "May". If LanguageInfo.Current were itself null, the member access would throw before the
    /// switch runs. A null Name gets the default, because no string case matches null.
    /// </summary>
    internal static string May {
      get {
        // The language name is read again on every get. A language change takes effect on the next
        // access, with no invalidation step.
        switch (LanguageInfo.Current.Name) {
          case "ar": return "مايو (أيار)";
          case "bg": return "Май";
          case "da": return "Maj";
          case "de": return "Mai";
          case "dv": return "މެއި";
          case "el": return "Μάιος";
          case "es": return "Mayo";
          case "et": return "Mai";
          case "fi": return "toukokuu";
          case "fr": return "May";
          case "hr": return "svibanj";
          case "hu": return "Május";
          case "id": return "Mei";
          case "is": return "Maí";
          case "it": return "Maggio";
          case "kk": return "Мамыр";
          case "lt": return "Gegužė";
          case "mk": return "Мај";
          case "nl": return "Mei";
          case "no": return "mai";
          case "pl": return "Maj";
          case "pt": return "Maio";
          case "ru": return "Май";
          case "sk": return "Máj";
          case "sl": return "Maj";
          case "sr": return "Maj";
          case "ta": return "மே";
          case "tr": return "Mayıs";
          case "vi": return "Tháng 5";
          // Fallback for every language missing above. For example, "sv" and "th" have no case
          // here, so both get "May".
          default: return "May";
        }
      }
    }
    /// <summary>
    /// Singular member label. Its set of languages differs from the plural Members below. With
    /// "kk", Member returns "Мүше" while Members falls back to English "Members". A screen that
    /// uses both can therefore mix two languages.
    /// </summary>
    internal static string Member {
      get {
        // Languages with no case here, such as "it", "pl" or "bg", get the English default even
        // though May handles them. Each property keeps its own list of cases.
        switch (LanguageInfo.Current.Name) {
          case "ar": return "مشترك";
          case "da": return "Medlem";
          case "de": return "Mitglied";
          case "dv": return "މެމްބަރ";
          case "el": return "Εταίρος";
          case "es": return "Miembro";
          case "et": return "Liige";
          case "fi": return "Jäsen";
          case "fr": return "Membre";
          case "hu": return "Tag";
          case "id": return "Anggota";
          case "is": return "Meðlimur";
          case "kk": return "Мүше";
          case "lt": return "Narys";
          case "nl": return "Lid";
          case "no": return "Medlem";
          case "pt": return "Membro";
          case "ru": return "Член";
          case "sr": return "Član";
          case "ta": return "உறுப்பினர்";
          case "tr": return "Üye";
          case "vi": return "Thành viên";
          // Default for any unlisted or null language name.
          default: return "Member";
        }
      }
    }
    /// <summary>
    /// Plural form of Member. It lacks the "kk" case that Member has. Adding a language means
    /// adding a case to each property that should translate it.
    /// </summary>
    internal static string Members {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "مشتركين";
          case "da": return "Medlemmer";
          case "de": return "Mitglieder";
          case "dv": return "މެމްބަރުން";
          case "el": return "Εταίροι";
          case "es": return "Miembros";
          case "et": return "Liikmed";
          case "fi": return "Jäsenet";
          case "fr": return "Membres";
          case "hu": return "Tagok";
          case "id": return "Seluruh Anggota";
          case "is": return "Meðlimir";
          case "lt": return "Nariai";
          case "nl": return "Leden";
          case "no": return "Medlemer";
          case "pt": return "Membros";
          case "ru": return "Члены";
          case "sr": return "Članovi";
          case "ta": return "உறுப்பினர்கள்";
          case "tr": return "Üyeler";
          case "vi": return "Các thành viên";
          default: return "Members";
        }
      }
    }
    /// <summary>
    /// Caption for the text of a message. This property covers more languages than the properties
    /// around it, including "az", "cs", "fa", "ro", "sv", "th" and "uk". It has no "tr" case, so
    /// "tr" gets the English "Message body".
    /// </summary>
    internal static string Message_body {
      get {
        // Same exact-name lookup as the other properties. Matching depends on
        // LanguageInfo.Current.Name having the short form used in the case labels.
        switch (LanguageInfo.Current.Name) {
          case "ar": return "نص الرسالة";
          case "az": return "Məktubun mətni";
          case "bg": return "Съобщение";
          case "bs": return "Poruka";
          case "cs": return "Zpráva";
          case "da": return "Besked";
          case "de": return "Nachricht";
          case "dv": return "މެސެޖުގެ މައިގަނޑު";
          case "el": return "Κείμενο";
          case "es": return "Cuerpo del mensaje";
          case "et": return "Sõnumi sisu";
          case "fa": return "متن پیام";
          case "fi": return "Viesti";
          case "fr": return "Corps du message";
          case "fy": return "Berjochttekst";
          case "gl": return "Corpo da mensaxe";
          case "hr": return "Sadržaj poruke";
          case "hu": return "Üzenet törzs";
          case "id": return "Isi Pesan";
          case "is": return "Skilaboð";
          case "it": return "Testo del Messaggio";
          case "lt": return "Žinutės turinys";
          case "mk": return "Порака";
          case "nl": return "Berichttekst";
          case "no": return "Meldingstekst";
          case "pl": return "Treść wiadomości";
          case "pt": return "Corpo da Mensagem";
          case "ro": return "Conținut mesaj";
          case "ru": return "Текст сообщения";
          case "sk": return "Telo správy";
          case "sl": return "Telo sporočila";
          case "sr": return "Telo poruke";
          case "sv": return "Meddelande";
          case "ta": return "செய்தி பகுதி";
          case "th": return "ข้อความ";
          case "uk": return "Текст повідомлення";
          case "vi": return "Nội dung thư";
          // Returned for any name not listed, for example "tr" or "zh-CN".
          default: return "Message body";
        }
      }
    }
    /// <summary>
    /// Plural label for minutes. The values are returned exactly as written, with no case change.
    /// "fi" and "id" come back starting with a lowercase letter, while most other entries start
    /// with a capital.
    /// </summary>
    internal static string Minutes {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "دقائق";
          case "da": return "Minutter";
          case "de": return "Minuten";
          case "dv": return "މިނެޓު";
          case "el": return "Λεπτά";
          case "es": return "Minutos";
          case "et": return "Minutid";
          case "fi": return "minuuttia";
          case "fr": return "Minutes";
          case "hu": return "Percek";
          case "id": return "menit";
          case "is": return "Mínútur";
          case "kk": return "Минут";
          case "lt": return "Minutės";
          case "nl": return "Minuten";
          case "no": return "Minutter";
          case "pt": return "Minutos";
          case "ru": return "Минут";
          case "sr": return "Minuti";
          case "ta": return "நிமிடங்கள்";
          case "tr": return "Dakika";
          case "vi": return "Phút";
          default: return "Minutes";
        }
      }
    }
    /// <summary>
    /// Phone label. The default is the single word "Mobile", and several translations are also
    /// short forms. This property is one of the few in this file with a "zh-CN" case. That case
    /// matches only that exact name, so "zh-TW" or plain "zh" gets the English default.
    /// </summary>
    internal static string Mobile_number {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "جوّال";
          case "az": return "Mobil";
          case "bg": return "Моб. телефон";
          case "bn": return "মোবাইল";
          case "bs": return "Mobitel";
          case "cs": return "Mobil";
          case "da": return "Mobil";
          case "de": return "Handy";
          case "dv": return "މޯބައިލް ނަމްބަރ";
          case "el": return "Κινητό τηλέφωνο";
          case "es": return "Móvil";
          case "et": return "Mobiil";
          case "fa": return "شماره همراه";
          case "fi": return "Matkapuhelin";
          case "fr": return "Mobile";
          case "fy": return "Mobyl";
          case "gl": return "Móvil";
          case "hr": return "Mob.";
          case "hu": return "Mobil telefonszám";
          case "id": return "Nomor HP";
          case "is": return "Farsími";
          case "it": return "Cellulare";
          case "ka": return "მობილური";
          case "kk": return "Телефон нөмірі";
          case "lt": return "Mobilus";
          case "mk": return "Мобилен";
          case "mn": return "Гар утас";
          case "ms": return "Telefon bimbit";
          case "ne": return "मोबाइल";
          case "nl": return "Mobiel";
          case "no": return "Mobil";
          case "pl": return "Tel komórkowy";
          case "pt": return "Telemóvel";
          case "ro": return "Telefon mobil";
          case "ru": return "Номер мобильного";
          case "sk": return "Mobil";
          case "sl": return "Mobilni telefon";
          case "sr": return "Mobilni br.";
          case "sv": return "Mobilnummer";
          case "ta": return "கைபேசி";
          case "th": return "โทรศัพท์มือถือ";
          case "tr": return "Cep";
          case "uk": return "Мобільний";
          case "ur": return "موبائل";
          case "vi": return "Điện thoại di động";
          // Region-qualified case. It is matched as the whole name "zh-CN", unlike the two-letter
          // codes used elsewhere.
          case "zh-CN": return "手机";
          // Fallback for every language with no case above.
          default: return "Mobile";
        }
      }
    }
    /// <summary>
    /// Calendar month label, not a specific month name. Languages such as "hr" and "sk" have no
    /// case here and get "Month", even though May translates them.
    /// </summary>
    internal static string Month {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "الشهر";
          case "bg": return "Месец";
          case "da": return "Måned";
          case "de": return "Monat";
          case "dv": return "މަސް";
          case "el": return "Μήνας";
          case "es": return "Mes";
          case "et": return "Kuu";
          case "fi": return "Kuukausi";
          case "fr": return "Mois";
          case "hu": return "Hónap";
          case "id": return "Bulan";
          case "is": return "Mánuður";
          case "it": return "Mese";
          case "lt": return "Mėnuo";
          case "mk": return "Месец";
          case "nl": return "Maand";
          case "no": return "Måned";
          case "pl": return "Miesiąc";
          case "pt": return "Mês";
          case "ru": return "Месяц";
          case "sl": return "Mesec";
          case "sr": return "Mesec";
          case "ta": return "மாதம்";
          case "tr": return "Ay";
          case "vi": return "Tháng";
          default: return "Month";
        }
      }
    }
    /// <summary>
    /// Expense label used in accounting text. With "de", the switch returns "Kfz-Kosten". With
    /// "ja", no case matches and the switch returns "Motor vehicle expenses".
    /// </summary>
    internal static string Motor_vehicle_expenses {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "مصاريف السيارة";
          case "az": return "Avtomobil xərcləri";
          case "bg": return "Разходи за автомобилния парк";
          case "bs": return "Troškovi motornih vozila";
          case "da": return "Udgifter til køretøjer";
          case "de": return "Kfz-Kosten";
          case "dv": return "ވެހިކަލް ޚަރަދުތައް";
          case "el": return "Έξοδα αυτοκινήτων";
          case "es": return "Gastos de vehículos";
          case "et": return "Kulud liiklusvahenditele";
          case "fa": return "هزینه نگهداری وسائل نقیله";
          case "fi": return "Ajoneuvokulut";
          case "fr": return "Dépenses des véhicules moteurs";
          case "fy": return "Motorreau kosten";
          case "gl": return "Costos dos vehículos de motor";
          case "hr": return "Troškovi motornog vozila";
          case "hu": return "Jármű költségek";
          case "id": return "Beban Kendaraan";
          case "is": return "Bifreiðakostnaður";
          case "it": return "Spese mezzo di trasporto";
          case "lt": return "Auto transporto išlaidos";
          case "mk": return "Трошоци за моторни возила";
          case "ms": return "Perbelanjaan kenderaan bermotor";
          case "nl": return "Kosten motorvoertuig";
          case "no": return "Utgifter til motoriserte kjøretøy";
          case "pl": return "Auta, benzyna, naprawy i inne motoryzacyjne";
          case "pt": return "Despesas da viatura";
          case "ru": return "Расходы на автотранспорт";
          case "sk": return "Náklady na automobil";
          case "sl": return "Stroški motornih vozil";
          case "sr": return "Troškovi vozila";
          case "sv": return "Transportkostnader";
          case "ta": return "உந்து வாகன செலவுகள்";
          case "th": return "ค่าใช้จ่ายเกี่ยวกับรถยนต์";
          case "tr": return "Motorlu Taşıt Giderleri";
          case "uk": return "Витрати на утримання авто";
          case "vi": return "Chi phí xe động cơ";
          default: return "Motor vehicle expenses";
        }
      }
    }
    /// <summary>
    /// Label for handling more than one currency. Its case list is short, so common names like
    /// "fr", "pt" or "it" all get "Multi-currency".
    /// </summary>
    internal static string MultiCurrency {
      get {
        switch (LanguageInfo.Current.Name) {
          case "da": return "Multi valuta";
          case "de": return "mehrere Währungen";
          case "dv": return "މަލްޓި-ކަރަންސީ";
          case "el": return "Πολλαπλό Νόμισμα";
          case "es": return "Multi-moneda";
          case "et": return "Multivaluuta";
          case "fi": return "Monivaluutta";
          case "hu": return "Több devizanem";
          case "is": return "Fjölmynt";
          case "nl": return "Meerdere valuta";
          case "no": return "Flere Valutaer";
          case "ru": return "Мультивалютность";
          case "sr": return "Više valuta";
          case "ta": return "பல நாணய";
          case "vi": return "Đa tiền tệ";
          default: return "Multi-currency";
        }
      }
    }
    /// <summary>
    /// Whole-sentence message, returned as a single string. Callers can't build or reorder it from
    /// parts. Most entries end with a full stop, but some, such as "de", "hu" and "ru", do not, so
    /// the punctuation depends on the language.
    /// </summary>
    internal static string MultiUserAccessNotAvailableInDesktopEdition {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "لا يمكن دخول أكثر من مستخدم غير متاح في هذه النسخة من البرنامج.";
          case "da": return "Flerbrugerløsning er ikke tilgængelig i desktop versionen.";
          case "de": return "Mehrbenutzer-Zugriff ist in der Desktop-Version nicht verfügbar";
          case "dv": return "މަލްޓިޔޫސަރ ޑެސްކްޓޮޕް ވާޝަންގައި ނެތް";
          case "el": return "Η πρόσβαση πολλαπλών χρηστών δεν είναι διαθέσιμη στην desktop έκδοση.";
          case "es": return "El acceso a múltiples usuarios no está disponible en desktop edition.";
          case "et": return "Mitme kasutaja funktsionaalsus pole desktop versioonis saadaval!";
          case "fi": return "Useita käyttäjiä ei voi käyttää työpöytäversiossa.";
          // The French text is stored with HTML character references in place of apostrophes. This
          // property returns that text unchanged, with no decoding.
          case "fr": return "L&#39;accès multi-utilisateur n&#39;est pas disponible dans l&#39;édition de bureau.";
          case "hu": return "A több felhasználó mód nem érhető el az asztali PC változatnál";
          case "id": return "Akses penggunaan bersama tidak tersedia pada ediso desktop";
          case "is": return "Fjölnotendur eru ekki leyfðir í skjáútgáfu forritsins.";
          case "lt": return "Daugiavartojiška prieiga neįmanoma lokalioje versijoje.";
          case "mk": return "Пристап за повеќе корисници не е можен во десктоп верзија";
          case "nl": return "Toegang met meerdere gebruikers is niet beschikbaar in de desktop versie.";
          case "no": return "Flere bruker tilgang er ikke tilgjengelig i Skrivebord versjonen";
          case "pl": return "Większa ilość użytkowników nie jest dostępna w tej desktopowej wersji programu";
          case "pt": return "Acesso Multi-usuário não está disponível na edição desktop.";
          case "ru": return "Многопользовательский доступ не доступен в Desktop Edition";
          case "sr": return "Pristup za više korisnika nije moguć u desktop verziji";
          case "ta": return "பல பயனர் அணுக்கம் மேஜைத்தளப் பதிப்பில் கிடையாது.";
          case "vi": return "Truy cập đa người dùng không có sẵn trong phiên bản máy tính để bàn.";
          // English sentence used for every language not listed, and when the name is null.
          default: return "Multi-user access is not available in desktop edition.";
        }
      }
    }
    /// <summary>
    /// Generic name label. It has the widest case list in this file, including "af", "he", "hi",
    /// "ku", "ml", "te" and "zh-CN". Even so, any name outside the list, such as "ja", still gets
    /// "Name".
    /// </summary>
    internal static string Name {
      get {
        switch (LanguageInfo.Current.Name) {
          case "af": return "Naam";
          case "ar": return "الإسم";
          case "az": return "Ad";
          case "bg": return "Име";
          case "bn": return "নাম";
          case "bs": return "Ime";
          case "cs": return "Jméno";
          case "da": return "Navn";
          case "de": return "Name";
          case "dv": return "ނަން";
          case "el": return "Όνομα";
          case "es": return "Nombre";
          case "et": return "Nimi";
          case "fa": return "نام";
          case "fi": return "Nimi";
          case "fr": return "Nom";
          case "fy": return "Namme";
          case "gl": return "Nome";
          case "he": return "שם";
          case "hi": return "नाम";
          case "hr": return "Ime";
          case "hu": return "Név";
          case "id": return "Nama";
          case "is": return "Nafn";
          case "it": return "Nome";
          case "ka": return "სახელწოდება";
          case "kk": return "аты";
          case "ku": return "ناو";
          case "lt": return "Vardas";
          case "mk": return "Име";
          case "ml": return "പേര്\u200C";
          case "mn": return "Нэр";
          case "ms": return "Nama";
          case "ne": return "नाम";
          case "nl": return "Naam";
          case "no": return "Navn";
          case "pl": return "Nazwa";
          case "pt": return "Nome";
          case "ro": return "Nume";
          case "ru": return "Имя";
          case "sk": return "Názov";
          case "sl": return "Ime";
          case "sr": return "Ime";
          case "sv": return "Namn";
          case "ta": return "பெயர்";
          case "te": return "పేరు";
          case "th": return "ชื่อ";
          case "tr": return "İsim";
          case "uk": return "Назва";
          case "ur": return "نام";
          case "vi": return "Tên";
          // Exact match on "zh-CN" only. Other Chinese variants reach the default below.
          case "zh-CN": return "名字";
          // Fallback for unlisted or null language names.
          default: return "Name";
        }
      }
    }
    /// <summary>
    /// Label for a transaction's descriptive text. The translations vary in wording per language;
    /// for example, "es" returns "Descripción" and "nl" returns "Toelichting". The lookup is still
    /// the same exact-name switch with an English default.
    /// </summary>
    internal static string Narration {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "التسلسل الزمني";
          case "az": return "Təsvir";
          case "bg": return "Описание";
          case "bn": return "বিবরণ";
          case "bs": return "Povijest";
          case "da": return "Bilagstekst";
          case "de": return "Schilderung";
          case "dv": return "ނެރޭޝަން";
          case "el": return "Αφήγηση";
          case "es": return "Descripción";
          case "et": return "Selgitus";
          case "fa": return "توضیحات";
          case "fi": return "Kertomus";
          case "fr": return "Libellé";
          case "fy": return "Fertelling";
          case "gl": return "Corpo da entrada";
          case "hi": return "खुलासा";
          case "hr": return "Opis stavke";
          case "hu": return "Kísérőszöveg";
          case "id": return "Narasi";
          case "is": return "Nálgun";
          case "lt": return "Pastaba";
          case "mk": return "Опис";
          case "ml": return "വിവരണം";
          case "ms": return "Penceritaan";
          case "nl": return "Toelichting";
          case "no": return "Anmerkning";
          case "pl": return "Opis";
          case "pt": return "Narração";
          case "ro": return "Descriere";
          case "ru": return "Описание операции";
          case "sl": return "Opis";
          case "sr": return "Naracija";
          case "ta": return "விவரணம்";
          case "th": return "คำอธิบาย";
          case "uk": return "Опис";
          case "ur": return "وضاحت";
          case "vi": return "Thuyết minh";
          case "zh-CN": return "解说";
          default: return "Narration";
        }
      }
    }
    /// <summary>
    /// Balance-sheet label. With "ka", the switch returns a much longer phrase than the other
    /// entries. Layouts that show this value need room for that length.
    /// </summary>
    internal static string Net_assets {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "صافي الموجودات";
          case "az": return "Xalis aktivlər";
          case "bg": return "Нетни активи";
          case "bn": return "নীট সম্পত্তি";
          case "bs": return "Neto imovina";
          case "da": return "Netto aktiver";
          case "de": return "Nettovermögen";
          case "dv": return "ނެޓް އެސެޓްތައް";
          case "el": return "Καθαρό ενεργητικό";
          case "es": return "Activos netos";
          case "et": return "Netovara";
          case "fa": return "خالص دارائی ها";
          case "fi": return "Nettovarallisuus";
          case "fr": return "Actifs net";
          case "fy": return "Skjjn-Aktiva";
          case "gl": return "Activos líquidos";
          case "he": return "נטו נכסים";
          case "hr": return "Neto imovina";
          case "hu": return "Nettó eszközök";
          case "id": return "Aset Bersih";
          case "is": return "Nettó eignir";
          case "ka": return "ქონების ღირებულება ვალდებულებების გამოკლების შემდეგ";
          case "lt": return "Grynasis turtas";
          case "mk": return "Нето Средства";
          case "mn": return "Цэвэр хөрөнгө";
          case "ms": return "Jumlah aset bersih";
          case "nl": return "Netto vermogenswaarde";
          case "no": return "Netto eiendeler";
          case "pl": return "Aktywa netto";
          case "pt": return "Activo Líquido";
          case "ro": return "Active nete";
          case "ru": return "Совокупные активы";
          case "sk": return "Čisté aktíva";
          case "sl": return "Čisto premoženje";
          case "sr": return "Neto imovina";
          case "sv": return "Nettotillgångar";
          case "ta": return "நிகர சொத்துகள்";
          case "th": return "สินทรัพย์สุทธิ";
          case "tr": return "Net Varlıklar";
          case "uk": return "Чисті активи";
          case "ur": return "اصل اثاثہ جات";
          case "vi": return "Tài sản thuần";
          case "zh-CN": return "净资产";
          default: return "Net assets";
        }
      }
    }
    /// <summary>
    /// Loss label. It has exactly the same case list as Net_profit below. The two stay in one
    /// language together: with "sk", both fall back to English, while Net_profit_loss does
    /// translate "sk".
    /// </summary>
    internal static string Net_loss {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "صافي الخسائر";
          case "az": return "Netloss";
          case "bg": return "Нетна загуба";
          case "bs": return "Neto gubitak";
          case "da": return "Netto tab";
          case "de": return "Nettoverlust";
          case "dv": return "ނެޓް ލޮސް";
          case "el": return "Καθαρή ζημιά";
          case "es": return "Pérdida neta";
          case "et": return "Netokahjum";
          case "fa": return "زیان خالص";
          case "fi": return "Tilikauden tappio";
          case "fr": return "Déficit net";
          case "hr": return "Neto gubitak";
          case "hu": return "Nettó veszteség";
          case "id": return "Rugi Netto";
          case "is": return "Tap";
          case "it": return "Perdita Netta";
          case "kk": return "Таза шығын";
          case "lt": return "Grynasis nuostolis";
          case "mk": return "Нето Загуба";
          case "ms": return "Rugi bersih";
          case "nl": return "Nettoverlies";
          case "no": return "Netto underskudd";
          case "pl": return "Strata netto";
          case "pt": return "Perdas";
          case "ru": return "Совокупные убытки";
          case "sl": return "Čista izguba";
          case "sr": return "Neto gubitak";
          case "sv": return "Nettoförlust";
          case "ta": return "நிகர நஷ்டம்";
          case "th": return "ขาดทุนสุทธิ";
          case "tr": return "Net Zarar";
          case "uk": return "Чистий збиток";
          case "vi": return "Lỗ thuần";
          default: return "Net loss";
        }
      }
    }
    /// <summary>
    /// Label for the net change of a balance. There is no "th", "tr" or "zh-CN" case, so those
    /// names get "Net movement". The "pl" case is present and returns the text written on its line.
    /// </summary>
    internal static string Net_movement {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "صافي الحركة";
          case "az": return "Xalis dövriyyə";
          case "bg": return "Нетнo движение";
          case "bn": return "নীট লেনদেন";
          case "bs": return "Neto kretanje";
          case "da": return "Netto bevægelse";
          case "de": return "Nettobewegung";
          case "dv": return "ނެޓް މޫވްމަންޓް";
          case "el": return "Καθαρή κίνηση";
          case "es": return "Movimiento neto";
          case "et": return "Netokäive";
          case "fa": return "خالص قابل انتقال";
          case "fi": return "Netto";
          case "fr": return "Mouvements nets";
          case "fy": return "Skjjn-beweging";
          case "gl": return "Movemento do neto";
          case "hr": return "Saldo";
          case "hu": return "Nettó mozgás";
          case "id": return "Mutasi Netto";
          case "is": return "Netto hreyfingar";
          case "mk": return "Салдо";
          case "nl": return "Netto mutatie";
          case "no": return "Netto bevegelser";
          case "pl": return "Net movement";
          case "pt": return "Movimento Seguinte";
          case "ro": return "Mişcare netă";
          case "ru": return "Совокупно движений";
          case "sk": return "Čistý pohyb";
          case "sl": return "Neto premik";
          case "sr": return "Neto promene";
          case "sv": return "Nettorörelse";
          case "ta": return "நிகர இயக்கம்";
          case "uk": return "Чистий рух";
          case "vi": return "Hoạt động thuần";
          default: return "Net movement";
        }
      }
    }
    /// <summary>
    /// Profit counterpart to Net_loss, with the same set of language cases. A language added to one
    /// should be added to the other to keep paired labels consistent.
    /// </summary>
    internal static string Net_profit {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "صافي الأرباح";
          case "az": return "Netprofit";
          case "bg": return "Нетна печалба";
          case "bs": return "Neto dobit";
          case "da": return "Netto resultat";
          case "de": return "Nettogewinn";
          case "dv": return "ނެޓް ޕްރޮފިޓް";
          case "el": return "Καθαρό κέρδος";
          case "es": return "Ganancia neta";
          case "et": return "Netokasum";
          case "fa": return "سود خالص";
          case "fi": return "Tilikauden voitto";
          case "fr": return "Bénéfice net";
          case "hr": return "Neto dobit";
          case "hu": return "Nettó eredmény";
          case "id": return "Laba Netto";
          case "is": return "Hreinn hagnaður";
          case "it": return "Utile Netto";
          case "kk": return "Таза пайда";
          case "lt": return "Grynasis pelnas";
          case "mk": return "Нето Добивка";
          case "ms": return "Untung bersih";
          case "nl": return "Nettowinst";
          case "no": return "Netto overskudd";
          case "pl": return "Zysk netto";
          case "pt": return "Lucros";
          case "ru": return "Совокупная прибыль";
          case "sl": return "Čisti dobiček";
          case "sr": return "Neto dobit";
          case "sv": return "Nettovinst";
          case "ta": return "நிகர லாபம்";
          case "th": return "กำไรสุทธิ";
          case "tr": return "Net Kar";
          case "uk": return "Чистий прибуток";
          case "vi": return "Lợi nhuận thuần";
          default: return "Net profit";
        }
      }
    }
    /// <summary>
    /// Combined label for a figure that can be profit or loss. Most entries put the loss term in
    /// parentheses after the profit term, like the English default "Net profit (loss)". "pl"
    /// instead uses a slash, and "fa" gives only the profit phrase.
    /// </summary>
    internal static string Net_profit_loss {
      get {
        switch (LanguageInfo.Current.Name) {
          case "ar": return "فرق الوارد والمصروف (خسارة)";
          case "az": return "Xalis gəlir (itki)";
          case "bg": return "Нетна печалба (загуба)";
          case "bn": return "নীট লাভ (ক্ষতি)";
          case "bs": return "Neto dobit (gubitak)";
          case "da": return "Netto overskud (el. underskud)";
          case "de": return "Nettogewinn (Verlust)";
          case "dv": return "ނެޓް ފައިދާ (ގެއްލުން)";
          case "el": return "Καθαρό κέρδος (ζημία)";
          case "es": return "Utilidad neta (pérdida)";
          case "et": return "Netokasum (-kahjum)";
          case "fa": return "سود خالص";
          case "fi": return "Tilikauden voitto (tappio)";
          case "fr": return "Profit net (pertes)";
          case "fy": return "Skjjin-winst (ferlies)";
          case "gl": return "Beneficio neto (pérdidas)";
          case "he": return "ללא רווח (הפסד)";
          case "hr": return "Neto dobit (gubitak)";
          case "hu": return "Nettó nyereség (veszteség)";
          case "id": return "Laba bersih (rugi)";
          case "is": return "Nettó hagnaður (tap)";
          case "it": return "Utile Netto (Perdita)";
          case "ka": return "სუფთა მოგება (ზარალი)";
          case "kk": return "Таза пайда (шығын)";
          case "lt": return "Grynasis pelnas (nuostolis)";
          case "mk": return "Нето Добивка/(Загуба)";
          case "mn": return "Цэвэр ашиг (алдагдал)";
          case "ms": return "Untung (rugi) bersih";
          case "nl": return "Nettowinst (verlies)";
          case "no": return "Netto overskudd (tap)";
          case "pl": return "Zysk/Strata netto";
          case "pt": return "Lucro (Perda) Líquido(a)";
          case "ro": return "Profit (pierdere) net (ă)";
          case "ru": return "Совокупная прибыль (убытки)";
          case "sk": return "Čistý zisk (strata)";
          case "sl": return "Neto dobiček (izguba)";
          case "sr": return "Neto profit (gubitak)";
          case "sv": return "Nettovinst (förlust)";
          case "ta": return "நிகர லாபம் (நஷ்டம்)";
          case "th": return "กำไรสุทธิ (ขาดทุน)";
          case "tr": return "Net Kar ( Zarar )";
          case "uk": return "Чистий прибуток (збиток)";
          case "ur": return "خالِص منافع(نقصان)";
          case "vi": return "Lãi (lỗ) ròng";
          case "zh-CN": return "净利润(亏损)";
          default: return "Net profit (loss)";
        }
      }
    }
    /// <summary>
    /// Cash-flow label, the property named in this file's path. With "nl", the switch returns
    /// "Netto toename (afname) van kasmiddelen". With "fr" or "pt", no case matches and the switch
    /// returns the English default.
    /// </summary>
    internal static string NetIncreaseOrDecreaseInCashHeld {
      get {
        switch (LanguageInfo.Current.Name) {
          case "da": return "Nettoændring i kassebeholdning";
          case "de": return "Netto-Zunahme (Abnahme) der gehaltenen liquiden Mittel";
          case "el": return "Καθαρή αύξηση (μείωση) στα ταμειακά διαθέσιμα";
          case "es": return "Incremento (decremento) neto de efectivo mantenido";
          case "fi": return "Käteisen rahan lisäys (vähennys)";
          case "hu": return "Nettó időszaki készpénz pozíció";
          case "id": return "Tambahan (pengurangan) Bersih pada Kas";
          case "is": return "Hækkun (lækkun) á handbæru fé";
          case "nl": return "Netto toename (afname) van kasmiddelen";
          case "no": return "Netto økning (reduksjon) i kontanter holdt";
          case "ru": return "Совокупный прирост(отток) денежных средств";
          case "ta": return "நிகர பண கையிருப்பு உயர்வு (தாழ்வு)";
          case "tr": return "Nakitteki Net Artış ( Azalış )";
          case "vi": return "Tăng (giảm) thuần dưới dạng tiền mặt";
          // Fallback for any language name without a case above.
          default: return "Net increase (decrease) in cash held";
        }
      }
    }
  }
}
