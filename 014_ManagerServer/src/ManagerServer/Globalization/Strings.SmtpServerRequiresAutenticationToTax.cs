/*
 * Returns user-facing label and message texts, one read-only static property per text, each getter
 * choosing a translation by matching the current language name against fixed language codes. Every
 * getter reads LanguageInfo.Current.Name at the moment it is called and caches nothing. A change
 * of current language therefore shows on the next read, with nothing to reset. The match is an
 * exact, case-sensitive ordinal comparison, so any name without its own case, including regional
 * forms such as "de-CH", falls through to an English default. The properties hold no state, and
 * callers may read them in any order and as often as they like.
 */
using System;

namespace ManagerServer.Globalization {
    static partial class Strings {
        /// <summary>
        /// Returns the message telling the user that the SMTP server requires authentication, in
        /// the language named by LanguageInfo.Current.Name. The getter does nothing beyond one
        /// switch, so repeated reads are cheap. Each read performs a fresh lookup rather than
        /// returning a value captured earlier. Callers always receive a non-null string, because
        /// every branch, the default included, returns a literal.
        /// </summary>
        internal static string SmtpServerRequiresAutentication {
            get {
                // The switch compares Name with each case label using ordinal, case-sensitive
                // string equality, so only exact codes match. For example, Name "fi" yields "SMTP
                // -palvelin vaatii tunnistautumisen", while "FI" or "fi-FI" match no label and
                // reach the default. A null Name also reaches the default, because a C# string
                // switch with no null case sends null there instead of throwing.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "الخادم الرئيس للموقع الإلكتروني يتطلب تفويضاً";
                    case "da":
                        return "SMTP server kræver autentication";
                    // Example trace: with Name "de", the switch stops at this label and returns
                    // "SMTP Server erfordert Authentifizierung". No later label is examined,
                    // because each case ends in its own return.
                    case "de":
                        return "SMTP Server erfordert Authentifizierung";
                    case "dv":
                        return "އެސް އެމް ޓީ ޕީ ސަރވަރއަށް އޯތެންޓިކޭޓްކުރަން ބޭނުންވާނެއެވެ.";
                    case "el":
                        return "O διακομιστής SMTP απαιτεί πιστοποίηση";
                    case "es":
                        return "El servidor SMTP requiere autenticación";
                    case "et":
                        return "SMTP server nõuab autentiseerimist";
                    case "fi":
                        return "SMTP -palvelin vaatii tunnistautumisen";
                    case "fr":
                        // This text carries the apostrophe as the HTML entity &#39; rather than a
                        // literal character. Whatever renders it must insert it without encoding
                        // it again, or the entity itself would appear on screen.
                        return "L&#39;accès au serveur SMTP nécessite d’être authentifié";
                    case "hu":
                        return "SMTP azonosítás szükséges";
                    case "id":
                        return "SMTP server memerlukan autentication";
                    case "is":
                        return "SMTP miðlari krefst auðkennis";
                    case "lt":
                        return "SMTP serveriui būtina autentikacija";
                    case "nl":
                        return "SMTP server vereist authenticatie";
                    case "no":
                        return "SMTP-serveren krever godkjenning";
                    case "pl":
                        return "Serwer SMTP wymaga autentyfikacji";
                    case "pt":
                        return "Servidor SMTP requer autenticação";
                    case "ru":
                        return "SMTP требует авторизацию";
                    case "sr":
                        return "SMTP server zahteva autentikaciju";
                    case "ta":
                        return "SMTP சேவையகத்தின் அங்கீகாரம் தேவைப்படுகிறது";
                    case "vi":
                        return "Máy chủ yêu cầu xác thực";
                    // The default serves English and every code that has no case in this switch,
                    // such as "it", "bg" or "cs", even though other properties here translate
                    // those codes. To give a language its own text, add a case with its exact
                    // code. The compiler rejects a second label with the same code in one switch,
                    // so a duplicate cannot slip in unnoticed.
                    default:
                        return "SMTP server requires autentication";
                }
            }
        }

        /// <summary>
        /// Returns the label for spending money in the current language, re-evaluated on every
        /// read. Two reads taken on either side of a language change can therefore differ. Each
        /// property translates its own set of languages, and this one covers codes such as "bg",
        /// "bs", "mk" and "uk" that the SMTP message lacks. A user in one of those languages can
        /// see this label translated beside an English message from another property.
        /// </summary>
        internal static string SpendMoney {
            get {
                // Example trace: Name "pl" reaches the "pl" label and returns "Wydaj pieniądze".
                // Name "pl-PL" equals no label, so the default "Spend money" is returned instead.
                // Nothing here trims a region suffix, so any such fallback must happen before Name
                // is read.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "سحب";
                    case "bg":
                        return "Похарчи пари";
                    case "bs":
                        return "Potroši novac";
                    case "da":
                        return "Bruge penge";
                    case "de":
                        return "Geld ausgeben";
                    case "dv":
                        return "ޚަރަދުކުރާ ލާރި";
                    case "el":
                        return "Δαπάνη";
                    case "es":
                        return "Montos Gastados";
                    case "et":
                        return "Tasumine";
                    case "fa":
                        return "پرداخت وجه";
                    case "fi":
                        return "Otto";
                    case "fr":
                        // This text also stores the apostrophe as &#39;. Keep the entity form if
                        // the text is edited, so it matches the other pre-encoded strings in this
                        // class.
                        return "Dépenser de l&#39;argent";
                    case "hr":
                        return "Isplate";
                    case "hu":
                        return "Kiadás";
                    case "id":
                        return "Pengeluaran Uang";
                    case "is":
                        return "Ráðstafa fjármunum";
                    case "it":
                        return "Pagamento";
                    case "lt":
                        return "Išleisti pinigai";
                    case "mk":
                        return "Трошење на пари";
                    case "ms":
                        return "Belanja wang";
                    case "nl":
                        return "Spendeer geld";
                    case "no":
                        return "Bruk penger";
                    case "pl":
                        return "Wydaj pieniądze";
                    case "pt":
                        return "Dinheiro a pagar";
                    case "ro":
                        return "Cheltuie bani";
                    case "ru":
                        return "Потратить деньги";
                    case "sl":
                        return "Porabiti denar";
                    case "sr":
                        return "Potrošite novac";
                    case "ta":
                        return "பண செலவு";
                    case "th":
                        return "จ่ายเงิน";
                    case "tr":
                        return "Ödeme";
                    case "uk":
                        return "Витратити гроші";
                    case "vi":
                        return "Chi tiền";
                    // Reached for English and for every name without a case above, such as "cs" or
                    // "sv", as well as for any name in a different letter case.
                    default:
                        return "Spend money";
                }
            }
        }

        /// <summary>
        /// Returns the label for splitting. The cases are listed alphabetically by code, but order
        /// has no effect on the result, because all labels are distinct and each case returns at
        /// once. A new language can be inserted anywhere without changing behaviour, though
        /// alphabetical placement keeps codes easy to find.
        /// </summary>
        internal static string Split {
            get {
                // Name is evaluated once per read, and the result is compared against the labels.
                // For instance, "sv" returns "Delbetalning" and "vi" returns "Chia dòng", while an
                // unlisted "zh-CN" yields "Split".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "فصل / إضافة";
                    case "bg":
                        return "Сложна";
                    case "bs":
                        return "Razdvoji";
                    case "cs":
                        return "Rozdělit";
                    // This case returns exactly the default text "Split". Removing it would not
                    // change what "da" users see, and changing only the default would leave "da"
                    // on the old text.
                    case "da":
                        return "Split";
                    case "de":
                        return "geteilte";
                    case "dv":
                        return "ސްޕްލިޓް ކޮށްލާ";
                    case "el":
                        return "Προσθήκη σειράς";
                    case "es":
                        return "Dividir";
                    case "et":
                        return "Jaga osadeks";
                    case "fa":
                        return "ایجاد خط جدید";
                    case "fi":
                        return "Osamaksu";
                    case "fr":
                        return "Séparer";
                    case "hr":
                        return "Podijeli";
                    case "hu":
                        return "Eloszt";
                    case "id":
                        return "Pisahkan";
                    case "is":
                        return "Skipta";
                    case "it":
                        return "Suddividi";
                    case "kk":
                        return "Сызат";
                    case "lt":
                        return "Išskaidyti";
                    case "mk":
                        return "Подели";
                    case "ms":
                        return "Belahan";
                    case "nl":
                        return "Gesplitst";
                    case "no":
                        return "Del opp";
                    case "pl":
                        return "Dodaj pozycję";
                    case "pt":
                        return "Dividir";
                    case "ru":
                        return "Разделить";
                    case "sk":
                        return "Pridaj";
                    case "sl":
                        return "Dodaj vrstice";
                    case "sr":
                        return "Podeli";
                    case "sv":
                        return "Delbetalning";
                    case "ta":
                        return "பிரி";
                    case "th":
                        return "แยกย่อย";
                    case "tr":
                        return "Böl";
                    case "uk":
                        return "Додати рядки";
                    case "vi":
                        return "Chia dòng";
                    // Covers English and any code absent above. Note that the "da" case returns
                    // this same word.
                    default:
                        return "Split";
                }
            }
        }

        /// <summary>
        /// Returns the start-date label. This switch has fewer cases than most; for example, it has
        /// no "fr", "pt" or "ru" label, so those languages get the English "Start Date". The lookup
        /// works like the other getters, with one exact comparison per label until a match.
        /// </summary>
        internal static string StartDate {
            get {
                // Exact match only: "nl" returns "Startdatum", while "nl-BE" falls to the default.
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Start dato";
                    case "de":
                        return "Gründungsdatum";
                    case "dv":
                        return "ފެށޭ ތާރީޚް";
                    case "el":
                        return "Ημερομηνία Έναρξης";
                    case "es":
                        return "Fecha de Inicio";
                    case "et":
                        return "Alguskuupäev";
                    case "fi":
                        return "Aloituspäivä";
                    case "hu":
                        return "Kezdő dátum";
                    case "is":
                        return "Upphafsdagur viðskipta";
                    case "lt":
                        return "Pradžios data";
                    case "nl":
                        return "Startdatum";
                    case "no":
                        return "Start Dato";
                    case "sr":
                        return "Datum početka";
                    case "ta":
                        return "தொடக்க திகதி";
                    case "tr":
                        return "Başlangıç Tarihi";
                    case "vi":
                        return "Ngày bắt đầu";
                    // The fallback for English and every language not listed in this short switch.
                    default:
                        return "Start Date";
                }
            }
        }

        /// <summary>
        /// Returns the label for a statement in the current language. Like the other getters, it
        /// returns a literal from one switch. The text depends only on the current language name at
        /// the moment of the read, and no other input affects it.
        /// </summary>
        internal static string Statement {
            get {
                // Example trace: Name "ru" returns "Взаиморасчеты", and Name "it" finds no label
                // and returns "Statement".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "كشف حساب";
                    case "da":
                        return "Opgørelse";
                    case "de":
                        return "Kontoauszug";
                    case "dv":
                        return "ސްޓޭޓްމަންޓް";
                    case "el":
                        return "Καρτέλα";
                    case "es":
                        return "Estado";
                    case "et":
                        return "Aruanne";
                    case "fi":
                        return "Palaute";
                    case "fr":
                        return "Relevé";
                    case "hu":
                        return "Kimutatás";
                    case "id":
                        return "Ikhtisar, Laporan";
                    case "is":
                        return "Yfirlýsing";
                    case "nl":
                        return "Rekeningoverzicht";
                    case "no":
                        return "Erklæring";
                    case "pl":
                        return "Zestawienie";
                    case "pt":
                        return "Declaração";
                    case "ru":
                        return "Взаиморасчеты";
                    case "sr":
                        return "Izjava";
                    case "ta":
                        return "அறிக்கை";
                    case "vi":
                        return "Báo cáo";
                    // The default also serves any Name that differs from a label only by letter
                    // case or a region suffix.
                    default:
                        return "Statement";
                }
            }
        }

        /// <summary>
        /// Returns the title for the statement of changes in capital accounts. Its case list omits
        /// several codes that nearby properties translate, such as "fr", "hu" and "ru", so those
        /// users see the English title.
        /// </summary>
        internal static string StatementOfChangesInCapitalAccounts {
            get {
                // The match is ordinal: "es" returns "Estado de Variaciones de Cuentas de
                // Capital", but "es-ES" reaches the default.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "بيان التغيرات في حسابات رأس المال";
                    case "da":
                        return "Opgørelse over ændring i kapitalkonti";
                    case "de":
                        return "Kapitalverkehrsspiegel";
                    case "dv":
                        return "ކެޕިޓަލް އެކައުންޓަށްއައިި ބަދަލުގެ ސްޓޭޓްމަންޓް";
                    case "el":
                        return "Κατάσταση Μεταβολών Λογαριασμών Εταίρων";
                    case "es":
                        return "Estado de Variaciones de Cuentas de Capital";
                    case "et":
                        return "Kapitali muutuste aruanne";
                    case "fi":
                        return "Pääomatililaskelma";
                    case "id":
                        return "Ikhtisar Perubahan Neraca Modal";
                    case "is":
                        return "Yfirlit breytinga á eigin fé reikninga";
                    case "nl":
                        return "Overzicht van mutaties in de Kapitaal Rekeningen";
                    case "no":
                        return "Endringer i kapitalregnskapet";
                    case "pt":
                        return "Extrato das Alterações nas Contas de Capital";
                    case "ta":
                        return "முதலின கணக்குகளின் மாற்றங்கள் குறித்த அறிக்கை";
                    case "vi":
                        return "Báo Cáo Chuyển Đổi Tài Khoản Vốn";
                    // Fallback English title, also returned for null or empty Name.
                    default:
                        return "Statement of Changes in Capital Accounts";
                }
            }
        }

        /// <summary>
        /// Returns the title for the statement of changes in equity. It follows the same pattern as
        /// the capital-accounts title just above and covers the same set of language codes, so the
        /// two titles are translated for the same languages.
        /// </summary>
        internal static string StatementOfChangesInEquity {
            get {
                switch (LanguageInfo.Current.Name) {
                    // This case returns the same English text as the default. Arabic users and
                    // users of unlisted languages therefore see identical wording for this title,
                    // and deleting the case would not change output.
                    case "ar":
                        return "Statement of Changes in Equity";
                    case "da":
                        return "Opgørelse over ændringer i egenkapital";
                    case "de":
                        return "Eigenkapitalspiegel";
                    case "dv":
                        return "އެކުއިޓީއަށް އައި ބަދަލުގެ ސްޓޭޓްމަންޓް";
                    case "el":
                        return "Κατάσταση Μεταβολών Ιδίων Κεφαλαίων";
                    case "es":
                        return "Estado de Variaciones de Patrimonio Neto";
                    case "et":
                        return "Omakapitali muutuste aruanne";
                    case "fi":
                        return "Oman pääoman muutokset";
                    case "id":
                        return "Ikhtisar Perubahan Ekuitas";
                    case "is":
                        return "Yfirlit um breytingar á eigin fé";
                    case "nl":
                        return "Overzicht van mutaties in Vermogen";
                    case "no":
                        return "Oppstilling av endringer i egenkapital";
                    case "pt":
                        return "Extrato das Alterações no Capital Social";
                    case "ta":
                        return "முதலீடு மாற்றங்கள் குறித்த அறிக்கை";
                    case "vi":
                        return "Báo Cáo Chuyển Đổi Giá Trị Tài Sản";
                    // Default English title, for any name with no case above.
                    default:
                        return "Statement of Changes in Equity";
                }
            }
        }

        /// <summary>
        /// Returns the label for the type of a statement. Only a handful of codes are listed, and
        /// codes such as "fr", "ru" and "sr" fall to the English default.
        /// </summary>
        internal static string StatementType {
            get {
                // Example trace: "hu" returns "Kimutatás típusa", and "HU" returns "Statement
                // type" because the comparison is case-sensitive.
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Opgørelses type";
                    case "de":
                        return "Kontoauszug-Art";
                    case "dv":
                        return "ސްޓޭޓްމަންޓް ޓައިޕް";
                    case "el":
                        return "Τύπος καρτέλας";
                    case "es":
                        return "Tipo de comunicado";
                    case "et":
                        return "Avalduse tüüp";
                    case "fi":
                        return "Asiakaspalautteen tyyppi";
                    case "hu":
                        return "Kimutatás típusa";
                    case "id":
                        return "Jenis Laporan";
                    case "is":
                        return "Yfirlýsing, færa inn";
                    case "nl":
                        return "Type afschrift";
                    case "pt":
                        return "Tipo de Extrato";
                    case "ta":
                        return "விவர அறிக்கை வகை";
                    case "vi":
                        return "Loại báo cáo";
                    // Fallback for English and every code not listed.
                    default:
                        return "Statement type";
                }
            }
        }

        /// <summary>
        /// Returns the status label. This switch has one of the longest case lists here, and
        /// several of its cases return the same word as the default.
        /// </summary>
        internal static string Status {
            get {
                // Exact-match lookup: "ka" returns "სტატუსი", while a regional name such as
                // "pt-BR" does not match "pt" and returns "Status".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "الحالة";
                    // This case and the "da", "de", "hr", "id", "ms", "nl", "no", "pl", "sr" and
                    // "sv" cases all return "Status", identical to the default. Changing the
                    // default alone would not change what those languages show.
                    case "az":
                        return "Status";
                    case "bg":
                        return "Статус";
                    case "bn":
                        return "অবস্থা";
                    case "bs":
                        return "Stanje";
                    case "cs":
                        return "Stav";
                    case "da":
                        return "Status";
                    case "de":
                        return "Status";
                    case "dv":
                        return "ސްޓެޓަސް";
                    case "el":
                        return "Κατάσταση";
                    case "es":
                        return "Estado";
                    case "et":
                        return "Olek";
                    case "fa":
                        return "وضعیت";
                    case "fi":
                        return "Tila";
                    case "fr":
                        return "Statut";
                    case "fy":
                        return "Steat";
                    case "gl":
                        return "Estado";
                    case "hr":
                        return "Status";
                    case "hu":
                        return "Állapot";
                    case "id":
                        return "Status";
                    case "is":
                        return "Staða";
                    case "it":
                        return "Stato";
                    case "ka":
                        return "სტატუსი";
                    case "kk":
                        return "Мәртебе";
                    case "lt":
                        return "Statusas";
                    case "mk":
                        return "Статус";
                    case "mn":
                        return "Төлөв";
                    case "ms":
                        return "Status";
                    case "ne":
                        return "स्थिति";
                    case "nl":
                        return "Status";
                    case "no":
                        return "Status";
                    case "pl":
                        return "Status";
                    case "pt":
                        return "Estado";
                    case "ro":
                        return "Statut";
                    case "ru":
                        return "Статус";
                    case "sk":
                        return "Stav";
                    case "sl":
                        return "Stanje";
                    case "sr":
                        return "Status";
                    case "sv":
                        return "Status";
                    case "ta":
                        return "நிலைமை";
                    case "th":
                        return "สถานะ";
                    case "tr":
                        return "Durum";
                    case "uk":
                        return "Статус";
                    case "ur":
                        return "حَیثیَت";
                    case "vi":
                        return "Tình trạng";
                    // The only region-qualified label in this switch. It matches only when Name is
                    // exactly "zh-CN", so "zh", "zh-TW" or "zh-cn" fall to the default "Status".
                    case "zh-CN":
                        return "状态";
                    // The default word equals the text that many listed languages return, so those
                    // cases only matter if either side is edited.
                    default:
                        return "Status";
                }
            }
        }

        /// <summary>
        /// Returns the label for an amount still owed. It lists a small set of codes, and, for
        /// example, "fr" and "ru" users get the English "Still Owing".
        /// </summary>
        internal static string StillOwing {
            get {
                // "fi" returns "Avoinna", and any name not listed here returns the default.
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Faktura restbeløb";
                    case "de":
                        return "noch schuldend";
                    case "dv":
                        return "އިތުރަށް ދައްކަންޖެހޭ";
                    case "el":
                        return "Οφειλόμενο Υπόλοιπο";
                    case "es":
                        return "Aún Debiendo";
                    case "et":
                        return "Jätkuv võlg";
                    case "fi":
                        return "Avoinna";
                    case "id":
                        return "Terhutang";
                    case "is":
                        return "Skuldar áfram";
                    case "nl":
                        return "Nog Openstaand";
                    case "no":
                        return "Skylder Fortsatt";
                    case "pt":
                        return "Em Débito";
                    case "sr":
                        return "Preostalo dugovanje";
                    case "ta":
                        return "இன்னும் கொடுக்க வேண்டியது";
                    case "vi":
                        return "Còn đang nợ";
                    // Fallback for English and every unlisted code.
                    default:
                        return "Still Owing";
                }
            }
        }

        /// <summary>
        /// Returns the label for a sub account, singular. The plural form is a separate property
        /// just below, with its own switch, so a new language needs a case added in both.
        /// </summary>
        internal static string SubAccount {
            get {
                // Example trace: "tr" returns "Alt Hesap", and "tr-TR" returns "Sub Account".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "حساب فرعي";
                    case "da":
                        return "Under konto";
                    case "de":
                        return "Unterkonto";
                    case "dv":
                        return "ސަބް އެކައުންޓް";
                    case "el":
                        return "Υπολογαριασμός";
                    case "es":
                        return "Subcuenta";
                    case "et":
                        return "Alamkonto";
                    case "fi":
                        return "Alatili";
                    case "fr":
                        return "Sous-compte";
                    case "hu":
                        return "Alszámla";
                    case "id":
                        return "Sub Akun";
                    case "is":
                        return "Aukareikningur";
                    case "lt":
                        return "Sub-sąskaita";
                    // This case returns exactly the default text, so Dutch and unlisted languages
                    // read the same here.
                    case "nl":
                        return "Sub Account";
                    case "no":
                        return "Under Konto";
                    case "pt":
                        return "Subconta";
                    case "ru":
                        return "Субсчет";
                    case "sr":
                        return "Pod račun";
                    case "ta":
                        return "உப கணக்கு";
                    case "tr":
                        return "Alt Hesap";
                    case "vi":
                        return "Tài khoản phụ";
                    default:
                        return "Sub Account";
                }
            }
        }

        /// <summary>
        /// Returns the plural label for sub accounts, paired with the singular property above. The
        /// two switches list the same language codes, but each must be kept up to date separately.
        /// </summary>
        internal static string SubAccounts {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "حسابات فرعية";
                    case "da":
                        return "Under konti";
                    case "de":
                        return "Unterkonten";
                    case "dv":
                        return "ސަބް އެކައުންޓްތައް";
                    case "el":
                        return "Υπολογαριασμοί";
                    case "es":
                        return "Subcuentas";
                    case "et":
                        return "Alamkontod";
                    case "fi":
                        return "Alatilit";
                    case "fr":
                        return "Sous-comptes";
                    case "hu":
                        return "Alszámlák";
                    // Same text as the singular property's "id" case, so singular and plural read
                    // alike in this language.
                    case "id":
                        return "Sub Akun";
                    case "is":
                        return "Aukareikningar";
                    case "lt":
                        return "Sub-sąskaitos";
                    case "nl":
                        return "Sub Accounts";
                    case "no":
                        return "Under Kontoer";
                    case "pt":
                        return "Subcontas";
                    case "ru":
                        return "Субсчета";
                    case "sr":
                        return "Pod računi";
                    case "ta":
                        return "உப கணக்குகள்";
                    case "tr":
                        return "Alt Hesaplar";
                    // Also identical to the singular "vi" text. A screen showing both labels would
                    // show the same words twice.
                    case "vi":
                        return "Tài khoản phụ";
                    default:
                        return "Sub Accounts";
                }
            }
        }

        /// <summary>
        /// Returns the label for a subject line. Its case list is broad, including codes such as
        /// "az", "fy", "gl" and "kk".
        /// </summary>
        internal static string Subject {
            get {
                // Example trace: "kk" returns "Тақырып", and an empty Name matches no label and
                // returns "Subject".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "الموضوع";
                    case "az":
                        return "Mövzu";
                    case "bg":
                        return "Относно";
                    case "bs":
                        return "Naslov poruke";
                    case "cs":
                        return "Předmět";
                    case "da":
                        return "Emne";
                    case "de":
                        return "Betreff";
                    case "dv":
                        return "ސަބްޖެކްޓް";
                    case "el":
                        return "Θέμα";
                    case "es":
                        return "Asunto";
                    case "et":
                        return "Pealkiri";
                    case "fa":
                        return "موضوع";
                    case "fi":
                        return "Aihe";
                    case "fr":
                        return "Sujet";
                    case "fy":
                        return "Ûnderwerp";
                    case "gl":
                        return "Asunto";
                    case "hr":
                        return "Predmet";
                    case "hu":
                        return "Tárgy";
                    case "id":
                        return "Judul Email";
                    case "is":
                        return "Innihald";
                    case "it":
                        return "Oggetto";
                    case "kk":
                        return "Тақырып";
                    case "lt":
                        return "Antraštė";
                    case "mk":
                        return "Предмет";
                    case "ms":
                        return "Subjek";
                    case "nl":
                        return "Onderwerp";
                    case "no":
                        return "Emne";
                    case "pl":
                        return "Tytuł";
                    case "pt":
                        return "Assunto";
                    case "ro":
                        return "Subiect";
                    case "ru":
                        return "Тема";
                    case "sk":
                        return "Predmet";
                    case "sl":
                        return "Zadeva";
                    case "sr":
                        return "Tema";
                    case "sv":
                        return "Ämne";
                    case "ta":
                        return "தலைப்பு";
                    case "th":
                        return "หัวข้อ";
                    case "tr":
                        return "Konu";
                    case "uk":
                        return "Тема";
                    case "vi":
                        return "Tiêu đề";
                    // Fallback English label, also used for case variants of listed codes.
                    default:
                        return "Subject";
                }
            }
        }

        /// <summary>
        /// Returns the subtitle label. It covers fewer languages than the subject label above, so,
        /// for example, "fr" and "pt" users see the English "Subtitle".
        /// </summary>
        internal static string Subtitle {
            get {
                // Exact, case-sensitive comparison: "lt" returns "Paantraštė", while "lt-LT" falls
                // through.
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Undertekst";
                    case "de":
                        return "Untertitel";
                    case "dv":
                        return "ސަބްޓައިޓްލް";
                    case "el":
                        return "Υπότιτλος";
                    case "es":
                        return "Subtítulo";
                    case "et":
                        return "Alapealkiri";
                    case "fi":
                        return "Alaotsikko";
                    case "hu":
                        return "Alcím";
                    case "id":
                        return "Sub-judul";
                    case "is":
                        return "Undirtitill";
                    case "lt":
                        return "Paantraštė";
                    case "nl":
                        return "Ondertitel";
                    case "no":
                        return "Undertittel";
                    case "ru":
                        return "Подзаголовок";
                    case "sr":
                        return "Podnaslov";
                    case "ta":
                        return "துணைத் தலைப்பு";
                    case "tr":
                        return "Altbaşlık";
                    case "vi":
                        return "Phụ đề";
                    // Default for English and every code not listed above.
                    default:
                        return "Subtitle";
                }
            }
        }

        /// <summary>
        /// Returns the subtotal label. The default and some cases use different spellings of the
        /// English-derived word, so the exact text depends on which label matches.
        /// </summary>
        internal static string Subtotal {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "الإجمالي الفرعي";
                    case "az":
                        return "Alt-kateqoriya üzrə cəmi";
                    case "bg":
                        return "Междинен сбор";
                    case "bn":
                        return "সাব-মোট";
                    case "bs":
                        return "Međuzbir";
                    case "da":
                        return "Del-resultat";
                    case "de":
                        return "Zwischensumme";
                    case "dv":
                        return "ސްބް ޓޯޓަލް";
                    case "el":
                        return "Υποσύνολο";
                    // This case returns "Sub-total", the same string as the default, while "gl",
                    // "pt" and "ro" return "Subtotal" without a hyphen.
                    case "es":
                        return "Sub-total";
                    case "et":
                        return "Vahesumma";
                    case "fi":
                        return "Välisumma";
                    case "fr":
                        return "Sous-total";
                    case "fy":
                        return "Subtotaal";
                    case "gl":
                        return "Subtotal";
                    case "hr":
                        return "Podzbroj";
                    case "hu":
                        return "Részösszeg";
                    case "id":
                        return "Sub Total";
                    case "is":
                        return "Alls";
                    case "it":
                        return "Sub-Totale";
                    case "lt":
                        return "viso";
                    case "mk":
                        return "Вкупно";
                    case "ms":
                        return "Jumlah keseluruhan";
                    case "nl":
                        return "Subtotaal";
                    case "no":
                        return "Del sum";
                    case "pl":
                        return "Podsuma";
                    case "pt":
                        return "Subtotal";
                    case "ro":
                        return "Subtotal";
                    case "ru":
                        return "Подытог";
                    case "sl":
                        return "Delna vsota";
                    case "sr":
                        return "Međuzbir";
                    case "sv":
                        return "Delsumma";
                    case "ta":
                        return "பகுதி கூட்டுத்தொகை";
                    case "th":
                        return "ยอดรวมย่อย";
                    case "tr":
                        return "Ara toplam";
                    case "uk":
                        return "Проміжний підсумок";
                    case "ur":
                        return "جزوی میزان";
                    case "vi":
                        return "Thành tiền";
                    // Hyphenated fallback, returned for English and any unlisted code such as
                    // "cs".
                    default:
                        return "Sub-total";
                }
            }
        }

        /// <summary>
        /// Returns the summary label. It has a wide case list, including "cs" and "sk", which
        /// several nearby properties lack.
        /// </summary>
        internal static string Summary {
            get {
                // Example trace: "sk" returns "Súhrn"; "sk-SK" returns "Summary".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "الملخص";
                    case "bg":
                        return "Обобщение";
                    case "bs":
                        return "Sažetak";
                    case "cs":
                        return "Souhrn";
                    case "da":
                        return "Konto";
                    case "de":
                        return "Übersicht";
                    case "dv":
                        return "ސަމަރީ";
                    case "el":
                        return "Ανασκόπηση";
                    case "es":
                        return "Resumen";
                    case "et":
                        return "Kokkuvõte";
                    case "fa":
                        return "خلاصه وضعیت";
                    case "fi":
                        return "Tiivistelmä";
                    case "fr":
                        return "Résumé";
                    case "hr":
                        return "Sažetak";
                    case "hu":
                        return "Áttekintés";
                    case "id":
                        return "Ringkasan";
                    case "is":
                        return "Samantekt";
                    case "it":
                        return "Sommario";
                    case "lt":
                        return "Sąntrauka";
                    case "mk":
                        return "Краток Преглед";
                    case "ms":
                        return "Ringkasan";
                    case "nl":
                        return "Samenvatting";
                    case "no":
                        return "Sammendrag";
                    case "pl":
                        return "Podsumowanie";
                    case "pt":
                        return "Resumo";
                    case "ro":
                        return "Sumar";
                    case "ru":
                        return "Сводка";
                    case "sk":
                        return "Súhrn";
                    case "sl":
                        return "Povzetek";
                    case "sr":
                        return "Kratak pregled";
                    case "sv":
                        return "Sammanfattning";
                    case "ta":
                        return "சுருக்கம்";
                    case "th":
                        return "ข้อมูลโดยย่อ";
                    case "tr":
                        return "Özet";
                    case "uk":
                        return "Перелік";
                    case "vi":
                        return "Tổng hợp";
                    // Fallback when no case label equals Name exactly.
                    default:
                        return "Summary";
                }
            }
        }

        /// <summary>
        /// Returns the label for one supplier. The plural label is the separate Suppliers property
        /// further down, so edits to one language should be checked in both switches.
        /// </summary>
        internal static string Supplier {
            get {
                // Example trace: "th" returns "ผู้จำหน่ายวัตถุดิบ", and an unlisted "az" returns
                // "Supplier".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "المورد";
                    case "bg":
                        return "Доставчик";
                    case "bs":
                        return "Dobavljač";
                    case "cs":
                        return "Dodavatel";
                    case "da":
                        return "Leverandør";
                    case "de":
                        return "Lieferant";
                    case "dv":
                        return "ސަޕްލަޔަރ";
                    case "el":
                        return "Προμηθευτής";
                    case "es":
                        return "Proveedor";
                    case "et":
                        return "Tarnija";
                    case "fa":
                        return "فروشنده";
                    case "fi":
                        return "Toimittaja";
                    case "fr":
                        return "Fournisseur";
                    case "hr":
                        return "Dobavljač";
                    case "hu":
                        return "Szállító";
                    case "id":
                        return "Pemaspk";
                    case "is":
                        return "Birgir";
                    case "it":
                        return "Fornitore";
                    case "lt":
                        return "Tiekėjas";
                    case "mk":
                        return "Добавувач";
                    case "ms":
                        return "pembekal";
                    case "nl":
                        return "Leverancier";
                    case "no":
                        return "Leverandør";
                    case "pl":
                        return "Dostawca";
                    case "pt":
                        return "Fornecedor";
                    case "ru":
                        return "Поставщик";
                    case "sk":
                        return "Dodávateľ";
                    case "sl":
                        return "Dobavitelj";
                    case "sr":
                        return "Dobavljač";
                    case "ta":
                        return "வழங்குனர்";
                    case "th":
                        return "ผู้จำหน่ายวัตถุดิบ";
                    case "tr":
                        return "Satıcı";
                    case "uk":
                        return "Постачальник";
                    case "vi":
                        return "Nhà cung cấp";
                    // Fallback for English and every language without its own case.
                    default:
                        return "Supplier";
                }
            }
        }

        /// <summary>
        /// Returns the label for supplier credits. Only a few codes have cases here, so most
        /// languages, including "fr", "es" and "pt", receive the English default.
        /// </summary>
        internal static string SupplierCredits {
            get {
                // "it" returns "Crediti Fornitore", and anything else not listed returns "Supplier
                // credits".
                switch (LanguageInfo.Current.Name) {
                    case "de":
                        return "Lieferantenguthaben";
                    case "el":
                        return "Πιστώσεις προμηθευτή";
                    case "et":
                        return "Tarnija krediit";
                    case "is":
                        return "Inneign birgis";
                    case "it":
                        return "Crediti Fornitore";
                    case "nl":
                        return "Leverancierskrediet";
                    case "no":
                        return "Leverandørkreditter";
                    case "ru":
                        return "Авансы поставщиков";
                    case "ta":
                        return "வழங்குனர் பற்று";
                    // The fallback that most languages reach for this label.
                    default:
                        return "Supplier credits";
                }
            }
        }

        /// <summary>
        /// Returns the plural label for suppliers, the counterpart of the Supplier property. Its
        /// list includes "az" and "ro", which the singular property lacks, so those users can see
        /// the plural translated or in English while the singular stays English.
        /// </summary>
        internal static string Suppliers {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "الموردين";
                    // This case returns "Suppliers", the same string as the default, so deleting
                    // it would not change output for "az".
                    case "az":
                        return "Suppliers";
                    case "bg":
                        return "Доставчици";
                    case "bs":
                        return "Dobavljači";
                    case "cs":
                        return "Dodavatelé";
                    case "da":
                        return "Leverandørers";
                    case "de":
                        return "Lieferanten";
                    case "dv":
                        return "ސަޕްލަޔަރުން";
                    case "el":
                        return "Προμηθευτές";
                    case "es":
                        return "Proveedores";
                    case "et":
                        return "Tarnijad";
                    case "fa":
                        return "فروشندگان";
                    case "fi":
                        return "Toimittajat";
                    case "fr":
                        return "Fournisseurs";
                    case "hr":
                        return "dobavljači";
                    case "hu":
                        return "Szállítók";
                    case "id":
                        return "Pemasok";
                    case "is":
                        return "Birgjar";
                    case "it":
                        return "Fornitori";
                    case "lt":
                        return "Tiekėjai";
                    case "mk":
                        return "Добавувачи";
                    case "ms":
                        return "Pembekal";
                    case "nl":
                        return "Leveranciers";
                    case "no":
                        return "Leverandører";
                    case "pl":
                        return "Dostawcy";
                    case "pt":
                        return "Fornecedores";
                    case "ro":
                        return "Furnizori";
                    case "ru":
                        return "Поставщики";
                    case "sk":
                        return "Dodávatelia";
                    case "sl":
                        return "Dobavitelji";
                    case "sr":
                        return "Dobavljači";
                    case "sv":
                        return "Leverantörer";
                    case "ta":
                        return "வழங்குபவர்";
                    case "th":
                        return "ผู้จัดจำหน่าย";
                    case "tr":
                        return "Satıcılar";
                    case "uk":
                        return "Постачальники";
                    case "vi":
                        return "Nhà cung cấp";
                    // Fallback for English and unlisted codes.
                    default:
                        return "Suppliers";
                }
            }
        }

        /// <summary>
        /// Returns the label for a suspense account. Two of its texts store an apostrophe as an
        /// HTML entity, so how the result is inserted into output affects what users see for those
        /// languages.
        /// </summary>
        internal static string Suspense {
            get {
                // Example trace: "sv" returns "Avräkning", and "fr" returns the entity-bearing
                // text below.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "المعلق";
                    case "az":
                        return "Müvəqqəti hesab";
                    case "bg":
                        return "Временна сметка";
                    case "bn":
                        return "অনিশ্চিত হিসাব";
                    case "bs":
                        return "Blokiraj nalog";
                    case "da":
                        return "Til kontrol konto";
                    case "de":
                        return "Verwahrkonto";
                    case "dv":
                        return "ސަސްޕެންސް";
                    case "el":
                        return "Αταξινόμητα";
                    case "es":
                        return "Sin clasificar";
                    case "et":
                        return "Vahekonto (ei kasutata Eestis)";
                    case "fa":
                        return "حساب موقت";
                    case "fi":
                        return "Aputili";
                    case "fr":
                        // The apostrophe here is the HTML entity &#39;. Keep it in that form if
                        // the text is edited, in line with the other encoded strings.
                        return "Compte d&#39;attente";
                    case "fy":
                        // This text also contains the &#39; entity, which stands in for a literal
                        // apostrophe.
                        return "Op &#39;e wacht";
                    case "gl":
                        return "Temporal";
                    case "hr":
                        return "Prijelazni konto";
                    case "hu":
                        return "Függő számla";
                    case "id":
                        return "Akun tak teridentifikasi";
                    case "is":
                        return "Færsla";
                    case "mk":
                        return "Добивка";
                    case "ms":
                        return "Tergantung";
                    case "nl":
                        return "Wachtrekening";
                    case "no":
                        return "Avregning";
                    case "pl":
                        return "Rachunek przejściowy";
                    case "pt":
                        return "Suspender";
                    case "ro":
                        return "Cont pentru sume în tranzit";
                    case "ru":
                        return "Денежные средства в пути";
                    case "sl":
                        return "Prehodni";
                    case "sr":
                        return "Prelazni";
                    case "sv":
                        return "Avräkning";
                    case "ta":
                        return "அநாமத்து";
                    case "tr":
                        return "Geçici Hesap";
                    case "uk":
                        return "Тимчасовий рахунок";
                    case "ur":
                        return "حساب غیر معین";
                    case "vi":
                        return "Đang đợi";
                    // Plain English fallback, with no entity, for English and unlisted codes.
                    default:
                        return "Suspense";
                }
            }
        }
        
        /// <summary>
        /// Returns the label for tabs. It has a short case list, and names such as "ru" or "sr"
        /// fall to the English "Tabs".
        /// </summary>
        internal static string Tabs {
            get {
                switch (LanguageInfo.Current.Name) {
                    // This case returns the same string as the default, so Danish and unlisted
                    // languages read alike here.
                    case "da":
                        return "Tabs";
                    case "de":
                        return "Reiter";
                    case "dv":
                        return "ޓެބްތައް";
                    case "el":
                        return "Καρτέλες";
                    case "es":
                        return "Pestañas";
                    case "et":
                        return "Nupud";
                    case "fi":
                        return "Sarkain";
                    case "fr":
                        return "Onglets";
                    case "hu":
                        return "Tab-ek";
                    case "id":
                        return "Tab";
                    case "is":
                        return "Flibbar";
                    case "nl":
                        return "menu opties";
                    case "no":
                        return "Faner";
                    case "pt":
                        return "Abas";
                    case "ta":
                        return "தத்தல்கள்";
                    case "tr":
                        return "Sekmeler";
                    case "vi":
                        return "Thẻ";
                    // Fallback when Name equals no label.
                    default:
                        return "Tabs";
                }
            }
        }

        /// <summary>
        /// Returns the tax label. Its switch has the widest set of codes of these properties, and
        /// the "af" case is the only use of that code among them.
        /// </summary>
        internal static string  Tax {
            get {
                // Example trace: "de" returns "Steuer", while "de-AT" equals no label and returns
                // "Tax". Callers wanting a regional name to map to its base language must supply
                // the base code as Name.
                switch (LanguageInfo.Current.Name) {
                    case "af":
                        return "Belasting";
                    case "ar":
                        return "الضريبة";
                    case "az":
                        return "Vergi";
                    case "bg":
                        return "Данък";
                    case "bn":
                        return "ট্যাক্স";
                    case "bs":
                        return "Porez";
                    case "cs":
                        return "Daň";
                    case "da":
                        return "Moms";
                    case "de":
                        return "Steuer";
                    case "dv":
                        return "ޓެކުސް";
                    case "el":
                        return "Φόρος";
                    case "es":
                        return "Impuesto";
                    case "et":
                        return "Maksud";
                    case "fa":
                        return "مالیات";
                    case "fi":
                        return "Alv";
                    case "fr":
                        return "Taxe";
                    case "fy":
                        return "Belêsting";
                    case "gl":
                        return "Imposto";
                    case "hr":
                        return "Porez";
                    case "hu":
                        return "Áfa";
                    case "id":
                        return "Pajak";
                    case "is":
                        return "VSK";
                    case "it":
                        return "Tasse";
                    case "ka":
                        return "გადასახადი";
                    case "lt":
                        return "Mokesčiai";
                    case "mk":
                        return "Данок";
                    case "mn":
                        return "Татвар";
                    case "ms":
                        return "Cukai";
                    case "ne":
                        return "कर";
                    case "nl":
                        return "BTW";
                    case "no":
                        return "Avgift";
                    case "pl":
                        return "Podatek";
                    case "pt":
                        return "Imposto";
                    case "ro":
                        return "Taxă";
                    case "ru":
                        return "Налог";
                    case "sk":
                        return "Daň";
                    case "sl":
                        return "Davek";
                    case "sr":
                        return "Porez";
                    case "sv":
                        return "Moms";
                    case "ta":
                        return "வரி";
                    case "th":
                        return "ภาษี";
                    case "tr":
                        return "Vergi";
                    case "uk":
                        return "Податок";
                    case "ur":
                        return "ٹیکس";
                    case "vi":
                        return "Thuế";
                    // As in the Status property, this label matches only the exact name "zh-CN".
                    // Other Chinese variants, or this code in another letter case, receive the
                    // English default.
                    case "zh-CN":
                        return "税";
                    // Reached by English, by every unlisted code, and by null or empty Name.
                    default:
                        return "Tax";
                }
            }
        }        
    }
}
