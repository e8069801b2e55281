/*
 * Returns interface text in the current language for labels about payments, payroll, petty cash,
 * pixels, ports, posts, preferences, printing, profit and purchase invoices. Each property is a
 * read-only static getter. It reads LanguageInfo.Current.Name on every access, compares it in a
 * switch against its own fixed set of language codes, and returns the matching literal. Any code
 * it does not list gets an English fallback. Nothing is cached and the getters share no state
 * beyond that current-language value. No call order is required, and each result depends only on
 * what Current holds when the getter runs.
 */
namespace ManagerServer.Globalization {
    using System.Resources;
    
    
    /// <summary>
    ///   Represents a strongly typed strings class.
    /// </summary>
    internal static partial class Strings {
        /// <summary>
        /// Returns the payment-date label. The switch covers 21 codes and has no "it" or "pl" case.
        /// With Name "it" this getter returns "Payment date", while Payments just below returns
        /// "Pagamenti", so one screen can mix two languages. With Name "lt" the reverse happens:
        /// "Mokėjimo data" here, but the English "Payments" from the next getter, which has no "lt"
        /// case.
        /// </summary>
        internal static string PaymentDate {
            get {
                // The switch compares Name with each label by ordinary string equality, which is
                // ordinal and case-sensitive, so only an exact match selects a translation. For
                // example, "de" returns "Zahlungsdatum", while "DE" or "de-AT" match no label and
                // fall through to the English default. A null Name also matches no case and lands
                // on default. Current is read afresh on every access, so once the current language
                // changes, the next read returns the new text with no reset step.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        // The getter does no text-direction handling for right-to-left literals
                        // such as this Arabic one and the Dhivehi one below. It returns the
                        // literal exactly as written, and how it is laid out is left to whatever
                        // renders it.
                        return "تاريخ المدفوعات";
                    case "da":
                        return "Forfaldsdato";
                    case "de":
                        return "Zahlungsdatum";
                    case "dv":
                        return "ޕޭމަންޓް ޑޭޓް";
                    case "el":
                        return "Ημερομηνία πληρωμής";
                    case "es":
                        return "Fecha de pago";
                    case "et":
                        return "Maksekuupäev";
                    case "fi":
                        return "Maksupäivämäärä";
                    case "fr":
                        return "Date de règlement";
                    case "hu":
                        return "Kiegyenlítés napja";
                    case "id":
                        return "Tanggal Pembayaran";
                    case "is":
                        return "Greiðsludagur";
                    case "lt":
                        return "Mokėjimo data";
                    case "nl":
                        return "Datum van betaling";
                    case "no":
                        return "Betalingsdato";
                    case "pt":
                        return "Data de pagamento";
                    case "ru":
                        return "Дата платежа";
                    case "sr":
                        return "Datum plaćanja";
                    case "ta":
                        return "கொடுப்பனவு திகதி";
                    case "tr":
                        return "Ödeme Tarihi";
                    case "vi":
                        return "Ngày thanh toán";
                    // The default arm catches every code not listed above, including
                    // region-qualified names and any casing variant. A caller asking for a
                    // language this getter has no literal for receives this English text rather
                    // than an empty string or an error.
                    default:
                        return "Payment date";
                }
            }
        }
        /// <summary>
        /// Returns the plural payments label. Unlike PaymentDate, this switch has cases for "it"
        /// and "pl" but none for "lt". Name "pl" gives "Płatności", and "lt" gives the English
        /// default "Payments". Each getter keeps its own independent list of codes, so adding a
        /// language to one property changes nothing that another property returns.
        /// </summary>
        internal static string Payments {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "دفعات";
                    case "da":
                        return "Betaling";
                    case "de":
                        return "Zahlungen";
                    case "dv":
                        return "ޕޭމަންޓްތައް";
                    case "el":
                        return "Πληρωμές";
                    case "es":
                        return "Pagos";
                    case "et":
                        return "Maksed";
                    case "fi":
                        return "Maksut";
                    case "fr":
                        return "Règlements";
                    case "hu":
                        return "Kifizetések";
                    case "id":
                        return "Pembayaran";
                    case "is":
                        return "Greiðslur";
                    case "it":
                        return "Pagamenti";
                    case "nl":
                        return "Betalingen";
                    case "no":
                        return "Betalinger";
                    case "pl":
                        return "Płatności";
                    case "pt":
                        return "Pagamentos";
                    case "ru":
                        return "Платежи";
                    case "sr":
                        return "Plaćanja";
                    case "ta":
                        return "கொடுப்பனவுகள்";
                    case "tr":
                        return "Ödemeler";
                    case "vi":
                        return "Thanh toán";
                    default:
                        return "Payments";
                }
            }
        }
        /// <summary>
        /// Returns the payroll-liabilities label from a short list. There are no cases for "ar",
        /// "fr", "hu", "id", "pt" or "sr", although most neighbouring getters have them. Traced for
        /// Name "fr": no label matches, control reaches default, and the result is "Payroll
        /// liabilities", even though PaymentDate returns "Date de règlement" for the same language.
        /// </summary>
        internal static string PayrollLiabilities {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Skyldig løn";
                    case "de":
                        // The "&amp;" is part of the returned text. The getter does no HTML
                        // decoding, so the entity reaches the caller exactly as written.
                        return "Verbindlichkeiten aus Löhnen &amp; Gehältern";
                    case "dv":
                        return "މުސާރަ ލަޔަބިލިޓީސް";
                    case "el":
                        return "Έξοδα Μισθοδοσίας";
                    case "es":
                        return "Remuneraciones a pagar";
                    case "et":
                        return "Palgakulud";
                    case "fi":
                        return "Palkkavelka";
                    case "is":
                        return "Launaskrá skuldir";
                    case "nl":
                        return "Loonlijst passiva";
                    case "no":
                        return "Ansattes Skattetrekk";
                    case "ru":
                        return "Обязательства по расчетам с персоналом";
                    case "ta":
                        return "சம்பளப்பட்டியல் பொறுப்புகள்";
                    case "tr":
                        return "Bordro Yükümlülükleri";
                    case "vi":
                        return "Các khoản nợ theo bảng lương";
                    default:
                        return "Payroll liabilities";
                }
            }
        }
        /// <summary>
        /// Returns the payslips label. Its codes are exactly those of PayrollLiabilities plus "id"
        /// and "sr". So Name "sr" yields "Platni listići" here, while PayrollLiabilities returns
        /// its English fallback for the same language. Name "ar" reaches default in both getters
        /// and yields "Payslips".
        /// </summary>
        internal static string Payslips {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Lønsedler";
                    case "de":
                        return "Verdienstabrechnung";
                    case "dv":
                        return "މުސާރަ ސްލިޕް";
                    case "el":
                        return "Δελτία Αμοιβών";
                    case "es":
                        return "Recibos de sueldo";
                    case "et":
                        return "Palgalehed";
                    case "fi":
                        return "Palkkakortti";
                    case "id":
                        return "Slip Gaji";
                    case "is":
                        return "Launaseðill";
                    case "nl":
                        return "Loonstroken";
                    case "no":
                        return "Lønnsslipp";
                    case "ru":
                        return "Зарплаты";
                    case "sr":
                        return "Platni listići";
                    case "ta":
                        return "கொடுத்த சீட்டுகள்";
                    case "tr":
                        return "Maaş Bordroları";
                    case "vi":
                        return "Phiếu trả lương";
                    default:
                        return "Payslips";
                }
            }
        }
        /// <summary>
        /// Returns the petty-cash label and covers many codes that nearby getters lack, among them
        /// "az", "bs", "fa", "fy", "gl", "hr", "mk", "ms", "sl", "sv", "th" and "uk". With Name
        /// "sv" this returns "Handkassa", yet PaymentDate and Payments return English for "sv".
        /// Whether a page is consistently translated therefore depends on each label's own switch,
        /// not on the language as a whole.
        /// </summary>
        internal static string Petty_cash {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "النثريات";
                    case "az":
                        return "Kiçik məbləğdə nəğd vəsait";
                    case "bs":
                        return "Blagajna";
                    case "da":
                        return "Kassebeholdning";
                    case "de":
                        return "Portokasse";
                    case "dv":
                        return "ޕެޓީ ކޭޝް";
                    case "el":
                        return "Μικροέξοδα";
                    case "es":
                        return "Cambio";
                    case "et":
                        return "Kassa";
                    case "fa":
                        return "نقدینگی اسکناس";
                    case "fi":
                        return "Käteiskassa";
                    case "fr":
                        return "Petite caisse";
                    case "fy":
                        return "Lytse utjeften";
                    case "gl":
                        return "Diñeiro cambiado";
                    case "hr":
                        return "Priručna blagajna";
                    case "hu":
                        return "Pénztár";
                    case "id":
                        return "Kas Kecil";
                    case "is":
                        return "Reiðufé";
                    case "it":
                        return "Cassa";
                    case "mk":
                        return "Ситни пари";
                    case "ms":
                        return "Tunai runcit";
                    case "nl":
                        return "Kleine uitgaven";
                    case "no":
                        return "Kontantkasse";
                    case "pl":
                        return "Gotówka na wydatki bieżące";
                    case "pt":
                        return "Fundo para pequenas despesas";
                    case "ru":
                        return "Наличные";
                    case "sl":
                        return "Blagajniški minimum";
                    case "sr":
                        return "Novac za sitne troškove";
                    case "sv":
                        return "Handkassa";
                    case "ta":
                        return "கையிருப்பு";
                    case "th":
                        return "เงินสดย่อย";
                    case "tr":
                        return "Masraf Kasası";
                    case "uk":
                        return "Готівка";
                    case "vi":
                        return "Quỹ tiền mặt dự phòng";
                    default:
                        return "Petty cash";
                }
            }
        }
        /// <summary>
        /// Returns the text for the pixels unit. Casing differs between literals, including the
        /// fallback. "fr", "nl" and default return lower-case "pixels", "da" and "pt" return
        /// "Pixels", and "pl" and "sr" both return "pikseli". The getter applies no casing or
        /// formatting of its own, so the caller receives exactly the capitalisation of the matched
        /// literal.
        /// </summary>
        internal static string Pixels {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "نقاط";
                    case "da":
                        return "Pixels";
                    case "de":
                        return "Pixel";
                    case "dv":
                        return "ޕިކްސެލްސް";
                    case "el":
                        return "εικονοστοιχεία";
                    case "es":
                        return "pixeles";
                    case "et":
                        return "pikselit";
                    case "fi":
                        return "Pikselit";
                    case "fr":
                        return "pixels";
                    case "hu":
                        return "pixelek";
                    case "id":
                        return "Piksel";
                    case "is":
                        return "Pixlar";
                    case "lt":
                        return "taškai";
                    case "nl":
                        return "pixels";
                    case "no":
                        return "Piksler";
                    case "pl":
                        return "pikseli";
                    case "pt":
                        return "Pixels";
                    case "sr":
                        return "pikseli";
                    case "ta":
                        return "படவரைபுள்ளிகள்";
                    case "vi":
                        return "Điểm ảnh";
                    default:
                        return "pixels";
                }
            }
        }
        /// <summary>
        /// Returns the port label. The codes "da", "de", "et", "id", "no", "pl" and "sr" all return
        /// "Port", the same text as default, so equal output does not reveal which branch ran. Some
        /// literals carry more than one word: "fr" gives "Port TCP/IP", "is" gives "Gátt - dæmi:
        /// TCP/IP", and "ta" adds "(Port)" after the Tamil word. The length of the returned text
        /// therefore varies widely by language.
        /// </summary>
        internal static string Port {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "المنفذ";
                    case "da":
                        return "Port";
                    case "de":
                        return "Port";
                    case "dv":
                        return "ޕޯޓް";
                    case "el":
                        return "Θύρα";
                    case "es":
                        return "Puerto";
                    case "et":
                        return "Port";
                    case "fi":
                        return "Portti";
                    case "fr":
                        return "Port TCP/IP";
                    case "id":
                        return "Port";
                    case "is":
                        return "Gátt - dæmi: TCP/IP";
                    case "lt":
                        return "Prievadas";
                    case "nl":
                        return "Poort";
                    case "no":
                        return "Port";
                    case "pl":
                        return "Port";
                    case "pt":
                        return "Porta";
                    case "ru":
                        return "Порт";
                    case "sr":
                        return "Port";
                    case "ta":
                        return "படலை (Port)";
                    case "vi":
                        // The Vietnamese literal has a space after the slash, "TCP/ IP". The
                        // getter returns it unchanged, so a search for the exact sequence "TCP/IP"
                        // finds it in the French text but not in this one.
                        return "Cổng TCP/ IP";
                    default:
                        return "Port";
                }
            }
        }
        /// <summary>
        /// Returns the posts label. Apart from Print, this is the only getter here with a "kk"
        /// case, and Name "kk" yields "Хабарлар". Codes that other getters translate, such as "ar"
        /// or "it", have no case here and get "Posts" from default.
        /// </summary>
        internal static string Posts {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Indlæg";
                    case "de":
                        return "Beiträge";
                    case "dv":
                        return "ޕޯސްޓް";
                    case "el":
                        return "Δημοσιεύσεις";
                    case "es":
                        return "Mensajes";
                    case "et":
                        return "Postitus";
                    case "fi":
                        return "Jutut";
                    case "fr":
                        return "Sujets";
                    case "hu":
                        return "Hozzászólások";
                    case "id":
                        return "Postingan Forum";
                    case "is":
                        return "Póstar";
                    case "kk":
                        return "Хабарлар";
                    case "nl":
                        return "Bericht";
                    case "no":
                        return "Innlegg";
                    case "pt":
                        return "Postar";
                    case "ru":
                        return "Посты";
                    case "ta":
                        return "இடுகைகள்";
                    case "tr":
                        return "Mesajlar";
                    case "vi":
                        return "Đăng";
                    default:
                        return "Posts";
                }
            }
        }
        /// <summary>
        /// Returns the preferences label. The list includes "bg", "bs", "mk" and "sl" alongside the
        /// common codes. "bg" and "ru" map to the identical literal "Настройки", so the output for
        /// those two languages cannot be told apart.
        /// </summary>
        internal static string Preferences {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "التفضيلات";
                    case "bg":
                        return "Настройки";
                    case "bs":
                        return "Postavke";
                    case "da":
                        return "Indstillinger";
                    case "de":
                        return "Voreinstellungen";
                    case "dv":
                        return "ޕްރިފަރެންސަސް";
                    case "el":
                        return "Προτιμήσεις";
                    case "es":
                        return "Preferencias";
                    case "et":
                        return "Eelistused";
                    case "fi":
                        return "Asetukset";
                    case "fr":
                        return "Préférences";
                    case "hu":
                        return "Beállítások";
                    case "id":
                        return "Preferensi";
                    case "is":
                        return "Forstillingar";
                    case "it":
                        return "Preferenze";
                    case "lt":
                        return "Nuostatos";
                    case "mk":
                        return "Опции";
                    case "nl":
                        return "Voorkeuren";
                    case "no":
                        return "Instillinger";
                    case "pl":
                        return "Ustawienia";
                    case "pt":
                        return "Preferências";
                    case "ru":
                        return "Настройки";
                    case "sl":
                        return "Nastavitve";
                    case "sr":
                        return "Podešavanja";
                    case "ta":
                        return "விருப்பத்தேர்வுகள்";
                    case "tr":
                        return "Tercihler";
                    case "vi":
                        return "Sở thích";
                    default:
                        return "Preferences";
                }
            }
        }
        /// <summary>
        /// Returns the sentence stating that only administrators may change preferences. Each
        /// literal is a complete sentence with no placeholders, so nothing is formatted into it.
        /// Trailing punctuation differs by language: some literals end with a full stop and others
        /// with none, and a caller that appends further text receives that difference unchanged.
        /// </summary>
        internal static string PreferencesEditDenied {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "المسئولين فقط يمكنهم تعديل التفضيلات";
                    case "bg":
                        return "Само администратори имат права да променят настройки";
                    case "bs":
                        return "Isključivo administratori imaju dozvolu da mijenjaju postavke";
                    case "da":
                        return "Kun administratorer har adgang til at ændre indstillingerne.";
                    case "de":
                        return "Nur Administratoren haben die Rechte, um Voreinstellungen zu ändern.";
                    case "dv":
                        return "ހަމައެކަނި ބަދަލުކުރެވޭނީ އެޑްމިނިސްޓްރޭޓަރުންނަށް";
                    case "el":
                        return "Μόνο οι διαχειριστές έχουν δικαίωμα αλλαγής των προτιμήσεων.";
                    case "es":
                        return "Solo los administradores tienen permiso para modificar las preferencias";
                    case "et":
                        return "Ainult admin omab õiguseid seadete muutmiseks!";
                    case "fi":
                        return "Vain pääkäyttäjällä on oikeus tehdä muutoksia.";
                    case "fr":
                        return "Seuls les administrateurs ont le droit de modifier les préférences";
                    case "hu":
                        return "Csak adminisztrátori szinten lehetséges a beállítások módosítása";
                    case "id":
                        return "Hanya Akses Administrator yang memiliki otoritas merubah preferensi.";
                    case "is":
                        return "Aðeins Stjórnendur, (Adminstrators) hafa leyfi fyrir að breyta Forstillingum";
                    case "it":
                        return "Solo gli amministratori hanno autorizzazione per cambiare le preferenze";
                    case "lt":
                        return "Tik Administratoriai turi teisę keisti nuostatas.";
                    case "mk":
                        return "Само администраторите имаат дозвола да ги сменат опциите";
                    case "nl":
                        return "Alleen administrators hebben permissie om de voorkeuren te veranderen.";
                    case "no":
                        return "Kun Administratorer har tillatelse til å endre på instillingene";
                    case "pl":
                        return "Tylko administrator może zmienić ustawienia";
                    case "pt":
                        return "Apenas administradores têm permissão para alterar as preferências.";
                    case "ru":
                        return "Изменять настройки могут только администраторы";
                    case "sl":
                        return "Samo administrator ima pravice za spremebo nastavitev";
                    case "sr":
                        return "Samo administratori imaju dozvolu da menjaju podešavanja.";
                    case "ta":
                        // This literal contains a double space partway through and ends with
                        // U+00A0, a no-break space, and it is returned as written. String.Trim
                        // treats U+00A0 as white space and would remove it. An equality comparison
                        // against the same words without that final character would not match.
                        return "விருப்பத்தேர்வுகளை மாற்றும் அனுமதி  நிர்வாகிகளுக்கு மட்டுமே உண்டு.\u00A0";
                    // The default label comes before the "vi" case here. In C# the position of
                    // case labels does not affect matching, so Name "vi" still returns the
                    // Vietnamese sentence, and only codes with no case reach this English text.
                    default:
                        return "Only administrators have permission to change preferences.";
                    case "vi":
                        return "Chỉ quản trị viên có quyền thay đổi sở thích";
                }
            }
        }
        /// <summary>
        /// Returns the label for the print action. Different codes can share output: "es", "gl" and
        /// "pt" all return "Imprimir", "no" and "sv" both return "Skriv ut", and "bs" and "hr" both
        /// return "Ispis". The list covers many scripts, including Bengali, Georgian, Thai and
        /// Urdu, and every literal is returned exactly as stored.
        /// </summary>
        internal static string Print {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "طباعة";
                    case "az":
                        return "Çap";
                    case "bg":
                        return "Печат";
                    case "bn":
                        return "প্রিন্ট";
                    case "bs":
                        return "Ispis";
                    case "cs":
                        return "Tisk";
                    case "da":
                        return "Udskriv";
                    case "de":
                        return "Drucken";
                    case "dv":
                        return "ޕްރިންޓް";
                    case "el":
                        return "Εκτύπωση";
                    case "es":
                        return "Imprimir";
                    case "et":
                        return "Trüki";
                    case "fa":
                        return "چاپ";
                    case "fi":
                        return "Tulosta";
                    case "fr":
                        return "Imprimer";
                    case "fy":
                        return "Ôfdrukke";
                    case "gl":
                        return "Imprimir";
                    case "hr":
                        return "Ispis";
                    case "hu":
                        return "Nyomtatás";
                    case "id":
                        return "Cetak";
                    case "is":
                        return "Prenta";
                    case "it":
                        return "Stampa";
                    case "ka":
                        return "დაბეჭდვა";
                    case "kk":
                        return "Мөр";
                    case "ku":
                        return "چاپکردن";
                    case "lt":
                        return "Spausdinti";
                    case "mk":
                        return "Печати";
                    case "mn":
                        return "Хэвлэх";
                    case "ms":
                        return "Cetak";
                    case "nl":
                        return "Printen";
                    case "no":
                        return "Skriv ut";
                    case "pl":
                        return "Drukuj";
                    case "pt":
                        return "Imprimir";
                    case "ro":
                        return "Imprimați";
                    case "ru":
                        return "Печать";
                    case "sk":
                        return "Vytlačiť";
                    case "sl":
                        return "Natisni";
                    case "sr":
                        return "Štampaj";
                    case "sv":
                        return "Skriv ut";
                    case "ta":
                        return "அச்சிடு";
                    case "th":
                        return "สั่งพิมพ์";
                    case "tr":
                        return "Yazdır";
                    case "uk":
                        return "Друк";
                    case "ur":
                        return "پرنٹ";
                    case "vi":
                        return "In";
                    // This is a region-qualified label and matches only that exact string. "zh-CN"
                    // returns "打印", while "zh", "zh-TW" or "zh-cn" match nothing and fall to
                    // "Print".
                    case "zh-CN":
                        return "打印";
                    default:
                        return "Print";
                }
            }
        }
        /// <summary>
        /// Returns the printing-and-stationery label. For "fa" and "hu" the literal is identical to
        /// that language's result from Print ("چاپ" and "Nyomtatás"), so the two getters give the
        /// same text in those languages. "ro" differs between them: "Consumabile" here and
        /// "Imprimați" from Print.
        /// </summary>
        internal static string Printing_and_stationery {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "المطبوعات";
                    case "az":
                        return "Çap və dəftərxana";
                    case "bg":
                        return "Офис консумативи";
                    case "da":
                        return "Kontormaterialer";
                    case "de":
                        return "Druck- und Schreibwaren";
                    case "dv":
                        return "ޕްރިންޓް ކުރުމާއި ސްޓޭޝަނަރީއަށް";
                    case "el":
                        return "Εξοπλισμός γραφείου";
                    case "es":
                        return "Imprenta y papelería";
                    case "et":
                        return "Kontorikulud";
                    case "fa":
                        return "چاپ";
                    case "fi":
                        return "Tulostus- ja toimistotarvikkeet";
                    case "fr":
                        return "Imprimerie et papeterie";
                    case "fy":
                        return "Printwurk en briefpapier";
                    case "gl":
                        return "Papelería e imprenta";
                    case "hr":
                        return "Ispis i uredski materijal";
                    case "hu":
                        return "Nyomtatás";
                    case "id":
                        return "Beban Cetakan dan Alat Tulis Kantor";
                    case "is":
                        return "Prentun og ritföng";
                    case "it":
                        return "Cancelleria";
                    case "mk":
                        return "Печатење";
                    case "ms":
                        return "Cetakan dan alat tulis";
                    case "nl":
                        return "Drukwerk en kantoorartikelen";
                    case "no":
                        return "Kontorutgifter";
                    case "pl":
                        return "Materiały drukowane, biurowe";
                    case "pt":
                        return "Impressão e artigos de escritório";
                    case "ro":
                        return "Consumabile";
                    case "ru":
                        return "Расходы на печать и канцтовары";
                    case "sl":
                        return "Tiskanje in pisarniški material";
                    case "sr":
                        return "Štamparska i kancelarijska oprema";
                    case "sv":
                        return "Tryck- och pappersvaror";
                    case "ta":
                        return "அச்சிடுதல் மற்றும் எழுதுபொருட்கள்";
                    case "th":
                        return "สิ่งพิมพ์และเครื่องเขียน";
                    case "tr":
                        return "Baskı ve Kırtasiye";
                    case "uk":
                        return "Друк і канцтовари";
                    case "vi":
                        return "In ấn và văn phòng phẩm";
                    default:
                        return "Printing and stationery";
                }
            }
        }
        /// <summary>
        /// Returns the single-word profit label. Its code list is exactly the same as
        /// PaymentDate's, so a language that gets a translated payment date also gets a translated
        /// profit label, and "it" or "pl" get English for both. "sr" has its own case but returns
        /// "Profit", the same text as default.
        /// </summary>
        internal static string Profit {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "الربح";
                    case "da":
                        return "Netto resultat";
                    case "de":
                        return "Gewinn";
                    case "dv":
                        return "ޕްރޮފިޓް";
                    case "el":
                        return "Κέρδος";
                    case "es":
                        return "Ganancia";
                    case "et":
                        return "Kasum";
                    case "fi":
                        return "Voitto";
                    case "fr":
                        return "Bénéfice net";
                    case "hu":
                        return "Nyereség";
                    case "id":
                        return "Laba";
                    case "is":
                        return "Hagnaður";
                    case "lt":
                        return "Pelnas";
                    case "nl":
                        return "Winst";
                    case "no":
                        return "Fortjeneste";
                    case "pt":
                        return "Lucro";
                    case "ru":
                        return "Прибыль";
                    case "sr":
                        return "Profit";
                    case "ta":
                        return "லாபம்";
                    case "tr":
                        return "Kar";
                    case "vi":
                        return "Lợi nhuận";
                    default:
                        return "Profit";
                }
            }
        }
        /// <summary>
        /// Returns the title of the profit and loss statement and has the broadest code list in
        /// this class, spanning scripts such as Tibetan, Japanese, Korean and Devanagari. Many
        /// codes that every other getter here sends to English, such as "af", "he", "ja" or "ko",
        /// get a translated title here. So a report heading can appear translated while the
        /// surrounding labels read in English.
        /// </summary>
        internal static string Profit_and_loss_statement {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "af":
                        return "Inkomstestaat";
                    case "ar":
                        return "بيان الأرباح والخسائر";
                    case "az":
                        return "Gəlirlər və itkilər haqqında hesabat";
                    case "bg":
                        return "Отчет за доходите";
                    case "bn":
                        return "আয়-ব্যায় বিবরণী";
                    case "bo":
                        return "ཁེ་བཟང་དང་ཅུང་གུད་བཅས་ཀྱི་རྩིས་ཁྲ།";
                    case "bs":
                        return "Izvještaj dobiti i gubitka";
                    case "cs":
                        return "Výkaz zisku a ztráty";
                    case "da":
                        return "Resultatopgørelse";
                    case "de":
                        return "Gewinn-und Verlustrechnung";
                    case "dv":
                        return "ޕްރޮފިޓް އާއި ލޮސް ސްޓޭޓްމަންޓް";
                    case "el":
                        return "Κατάσταση Αποτελεσμάτων";
                    case "es":
                        return "Estado de Resultados";
                    case "et":
                        return "Kasumiaruanne";
                    case "fa":
                        return "گزارش سود و زیان";
                    case "fi":
                        return "Tuloslaskelma";
                    case "fr":
                        return "Compte de résultat";
                    case "fy":
                        return "Winst- en verliesrekken";
                    case "gl":
                        return "Folla de pérdidas e ganancias";
                    case "gu":
                        return "આવક નિવેદન";
                    case "he":
                        return "הכנסה הצהרה";
                    case "hi":
                        return "लाभ और हानि विवरण";
                    case "hr":
                        return "Račun dobiti i gubitka";
                    case "hu":
                        return "Eredménykimutatás";
                    case "hy":
                        return "Եկամուտների հայտարարությունը";
                    case "id":
                        return "Laporan Laba-Rugi";
                    case "is":
                        return "Rekstrarreikningur";
                    case "it":
                        return "Conto economico";
                    case "ja":
                        return "損益計算書";
                    case "ka":
                        return "მოგებისა და ზარალის ანგარიში";
                    case "kn":
                        return "ವರಮಾನ ಹೇಳಿಕೆಯನ್ನು";
                    case "ko":
                        return "손익 계산서";
                    case "lt":
                        return "Pelno (nuostolio) ataskaita";
                    case "lv":
                        return "Peļņas vai zaudējumu aprēķins";
                    case "mk":
                        return "Биланс на успех";
                    case "ml":
                        return "ലാഭനഷ്ടവിവരണം";
                    case "mn":
                        return "Орлого, зарлагын тайлан";
                    case "ms":
                        return "Penyata Untung Rugi";
                    case "mt":
                        return "Dikjarazzjoni tad-dħul";
                    case "ne":
                        return "लाभ र हानी विवरण";
                    case "nl":
                        return "Winst- en Verliesrekening";
                    case "no":
                        return "Resultatregnskap";
                    case "pl":
                        return "Rachunek zysków i strat";
                    case "pt":
                        return "Extrato de Conta";
                    case "ro":
                        return "Declaraţie de profit si pierdere";
                    case "ru":
                        return "Отчет о прибылях и убытках";
                    case "sk":
                        return "Výkaz ziskov a strát";
                    case "sl":
                        return "Izkaz poslovnega izida";
                    case "sq":
                        return "Pasqyrën e të ardhurave";
                    case "sr":
                        return "Bilans uspeha";
                    case "sv":
                        return "Resultaträkning";
                    case "sw":
                        return "Taarifa ya mapato";
                    case "ta":
                        return "இலாப நஷ்ட அறிக்கை";
                    case "te":
                        return "ఆదాయం ప్రకటన";
                    case "th":
                        return "งบกำไรขาดทุน";
                    case "tr":
                        return "Gelir ve Gider Tablosu";
                    case "uk":
                        return "Звіт про доходи";
                    case "ur":
                        return "منافع اور نقصان کا گوشوارہ";
                    case "vi":
                        return "Báo cáo thu nhập";
                    // Two region-qualified Chinese labels follow, each matched only as its exact
                    // string, so "zh-CN" and "zh-TW" return different literals. Plain "zh", or a
                    // variant with different casing, matches neither and falls to the English
                    // default.
                    case "zh-CN":
                        return "损益表";
                    case "zh-TW":
                        return "利潤表";
                    default:
                        return "Profit and Loss Statement";
                }
            }
        }
        /// <summary>
        /// Returns the profit-distribution label from one of the shorter lists here. "ar", "fr",
        /// "hu", "pt" and "tr" have no case, so Name "fr" yields "Profit distribution", even though
        /// Profit returns "Bénéfice net" for the same language.
        /// </summary>
        internal static string ProfitDistribution {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Overskudsfordeling";
                    case "de":
                        return "Gewinnausschüttung";
                    case "dv":
                        return "ޕްރޮފިޓް ޑިސްޓްރިބިއުޝަން";
                    case "el":
                        return "Διανομή κερδών";
                    case "es":
                        return "Distribución de dividendos";
                    case "et":
                        return "Kasumi jaotamine";
                    case "fi":
                        return "Voitonjako";
                    case "id":
                        return "Pembagian Laba";
                    case "is":
                        return "Hagnaður, dreifing";
                    case "nl":
                        return "Winstverdeling";
                    case "no":
                        return "Overskudd distribusjon";
                    case "ru":
                        return "Распределение прибыли";
                    case "sr":
                        return "Raspodela profita";
                    case "ta":
                        return "லாப பகிர்வு";
                    case "vi":
                        return "Phân phối lợi nhuận";
                    default:
                        return "Profit distribution";
                }
            }
        }
        /// <summary>
        /// Returns the label for the period's result. Many literals, including the default, put the
        /// loss word in brackets. These brackets are plain characters with no meaning to this code,
        /// which formats nothing into the text.
        /// </summary>
        internal static string ProfitLossForThePeriod {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "الارباح (الخسائر) خلال الفتره";
                    case "da":
                        return "Overskud/tab i perioden";
                    case "de":
                        return "Profit (Verlust) für die Zeitspanne";
                    case "dv":
                        return "ފައިދާ (ގެއްލުން) މުއްދަތުގެ ތެރޭ";
                    case "el":
                        return "Κέρδη (ζημιές) για την περίοδο";
                    case "es":
                        return "Ganancia (pérdida) del período";
                    case "et":
                        return "Perioodi kasum (kahjum)";
                    case "fi":
                        return "Kauden voitto (tappio)";
                    case "fr":
                        // "&#39;" is returned literally as entity text. The getter does not turn
                        // it into an apostrophe, so whether it shows as one depends on how the
                        // caller outputs the string.
                        return "Résultat de l&#39;exercice";
                    case "hu":
                        return "Profit (veszteség) az adott időszakban";
                    case "id":
                        return "Laba (rugi) untuk periode";
                    case "is":
                        return "Hagnaður - tap, tímabilsins";
                    case "nl":
                        return "Winst (verlies) voor de periode";
                    case "no":
                        return "Resultat (tap) for perioden";
                    case "pt":
                        return "Lucros (perda) neste período";
                    case "ru":
                        return "Прибыль (убытки) за период";
                    case "ta":
                        // The Tamil literal starts with three full stops and a space, and the
                        // getter returns it with that prefix intact. Anything placed before this
                        // text by a caller therefore appears directly ahead of the dots.
                        return "... காலத்திற்கான் லாபம் (நஷ்டம்)";
                    case "tr":
                        return "Dönem Karı ( Zararı )";
                    case "vi":
                        return "Lãi (lỗ) trong kỳ";
                    default:
                        return "Profit (loss) for the period";
                }
            }
        }
        /// <summary>
        /// Returns the purchase-cost label. Its code list is PaymentDate's minus "lt", so Name "lt"
        /// gets "Purchase Cost" from default while PaymentDate returns "Mokėjimo data". The
        /// fallback is in title case, as are the fallbacks of the three purchase-invoice getters
        /// below.
        /// </summary>
        internal static string PurchaseCost {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "كلفة الشراء";
                    case "da":
                        return "Købspris";
                    case "de":
                        return "Anschaffungskosten";
                    case "dv":
                        return "ޕަރޗޭސް ކޯސްޓް";
                    case "el":
                        return "Κόστος Αγοράς";
                    case "es":
                        return "Costo de Compra";
                    case "et":
                        return "Ostululu";
                    case "fi":
                        return "Ostohinta";
                    case "fr":
                        // The apostrophe is stored as the entity "&#39;" and returned unchanged.
                        return "Valeur d&#39;acquisition";
                    case "hu":
                        return "Beszerzés költsége";
                    case "id":
                        return "Biaya Pembelian";
                    case "is":
                        return "Kaupverð";
                    case "nl":
                        return "Aankoopkosten";
                    case "no":
                        return "Kjøps Kostnad";
                    case "pt":
                        return "Custo de Compra";
                    case "ru":
                        return "Закупочная стоимость";
                    case "sr":
                        return "Troškovi kupovine";
                    case "ta":
                        return "கொள்முதல் செலவு";
                    case "tr":
                        return "Satın Alma Maliyeti";
                    case "vi":
                        return "Giá mua vào";
                    default:
                        return "Purchase Cost";
                }
            }
        }
        /// <summary>
        /// Returns the purchase-invoice label. Besides the common codes, the list includes "th",
        /// "uk" and "ur", and "bs" and "sr" share the literal "Račun nabavke". Output is chosen
        /// from Name alone at the moment of reading, so the same invoice is labelled in whatever
        /// language is current when this property is read.
        /// </summary>
        internal static string PurchaseInvoice {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "فاتورة شراء";
                    case "az":
                        return "Alış fakturası";
                    case "bg":
                        return "Получена фактура";
                    case "bn":
                        return "ক্রয় চালান";
                    case "bs":
                        return "Račun nabavke";
                    case "da":
                        return "Købsfaktura";
                    case "de":
                        return "Eingangsrechnung";
                    case "dv":
                        return "ޕަރޗޭސް އިންވޮއިސް";
                    case "el":
                        return "Τιμολόγιο Αγοράς";
                    case "es":
                        return "Factura de Compras";
                    case "et":
                        return "Ostuarve";
                    case "fa":
                        return "فاکتور خرید";
                    case "fi":
                        return "Ostolasku";
                    case "fr":
                        // The apostrophe is stored as the entity "&#39;" and returned unchanged.
                        return "Facture d&#39;achat";
                    case "fy":
                        return "Ynkeapfaktuer";
                    case "gl":
                        return "Factura de compra";
                    case "hr":
                        return "Ulazni račun";
                    case "hu":
                        return "Szállító számla";
                    case "id":
                        return "Bukti Pembelian";
                    case "is":
                        return "Innkaupa reikningur";
                    case "it":
                        return "Fattura Acquisto";
                    case "lt":
                        return "Sąskaita";
                    case "mk":
                        return "Влезна Фактура";
                    case "ms":
                        return "Invois belian";
                    case "nl":
                        return "Aankoopfactuur";
                    case "no":
                        return "Leverandør faktura";
                    case "pl":
                        return "Faktura zakupowa";
                    case "pt":
                        return "Fatura de Compra";
                    case "ro":
                        return "Factură de achiziții";
                    case "ru":
                        return "Счет от поставщика";
                    case "sl":
                        return "Prejeti račun";
                    case "sr":
                        return "Račun nabavke";
                    case "sv":
                        return "Inköpsfaktura";
                    case "ta":
                        return "கொள்முதல் விவரப்பட்டியல்";
                    case "th":
                        return "บิล";
                    case "tr":
                        return "Alış Faturası";
                    case "uk":
                        return "Рахунок-фактура (Закупівля)";
                    case "ur":
                        return "خرید کے چالان بل";
                    case "vi":
                        return "Hóa đơn mua";
                    default:
                        return "Purchase Invoice";
                }
            }
        }
        /// <summary>
        /// Returns the singular label for one line of a purchase invoice. For several codes this
        /// literal is identical to the plural one from PurchaseInvoiceItems. "vi" returns "Mục hóa
        /// đơn mua hàng" from both getters, "pt" returns "Fatura de compra de bens" from both, and
        /// "hu" returns "Szállítói számla tétel" from both.
        /// </summary>
        internal static string PurchaseInvoiceItem {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "بند فاتورة الشراء";
                    case "da":
                        return "Købsfaktura emne";
                    case "de":
                        return "Eingangsrechnungs-Posten";
                    case "dv":
                        return "ޕަރޗޭސް އިންވޮއިސް އައިޓަމްތައް";
                    case "el":
                        return "Είδος Τιμολογίου Αγοράς";
                    case "es":
                        return "Artículo de Factura de Compra";
                    case "et":
                        return "Ostuartikkel";
                    case "fi":
                        return "Ostonimike";
                    case "fr":
                        // The apostrophe is stored as the entity "&#39;" and returned unchanged.
                        return "Élément de facture d&#39;achat";
                    case "hu":
                        return "Szállítói számla tétel";
                    case "id":
                        return "Faktur Tagihan Pembayaran";
                    case "is":
                        return "Kaupa valdar vörur";
                    case "it":
                        return "Articolo Fattura di Acquisto";
                    case "nl":
                        return "Inkoopfactuur regel";
                    case "no":
                        return "Innkjøps Vare";
                    case "pl":
                        return "Pozycja faktury zakupowej";
                    case "pt":
                        return "Fatura de compra de bens";
                    case "ru":
                        return "Товары в документах закупок";
                    case "sr":
                        return "Stavka ulazne fakture";
                    case "ta":
                        return "கொள்வனவு விலைப்பட்டியல் பொருள்";
                    case "tr":
                        return "Alış Faturası Ürünü";
                    case "vi":
                        return "Mục hóa đơn mua hàng";
                    default:
                        return "Purchase Invoice Item";
                }
            }
        }
        /// <summary>
        /// Returns the plural label for purchase-invoice lines. With "de" it returns
        /// "Eingangsrechnungs-Posten", the same text as the singular getter, so singular and plural
        /// cannot be told apart by text in German, Hungarian, Portuguese or Vietnamese. The code
        /// sets also differ: "mk" appears here but not in the singular getter, and "it" the other
        /// way round. Name "mk" therefore gets a translated plural but the English singular.
        /// </summary>
        internal static string PurchaseInvoiceItems {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "بنود فاتورة الشراء";
                    case "da":
                        return "Købsfakturaer dele";
                    case "de":
                        return "Eingangsrechnungs-Posten";
                    case "dv":
                        return "ޕަރޗޭސް އިންވޮއިސް އައިޓަމްތަށް";
                    case "el":
                        return "Είδη Τιμολογίων Αγοράς";
                    case "es":
                        return "Artículos de Factura de Compra";
                    case "et":
                        return "Ostuartiklid";
                    case "fi":
                        return "Ostonimikkeet";
                    case "fr":
                        // The apostrophe is stored as the entity "&#39;" and returned unchanged.
                        return "Eléments de la facture d&#39;achat";
                    case "hu":
                        return "Szállítói számla tétel";
                    case "id":
                        return "Item Invoice Pembayaran";
                    case "is":
                        return "Kaupa vörur á reikningi";
                    case "mk":
                        return "Ставки во Влезна Фактура";
                    case "nl":
                        return "Aankoopfactuur Item";
                    case "no":
                        return "Innkjøps Varer";
                    case "pl":
                        return "Pozycje faktur zakupowych";
                    case "pt":
                        return "Fatura de compra de bens";
                    case "ru":
                        return "Элементы входящего счета";
                    case "sr":
                        return "Stavke ulazne fakture";
                    case "ta":
                        return "கொள்வனவு விலைப்பட்டியல் பொருட்கள்";
                    case "tr":
                        return "Alış Faturası Ürünleri";
                    case "vi":
                        return "Mục hóa đơn mua hàng";
                    // This fallback differs from the singular getter's fallback only by the final
                    // "s". The two getters are separate switches, and nothing in the code ties
                    // their code lists or texts together.
                    default:
                        return "Purchase Invoice Items";
                }
            }
        }
    }
}
