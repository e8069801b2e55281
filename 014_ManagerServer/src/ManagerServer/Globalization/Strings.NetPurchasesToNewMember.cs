/*
 * Turns the current language code into localized captions for accounting screens: net purchases
 * and net sales, plus "new ..." labels for accounts, bank and cash accounts, billable time, credit
 * allocations and notes, customers, custom fields and tax codes, delivery notes, depreciation,
 * exchange rates, expense claims, fixed assets, groups, inventory items, journal entries and
 * members. Every property is a getter that reads LanguageInfo.Current.Name, picks a literal
 * through a string switch, and otherwise returns an English literal. No field or cache is
 * involved, so no setup or call order is needed, and each read reflects the language current at
 * that moment. The class is static and partial, so its members may be spread over several partial
 * declarations, and each property name must stay unique across all of them or the build fails.
 */
namespace ManagerServer.Globalization
{
    internal static partial class Strings
    {
        /// <summary>
        /// With Name "fi" the switch takes the "fi" case and returns "Netto-ostot". With "cs",
        /// which has no case here, it skips every label and returns "Net Purchases" from below the
        /// switch.
        /// </summary>
        internal static string NetPurchases
        {
            // The getter has no backing field, so each read runs the lookup again and never keeps
            // the chosen caption between calls.
            get
            {
                // A C# string switch compares by exact, case-sensitive ordinal equality, so only
                // the bare code as written matches. "DE", "de-AT" and "de " all miss every label
                // and end in the English text. A null Name also matches nothing, because constant
                // string labels never equal null, so it falls through to the fallback instead of
                // throwing.
                switch (LanguageInfo.Current.Name)
                {
                    // This switch lists 22 codes, from "ar" to "vi". These are the only languages
                    // that get a non-English net-purchases caption, and the list matches NetSales
                    // case for case.
                    case "ar": return "صافي المشتريات";
                    case "da": return "Netto køb";
                    case "de": return "Nettokäufe";
                    // Right-to-left texts such as this one and the "ar" text are returned as plain
                    // characters. The getter adds no direction marks, so bidirectional layout is
                    // left to whatever renders the string.
                    case "dv": return "ނެޓް ޕަރޗޭސްތައް";
                    case "el": return "Καθαρές Αγορές";
                    case "es": return "Compras Netas";
                    case "et": return "Ostukulu";
                    case "fi": return "Netto-ostot";
                    case "fr": return "Total des achats";
                    case "hu": return "Szállító nettó értéke";
                    case "id": return "Pembelian Bersih";
                    case "is": return "Útgjöld";
                    case "it": return "Acquisti Netti";
                    case "nl": return "Netto Aankopen";
                    case "no": return "Netto Kjøp";
                    case "pl": return "Zakupy netto";
                    case "pt": return "Compras Líquidas";
                    case "ru": return "Валовые закупки";
                    case "sr": return "Neto kupovine";
                    case "ta": return "நிகர கொள்முதல்";
                    case "tr": return "Net Alışlar";
                    case "vi": return "Mua hàng thuần";
                }
                // Reached only when no case returned, since the switch has no default label. Every
                // unlisted language, a null name and a region-qualified name such as "fi-FI" all
                // receive this text.
                return "Net Purchases";
            }
        }

        /// <summary>
        /// Keeps the same 22 codes as NetPurchases, so under any Name the two captions are either
        /// both translated or both English. Adding a code to only one of the two switches would
        /// break that pairing.
        /// </summary>
        internal static string NetSales
        {
            get
            {
                // LanguageInfo.Current is read fresh on every access. After the current language
                // changes, the next read returns the new language's caption, while a string a
                // caller already holds keeps the earlier text, because .NET strings are immutable.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "صافي المبيعات";
                    case "da": return "Netto resultat";
                    case "de": return "Nettoverkäufe";
                    case "dv": return "ނެޓް ސޭލްސް";
                    case "el": return "Καθαρές Πωλήσεις";
                    case "es": return "Ventas Netas";
                    case "et": return "Müügitulu";
                    case "fi": return "Nettomyynti";
                    case "fr": return "Ventes nettes";
                    case "hu": return "Értékesítés nettó árbevétele";
                    case "id": return "Penjualan Bersih";
                    case "is": return "Netto sala";
                    case "it": return "Vendite Nette";
                    case "nl": return "Netto Omzet";
                    case "no": return "Netto Salg";
                    case "pl": return "Sprzedaż netto";
                    case "pt": return "Vendas Líquidas";
                    case "ru": return "Валовые продажи";
                    case "sr": return "Neto prodaja";
                    case "ta": return "நிகர விற்பனை";
                    case "tr": return "Net Satışlar";
                    case "vi": return "Doanh số thuần";
                }
                // English fallback for every name outside the 22 codes above, including any name
                // in a different letter case.
                return "Net Sales";
            }
        }

        /// <summary>
        /// Translated for the widest set of codes in this class declaration, 46 cases. These
        /// include "az", "bn", "fy", "gl", "ka", "kk", "mn", "ne", "sv" and "ur", which no other
        /// property here translates, so under those names this caption is localized while its
        /// neighbours fall back to English.
        /// </summary>
        internal static string New_account
        {
            get
            {
                // Each property owns its own switch, so a code added to this list changes only
                // this caption. Giving a language full coverage means adding a case to every
                // property separately.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "حساب جديد";
                    case "az": return "Yeni hesab";
                    case "bg": return "Нова сметка";
                    case "bn": return "নতুন হিসাব";
                    case "bs": return "Novi račun";
                    case "cs": return "Nový účet";
                    case "da": return "Ny konto";
                    case "de": return "Neues Konto";
                    case "dv": return "އައު އެކައުންޓް";
                    case "el": return "Νέος Λογαριασμός";
                    case "es": return "Nueva cuenta";
                    case "et": return "Uus konto";
                    case "fa": return "حساب جدید";
                    case "fi": return "Uusi tili";
                    case "fr": return "Nouveau compte";
                    case "fy": return "Nij Akkount";
                    case "gl": return "Nova conta";
                    case "hr": return "Novi konto";
                    case "hu": return "Új számla";
                    case "id": return "Akun Baru";
                    case "is": return "Nýr reikningur";
                    case "it": return "Nuovo Conto";
                    case "ka": return "ახალი ანგარიში";
                    case "kk": return "Жаңа тіркелгі";
                    case "lt": return "Nauja sąskaita";
                    case "mk": return "Нова сметка";
                    case "mn": return "Шинэ данс";
                    case "ms": return "Akaun baru";
                    case "ne": return "नया खाता";
                    case "nl": return "Nieuw Account";
                    case "no": return "Ny konto";
                    case "pl": return "Nowe konto";
                    case "pt": return "Nova Conta";
                    case "ro": return "Cont nou";
                    case "ru": return "Новый счет";
                    case "sk": return "Nový účet";
                    case "sl": return "Nov konto";
                    case "sr": return "Novi račun";
                    case "sv": return "Nytt konto";
                    case "ta": return "புதிய கணக்கு";
                    case "th": return "เพิ่มบัญชีใหม่";
                    case "tr": return "Yeni hesap";
                    case "uk": return "Новий рахунок";
                    case "ur": return "نیا کھاتہ";
                    case "vi": return "Tài khoản mới";
                    // This is the only region-qualified label in the class declaration. Because
                    // matching is exact, it is taken only when Name is exactly "zh-CN", so "zh",
                    // "zh-TW" or "zh-cn" return "New Account" instead.
                    case "zh-CN": return "新账户";
                }
                // Fallback for every unmatched name, a bare "zh" among them.
                return "New Account";
            }
        }

        /// <summary>
        /// Covers a narrower set than New_account. "cs" has a case there but not here, so with Name
        /// "cs" New_account yields "Nový účet" while this property yields "New Bank Account", and a
        /// screen using both shows two languages.
        /// </summary>
        internal static string NewBankAccount
        {
            get
            {
                // The switch is evaluated from scratch on each read, so the cost is one property
                // read plus one string comparison lookup per access. Nothing is memoized per
                // language.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "حساب بنكي جديد";
                    case "bg": return "Нова банкова сметка";
                    case "bs": return "Novi žiro račun";
                    case "da": return "Ny bank konto";
                    case "de": return "Neues Bankkonto";
                    case "dv": return "އައު ބޭންކް އެކައުންޓެއް އިތުރުުކުރޭ";
                    case "el": return "Νέος Τραπεζικός Λογαριασμός";
                    case "es": return "Nueva Cuenta Bancaria";
                    case "et": return "Uus pangakonto";
                    case "fa": return "حساب بانکی جدید";
                    case "fi": return "Uusi pankkitili";
                    case "fr": return "Nouveau compte bancaire";
                    case "hr": return "Novi bankovni račun";
                    case "hu": return "Új bankszámla";
                    case "id": return "Akun Bank Baru";
                    case "is": return "Nýr bankareikningur";
                    case "it": return "Nuovo Conto Bancario";
                    case "lt": return "Nauja Banko sąskaita";
                    case "mk": return "Нова Банкарска Сметка";
                    case "ms": return "Akaun Bank Baru";
                    case "nl": return "Nieuwe bankrekening";
                    case "no": return "Ny bank konto";
                    case "pl": return "Nowy rachunek";
                    case "pt": return "Nova Conta Bancária";
                    case "ro": return "Cont bancar nou";
                    case "ru": return "Новый банковский счет";
                    case "sk": return "Nový bankový účet";
                    case "sl": return "Nov bančni račun";
                    case "sr": return "Novi bankovni račun";
                    case "ta": return "புதிய வங்கி கணக்கு";
                    case "th": return "สร้างบัญชีธนาคารใหม่";
                    case "tr": return "Yeni Banka Hesabı";
                    case "uk": return "Новий банківський рахунок";
                    case "vi": return "Tài khoản ngân hàng mới";
                }
                return "New Bank Account";
            }
        }

        /// <summary>
        /// Translated for 15 codes. "ar", "fr", "it" and "no" have no case here, so under those
        /// names the caption comes from the English fallback below.
        /// </summary>
        internal static string NewBillableTimeAdjustment
        {
            get
            {
                // A code present in other switches but absent here is not an error. It simply
                // reaches the return after the switch, so a missing translation degrades to
                // English rather than to an empty string or an exception.
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return "Ny ændring af fakturerbar tid";
                    case "de": return "neue abrechenbare Zeit-Anpassung";
                    case "dv": return "އައު ބިލްކުރެވޭ ވަޤުތު އެޖަސްޓްމަންޓް";
                    case "el": return "Νέα Προσαρμογή Χρεώσιμου Χρόνου";
                    case "es": return "Nuevo Ajuste de Tiempo Facturable";
                    case "et": return "Uus tasustatava aja seadistus";
                    case "fi": return "Muuta laskutettavaa työaikaa";
                    case "hu": return "Új számlázható óraszám beállítás";
                    case "id": return "Input baru Penyesuaian Waktu Tertagih";
                    case "is": return "Nýr innheimtur tími - Leiðrétting";
                    case "nl": return "Nieuwe Aanpassing Factureerbare Tijd";
                    case "pt": return "Ajustar Tempo Gasto";
                    case "ru": return "Новая корректировка учетного времени";
                    case "ta": return "புதிய பணமாக்கக்கூடிய நேர மாற்றம்";
                    case "vi": return "Điều chỉnh thời gian lập hóa đơn mới";
                }
                return "New Billable Time Adjustment";
            }
        }

        /// <summary>
        /// Its codes are those of NewBillableTimeAdjustment plus "no". With Name "no" this getter
        /// returns "Ny Time Loggføring", while the adjustment caption for the same name is the
        /// English fallback.
        /// </summary>
        internal static string NewBillableTimeEntry
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return "Ny indtastning af fakturerbar tid";
                    case "de": return "neuer verrechenbarer Zeit-Eintrag";
                    case "dv": return "އައު ބިލްކުރެވޭ ވަޤުތު އެންޓްރީ";
                    case "el": return "Νέα Καταχώριση Χρεώσιμου Χρόνου";
                    case "es": return "Nueva Entrada de Tiempo Facturable";
                    case "et": return "Uus tasustatava aja sisestus";
                    case "fi": return "Uusi laskutettavan työajan merkintä";
                    case "hu": return "Új számlázott óra bevitel";
                    case "id": return "Input Baru Waktu Tertagih";
                    case "is": return "Ný innheimtanleg tímafærsla";
                    case "nl": return "Nieuwe Factureerbare Tijd Post";
                    case "no": return "Ny Time Loggføring";
                    case "pt": return "Nova Entrada de Tempo Gasto";
                    case "ru": return "Новая запись учета времени";
                    case "ta": return "புதிய பணமாக்கக்கூடிய நேரப் பதிவு";
                    case "vi": return "Nhập thời gian lập hóa đơn mới";
                }
                return "New Billable Time Entry";
            }
        }

        /// <summary>
        /// Several codes carry identical literals here, such as "bs", "hr" and "sr". Each is its
        /// own case with its own copy of the text, so editing one leaves the others unchanged.
        /// </summary>
        internal static string NewCashAccount
        {
            get
            {
                // Each case ends in return, so control leaves the getter at the first match and
                // never reaches the fallback. C# would reject a non-empty case that ran on into
                // the next label, so every new case needs its own return.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "حساب نقدي جديد";
                    case "bg": return "Нова сметка (налични пари)";
                    case "bs": return "Novi gotovinski račun";
                    case "da": return "Ny Kasse";
                    case "de": return "Neues Geldkonto";
                    case "dv": return "އައު ކޭޝް އެކައުންޓެއް އިތުރުކުރޭ";
                    case "el": return "Νέος Λογαριασμός Μετρητών";
                    case "es": return "Nueva Cuenta en Efectivo";
                    case "et": return "Uus sularahakonto";
                    case "fa": return "حساب صندوق جدید";
                    case "fi": return "Uusi kassatili";
                    case "fr": return "Nouveau compte de trésorerie";
                    case "hr": return "Novi gotovinski račun";
                    case "hu": return "Új készpénz számla";
                    case "id": return "Akun Kas Baru";
                    case "is": return "Nýr staðgreiðslureikningur";
                    case "it": return "Nuovo Conto Cassa";
                    case "mk": return "Нова Готовинска Сметка";
                    case "ms": return "Akaun Tunai Baru";
                    case "nl": return "Nieuwe Kas Rekening";
                    case "no": return "Ny kontant konto";
                    case "pl": return "Nowy rachunek gotówkowy";
                    case "pt": return "Nova Conta Dinheiro";
                    case "ro": return "Cont nou de numerar";
                    case "ru": return "Новый наличный счет";
                    case "sl": return "Nov gotovinski račun";
                    case "sr": return "Novi gotovinski račun";
                    case "ta": return "புதிய பண கணக்கு";
                    case "th": return "สร้างบัญชีเงินสดใหม่";
                    case "tr": return "Yeni Nakit Hesabı";
                    case "uk": return "Новий готівковий рахунок";
                    case "vi": return "Tài khoản tiền mặt mới";
                }
                return "New Cash Account";
            }
        }

        /// <summary>
        /// Translated for only seven codes: "de", "el", "et", "is", "nl", "ru" and "ta". Any other
        /// name, even codes covered almost everywhere else, such as "fr" or "es", gets "New Credit
        /// Allocation".
        /// </summary>
        internal static string NewCreditAllocation
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "de": return "Neue Kreditzuweisung";
                    case "el": return "Πίστωση";
                    case "et": return "Uus krediidi määramine";
                    case "is": return "Ný Credit úthlutun";
                    case "nl": return "Nieuwe krediet toewijzing";
                    case "ru": return "Новое авансовое распределение";
                    case "ta": return "புதிய பற்று ஒதுக்கீடு";
                }
                // Because the list above is so short, this line is the result for most languages
                // the other properties translate.
                return "New Credit Allocation";
            }
        }

        /// <summary>
        /// Covers 24 codes. With Name "mk" the "mk" case wins. A code that appears in NewCustomer
        /// but not here, such as "bs", returns "New Credit Note".
        /// </summary>
        internal static string NewCreditNote
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "ملاحظة إئتمان جديدة";
                    case "bg": return "Нова кредитна нота";
                    case "da": return "Ny kreditnote";
                    case "de": return "Neue Gutschrift";
                    case "dv": return "އައު ކްރެޑިޓް ނޯޓް";
                    case "el": return "Νέο Πιστωτικό Σημείωμα";
                    case "es": return "Nueva Nota de Crédito";
                    case "et": return "Uus kreeditaviis";
                    case "fi": return "Uusi hyvityslasku";
                    case "fr": return "Nouvel Avoir";
                    case "hu": return "Új visszatérítés";
                    case "id": return "Catatan kredit baru";
                    case "is": return "Nýr Kredit reikningur";
                    case "it": return "Nuova Nota di Credito";
                    case "mk": return "Ново книжно одобрение";
                    case "nl": return "Nieuwe Creditnota";
                    case "no": return "Nytt kredittnotat";
                    case "pl": return "Nowa nota kredytowa";
                    case "pt": return "Nova Nota de Crédito";
                    case "ru": return "Новое списание с продажи";
                    case "sr": return "Novo knjižno odobrenje";
                    case "ta": return "புதிய வரவு குறிப்பு";
                    case "tr": return "Yeni Alacak Dekontu";
                    case "vi": return "Giấy báo có mới";
                }
                return "New Credit Note";
            }
        }

        /// <summary>
        /// Labels are not in alphabetical order here ("tr" and "ta" come before "fi" and "fr"),
        /// which does not change the result, because selection is by equality and not by position.
        /// The compiler rejects two identical labels in one switch, so reordering or adding a code
        /// cannot silently shadow another.
        /// </summary>
        internal static string NewCustomer
        {
            get
            {
                // Covers 34 codes, including "cs" and "sk", which most of the properties below do
                // not translate.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "عميل جديد";
                    case "bg": return "Нов клиент";
                    case "bs": return "Novi kupac";
                    case "cs": return "Nový zákazník";
                    case "da": return "Ny kunde";
                    case "de": return "Neuer Kunde";
                    case "dv": return "އައު ކަސްޓަމަރުން";
                    case "el": return "Νέος Πελάτης";
                    case "es": return "Nuevo Cliente";
                    case "et": return "Uus klient";
                    case "fa": return "خریدار جدید";
                    case "hr": return "Novi kupac";
                    case "hu": return "Új vevő";
                    case "id": return "Pelanggan Baru";
                    case "is": return "Nýr viðskiptavinur";
                    case "it": return "Nuovo Cliente";
                    case "lt": return "Naujas Pirkėjas";
                    case "mk": return "Нов Клиент";
                    case "ms": return "Pelanggan Baru";
                    case "nl": return "Nieuwe klant";
                    case "no": return "Ny kunde";
                    case "pl": return "Nowy klient";
                    case "pt": return "Novo Cliente";
                    case "ru": return "Новый покупатель";
                    case "sk": return "Nový zákazník";
                    case "sl": return "Nov kupec";
                    case "sr": return "Novi klijent";
                    case "th": return "เพิ่มลูกค้าใหม่";
                    case "tr": return "Yeni Müşteri";
                    case "ta": return "புதிய வாடிக்கையாளர்";
                    case "fi": return "Uusi asiakas";
                    case "fr": return "Nouveau client";
                    case "uk": return "Новий клієнт";
                    case "vi": return "Khách hàng mới";
                }
                return "New Customer";
            }
        }

        /// <summary>
        /// Covers 17 codes and omits "ar" and "ru", so under those names the caption is the English
        /// fallback even though NetPurchases and NetSales are translated for them.
        /// </summary>
        internal static string NewCustomField
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return "Nyt brugertilrettet felt";
                    case "de": return "neues benutzerdefiniertes Feld";
                    case "dv": return "އައު ކަސްޓަމް ފީލްޑް";
                    case "el": return "Νέο Προσαρμοσμένο Πεδίο";
                    case "es": return "Nuevo Campo Personalizado";
                    case "et": return "Uus lisaväli";
                    case "fi": return "Uusi muunneltava kenttä";
                    case "fr": return "Nouveau champs personnalisé";
                    case "hu": return "Új egyedi mező";
                    case "id": return "Input baru Buatan Sendiri";
                    case "is": return "Nýjan sérstilltan reit";
                    case "lt": return "Naujas Naudotojo laukas";
                    case "nl": return "Nieuw Eigen Veld";
                    case "no": return "Nytt Egendefinert Felt";
                    case "pt": return "Novo Campo Personalizado";
                    case "ta": return "புதிய த்னிப்பயன் புலம்";
                    case "vi": return "Phạm vi tùy chỉnh mới";
                }
                return "New Custom Field";
            }
        }

        /// <summary>
        /// Covers 19 codes. Its English fallback is the only one in this class declaration written
        /// with lowercase words, and it is returned exactly as spelled, with no capitalization
        /// applied by the getter.
        /// </summary>
        internal static string NewCustomTaxCode
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "رمز ضريبي للجمارك جديد";
                    case "da": return "Ny tilrettet moms kode";
                    case "de": return "Neues benutzerdefiniertes Steuerkennzeichen";
                    case "dv": return "އައު އަމިއްލަ ޓެކްސްކޯޑް";
                    case "el": return "Νέα προσαρμοσμένη κατηγορία Φ.Π.Α.";
                    case "es": return "Nuevo código de impuesto personalizado";
                    case "et": return "Uus maksukood";
                    case "fi": return "Uusi muutettava Alv -koodi";
                    case "fr": return "Nouveau code de taxation personnalisé";
                    case "hu": return "Új egyedi adó azonosító";
                    case "id": return "Kode Pajak Baru non-standard";
                    case "is": return "Ný VSK prósentu upps.";
                    case "nl": return "Nieuw aangepast BTW tarief";
                    case "no": return "Ny egendefinert skatteklasse";
                    case "pl": return "Nowy własny kod podatkowy";
                    case "pt": return "Usar novo código fiscal";
                    case "ru": return "Новый собственный код налога";
                    case "ta": return "புதிய தனிப்பயன் வரிக் குறியீடு";
                    case "vi": return "Mã số thuế tùy chỉnh mới";
                }
                return "New custom tax code";
            }
        }

        /// <summary>
        /// With Name "sl" this returns "Novo obvestilo dostave". With "hr", which is not listed
        /// here, it returns "New Delivery Note", although "hr" is translated by New_account and
        /// NewCustomer.
        /// </summary>
        internal static string NewDeliveryNote
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "سند تسليم جديد";
                    case "bg": return "Нов приемно-предавателен протокол";
                    case "bs": return "Nova bilješka isporuke";
                    case "da": return "Ny leveringsbemærkning";
                    case "de": return "Neuer Lieferschein";
                    case "dv": return "އައު ޑެލިވަރީ ނޯޓް";
                    case "el": return "Νέο Δελτίο Αποστολής";
                    case "es": return "Nueva Nota de Entrega";
                    case "et": return "Uus saateleht";
                    case "fi": return "Uusi lähetysluettelo";
                    case "fr": return "Créer un nouveau bon de livraison";
                    case "hu": return "Új szállítólevél";
                    case "id": return "Buat Surat Jalan";
                    case "is": return "Ný skýring";
                    case "mk": return "Испратници";
                    case "ms": return "Nota Penghantaran Baru";
                    case "nl": return "Nieuwe Leveringsnota";
                    case "no": return "Ny bekreftelse";
                    case "pl": return "Nowy list przewozowy";
                    case "pt": return "Nova Nota de Entrega";
                    case "ru": return "Новая расходная накладная";
                    case "sl": return "Novo obvestilo dostave";
                    case "sr": return "Nova beleška o isporuci";
                    case "ta": return "புதிய விநியோக குறிப்பு";
                    case "tr": return "Yeni Sevk İrsaliyesi";
                    case "vi": return "Phiếu giao hàng mới";
                }
                return "New Delivery Note";
            }
        }

        /// <summary>
        /// Covers 15 codes and has no "fr" or "hu" case, even though both appear in most
        /// neighbouring switches, so those names get "New Depreciation Entry".
        /// </summary>
        internal static string NewDepreciationEntry
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "إدخال وصف جديد";
                    case "da": return "Ny afskrivning";
                    case "de": return "Neuer Abschreibungs-Eintrag";
                    case "dv": return "އައު ޑިޕްރިސިއޭޝަން އެންޓްރީ";
                    case "el": return "Νέα Καταχώρηση Αποσβέσεων";
                    case "es": return "Nueva Entrada de Depreciación";
                    case "et": return "Uue kulumi sisestus";
                    case "fi": return "Uusi poistomerkintä";
                    case "id": return "Input baru Penyusutan";
                    case "is": return "Nýjar afskriftir - Færslur";
                    case "nl": return "Nieuwe Afschrijving";
                    case "pt": return "Nova Amortização";
                    case "ru": return "Новая запись аммортизации";
                    case "ta": return "புதிய தேய்மான பதிவு";
                    case "vi": return "Khoản mục khấu hao mới";
                }
                return "New Depreciation Entry";
            }
        }

        /// <summary>
        /// Covers 18 codes. It lacks "ar" and "pt", so with either name the English fallback below
        /// is returned.
        /// </summary>
        internal static string NewExchangeRates
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return "Ny vekselkurs";
                    case "de": return "Neue Wechselkurse";
                    case "dv": return "އައު އެކްސްޗޭންޖް ރޭޓް";
                    case "el": return "Νέα Ισοτιμία Συναλλάγματος";
                    case "es": return "Nuevo Tipo de Cambio";
                    case "et": return "Uus vahetuskurss";
                    case "fi": return "Uusi valuuttakurssi";
                    case "fr": return "Nouveaux taux de change";
                    case "hu": return "Új deviza árfolyam";
                    case "is": return "Nýjar gjaldmiðlaskráningar";
                    case "lt": return "Nauji Valiutų kursai";
                    case "nl": return "Nieuwe wisselkoersen";
                    case "no": return "Ny Valutakurs";
                    case "ru": return "Новый курс валюты";
                    case "sr": return "Novi devizni kursevi";
                    case "ta": return "புதிய நாணயமாற்று வீதம்";
                    case "tr": return "Yeni Döviz Kurları";
                    case "vi": return "Tỷ giá hối đoái mới";
                }
                return "New Exchange Rates";
            }
        }

        /// <summary>
        /// Every literal here is fixed text with no format placeholders, so callers need no
        /// formatting step. The result can be shown or concatenated directly.
        /// </summary>
        internal static string NewExpenseClaim
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "نموذج مطالبة جديد";
                    case "bg": return "Ново искане за разход";
                    case "da": return "Ny gebyr sats";
                    case "de": return "Neue Spesenabrechnung";
                    case "dv": return "އައު އެކްސްޕެންސް ކްލެއިމް";
                    case "el": return "Νέα Δαπάνη Κίνησης";
                    case "es": return "Nueva Declaración de Gasto";
                    case "et": return "Uus kuluhüvituse nõue";
                    case "fi": return "Uusi matka- ja kululasku";
                    case "fr": return "Nouvelle réclamation de rembousement de dépense";
                    case "hu": return "Új Költségelszámolás";
                    case "id": return "Klaim Beban Baru";
                    case "is": return "Krafa um bættan kostnað";
                    case "mk": return "Нова Каса Исплати";
                    case "nl": return "Nieuwe Onkostennota";
                    case "no": return "Nytt refusjonskrav";
                    case "pl": return "Nowy wydatek osobisty";
                    case "pt": return "Nova Reclamação de Despesa";
                    case "ru": return "Заявка о расходах";
                    case "sr": return "Zahtev za refundiranje troškova";
                    case "ta": return "புதிய செலவின கேட்பு";
                    case "tr": return "Yeni Borç ile Ödeme";
                    case "vi": return "Chi phí bồi thường mới";
                }
                return "New Expense Claim";
            }
        }

        /// <summary>
        /// Covers 19 codes and has no "no" case, so under Name "no" this caption is English while
        /// NewExpenseClaim above is translated.
        /// </summary>
        internal static string NewFixedAsset
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "موجود ثابت جديد";
                    case "da": return "Nyt anlægsaktiv";
                    case "de": return "Neues Anlagevermögen";
                    case "dv": return "އައު ފިކްސްޑް އެސެޓް";
                    case "el": return "Νέο Πάγιο Ενεργητικό";
                    case "es": return "Nuevo Activo Fijo";
                    case "et": return "Uus põhivara";
                    case "fi": return "Uusi kiinteäomaisuus";
                    case "fr": return "Nouvelle immobilisation corporelle";
                    case "hu": return "Új tárgyi eszköz";
                    case "id": return "Input baru Aktiva Tetap";
                    case "is": return "Lagfærð ráðstöfun";
                    case "nl": return "Nieuwe Vaste Activa";
                    case "pt": return "Novo Ativo Fixo";
                    case "ru": return "Новое имущество";
                    case "sr": return "Nova osnovna sredstva";
                    case "ta": return "புதிய நிரந்தர சொத்து";
                    case "tr": return "Yeni Duran Varlık";
                    case "vi": return "Tài sản cố định mới";
                }
                return "New Fixed Asset";
            }
        }

        /// <summary>
        /// Has no "ar" case, unlike NewMember below. With Name "ar", a screen showing both captions
        /// gets an English group label beside an Arabic member label.
        /// </summary>
        internal static string NewGroup
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return "Ny gruppe";
                    case "de": return "Neue Gruppe";
                    case "dv": return "އައު ގްރޫޕް";
                    case "el": return "Νέα ομάδα";
                    case "es": return "Nuevo Grupo";
                    case "et": return "Uus grupp";
                    case "fi": return "Uusi ryhmä";
                    case "fr": return "Nouveau Groupe";
                    case "hu": return "Új csoport";
                    case "id": return "Input Grup baru";
                    case "is": return "Nýr hópur";
                    case "lt": return "Nauja Grupė";
                    case "nl": return "Nieuwe Groep";
                    case "no": return "Ny Gruppe";
                    case "sr": return "Nova grupa";
                    case "ta": return "புதிய தொகுதி";
                    case "tr": return "Yeni Grup";
                    case "vi": return "Nhóm mới";
                }
                return "New Group";
            }
        }

        /// <summary>
        /// Covers 19 codes. "fr" is absent, so French users see "New Inventory Item" here while
        /// NewFixedAsset is translated for them.
        /// </summary>
        internal static string NewInventoryItem
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "صنف جديد للمخزون";
                    case "da": return "Ny lagervare";
                    case "de": return "Neuer Inventarposten";
                    case "dv": return "އައު އިންވެންޓްރީ އައިޓަމް";
                    case "el": return "Νέο Είδος Αποθήκης";
                    case "es": return "Nuevo Artículo de Inventario";
                    case "et": return "Uus laoartikkel";
                    case "fi": return "Uusi varastonimike";
                    case "hu": return "Új eszköz";
                    case "id": return "Input baru Jenis Persediaan Barang";
                    case "is": return "Skrá nýja vöru";
                    case "nl": return "Nieuw Voorraad Item";
                    case "no": return "Ny Lager Vare";
                    case "pt": return "Novo Inventário de Bens";
                    case "ru": return "Новый товар";
                    case "sr": return "Nova stavka inventara";
                    case "ta": return "புதிய சரக்கு பொருள்";
                    case "tr": return "Yeni Stok Ürünü";
                    case "vi": return "Mục hàng tồn kho mới";
                }
                return "New Inventory Item";
            }
        }

        /// <summary>
        /// Covers 31 codes, including "fa", "th" and "uk", so under those names the journal caption
        /// is localized while narrower properties such as NewMember return English.
        /// </summary>
        internal static string NewJournalEntry
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "قيد يومية جديد";
                    case "bg": return "Нов запис";
                    case "bs": return "Novi unos u dnevnik";
                    case "da": return "Ny bogføring";
                    case "de": return "Neuer Journaleintrag";
                    case "dv": return "އައު ޖާރނަލް އެންޓްރީ";
                    case "el": return "Νέα Εγγραφή Βιβλίου";
                    case "es": return "Nuevo Asiento en el Diario";
                    case "et": return "Uus pearaamatu kanne";
                    case "fa": return "ایجاد سند جدید";
                    case "fi": return "Uusi kirjanpitovienti";
                    case "fr": return "Nouvelle entrée de journal";
                    case "hr": return "Nova stavka dnevnika";
                    case "hu": return "Új naplóbejegyzés";
                    case "id": return "Entri Jurnal Baru";
                    case "is": return "Ný dagbókarfærsla";
                    case "it": return "Nuova Scrittura Giornale";
                    case "lt": return "Naujas Žurnalo įrašas";
                    case "mk": return "Ново Книжење";
                    case "nl": return "Nieuwe journaalpost";
                    case "no": return "Ny postering";
                    case "pl": return "Nowy wpis księgi";
                    case "pt": return "Novo Lançamento Contabilistico";
                    case "ru": return "Новая операция";
                    case "sl": return "Nov vnos v dnevnik";
                    case "sr": return "Novo knjiženje";
                    case "ta": return "புதிய குறிப்பேட்டுப் பதிவு";
                    case "th": return "ทำการบันทึกบัญชี";
                    case "tr": return "Yeni Yevmiye Kaydı";
                    case "uk": return "Нова проводка";
                    case "vi": return "Bút toán nhật ký mới";
                }
                return "New Journal Entry";
            }
        }

        /// <summary>
        /// Covers 20 codes and lacks "ru", so with Name "ru" this caption is English while the
        /// neighbouring NewJournalEntry is translated.
        /// </summary>
        internal static string NewMember
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "مشترك جديد";
                    case "da": return "Nyt medlem";
                    case "de": return "Neues Mitglied";
                    case "dv": return "އައު މެމްބަރ";
                    case "el": return "Νέος Εταίρος";
                    case "es": return "Nuevo Miembro";
                    case "et": return "Uus liige";
                    case "fi": return "Uusi jäsen";
                    case "fr": return "Nouveau membre";
                    case "hu": return "Új tag";
                    case "id": return "Anggota Baru";
                    case "is": return "Nýr meðlimur";
                    case "lt": return "Naujas narys";
                    case "nl": return "Nieuw Lid";
                    case "no": return "Nytt Medlem";
                    case "pt": return "Novo Membro";
                    case "sr": return "Novi član";
                    case "ta": return "புதிய உறுப்பினர்";
                    case "tr": return "Yeni Üye";
                    case "vi": return "Thành viên mới";
                }
                // Final fallback of the class declaration, returned for any name outside the 20
                // codes above.
                return "New Member";
            }
        }
    }
}
