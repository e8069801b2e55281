/*
 * Supplies the on-screen text for accounting and payment labels in the current language, one
 * read-only property per label. Each getter reads LanguageInfo.Current.Name at the moment it is
 * called, compares it with a fixed set of language codes, and returns the matching translation or
 * an English fallback when nothing matches. No result is cached and no state is shared between
 * properties, so they can be read in any order. The same property can return different text before
 * and after the current language changes.
 */
namespace ManagerServer.Globalization
{
    internal static partial class Strings
    {
        /// <summary>
        /// Label for a business logo. Its switch covers 33 language codes. Codes that other
        /// properties here do translate, such as "af", "az" or "zh-CN", are missing from this list,
        /// so under those languages this label comes back in English while neighbouring labels on
        /// the same screen are translated.
        /// </summary>
        internal static string BusinessLogo
        {
            // Getter only, with no backing field, so every read runs the switch again and nothing
            // can be assigned to the property.
            get
            {
                // A C# switch on a string tests each case with ordinary string equality, which is
                // exact and case-sensitive. A Name of "de-DE" or "DE" therefore does not match
                // "de" and falls to the English default, and so does a null Name.
                switch(LanguageInfo.Current.Name)
                {
                // Each case label is one complete value of Name. The compiler rejects a repeated
                // label in one switch, so each code appears at most once per property, although
                // different codes may return the same text.
                case "ar": return "شعار النشاط (الشركة)";
                case "bg": return "Лого на предприятието";
                case "bs": return "Poslovni logo";
                case "cs": return "Logo firmy";
                case "da": return "Logo";
                case "de": return "Unternehmenslogo";
                case "dv": return "ވިޔަފާރި ލޯގޯ";
                case "el": return "Λογότυπο Εταιρείας";
                case "es": return "Logotipo de Empresa";
                case "et": return "Ettevõtte logo";
                case "fa": return "علامت تجاری / لوگوی شرکت";
                case "fi": return "Yrityksen logo";
                case "fr": return "Logo d&#39;entreprise";
                case "hr": return "Logo tvrtke";
                case "hu": return "Céglogó";
                case "id": return "Logo Perusahaan";
                case "is": return "Merki (Logo) fyrirtækis";
                case "it": return "Logo Impresa";
                case "lt": return "Verslo logotipas";
                case "mk": return "Бизнис Лого";
                case "ms": return "Logo Perniagaan";
                case "nl": return "Bedrijfslogo";
                case "no": return "Firmalogo";
                case "pl": return "Logo";
                case "pt": return "Logótipo do Negócio";
                case "ru": return "Логотип бизнеса";
                case "sl": return "Poslovni logotip";
                case "sr": return "Poslovni logo";
                case "ta": return "வர்த்தக சின்னம்";
                case "th": return "โลโก้ธุรกิจ";
                case "tr": return "Şirket Logosu";
                case "uk": return "Логотип бізнесу";
                case "vi": return "Logo kinh doanh";
                // Reached for every code not listed above and for a null Name, because a null
                // string matches no constant case label. This English text is what users of
                // unsupported or unset languages see.
                default: return "Business Logo";
                }
            }
        }

        /// <summary>
        /// Label for a cancel action. It covers 44 codes, which makes it one of the more widely
        /// translated labels in this class, behind only Card_number and Cardholder_name.
        /// </summary>
        internal static string Cancel
        {
            get
            {
                // LanguageInfo.Current is evaluated again on each read. Text read and kept before
                // a language switch stays in the old language, while a fresh read returns the new
                // one.
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "إلغاء";
                case "az": return "Ləğv et";
                case "bg": return "Отмяна";
                case "bn": return "বিলুপ্ত করুন";
                case "bs": return "Otkaži";
                case "cs": return "Zrušit";
                case "da": return "Fortryd";
                case "de": return "Abbrechen";
                case "dv": return "ކެންސަލް";
                case "el": return "Ακύρωση";
                // "es", "gl" and "pt" all return "Cancelar", just as "id" and "ms" share "Batal"
                // and "no" and "sv" share "Avbryt". Each still needs its own label, because
                // matching is done on the whole code and not on the text.
                case "es": return "Cancelar";
                case "et": return "Tühista";
                case "fa": return "انصراف";
                case "fi": return "Peruuta";
                case "fr": return "Annuler";
                case "fy": return "Annulearje";
                case "gl": return "Cancelar";
                case "hr": return "Poništeno";
                case "hu": return "Mégse";
                case "id": return "Batal";
                case "is": return "Hætta við";
                case "it": return "Annulla";
                case "ka": return "გაუქმება";
                case "lt": return "Atšaukti";
                case "mk": return "Откажи";
                case "mn": return "Гарах";
                case "ms": return "Batal";
                case "ne": return "रद्द गर्नुहोस";
                case "nl": return "Annuleren";
                case "no": return "Avbryt";
                case "pl": return "Anuluj";
                case "pt": return "Cancelar";
                case "ro": return "Anulați";
                case "ru": return "Отменен";
                case "sk": return "Zrušiť";
                case "sl": return "Prekliči";
                case "sr": return "Otkaži";
                case "sv": return "Avbryt";
                case "ta": return "ரத்துசெய்";
                case "th": return "ยกเลิก";
                case "tr": return "İptal";
                case "uk": return "Відмінити";
                case "ur": return "ضائع کریں";
                case "vi": return "Huỷ";
                // English fallback for the 44-code list above, also used when Name is null.
                default: return "Cancel";
                }
            }
        }

        /// <summary>
        /// Label for capital accounts. It translates only 18 codes, so common codes such as "bg",
        /// "fr", "it" and "pl" get the English default here, even though they are translated in
        /// most other properties in this class.
        /// </summary>
        internal static string CapitalAccounts
        {
            get
            {
                // Same exact, case-sensitive match on the current language name as the other
                // properties. Adding a language means adding one case line, and nothing else
                // changes.
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "حساب راس المال";
                case "da": return "Kapital konto";
                case "de": return "Kapitalkonten";
                case "dv": return "ކެޕިޓަލް އެކައުންޓްތައް";
                case "el": return "Λογαριασμοί εταίρων";
                case "es": return "Cuentas de Capital";
                case "et": return "Kapitali kontod";
                case "fi": return "Pääomatilit";
                case "id": return "Neraca Modal";
                case "is": return "Fjármagns reikningar";
                case "nl": return "Kapitaalrekeningen";
                case "no": return "Kapitalregnskap";
                case "pt": return "Contas de Capital";
                case "ru": return "Счета инвесторов";
                case "sr": return "Račun kapitala";
                case "ta": return "முதலின கணக்குகள்";
                case "tr": return "Sermaye Hesapları";
                case "vi": return "Tài khoản vốn";
                // English fallback for every code missing from the short 18-code list above.
                default: return "Capital accounts";
                }
            }
        }

        /// <summary>
        /// Label for a payment card number. It covers 60 codes, exactly the same set as
        /// Cardholder_name, so whenever one of these two labels is translated the other is too.
        /// Only these two properties in this class list "zh-TW".
        /// </summary>
        internal static string Card_number
        {
            get
            {
                // Region-qualified codes appear as separate labels next to two-letter ones. The
                // whole Name must equal the label text, so no fallback from a regional code to its
                // base language takes place.
                switch(LanguageInfo.Current.Name)
                {
                case "af": return "Kaartnummer";
                case "ar": return "رقم البطاقة";
                case "az": return "Kart nömrəsi";
                case "bg": return "Номер на карта";
                case "bn": return "কার্ড নম্বর";
                case "bs": return "Broj kartice";
                case "cs": return "Číslo karty";
                case "da": return "Kortnummer";
                case "de": return "Karten-Nummer";
                case "dv": return "ކާޑުގެ ނަންބަރު";
                case "el": return "Αριθμός κάρτας";
                case "es": return "Número de la tarjeta";
                case "et": return "Kaardi number";
                case "fa": return "شماره کارت";
                case "fi": return "Kortin numero";
                case "fr": return "Numéro de la carte";
                case "fy": return "Kaartnûmer";
                case "gl": return "Número de tarxeta";
                case "gu": return "પત્તાની સંખ્યા";
                case "he": return "מספר כרטיס";
                case "hi": return "कार्ड नंबर";
                case "hr": return "Broj kartice";
                case "hu": return "Kártyaszám";
                case "hy": return "Քարտի համարը";
                case "id": return "Nomor Kartu";
                case "is": return "Kortanúmer";
                case "it": return "Numero carta";
                case "ja": return "カード番号";
                case "ka": return "ბარათის ნომერი";
                case "kn": return "ಕಾರ್ಡ್ ಸಂಖ್ಯೆ";
                case "ko": return "카드 번호";
                case "lt": return "Kortelės numeris";
                case "lv": return "Kartes numurs";
                case "mk": return "Број на Картичка";
                case "ml": return "കാര്\u200Dഡ്\u200C നമ്പര്\u200D";
                case "mn": return "Картын дугаар";
                case "ms": return "Nombor kad";
                case "mt": return "Numru tal-karta";
                case "ne": return "कार्ड नम्बर";
                case "nl": return "Kaartnummer";
                case "no": return "Kortnummer";
                case "pl": return "Numer karty";
                case "pt": return "Número do Cartão";
                case "ro": return "Număr card";
                case "ru": return "Номер карты";
                case "sk": return "Číslo karty";
                case "sl": return "Številka kartice";
                case "sq": return "Numri i kartelës";
                case "sr": return "Broj kartice";
                case "sv": return "Kortnummer";
                case "sw": return "Kadi ya idadi";
                case "ta": return "கடனட்டை எண்";
                case "te": return "కార్డ్ నంబర్";
                case "th": return "เลขที่บัตร";
                case "tr": return "Kart numarası";
                case "uk": return "Номер картки";
                case "ur": return "کارڈ نمبر";
                case "vi": return "Số thẻ";
                // This label matches only the exact string "zh-CN". A Name of plain "zh", or any
                // other Chinese variant, reaches the English default.
                case "zh-CN": return "卡号";
                case "zh-TW": return "身份證號碼";
                // English fallback for any code outside the 60 listed above.
                default: return "Card number";
                }
            }
        }

        /// <summary>
        /// Label for the cardholder's name, shown next to Card_number. Its case list is identical
        /// to that property's: the same 60 codes, including both Chinese regional codes.
        /// </summary>
        internal static string Cardholder_name
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "af": return "Kaarthouer naam";
                case "ar": return "اسم حامل البطاقة";
                case "az": return "Kart sahibinin adı";
                case "bg": return "Име на картодържателя";
                case "bn": return "কার্ডধারীদের নাম";
                case "bs": return "Ime vlasnika kartice";
                case "cs": return "Jméno držitele";
                case "da": return "Kortholders navn";
                case "de": return "Name des Karteninhabers";
                case "dv": return "ކާޑުގެ ވެރިފަރާތުގެ ނަން";
                case "el": return "Όνομα κατόχου κάρτας";
                case "es": return "Nombre del titular de la tarjeta";
                case "et": return "Kaardiomaniku nimi";
                case "fa": return "نام دارنده کارت";
                case "fi": return "Kortinhaltijan nimi";
                case "fr": return "Nom du titulaire de la carte";
                case "fy": return "Kaarthâlder Namme";
                case "gl": return "Nome do titular do tarxeta";
                case "gu": return "કાર્ડધારી નામ";
                case "he": return "שם בעל הכרטיס";
                case "hi": return "कार्डधारक नाम";
                case "hr": return "Ime vlasnika kartice";
                case "hu": return "Kártyabirtokos neve";
                case "hy": return "Քարտապանին անունը";
                case "id": return "Nama Pemegang Kartu";
                case "is": return "Nafn korthafa";
                case "it": return "Nome del titolare della carta";
                case "ja": return "カード会員名";
                case "ka": return "ბარათის მფლობელის სახელი";
                case "kn": return "ಕಾರ್ಡುದಾರ ಹೆಸರು";
                case "ko": return "카드 소유자 이름";
                case "lt": return "Kortelės turėtojo vardas";
                case "lv": return "Kartes lietotāja vārds";
                case "mk": return "Име и презиме на картичката";
                // As in the Malayalam card number label, the escaped zero-width joiner and
                // non-joiner characters are part of the text and must stay exactly where they are.
                case "ml": return "കാര്\u200Dഡ്\u200C ഉടമസ്ഥന്\u200Dറെ പേര്\u200C";
                case "mn": return "Карт эзэмшигчийн нэр";
                case "ms": return "Nama Pemegang Kad";
                case "mt": return "Detentur tal-biljett isem";
                case "ne": return "कार्डवाहकको नाम";
                case "nl": return "Naam Kaarthouder";
                case "no": return "Innehavers navn";
                case "pl": return "Właściciel karty";
                case "pt": return "Nome do Titular do Cartão";
                case "ro": return "Numele deţinătorului de card";
                case "ru": return "Имя владельца карты";
                case "sk": return "Meno držiteľa";
                case "sl": return "Ime imetnika kartice";
                case "sq": return "Emri anëtar";
                case "sr": return "Ime i prezime vlasnika kartice";
                case "sv": return "Kortinnehavarens namn";
                case "sw": return "Cardholder jina";
                case "ta": return "கடனட்டை உரிமையாளர் பெயர்";
                case "te": return "కార్డుహోల్డరు పేరు";
                case "th": return "ชื่อผู้ถือบัตร";
                case "tr": return "Kart sahibinin adı";
                case "uk": return "Ім&#x27;я власника";
                case "ur": return "حامل کارڈ کا نام";
                case "vi": return "Tên chủ thẻ";
                case "zh-CN": return "持卡人姓名";
                // "zh-CN" and "zh-TW" return the same text here, but each code needs its own
                // label, because a switch on a string never matches one code against another.
                case "zh-TW": return "持卡人姓名";
                // English fallback, also used when Name is null.
                default: return "Cardholder name";
                }
            }
        }

        /// <summary>
        /// Label for money held at a bank. It covers 38 codes, the same set as Cash_on_hand, so
        /// these two cash labels are always translated together or both fall back to English.
        /// </summary>
        internal static string Cash_at_bank
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "حساب البنك";
                case "az": return "Bankda olan nəğd vəsait";
                case "bg": return "Пари по сметки";
                case "bn": return "ব্যাংকে জমা";
                case "bs": return "Novac u banci";
                case "da": return "Bankindestående";
                case "de": return "Bankguthaben";
                case "dv": return "ކޭޝް (ބެންކުގައި)";
                case "el": return "Μετρητά στην τράπεζα";
                case "es": return "Dinero en cuenta corriente";
                case "et": return "Arvelduskonto";
                case "fa": return "نقدینگی در حساب بانکی";
                case "fi": return "Rahat ja pankkisaamiset";
                case "fr": return "Liquidités";
                case "fy": return "Jild by bank";
                case "gl": return "Diñeiro en conta";
                case "hr": return "Gotovina u banci";
                case "hu": return "Bankszámla pénz";
                case "id": return "Kas pada Bank";
                case "is": return "Fé í banka";
                case "it": return "Depositi bancari";
                case "lt": return "Pinigai banke";
                case "mk": return "Готовина во банка";
                case "ms": return "Tunai di bank";
                case "nl": return "Banktegoeden";
                case "no": return "Bankinnskudd";
                case "pl": return "Gotówka w banku";
                case "pt": return "Dinheiro no banco";
                case "ro": return "Bani în bancă";
                case "ru": return "Банковские счета";
                case "sk": return "Financie v banke";
                case "sl": return "Denarna sredstva v banki";
                case "sr": return "Gotovina u banci";
                case "ta": return "வங்கியில் உள்ள பணம்";
                case "th": return "เงินฝากธนาคาร";
                case "tr": return "Banka";
                case "uk": return "Гроші в банку";
                case "vi": return "Tiền trong ngân hàng";
                // English fallback for codes outside the 38 listed above.
                default: return "Cash at bank";
                }
            }
        }

        /// <summary>
        /// Label for the cash basis of accounting. It covers 34 codes. "bs", "it", "lt", "sk" and
        /// "th" are missing here although Cash_at_bank and Cash_on_hand translate them, so under
        /// "it" this label is English while the bank and on-hand labels are Italian.
        /// </summary>
        internal static string Cash_basis
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "قاعدة القيد أولاً";
                case "az": return "Nəğdləşmə əsasında";
                case "bg": return "Касова основа";
                case "bn": return "নগদ ভিত্তিক";
                // Under "da" this returns the same text that Cash_on_hand returns under "da". A
                // translated string alone therefore cannot identify which property produced it.
                case "da": return "Kontant";
                case "de": return "nach Geld";
                case "dv": return "ކޭޝް ބޭސިސް";
                case "el": return "Ταμειακή βάση";
                case "es": return "Base de efectivo";
                case "et": return "Kassapõhine";
                case "fa": return "حسابهای نقدی";
                case "fi": return "Maksuperusteinen";
                case "fr": return "Comptabilité de caisse";
                case "fy": return "Kasbasis";
                case "gl": return "Réxime de caixa";
                case "hr": return "Novačana osnova";
                case "hu": return "Pénzforgalmi szemléletű";
                case "id": return "Berdasarkan Tunai";
                case "is": return "Greiðslustaða";
                case "mk": return "Готовинска основа";
                case "ms": return "Asas tunai";
                case "nl": return "Kasbasis";
                case "no": return "Kontantbeholdning";
                case "pl": return "Gotówkowe";
                case "pt": return "Dinheiro Atual";
                case "ro": return "Bazat pe incasări și cheltuieli";
                case "ru": return "Кассовым методом";
                case "sl": return "Po plačani realizaciji";
                case "sr": return "Osnova gotovine";
                case "sv": return "Kontantbaserad rapport";
                case "ta": return "பண அடிப்படை";
                case "tr": return "Nakit Esaslı";
                case "uk": return "За касовим принципом";
                case "vi": return "Cơ sở tiền mặt";
                // English fallback for codes missing from the 34-code list above.
                default: return "Cash basis";
                }
            }
        }

        /// <summary>
        /// Label for cash held on hand, the counterpart of Cash_at_bank, with the same 38 codes.
        /// </summary>
        internal static string Cash_on_hand
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "حساب النقد";
                case "az": return "Əldə olan nəğd vəsait";
                case "bg": return "Налични пари";
                case "bn": return "হাতে নগদ";
                case "bs": return "Blagajna";
                case "da": return "Kontant";
                case "de": return "Barbestand";
                case "dv": return "ކޭޝް އޮން ހޭންޑް";
                case "el": return "Μετρητά";
                case "es": return "Dinero en caja";
                case "et": return "Kassa";
                case "fa": return "صندوق";
                case "fi": return "Käteinen raha";
                case "fr": return "Petite caisse";
                case "fy": return "Jild yn foarried";
                case "gl": return "Diñeiro en caixa";
                case "hr": return "Raspoloživa gotovina";
                case "hu": return "Készpénz";
                case "id": return "Kas di Tangan";
                case "is": return "Handbært fé";
                case "it": return "Cassa";
                case "lt": return "Grynieji pinigai";
                case "mk": return "Готовина на рака";
                case "ms": return "Tunai di tangan";
                case "nl": return "Kasgeld";
                case "no": return "Kontanter";
                case "pl": return "Gotówka w kasie";
                case "pt": return "Dinheiro em caixa";
                case "ro": return "Bani în casă";
                case "ru": return "Наличность";
                case "sk": return "Hotovosť";
                case "sl": return "Plačilo z gotovino";
                case "sr": return "Gotovina";
                case "ta": return "கையிருப்பு பணம்";
                case "th": return "เงินสด";
                case "tr": return "Kasa";
                case "uk": return "Готівка на руках";
                case "vi": return "Tiền mặt";
                // English fallback for any unlisted or null language name.
                default: return "Cash on hand";
                }
            }
        }

        /// <summary>
        /// Singular label for one cash account. It covers 32 codes, which is one fewer than
        /// CashAccounts: "sv" is missing here. Under "sv" this label is therefore English while the
        /// plural label is Swedish.
        /// </summary>
        internal static string CashAccount
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "حساب نقدي";
                case "bg": return "Сметка (налични пари)";
                case "bs": return "Gotovniski račun";
                case "da": return "Konto";
                case "de": return "Geldkonto";
                case "dv": return "ކޭޝް އެކައުންޓް";
                case "el": return "Λογαριασμός Μετρητών";
                case "es": return "Cuenta de Caja";
                case "et": return "Sularahakonto";
                case "fa": return "حساب نقدی";
                case "fi": return "Kassatili";
                case "fr": return "Compte de trésorerie";
                case "hr": return "Gotovinski račun";
                case "hu": return "Készpénz számla";
                case "id": return "Akun Kas";
                case "is": return "Staðgreiðslureikningur";
                case "it": return "Conto Cassa";
                case "mk": return "Готовинска Сметка";
                case "ms": return "Akaun Tunai";
                case "nl": return "Kas Rekening";
                case "no": return "Kontantkonto";
                case "pl": return "Rachunek gotówkowy";
                case "pt": return "Conta de Dinheiro";
                case "ro": return "Cont numerar";
                case "ru": return "Наличный счет";
                case "sl": return "Gotovinski račun";
                case "sr": return "Gotovinski račun";
                case "ta": return "பண கணக்கு";
                case "th": return "บัญชีเงินสด";
                case "tr": return "Nakit Hesabı";
                case "uk": return "Готівковий рахунок";
                case "vi": return "Tài khoản tiền mặt";
                // English fallback for codes outside the 32 listed above.
                default: return "Cash Account";
                }
            }
        }

        /// <summary>
        /// Sample names for a cash account. Most of its 25 translations begin with an abbreviation
        /// for "for example", like the English default. Languages outside this set get the English
        /// samples.
        /// </summary>
        internal static string CashAccountNameExamples
        {
            get
            {
                // This switch has the same exact-match behaviour as the others. A language can be
                // supported by the neighbouring labels and still see these English samples.
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "مثال المصروفات النثرية";
                case "da": return "f.eks. kontantkasse, kassebeholdning";
                case "de": return "z.B. Portokasse, Wechselgeld";
                case "dv": return "މިސާލު: ޕެޓީކޭޝް، ކޭޝް ފްލޯޓް";
                case "el": return "π.χ. Τρεχούμενα, ταμείο";
                case "es": return "ej. Caja chica, fondo de caja";
                case "et": return "Kassa";
                case "fa": return "مانند٬ صندوق٬ تنخواه گردان ها";
                case "fi": return "Esim. Käteiskassa";
                case "fr": return "ex: Petite caisse, fonds de caisse";
                case "hr": return "npr. priručna blagajna, tijek novca";
                case "hu": return "pl.: pénztár, váltópénz stb.";
                case "id": return "misalnya Kas ditangan, Kas Kecil";
                case "is": return "Reiðufé, fjármagnsflæði";
                case "mk": return "пр. готовина";
                case "ms": return "cth. Peti Tunai, Longgokan Tunai";
                case "nl": return "bijv. Kleine uitgaven, Wisselgeld";
                case "no": return "f.eks. Kasseapparat";
                case "pl": return "np. gotówka w kasie, gotówka na wydatki bieżące";
                case "pt": return "Ex. Dinheiro em caixa, Dinheiro em circulação";
                case "ru": return "т.е. Наличность Максима, Свободная наличность";
                case "sr": return "na pr. Novac za sitne troškove, Porto blagajna";
                case "ta": return "எ.கா: கையிருப்பு, பண புழக்கம்";
                case "uk": return "наприклад: ім&#39;я підзвітної особи";
                case "vi": return "Ví dụ . Tiền mặt dự phòng, tiền chi vặt";
                // English sample text, returned for every code missing from the 25 listed above
                // and for a null name.
                default: return "e.g. Petty cash, Cash float";
                }
            }
        }

        /// <summary>
        /// Plural label for cash accounts. It covers 33 codes: the 32 of CashAccount plus "sv".
        /// </summary>
        internal static string CashAccounts
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "الحسابات النقدية";
                case "bg": return "Парични средства";
                case "bs": return "Gotovinski račun";
                case "da": return "Kasse";
                case "de": return "Geldkonten";
                case "dv": return "ކޭޝް އެކައުންޓްތައް";
                case "el": return "Λογαριασμοί Μετρητών";
                case "es": return "Cuentas de Efectivo";
                case "et": return "Sularahakontod";
                case "fa": return "حساب های نقدی";
                case "fi": return "Kassatilit";
                case "fr": return "Comptes de caisse";
                case "hr": return "Gotovinski računi";
                case "hu": return "Készpénz számlák";
                case "id": return "Akun Kas";
                case "is": return "Sjóður";
                case "it": return "Conti Cassa";
                case "mk": return "Готовински Сметки";
                case "ms": return "Akaun Tunai";
                case "nl": return "Kas Rekeningen";
                case "no": return "Kontantkonti";
                case "pl": return "Rachunki gotówkowe";
                case "pt": return "Contas de Dinheiro";
                case "ro": return "Conturi de numerar";
                case "ru": return "Наличные счета";
                case "sl": return "Denarni računi";
                case "sr": return "Gotovinski računi";
                // "sv" appears only in this plural list, not in the singular CashAccount list.
                case "sv": return "Kontantkonton";
                case "ta": return "பண கணக்குகள்";
                case "th": return "บัญชีเงินสด";
                case "tr": return "Nakit Hesapları";
                case "uk": return "Готівкові рахунки";
                case "vi": return "Tài khoản tiền mặt";
                // English fallback for codes outside the 33 listed above.
                default: return "Cash Accounts";
                }
            }
        }

        /// <summary>
        /// Label for the opening cash balance of a period. It covers 17 codes, one more than
        /// CashAtTheEndOfThePeriod. Under "id" this opening label is Indonesian, but the closing
        /// label falls back to English.
        /// </summary>
        internal static string CashAtTheBeginningOfThePeriod
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "da": return "Likviditet ved begyndelse af perioden";
                case "de": return "Geld am Anfang des Zeitraums";
                case "dv": return "މުއްދަތު ފެށޭއިރުގައިވާ ފައިސާ";
                case "el": return "Ταμειακά διαθέσιμα στην αρχή της περιόδου";
                case "es": return "Efectivo al comienzo del período";
                case "et": return "Sularaha perioodi algul";
                case "fi": return "Kassan alkusaldo";
                case "hu": return "Készpénz érték az időszak kezdetén";
                // "id" is listed here but not in CashAtTheEndOfThePeriod, which is the one
                // difference between the two period labels' code sets.
                case "id": return "Saldo Kas Awal";
                case "is": return "Handbærir fjármunir í byrjun tímabils";
                case "lt": return "Pinigai periodo pradžioje";
                case "nl": return "Kasmiddelen aan het begin van de periode";
                case "no": return "Kontanter ved periodens begynnelse";
                case "ru": return "Денежные средства на начало периода";
                case "ta": return "தொடக்க கால பண கையிருப்பு";
                case "tr": return "Dönem Başlangıcındaki Nakit";
                case "vi": return "Tiền mặt vào đầu kỳ";
                // English fallback for codes outside the 17 listed above.
                default: return "Cash at the beginning of the period";
                }
            }
        }

        /// <summary>
        /// Label for the closing cash balance of a period. It covers 16 codes, the same as
        /// CashAtTheBeginningOfThePeriod without "id".
        /// </summary>
        internal static string CashAtTheEndOfThePeriod
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "da": return "Likviditet ved afslutning af perioden";
                case "de": return "Geld am Ende des Zeitraums";
                case "dv": return "މުއްދަތު ނިމޭއިރުގައިވާ ފައިސާ";
                case "el": return "Ταμειακά διαθέσιμα στο τέλος της περιόδου";
                case "es": return "Efectivo al final del período";
                case "et": return "Sularaha perioodi lõpus";
                case "fi": return "Kassan loppusaldo";
                case "hu": return "Készpénz érték az időszak végén";
                case "is": return "Handbærir fjármunir í enda tímabils";
                case "lt": return "Pinigai periodo pabaigoje";
                case "nl": return "Kasmiddelen aan het einde van de periode";
                case "no": return "Kontanter ved endt periode";
                case "ru": return "Денежные средства на конец периода";
                case "ta": return "முடிவு கால பண கையிருப்பு";
                case "tr": return "Dönem Sonu Nakit";
                case "vi": return "Tiền mặt vào cuối kỳ";
                // English fallback, which includes "id", as no case for it exists in this switch.
                default: return "Cash at the end of the period";
                }
            }
        }

        /// <summary>
        /// Heading for a cash summary. It covers 16 codes, with "id" but without "lt". Under "lt"
        /// this heading is therefore English while both period-balance labels are Lithuanian.
        /// </summary>
        internal static string CashSummary
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "da": return "Kontoudskrift";
                case "de": return "Geld Übersicht";
                case "dv": return "ކޭޝް ސަމަރީ";
                case "el": return "Μεταφορές Μετρητών";
                case "es": return "Resumen de Efectivo";
                case "et": return "Raha kokku";
                case "fi": return "Rahatilien yhteenveto";
                case "hu": return "Készpénz kimutatás";
                case "id": return "Ringkasan Kas";
                case "is": return "Lausafjárstaða";
                case "nl": return "Overzicht Kas";
                case "no": return "Kontant Oppsummering";
                case "ru": return "Движения денежных средств";
                case "ta": return "பண சுருக்கம்";
                case "tr": return "Nakit Özeti";
                case "vi": return "Báo cáo lưu chuyển tiền tệ";
                // English fallback for codes outside the 16 listed above.
                default: return "Cash Summary";
                }
            }
        }

        /// <summary>
        /// Label for a category. It covers 44 codes and includes "zh-CN" but not "zh-TW". Under
        /// "zh-TW" this label is English while Card_number and Cardholder_name are in Chinese.
        /// </summary>
        internal static string Category
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "التصنيف";
                case "az": return "Kateqoriya";
                case "bg": return "Категория";
                case "bn": return "শ্রেণী";
                case "bs": return "Kategorija";
                case "cs": return "Kategorie";
                case "da": return "Kategori";
                case "de": return "Kategorie";
                case "dv": return "ކެޓަގަރީ";
                case "el": return "Κατηγορία";
                case "es": return "Categoría";
                case "et": return "Kategooria";
                case "fa": return "بخش";
                case "fi": return "Luokka";
                case "fr": return "Catégorie";
                case "fy": return "Kategory";
                case "gl": return "Categoría";
                case "hr": return "Kategorija";
                case "hu": return "Kategória";
                case "id": return "Kategori";
                case "is": return "Flokkur";
                case "it": return "Categoria";
                case "ka": return "კატეგორია";
                case "lt": return "Kategorija";
                case "mk": return "Категорија";
                case "mn": return "Ангилал";
                case "ms": return "Kategori";
                case "nl": return "Categorie";
                case "no": return "Kategori";
                case "pl": return "Kategoria";
                case "pt": return "Categoria";
                case "ro": return "Categorie";
                case "ru": return "Категория";
                case "sk": return "Kategória";
                case "sl": return "Kategorija";
                case "sr": return "Kategorija";
                case "sv": return "Kategori";
                case "ta": return "வகைகள்";
                case "th": return "หมวดหมู่";
                case "tr": return "Kategori";
                case "uk": return "Категорія";
                case "ur": return "درجہ";
                case "vi": return "Danh mục";
                // The only region-qualified code in this switch. Other Chinese variants reach the
                // English default.
                case "zh-CN": return "类目";
                // English fallback for codes outside the 44 listed above, including "zh-TW".
                default: return "Category";
                }
            }
        }

        /// <summary>
        /// Label for a change action. It covers 27 codes and, like the others, is worked out again
        /// on each read from the current language name.
        /// </summary>
        internal static string Change
        {
            get
            {
                switch(LanguageInfo.Current.Name)
                {
                case "ar": return "تغيير";
                case "bg": return "Промени";
                case "bs": return "Promijeni";
                case "da": return "Rediger";
                case "de": return "Ändern";
                case "dv": return "ބަދަލު";
                case "el": return "Αλλαγή";
                case "es": return "Cambiar";
                case "et": return "Muuda";
                case "fi": return "Muuta";
                case "fr": return "Modifier";
                case "hu": return "Váltás";
                case "id": return "Rubah";
                case "is": return "Breyta";
                case "it": return "Cambia";
                case "lt": return "Keisti";
                case "mk": return "Промени";
                case "nl": return "Wijzig";
                case "no": return "Endre";
                case "pl": return "Zmień";
                case "pt": return "Alterar";
                case "ru": return "Сменить";
                case "sl": return "Spremeni";
                case "sr": return "Promeni";
                case "ta": return "மாற்றம்";
                case "tr": return "Değiştir";
                case "vi": return "Thay đổi đường dẫn";
                // English fallback for any code not listed above and for a null name.
                default: return "Change";
                }
            }
        }
    }
}
