/*
 * Supplies localized display text for a set of accounting labels such as Entertainment, Equity,
 * Expenses, Fax and the financial report titles. Each label is a read-only static property whose
 * getter switches on LanguageInfo.Current.Name and returns a hard-coded literal for that language
 * code. Nothing is cached or shared between getters, so every read checks the current language
 * again and a language change shows up on the next access. Names are compared exactly, so only
 * codes written as case labels get a translation; every other name, including most
 * region-qualified ones, gets the English text in the default branch. Strings is declared partial,
 * so other declarations of the class may add more labels beside these.
 */
namespace ManagerServer.Globalization
{
    static partial class Strings
    {
        /// <summary>
        /// Returns the entertainment label in the current language, or English when the language
        /// has no case here; the literal is picked again on every read.
        /// </summary>
        internal static string Entertainment
        {
            // The getter has no side effects and keeps no state, so repeated reads cost one string
            // switch each and always agree with the language current at that moment.
            get
            {
                // A C# switch on a string uses ordinal, case-sensitive equality, so "DE" or
                // "de-AT" matches no label and falls to default; a null Name also lands on default
                // because no case matches it.
                switch (LanguageInfo.Current.Name)
                {
                    // Only bare two-letter codes are listed in this switch, so a translation comes
                    // back only when Name holds exactly such a code: "ar" returns the Arabic text,
                    // while "ar-SA" returns "Entertainment".
                    case "ar":
                        return "الترفيه";
                    case "az":
                        return "Əyləncə";
                    case "bg":
                        return "Представителни разходи";
                    case "bn":
                        return "এন্টারটেনমেন্ট";
                    case "bs":
                        return "Zabava";
                    case "da":
                        return "Underholdning";
                    case "de":
                        return "Unterhaltung";
                    case "dv":
                        return "މުނިފޫހިފިލުވުން";
                    case "el":
                        return "Ψυχαγωγία";
                    case "es":
                        return "Entretenimiento";
                    case "et":
                        return "Meelelahutus";
                    case "fa":
                        return "تفریحات";
                    case "fi":
                        return "Viihde";
                    case "fr":
                        return "Divertissement";
                    case "fy":
                        return "Ferdivedearring";
                    case "gl":
                        return "Entretemento";
                    case "hr":
                        return "Reprezentacija";
                    case "hu":
                        return "Szórakozás";
                    case "id":
                        return "Beban Jamuan Tamu";
                    case "is":
                        return "Skemmtun";
                    case "it":
                        return "Intrattenimento";
                    case "kk":
                        return "Сауықтар";
                    case "lt":
                        return "Pramogos";
                    case "mk":
                        return "Забава";
                    case "ms":
                        return "Keraian";
                    case "ne":
                        return "मनोरंजन";
                    // For nl the literal equals the default text, so a Dutch user and a user whose
                    // language is not listed see the same string for this label.
                    case "nl":
                        return "Entertainment";
                    case "no":
                        return "Underholdning";
                    case "pl":
                        return "Rozrywka";
                    case "pt":
                        return "Hospitalidade";
                    case "ro":
                        return "Divertisment";
                    case "ru":
                        return "Развлечения";
                    case "sk":
                        return "Zábava";
                    case "sl":
                        return "Zabava";
                    case "sr":
                        return "Zabava";
                    case "sv":
                        return "Underhållning";
                    case "ta":
                        return "பொழுதுபோக்கு";
                    case "th":
                        return "บันเทิง";
                    case "tr":
                        return "Eğlence";
                    case "uk":
                        return "Представницьки";
                    case "vi":
                        return "Giải trí";
                    // Any code not listed above ends here with English, including codes that other
                    // properties in this class do translate, such as cs, which has cases in Equity
                    // and Error but not here.
                    default:
                        return "Entertainment";
                }
            }
        }

        /// <summary>
        /// Returns the equity label; compared with Entertainment it adds af, bo, cs, hi, ml, mn, ur
        /// and zh-CN, but it has no az-style gaps filled for kk, lt or ne, which reach the English
        /// default.
        /// </summary>
        internal static string Equity
        {
            // Like the other getters, this one has no setter and no backing field, so the text can
            // only change by editing the literals below.
            get
            {
                // C# rejects duplicate case labels at compile time, so each language code can map
                // to only one equity string in this switch.
                switch (LanguageInfo.Current.Name)
                {
                    // Labels run in alphabetical order of code; a new language belongs in its
                    // sorted place, though order has no effect on which case matches because every
                    // label is distinct.
                    case "af":
                        return "ekwiteit";
                    case "ar":
                        return "التوازن";
                    case "az":
                        return "Səhmlər";
                    case "bg":
                        return "Собствен капитал";
                    case "bn":
                        return "মূলধন/তহবিল";
                    case "bo":
                        return "ལྷག་འཕྲོས།";
                    case "bs":
                        return "Kapital";
                    case "cs":
                        return "Kapitál";
                    case "da":
                        return "Egenkapital";
                    case "de":
                        return "Eigenkapital";
                    case "dv":
                        return "އެކުއިޓީ";
                    case "el":
                        return "Ίδια κεφάλαια";
                    case "es":
                        return "Patrimonio";
                    case "et":
                        return "Omakapital";
                    case "fa":
                        return "سرمایه";
                    case "fi":
                        return "Oma pääoma";
                    case "fr":
                        return "Capitaux propres";
                    case "fy":
                        return "Kapitaal";
                    case "gl":
                        return "Capital";
                    case "hi":
                        return "इक्विटी";
                    case "hr":
                        return "Kapital";
                    case "hu":
                        return "Saját tőke";
                    case "id":
                        return "Ekuitas";
                    case "is":
                        return "Eigið fé";
                    case "it":
                        return "Capitale";
                    case "mk":
                        return "Капитал";
                    case "ml":
                        return "ഓഹരി";
                    case "mn":
                        return "Өмч";
                    case "ms":
                        return "Ekuiti";
                    case "nl":
                        return "Eigen Vermogen";
                    case "no":
                        return "Egenkapital";
                    case "pl":
                        return "Kapitał własny";
                    case "pt":
                        return "Capital de Contrapartida";
                    case "ro":
                        return "Capital propriu";
                    case "ru":
                        return "Баланс";
                    case "sk":
                        return "Kapitál";
                    case "sl":
                        return "Kapital";
                    case "sr":
                        return "Kapital";
                    case "sv":
                        return "Eget kapital";
                    case "ta":
                        return "பங்கு";
                    case "th":
                        return "ส่วนผู้ถือหุ้น";
                    case "tr":
                        return "Öz Kaynak";
                    case "uk":
                        return "Капітал";
                    case "ur":
                        return "سرمایہ";
                    case "vi":
                        return "Giá Trị Tài Sản";
                    // zh-CN is the only region-qualified label in this switch, so a Name of plain
                    // "zh" or of "zh-TW" does not match it and gets "Equity".
                    case "zh-CN":
                        return "股权";
                    // Reached for every code not listed, for example "ja" or "ko", which have
                    // cases in Expenses but not here.
                    default:
                        return "Equity";
                }
            }
        }

        /// <summary>
        /// Returns the generic error caption; unlike Entertainment it has a cs case but no bn, fy,
        /// gl or ne case, so users with those codes see the English word here.
        /// </summary>
        internal static string Error
        {
            // The getter takes no message or error detail; it only yields the caption word, and
            // any text that follows it is supplied elsewhere.
            get
            {
                // The switch reads LanguageInfo.Current again on every access, so a caption
                // requested right after the language changes is already in the new language.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "خطأ";
                    // For az, es and sk the literal equals the English default, so those three
                    // codes produce the same text as a language with no case at all.
                    case "az":
                        return "Error";
                    case "bg":
                        return "Грешка";
                    case "bs":
                        return "Greška";
                    case "cs":
                        return "Chyba";
                    case "da":
                        return "Fejl";
                    case "de":
                        return "Fehler";
                    case "dv":
                        return "އެރަރ!!";
                    case "el":
                        return "Σφάλμα";
                    case "es":
                        return "Error";
                    case "et":
                        return "Viga";
                    case "fa":
                        return "خطا";
                    case "fi":
                        return "Virhe";
                    case "fr":
                        return "Erreur";
                    case "hr":
                        return "Greška";
                    case "hu":
                        return "Hiba";
                    case "id":
                        return "Kesalahan";
                    case "is":
                        return "Villa!";
                    case "it":
                        return "Errore";
                    case "kk":
                        return "Қате";
                    case "lt":
                        return "Klaida";
                    case "mk":
                        return "Грешка";
                    case "ms":
                        return "Ralat";
                    case "nl":
                        return "Fout";
                    case "no":
                        return "Feil";
                    case "pl":
                        return "Błąd";
                    case "pt":
                        return "Erro";
                    case "ro":
                        return "Eroare";
                    case "ru":
                        return "Ошибка";
                    case "sk":
                        return "Error";
                    case "sl":
                        return "Napaka";
                    case "sr":
                        return "Greška";
                    case "sv":
                        return "Fel";
                    case "ta":
                        return "பிழை";
                    case "th":
                        return "ผิดพลาด";
                    case "tr":
                        return "Hata";
                    case "uk":
                        return "Помилка";
                    case "vi":
                        return "Lỗi";
                    // Any unlisted code, such as zh-CN, which Equity does translate, returns this
                    // English word.
                    default:
                        return "Error";
                }
            }
        }

        /// <summary>
        /// Returns the exchange-rates caption; only 18 codes have a case here (da, de, dv, el, es,
        /// et, fi, fr, hu, is, lt, nl, no, ru, sr, ta, tr, vi), so many languages that other labels
        /// translate get English for this one.
        /// </summary>
        internal static string ExchangeRates
        {
            get
            {
                // Example: with Name "it" no case matches, so this getter returns "Exchange Rates"
                // while Error returns Italian text for the same user.
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                        return "Vekselkurs";
                    case "de":
                        return "Wechselkurse";
                    case "dv":
                        return "އެކްސްޗޭންޖް ރޭޓް";
                    case "el":
                        return "Ισοτιμίες Συναλλάγματος";
                    case "es":
                        return "Tipos de Cambio";
                    case "et":
                        return "Vahetuskurss";
                    case "fi":
                        return "Valuuttakurssit";
                    case "fr":
                        return "Taux de change";
                    case "hu":
                        return "Árfolyamok";
                    case "is":
                        return "Gengi";
                    case "lt":
                        return "Valiutų kursai";
                    case "nl":
                        return "Wisselkoersen";
                    case "no":
                        return "Valutakurser";
                    case "ru":
                        return "Курсы валют";
                    case "sr":
                        return "Devizni kursevi";
                    case "ta":
                        return "நாணயமாற்று வீதம்";
                    case "tr":
                        return "Döviz Kurları";
                    case "vi":
                        return "Tỷ giá hối đoái";
                    // The default also covers ar, bg, pl, pt and uk, which have cases in most
                    // other properties, so screens in those languages can mix translated captions
                    // with this English one.
                    default:
                        return "Exchange Rates";
                }
            }
        }

        /// <summary>
        /// Returns the singular expense-claim label; its switch is independent of the one in
        /// ExpenseClaims, so a language must be added to both to be translated in both forms.
        /// </summary>
        internal static string ExpenseClaim
        {
            // No count or quantity reaches this getter, so choosing between this singular form and
            // the plural property happens outside it.
            get
            {
                // For ar, bg, hr, id, ms, pl, pt, ta and vi this getter returns exactly the same
                // literal as ExpenseClaims, so in those languages the two labels cannot be told
                // apart by their text.
                switch (LanguageInfo.Current.Name)
                {
                    // Trace for Name "ar": the first case matches and its literal is returned at
                    // once; no later case is examined, since C# switch sections do not fall
                    // through.
                    case "ar":
                        return "مطالبات النفقات";
                    case "bg":
                        return "Искане за разход";
                    case "da":
                        return "Udgifts rapport";
                    case "de":
                        return "Abrechnung";
                    case "dv":
                        return "އެކްސްޕެންސް ކްލެއިމް";
                    case "el":
                        return "Έξοδο κινήσεως";
                    case "es":
                        return "Relación de Gastos";
                    case "et":
                        return "Kuluhüvitus viis";
                    case "fa":
                        return "مطالبه هزینه";
                    case "fi":
                        return "Kululaskelma";
                    case "fr":
                        return "Demande de remboursement";
                    case "hr":
                        return "Potraživanja za troškove";
                    case "hu":
                        return "Költségelszámolás";
                    case "id":
                        return "Klaim Beban";
                    case "is":
                        return "Kröfur um útgjöld";
                    case "it":
                        return "Nota Spese";
                    case "mk":
                        return "Каса Исплати Трошок";
                    case "ms":
                        return "Tuntutan Perbelanjaan";
                    case "nl":
                        return "Onkostennota";
                    case "no":
                        return "Utgiftskrav";
                    case "pl":
                        return "Wydatki osobiste";
                    case "pt":
                        return "Reembolso";
                    case "ru":
                        return "Авансовый отчет";
                    case "sr":
                        return "Potraživanje troškova";
                    case "ta":
                        return "செலவு கோரிக்கை";
                    case "tr":
                        return "Borç ile Ödeme";
                    case "uk":
                        return "Авансовий звіт";
                    case "vi":
                        return "Chi phí bồi thường";
                    // sl has no case here but does have one in ExpenseClaims, so a Slovenian user
                    // gets "Expense Claim" in English next to a translated plural.
                    default:
                        return "Expense Claim";
                }
            }
        }
        /// <summary>
        /// Returns the plural expense-claims label; its language list matches ExpenseClaim's except
        /// for the extra sl case.
        /// </summary>
        internal static string ExpenseClaims
        {
            get
            {
                // Each literal here stands on its own; nothing is derived from the singular text,
                // so editing one property leaves the other unchanged.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "مطالبات النفقات";
                    case "bg":
                        return "Искане за разход";
                    case "da":
                        return "Kreditorer";
                    case "de":
                        return "Kostenabrechnung";
                    case "dv":
                        return "އެކްސްޕެންސް ކްލެއިމްތައް";
                    case "el":
                        return "Έξοδα κινήσεως";
                    case "es":
                        return "Declaraciones de Gastos";
                    case "et":
                        return "Kuluaruanded";
                    case "fa":
                        return "مطالبه هزینه ها";
                    case "fi":
                        return "Kulutilit";
                    case "fr":
                        return "Notes de frais";
                    case "hr":
                        return "Potraživanja za troškove";
                    case "hu":
                        return "Költségelszámolások";
                    case "id":
                        return "Klaim Beban";
                    case "is":
                        return "Útgjaldakröfur";
                    case "it":
                        return "Rimborsi spese";
                    case "mk":
                        return "Лични Трошоци";
                    case "ms":
                        return "Tuntutan Perbelanjaan";
                    case "nl":
                        return "Onkostenvergoedingen";
                    case "no":
                        return "Ansattutlegg";
                    case "pl":
                        return "Wydatki osobiste";
                    case "pt":
                        return "Reembolso";
                    case "ru":
                        return "Возмещение расходов";
                    // This is the one case that ExpenseClaim lacks; removing it would make
                    // Slovenian fall back to "Expense Claims" as well.
                    case "sl":
                        return "Zahtevki povračila stroškov";
                    case "sr":
                        return "Potraživanje rashoda";
                    case "ta":
                        return "செலவு கோரிக்கை";
                    case "tr":
                        return "Borç ile Ödemeler";
                    case "uk":
                        return "Авансові звіти";
                    case "vi":
                        return "Chi phí bồi thường";
                    // For languages with neither case, this and ExpenseClaim fall back to their
                    // own English literals, so the singular and plural still differ in English.
                    default:
                        return "Expense Claims";
                }
            }
        }

        /// <summary>
        /// Returns the expenses label and has 62 language cases, the most in this file; gu, hy, ja,
        /// kn, lv, mt, sq, sw, te and zh-TW are translated only in this property.
        /// </summary>
        internal static string Expenses
        {
            // The long case list does not slow the lookup much, because the switch compares a
            // single string against constant labels on each read.
            get
            {
                // Even with this many codes, only exact names match, so "ja-JP" or "ko-KR" returns
                // "Expenses" while "ja" and "ko" return their own literals.
                switch (LanguageInfo.Current.Name)
                {
                    case "af":
                        return "Uitgawes";
                    case "ar":
                        return "النفقات";
                    case "az":
                        return "Xərclər";
                    case "bg":
                        return "Разходи";
                    case "bn":
                        return "খরচের বিবরণী";
                    case "bo":
                        return "འགྲོ་སོང་།";
                    case "bs":
                        return "Troškovi";
                    case "cs":
                        return "Náklady";
                    case "da":
                        return "Udgifter";
                    case "de":
                        return "Ausgabe";
                    case "dv":
                        return "ޚަރަދުތައް";
                    case "el":
                        return "Έξοδα";
                    case "es":
                        return "Gastos";
                    case "et":
                        return "Kulud";
                    case "fa":
                        return "هزینه ها";
                    case "fi":
                        return "Kulut";
                    case "fr":
                        return "Dépenses";
                    case "fy":
                        return "Útjeften";
                    case "gl":
                        return "Gastos";
                    case "gu":
                        return "ખર્ચ";
                    case "he":
                        return "הוצאות";
                    case "hi":
                        return "व्यय / लागत";
                    case "hr":
                        return "Izdaci";
                    case "hu":
                        return "Költségek";
                    case "hy":
                        return "Ծախսեր";
                    case "id":
                        return "Beban";
                    case "is":
                        return "Kostnaður";
                    case "it":
                        return "Spese";
                    case "ja":
                        return "費用";
                    case "ka":
                        return "ხარჯები";
                    case "kk":
                        return "Шығындар";
                    case "kn":
                        return "ವೆಚ್ಚ";
                    case "ko":
                        return "경비";
                    case "lt":
                        return "Išlaidos";
                    case "lv":
                        return "Izdevumi";
                    case "mk":
                        return "Трошоци и Расходи";
                    case "ml":
                        return "ചിലവുകള്\u200D";
                    case "mn":
                        return "Зардал";
                    case "ms":
                        return "Perbelanjaan";
                    case "mt":
                        return "Spejjeż";
                    case "ne":
                        return "खर्च";
                    case "nl":
                        return "Uitgaven";
                    case "no":
                        return "Utgifter";
                    case "pl":
                        return "Wydatki";
                    case "pt":
                        return "Despesas";
                    case "ro":
                        return "Cheltuieli";
                    case "ru":
                        return "Расходы";
                    case "sk":
                        return "Náklady";
                    case "sl":
                        return "Stroški";
                    case "sq":
                        return "Shpenzimet";
                    case "sr":
                        return "Troškovi";
                    case "sv":
                        return "Utgifter";
                    case "sw":
                        return "Gharama";
                    case "ta":
                        return "செலவுகள்";
                    case "te":
                        return "ఖర్చులు";
                    case "th":
                        return "รายจ่าย";
                    case "tr":
                        return "Giderler";
                    case "uk":
                        return "Витрати";
                    case "ur":
                        return "اخراجات";
                    case "vi":
                        return "Chi phí";
                    // zh-CN and zh-TW are separate labels here; a plain "zh" matches neither and
                    // yields English.
                    case "zh-CN":
                        return "支出";
                    // zh-TW and ja return identical literals in this switch, but they are separate
                    // cases, so changing one leaves the other as it is.
                    case "zh-TW":
                        return "費用";
                    // Reached only by codes outside the long list above, for example ku, which
                    // Expiry_date translates but this property does not.
                    default:
                        return "Expenses";
                }
            }
        }
        /// <summary>
        /// Returns the expiry-date label; it is the only property in this file with a ku case, and
        /// together with Expenses the only one with he and ko cases.
        /// </summary>
        internal static string Expiry_date
        {
            // The getter takes no date value; it returns only the caption, and formatting the date
            // itself happens elsewhere.
            get
            {
                // A code present in Expenses but missing here, such as ja, shows a translated
                // expenses label next to the English "Expiry date".
                switch (LanguageInfo.Current.Name)
                {
                    case "af":
                        return "vervaldatum";
                    case "ar":
                        return "تاريخ الإنتهاء";
                    case "az":
                        return "Son tarix";
                    case "bg":
                        return "Дата на изтичане";
                    case "bn":
                        return "মেয়াদ উত্তীর্ণের তারিখ";
                    case "bs":
                        return "Datum isteka";
                    case "cs":
                        return "Datum expirace";
                    case "da":
                        return "Udløbsdato";
                    case "de":
                        return "Ablaufdatum";
                    case "dv":
                        return "މުއްދަތު ހަމަވާ ތާރީޙް";
                    case "el":
                        return "Ημ/νια λήξης";
                    case "es":
                        return "Fecha de expiración";
                    case "et":
                        return "Kehtivusaeg";
                    case "fa":
                        return "تاریخ انقضا";
                    case "fi":
                        return "Päättymispäivä";
                    case "fr":
                        return "Date d&#x27;expiration";
                    case "fy":
                        return "Ferfaldatum";
                    case "gl":
                        return "Data de caducidade";
                    case "he":
                        return "תאריך תפוגה";
                    case "hi":
                        return "कार्ड की समाप्ति की तारीख";
                    case "hr":
                        return "Datum isteka";
                    case "hu":
                        return "Lejárati dátum";
                    case "id":
                        return "Tanggal Kadaluwarsa";
                    case "is":
                        return "Gildistími";
                    case "it":
                        return "Data scadenza";
                    case "ka":
                        return "ვადის გასვლის თარიღი";
                    case "ko":
                        return "만료 날짜";
                    case "ku":
                        return "بەرواری بەسەرچوون";
                    case "lt":
                        return "Galiojimo data";
                    case "mk":
                        return "Рок на истекување";
                    case "ml":
                        return "കാലാവധി";
                    case "mn":
                        return "Картын дуусах хугацаа";
                    case "ms":
                        return "Tarikh Luput";
                    case "ne":
                        return "समय सकिने मिति";
                    case "nl":
                        return "Verloopdatum";
                    case "no":
                        return "Utløpsdato";
                    case "pl":
                        return "Data wygaśnięcia karty";
                    case "pt":
                        return "Data de Expiração";
                    case "ro":
                        return "Data expirării";
                    case "ru":
                        return "Дата";
                    case "sk":
                        return "Dátum expirácie";
                    case "sl":
                        return "Datum poteka";
                    case "sr":
                        return "Ističe dana";
                    case "sv":
                        return "Giltighetstid";
                    case "ta":
                        return "காலாவதியாகும் திகதி";
                    case "th":
                        return "วันหมดอายุ";
                    case "tr":
                        return "Son Kullanım Tarihi";
                    case "uk":
                        return "Дійсна до";
                    case "ur":
                        return "تاریخ اختتام";
                    case "vi":
                        return "Ngày hết hạn";
                    // zh-CN is matched but zh-TW is not, unlike in Expenses, so a zh-TW user gets
                    // English for this label.
                    case "zh-CN":
                        return "失效日期";
                    // Default for every code outside the list, including hy, lv and sq, which only
                    // Expenses translates.
                    default:
                        return "Expiry date";
                }
            }
        }

        /// <summary>
        /// Returns the export action label; its language list is that of ExpenseClaim plus bs, lt,
        /// sk and sl.
        /// </summary>
        internal static string Export
        {
            // The getter returns only the action's caption; nothing here starts or configures an
            // export.
            get
            {
                // For ms and sk the returned word equals the English default, so output for those
                // codes matches an unlisted language.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "تصدير";
                    case "bg":
                        return "Експортиране";
                    case "bs":
                        return "Izvoz";
                    case "da":
                        return "Eksport";
                    case "de":
                        return "Exportieren";
                    case "dv":
                        return "އެކްސްޕޯރޓް";
                    case "el":
                        return "Εξαγωγή";
                    case "es":
                        return "Exportar";
                    case "et":
                        return "Eksport";
                    case "fa":
                        return "تغییر فرمت و ارسال پرونده";
                    case "fi":
                        return "Tee tiedosto";
                    case "fr":
                        return "Exporter";
                    case "hr":
                        return "Izvoz";
                    case "hu":
                        return "Exportálás";
                    case "id":
                        return "Ekspor";
                    case "is":
                        return "Færa út úr forriti";
                    case "it":
                        return "Esporta";
                    // lt has a case here, while Error, ExpenseClaim and Expenses differ in whether
                    // they list lt, so a Lithuanian screen's mix of languages depends on which of
                    // these labels it shows.
                    case "lt":
                        return "Eksportuoti";
                    case "mk":
                        return "Извоз";
                    case "ms":
                        return "Export";
                    case "nl":
                        return "Exporteren";
                    case "no":
                        return "Eksporter";
                    case "pl":
                        return "Eksport";
                    case "pt":
                        return "Exportar";
                    case "ru":
                        return "Экспорт";
                    case "sk":
                        return "Export";
                    case "sl":
                        return "Izvoz";
                    case "sr":
                        return "Izvoz";
                    case "ta":
                        return "ஏற்றுமதி";
                    case "tr":
                        return "Dışa aktar";
                    case "uk":
                        return "Експорт";
                    case "vi":
                        return "Xuất";
                    // Reached for every code not listed, for example az or cs, which have cases in
                    // Error but not here.
                    default:
                        return "Export";
                }
            }
        }

        /// <summary>
        /// Returns the fax label; for many codes (bs, cs, da, de, es, fi, gl, hr, hu, is, it, nl,
        /// pl, pt, ro, sk, sr, tr, vi) the case returns the same word as the default, so only the
        /// remaining cases change the output.
        /// </summary>
        internal static string Fax
        {
            // The getter returns the caption only; no fax number or formatting passes through it.
            get
            {
                // Adding a language whose word is also "Fax" changes nothing visible, since the
                // default already returns that text; only languages with a different word need a
                // new case.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "فاكس";
                    case "az":
                        return "Faks";
                    case "bg":
                        return "Факс";
                    case "bn":
                        return "ফ্যাক্স :";
                    case "bs":
                        return "Fax";
                    case "cs":
                        return "Fax";
                    case "da":
                        return "Fax";
                    case "de":
                        return "Fax";
                    case "dv":
                        return "ފެކްސް ނަމްބަރ";
                    case "el":
                        return "Φαξ";
                    case "es":
                        return "Fax";
                    case "et":
                        return "Faks";
                    case "fa":
                        return "فکس";
                    case "fi":
                        return "Fax";
                    case "fr":
                        return "Télécopieur";
                    case "fy":
                        return "Faks";
                    case "gl":
                        return "Fax";
                    case "hr":
                        return "Fax";
                    case "hu":
                        return "Fax";
                    case "id":
                        return "Faks";
                    case "is":
                        return "Fax";
                    case "it":
                        return "Fax";
                    case "ka":
                        return "ფაქსი";
                    case "kk":
                        return "Факс";
                    case "lt":
                        return "Faksas";
                    case "mk":
                        return "Факс";
                    case "mn":
                        return "Факс";
                    case "ms":
                        return "Faks";
                    case "ne":
                        return "फ्याक्स";
                    case "nl":
                        return "Fax";
                    case "no":
                        return "Faks";
                    case "pl":
                        return "Fax";
                    case "pt":
                        return "Fax";
                    case "ro":
                        return "Fax";
                    case "ru":
                        return "Факс";
                    case "sk":
                        return "Fax";
                    case "sl":
                        return "Faks";
                    case "sr":
                        return "Fax";
                    case "sv":
                        return "Faxnummer";
                    case "ta":
                        return "தொலைநகல்";
                    case "th":
                        return "แฟ็กซ์";
                    case "tr":
                        return "Fax";
                    case "uk":
                        return "Факс";
                    case "ur":
                        return "فیکس";
                    case "vi":
                        return "Fax";
                    // zh-CN is listed here as in Equity and Expiry_date, while zh-TW is not, so
                    // zh-TW reaches the default.
                    case "zh-CN":
                        return "传真";
                    // English fallback, also used for af, bo and hi, which Equity translates but
                    // this property does not.
                    default:
                        return "Fax";
                }
            }
        }

        /// <summary>
        /// Returns the name of the month February as a fixed literal per language; it takes no
        /// date, calendar or format input and does not read month names from any culture data.
        /// </summary>
        internal static string February
        {
            // Since only this month's name is shown here, other month names are expected to come
            // from their own properties in the same pattern.
            get
            {
                // Letter case comes from the literal: fi, hr and no return lowercase names while
                // the others are capitalized, so text built from this label keeps whatever case
                // the literal has.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "فبراير (شباط)";
                    case "bg":
                        return "Февруари";
                    case "da":
                        return "Februar";
                    case "de":
                        return "Februar";
                    case "dv":
                        return "ފެބްރުއަރީ";
                    case "el":
                        return "Φεβρουάριος";
                    case "es":
                        return "Febrero";
                    case "et":
                        return "Veebruar";
                    case "fi":
                        return "helmikuu";
                    case "fr":
                        return "Février";
                    case "hr":
                        return "veljača";
                    case "hu":
                        return "Február";
                    case "id":
                        return "Pebruari";
                    case "is":
                        return "Febrúar";
                    case "it":
                        return "Febbraio";
                    case "kk":
                        return "Ақпан";
                    case "lt":
                        return "Vasaris";
                    case "mk":
                        return "Февруари";
                    case "nl":
                        return "Februari";
                    case "no":
                        return "februar";
                    case "pl":
                        return "Luty";
                    case "pt":
                        return "Fevereiro";
                    case "ru":
                        return "Февраль";
                    case "sk":
                        return "Február";
                    case "sl":
                        return "Februar";
                    case "sr":
                        return "Februar";
                    case "ta":
                        return "பிப்ரவரி";
                    case "tr":
                        return "Şubat";
                    // vi returns a short phrase rather than a single word; callers that size a
                    // column for month names get its full length as written.
                    case "vi":
                        return "Tháng 2";
                    // Reached for every unlisted code, such as fa, ms or uk, which have cases in
                    // other properties of this class.
                    default:
                        return "February";
                }
            }
        }

        /// <summary>
        /// Returns the label for fees from work in progress; only 13 codes have a case here (da,
        /// de, el, es, fi, id, is, nl, no, pt, ru, ta, vi), the fewest of any property in this
        /// file.
        /// </summary>
        internal static string FeesFromWorkInProgress
        {
            // The getter returns the caption only; it computes no fee amount, and any figure shown
            // next to it comes from elsewhere.
            get
            {
                // Example: a user with Name "fr" gets French from Financial_Performance but "Fees
                // from work in progress" from this getter, since fr has no case in this switch.
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                        return "Igangværende arbejde";
                    case "de":
                        return "Kosten von halbfertigen Erzeugnissen";
                    case "el":
                        return "Τέλη από την εργασία σε εξέλιξη";
                    case "es":
                        return "Honorarios de trabajo en proceso";
                    case "fi":
                        return "Palkkiot keskeneräisestä työstä";
                    case "id":
                        return "Honor-pekerjaan sedang berlangsung ";
                    case "is":
                        return "Gjöld frá verkefnum í vinnslu";
                    case "nl":
                        return "Betalingen voor werk in uitvoering";
                    case "no":
                        return "Avgifter fra arbeid som pågår";
                    case "pt":
                        return "Taxas de trabalho em andamento";
                    case "ru":
                        return "Оплата учетного времени";
                    case "ta":
                        return "நடந்துகொண்டிருக்கும் வேலையிலிருந்து கட்டணம்";
                    case "vi":
                        return "Phí từ chi phí sản xuất kinh doanh dở dang";
                    // Default for every code outside the 13, including fr, it and sv.
                    default:
                        return "Fees from work in progress";
                }
            }
        }

        /// <summary>
        /// Returns the financial performance report title; it has a case for every code that
        /// FinancialPerformanceStartDate translates, plus bg, bs, fa, hr, it, ms, ru, sl, sv, th
        /// and uk.
        /// </summary>
        internal static string Financial_Performance
        {
            // The underscore in the property name has no part in the lookup; the result depends
            // only on LanguageInfo.Current.Name.
            get
            {
                // For the extra codes named above, a user sees a translated title here but an
                // English label from FinancialPerformanceStartDate.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "الأداء المالي";
                    case "bg":
                        return "Финансови показатели";
                    case "bs":
                        return "Financijske preformanse";
                    case "da":
                        return "Økonomisk resultat";
                    case "de":
                        return "Finanzielle Leistung";
                    case "dv":
                        return "ފައިނޭންޝިއަލް ޕަރފޯމަންސް";
                    case "el":
                        return "Οικονομική Απόδοση";
                    case "es":
                        return "Desempeño Financiero";
                    case "et":
                        return "Finantsvõimekus";
                    case "fa":
                        return "عملکرد مالی";
                    case "fi":
                        return "Tuloskehitys";
                    case "fr":
                        return "Performance financière";
                    case "hr":
                        return "Financijski rezultat";
                    case "hu":
                        return "Üzleti eredmény";
                    case "id":
                        return "Kinerja Keuangan";
                    case "is":
                        return "Fjárhagsleg rekstrarafkoma";
                    case "it":
                        return "Performance Finanziaria";
                    case "mk":
                        return "Финансиски перформанс";
                    case "ms":
                        return "Prestasi Kewangan";
                    case "nl":
                        return "Financiële prestaties";
                    case "no":
                        return "Økonomisk resultat";
                    case "pl":
                        return "Wyniki finansowe";
                    case "pt":
                        return "Desempenho Financeiro";
                    case "ru":
                        return "Финансовые потоки";
                    case "sl":
                        return "Finančna uspešnost";
                    case "sr":
                        return "Finansijske performanse";
                    case "sv":
                        return "Finansiell utveckling";
                    case "ta":
                        return "நிதி செயல்திறன்";
                    case "th":
                        return "ความสามารถในการประกอบการ";
                    case "tr":
                        return "Finansal Performans";
                    case "uk":
                        return "Фінансові показники";
                    case "vi":
                        return "Báo cáo tài chính";
                    // English title for every unlisted code, for example lt, which
                    // Financial_Position does translate.
                    default:
                        return "Financial Performance";
                }
            }
        }

        /// <summary>
        /// Returns the financial position report title; it has an lt case that
        /// Financial_Performance lacks and no it case, which Financial_Performance has.
        /// </summary>
        internal static string Financial_Position
        {
            // Same exact-name lookup as the other getters; no computed figures reach this
            // property, it only names the report.
            get
            {
                // Example: Name "it" gives an Italian performance title but "Financial Position"
                // here, while Name "lt" gives an English performance title and a Lithuanian
                // position title.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "الوضع المالي";
                    case "bg":
                        return "Финансово състояние";
                    case "bs":
                        return "Financijska pozicija";
                    case "da":
                        return "Økonomisk standpunkt";
                    case "de":
                        return "Finanzielle Position";
                    case "dv":
                        return "ފައިނޭންޝިއަލް ޕޮޒިޝަން";
                    case "el":
                        return "Οικονομική Θέση";
                    case "es":
                        return "Situación Financiera";
                    case "et":
                        return "Finantspositsioon";
                    case "fa":
                        return "موقعیت مالی";
                    case "fi":
                        return "Rahoitusasema";
                    case "fr":
                        return "Situation financière";
                    case "hr":
                        return "Financijska pozicija";
                    case "hu":
                        return "Üzleti pozíció";
                    case "id":
                        return "Posisi Keuangan";
                    case "is":
                        return "Fjárhagsstaða";
                    case "lt":
                        return "Finansinė pozicija";
                    case "mk":
                        return "Финансиска Состојба";
                    case "ms":
                        return "Kedudukan Kewangan";
                    case "nl":
                        return "Financiële positie";
                    case "no":
                        return "Årsregnskap";
                    case "pl":
                        return "Sytuacja finansowa";
                    case "pt":
                        return "Posição Financeira";
                    case "ru":
                        return "Финансовое состояние";
                    case "sl":
                        return "Finančni položaj";
                    case "sr":
                        return "Finansijska pozicija";
                    case "sv":
                        return "Finansiell position";
                    case "ta":
                        return "நிதி நிலை";
                    case "th":
                        return "ฐานะทางการเงิน";
                    case "tr":
                        return "Finansal Durum";
                    case "uk":
                        return "Фінансовий стан";
                    case "vi":
                        return "Tình hình tài chính";
                    // Default for every code not matched above, including it, ro and zh-CN.
                    default:
                        return "Financial Position";
                }
            }
        }
        /// <summary>
        /// Returns the label for a financial institution; unlike Financial_Position it has it and
        /// ro cases but no sv case, so Swedish gets English here.
        /// </summary>
        internal static string FinancialInstitution
        {
            // Nothing about a particular institution is passed in or inserted; the result depends
            // only on the current language code.
            get
            {
                // Trace for Name "ro": the ro case matches and returns its literal; with Name "sv"
                // no case matches and "Financial Institution" comes back.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "المؤسسة المالية";
                    case "bg":
                        return "Финансова институция";
                    case "bs":
                        return "Financijska institucija";
                    case "da":
                        return "Finansinstitut";
                    case "de":
                        return "Finanzinstitut";
                    case "dv":
                        return "ފައިނޭންޝަލް އިންސްޓިޓިއުޝަން";
                    case "el":
                        return "Οικονομικό Ίδρυμα";
                    case "es":
                        return "Institución Financiera";
                    case "et":
                        return "Finantsasutus";
                    case "fa":
                        return "موسسه مالی";
                    case "fi":
                        return "Pankin nimi";
                    case "fr":
                        return "Institution financière";
                    case "hr":
                        return "Financijska institucija";
                    case "hu":
                        return "Pénzintézet";
                    case "id":
                        return "Lembaga Keuangan";
                    case "is":
                        return "Innlánsstofnun/Banki";
                    case "it":
                        return "Istituto Finanziario";
                    case "lt":
                        return "Finansų institucija";
                    case "mk":
                        return "Финансиска Институција";
                    case "ms":
                        return "Institusi Kewangan";
                    case "nl":
                        return "Financiële instelling";
                    case "no":
                        return "Finansinstitusjon";
                    case "pl":
                        return "Instytucja finansowa";
                    case "pt":
                        return "Instituição Financeira";
                    case "ro":
                        return "Instituție financiară";
                    case "ru":
                        return "Финансовое учереждение";
                    case "sl":
                        return "Finančna ustanova";
                    case "sr":
                        return "Finansijska institucija";
                    case "ta":
                        return "நிதி நிறுவனம்";
                    case "th":
                        return "สถาบันการเงิน";
                    case "tr":
                        return "Finansal Kurum";
                    case "uk":
                        return "Фінансова установа";
                    case "vi":
                        return "Tên ngân hàng";
                    // English fallback for every unlisted code, such as az, cs or kk.
                    default:
                        return "Financial Institution";
                }
            }
        }
        /// <summary>
        /// Returns the label for the start date of the financial performance period; its 21 codes
        /// all have cases in Financial_Performance too, so this label is never translated in a
        /// language where that title falls back to English.
        /// </summary>
        internal static string FinancialPerformanceStartDate
        {
            // The getter yields only the caption; the start date itself is neither read nor
            // formatted here.
            get
            {
                // Still an exact-name match; there is no bg, it, ru, sv or uk case here, so those
                // codes reach the default even though Financial_Performance translates them.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "تاريخ بداية الأداء المالي";
                    case "da":
                        return "Økonomisk resultat start dato";
                    case "de":
                        return "Finanzergebnisse Startdatum";
                    case "dv":
                        return "ފައިނޭންޝަލް ޕަރފޯމަންސް ފެށޭ ތާރީޚް";
                    case "el":
                        return "Ημερομηνία Έναρξης Οικονομικής Απόδοσης";
                    case "es":
                        return "Fecha Inicial del Estado Financiero";
                    case "et":
                        return "Finantspositsiooni alguskuupäev";
                    case "fi":
                        return "Tuloskehityksen aloituspäivä";
                    case "fr":
                        return "Date de début de performance financière";
                    case "hu":
                        return "Üzleti jelentés időszaki kezdő dátuma";
                    case "id":
                        return "Tanggal Mulai Kinerja Keuangan";
                    case "is":
                        return "Upphafsdagur fjármagnshreyfinga";
                    case "mk":
                        return "Почетна Дата на Финансиски Успех";
                    case "nl":
                        return "Financiële Resultaten Begindatum";
                    case "no":
                        return "Resultatutvikling Startdato";
                    case "pl":
                        return "Wynik finansowy od dnia";
                    case "pt":
                        return "Desempenho Financeiro Data de Início";
                    case "sr":
                        return "Datum početka finansijskog poslovanja";
                    case "ta":
                        return "நிதி நிலை செயல்பாடு தொடக்க தேதி";
                    case "tr":
                        return "Finansal Performans Başlangıç Tarihi";
                    case "vi":
                        return "Ngày bắt đầu tình hình tài chính";
                    // English fallback; every getter in this file ends with a default that returns
                    // a literal, so none of these properties returns null.
                    default:
                        return "Financial Performance Start Date";
                }
            }
        }
    }
}
