/*
 * Supplies localized display text for a range of interface and accounting captions. Each read-only
 * static property reads LanguageInfo.Current.Name on every access and compares it with a fixed set
 * of language-code literals using a C# string switch. When a case matches, the getter returns that
 * case's literal. When none matches, control leaves the switch and the getter returns an English
 * string. Nothing is stored between reads, so the result always reflects the current language at
 * the moment of the read. The properties never call one another, so they can be read in any order.
 */
namespace ManagerServer.Globalization
{
    internal static partial class Strings
    {
        /// <summary>
        /// Returns the caption for joining the translation team. A C# string switch uses ordinal,
        /// case-sensitive equality, and every label here is a bare two-letter code. A Name such as
        /// "pt-BR" or "PT" therefore matches nothing and gets the English text at the end. To add a
        /// language, add one case with its own return. The compiler rejects a second case with a
        /// label that is already present, so duplicates cannot slip in.
        /// </summary>
        internal static string JoinTranslationTeam
        {
            get
            {
                // LanguageInfo.Current is read inside the getter rather than captured once, so a
                // change to the current language shows up on the very next read with no reset
                // step. Case order is alphabetical only for the reader. A string switch selects
                // the label equal to Name wherever it sits, so reordering cases changes nothing.
                switch (LanguageInfo.Current.Name)
                {
                    // Each case body is a block that returns immediately. No case falls into the
                    // next, and no case reaches the code after the switch.
                    case "ar":
                    {
                        return "انضمام إلى فريق الترجمة";
                    }
                    case "bg":
                    {
                        return "Преводачи";
                    }
                    case "bs":
                    {
                        return "Pridruži se timu prevodilaca";
                    }
                    case "cs":
                    {
                        return "Přidejte se k překladatelskému týmu";
                    }
                    case "da":
                    {
                        return "Deltag i sprog oversættelsen";
                    }
                    case "de":
                    {
                        return "Übersetzungsteam beitreten";
                    }
                    case "dv":
                    {
                        return "ޓްރާންސްލޭޝަން ޓީމާއި ގުޅިވަޑައިގަންނަވާ";
                    }
                    case "el":
                    {
                        return "Μπείτε στην μεταφραστική ομάδα";
                    }
                    case "es":
                    {
                        return "Unirse al Equipo de Traducción";
                    }
                    case "et":
                    {
                        return "Liitu tõlkijatega";
                    }
                    case "fa":
                    {
                        return "به گروه مترجمین بپیوندید";
                    }
                    case "fi":
                    {
                        return "Liity käännöstiimiin";
                    }
                    // The fr literal below holds an HTML decimal character reference, &#39;, the
                    // reference for an apostrophe.
                    case "fr":
                    {
                        // The getter returns the character reference as the literal characters
                        // ampersand, hash, digits and semicolon. It shows as an apostrophe only if
                        // whoever displays the string interprets it as HTML. The getter itself
                        // does no encoding or decoding.
                        return "Rejoindre l&#39;équipe de traduction";
                    }
                    case "hr":
                    {
                        return "Zajednički preovditeljski tim";
                    }
                    case "hu":
                    {
                        return "Csatlakozz a fordítói csapathoz";
                    }
                    case "id":
                    {
                        return "Gabung Team Penterjemah";
                    }
                    case "is":
                    {
                        return "Taktu þátt í að þýða forritið";
                    }
                    case "it":
                    {
                        return "Diventa membro del gruppo di traduzione";
                    }
                    case "lt":
                    {
                        return "Prisijunkite prie Vertėjų komandos";
                    }
                    case "mk":
                    {
                        return "Приклучи се кон тимот за превод";
                    }
                    case "ms":
                    {
                        return "Sertai pasukan penterjemah";
                    }
                    case "nl":
                    {
                        return "Help het vertaalteam";
                    }
                    // The "no" label is compared like any other literal. A Name of "nb" or "nn"
                    // does not equal it and would take the fallback.
                    case "no":
                    {
                        return "Bli med i oversettelsesteamet";
                    }
                    case "pl":
                    {
                        return "Dołącz do zespołu tłumaczy";
                    }
                    case "pt":
                    {
                        return "Junte-se à equipa de tradução";
                    }
                    case "ro":
                    {
                        return "Alătură-te echipei de traducere";
                    }
                    case "ru":
                    {
                        return "Присоединиться к команде переводчиков";
                    }
                    case "sk":
                    {
                        return "Pripojiť sa k tímu prekladateľov";
                    }
                    case "sl":
                    {
                        return "Pridruži se ekipi prevajalcev";
                    }
                    case "sr":
                    {
                        return "Pridruži se timu za prevodjenje";
                    }
                    case "ta":
                    {
                        return "மொழிபெயர்ப்பு அணியில் சேர";
                    }
                    case "tr":
                    {
                        return "Çeviri Takımına Katıl";
                    }
                    case "uk":
                    {
                        return "Приєднатись до команди перекладу";
                    }
                    case "vi":
                    {
                        return "Tham gia nhóm dịch thuật";
                    }
                }
                // This line runs when no case label equals Name. Example: Name "en" is not listed,
                // so control leaves the switch and this English text is returned. The same happens
                // for "zh-CN", "", or a null Name, because no case label is null and a null string
                // switch matches none of them.
                return "Join translation team";
            }
        }

        /// <summary>
        /// Plural caption for journal entries. Unlike JoinTranslationTeam, this switch includes a
        /// region-qualified label, "zh-CN". For bn, fa, gl, kk and vi it returns the same literal
        /// as Journal_entry, so a screen showing both the singular and plural captions shows
        /// identical text for those languages.
        /// </summary>
        internal static string Journal_entries
        {
            get
            {
                // Same lookup pattern as the other properties, but the label set differs. This
                // switch covers hi, mn, th and ur, which JoinTranslationTeam does not. For those
                // languages this caption is localized while the translation-team caption stays in
                // English.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "قيود يومية";
                    }
                    case "az":
                    {
                        return "Məlumatların qeydiyyatı";
                    }
                    case "bg":
                    {
                        return "Записи в дневника";
                    }
                    case "bn":
                    {
                        return "জাবেদা এন্ট্রি";
                    }
                    case "bs":
                    {
                        return "Unosi dnevnika";
                    }
                    // The cs case here and the sk case further down return the same literal. They
                    // are separate labels, so editing one leaves the other as it is.
                    case "cs":
                    {
                        return "Zápisy";
                    }
                    case "da":
                    {
                        return "Bogføringsjournaler";
                    }
                    case "de":
                    {
                        return "Journaleinträge";
                    }
                    case "dv":
                    {
                        return "ޖާނަލް އެންޓްރީތައް";
                    }
                    case "el":
                    {
                        return "Ημερολογιακές εγγραφές";
                    }
                    case "es":
                    {
                        return "Ingresos del diario";
                    }
                    case "et":
                    {
                        return "Pearaamatu kanded";
                    }
                    case "fa":
                    {
                        return "سند روزانه";
                    }
                    case "fi":
                    {
                        return "Kirjanpitoviennit";
                    }
                    case "fr":
                    {
                        return "Entrées du journal";
                    }
                    // The fy case exists in this switch but not in JoinTranslationTeam. A Name of
                    // "fy" gets localized text here and the English fallback there.
                    case "fy":
                    {
                        return "Sjoernaalynstjoerings";
                    }
                    case "gl":
                    {
                        return "Entrada do xornal";
                    }
                    case "hi":
                    {
                        return "बहीखाता प्रविष्टियां";
                    }
                    case "hr":
                    {
                        return "Stavke dnevnika";
                    }
                    case "hu":
                    {
                        return "Naplóbejegyzések";
                    }
                    case "id":
                    {
                        return "Ayat jurnal";
                    }
                    case "is":
                    {
                        return "Dagbók";
                    }
                    case "it":
                    {
                        return "Libro Giornale";
                    }
                    // The ka and kk cases have no counterpart in JoinTranslationTeam, so for those
                    // languages the label set per property decides which captions appear
                    // translated.
                    case "ka":
                    {
                        return "ჟურნალის ჩანაწერები";
                    }
                    case "kk":
                    {
                        return "Жазбаның журналы";
                    }
                    case "lt":
                    {
                        return "Žurnalo įrašai";
                    }
                    case "mk":
                    {
                        return "Книжења во Главна Книга";
                    }
                    case "mn":
                    {
                        return "Журналын бичилт";
                    }
                    case "ms":
                    {
                        return "Catatan Jurnal";
                    }
                    case "nl":
                    {
                        return "Journaalposten";
                    }
                    case "no":
                    {
                        return "Posteringer";
                    }
                    case "pl":
                    {
                        return "Wpisy księgi";
                    }
                    case "pt":
                    {
                        return "Entradas do Diário";
                    }
                    case "ro":
                    {
                        return "Înregistrări jurnal";
                    }
                    case "ru":
                    {
                        return "Операции";
                    }
                    // Same text as the cs case above. Keep both in mind when correcting either
                    // one.
                    case "sk":
                    {
                        return "Zápisy";
                    }
                    case "sl":
                    {
                        return "Dnevniški vnosi";
                    }
                    case "sr":
                    {
                        return "Dnevnik unosa";
                    }
                    case "ta":
                    {
                        return "குறிப்பேட்டுப் பதிவுகள்";
                    }
                    case "th":
                    {
                        return "รายการปกติ";
                    }
                    case "tr":
                    {
                        return "Yevmiye Kayıtları";
                    }
                    case "uk":
                    {
                        return "Проводки";
                    }
                    case "ur":
                    {
                        return "روزنامچہ کےاندراج";
                    }
                    case "vi":
                    {
                        return "Bút toán nhật ký";
                    }
                    // This is the only label in this switch with a region part. Name must equal
                    // "zh-CN" exactly, with that hyphen and that casing. "zh", "zh-cn" and "zh-TW"
                    // all reach the fallback instead.
                    case "zh-CN":
                    {
                        return "日记账分录";
                    }
                }
                // Fallback when Name matches none of the labels above. This English text
                // capitalizes both words, while the fallback in Journal_entry capitalizes only the
                // first. The two English captions therefore differ in case as well as in number.
                return "Journal Entries";
            }
        }

        /// <summary>
        /// Singular caption for one journal entry. The cs, sk, hi, mn, ms, th and zh-CN labels
        /// appear in Journal_entries but not here. For example, Name "cs" makes this getter return
        /// the English "Journal entry", while Journal_entries returns its cs-specific literal.
        /// </summary>
        internal static string Journal_entry
        {
            get
            {
                // The label set is read afresh on every access like the others. With no caching,
                // an added case takes effect as soon as the code is rebuilt, and nothing needs
                // clearing.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "قيد يومية";
                    }
                    case "az":
                    {
                        return "Hesabat kitabçasına qeyd";
                    }
                    case "bg":
                    {
                        return "Запис в дневника";
                    }
                    // The bn value is the same literal as the bn plural in Journal_entries.
                    // Changing one does not change the other.
                    case "bn":
                    {
                        return "জাবেদা এন্ট্রি";
                    }
                    case "bs":
                    {
                        return "Unos u dnevnik";
                    }
                    case "da":
                    {
                        return "Ny Journal";
                    }
                    case "de":
                    {
                        return "Journaleintrag";
                    }
                    case "dv":
                    {
                        return "ޖާނަލް އެންޓްރީ";
                    }
                    case "el":
                    {
                        return "Ημερολογιακή εγγραφή";
                    }
                    case "es":
                    {
                        return "Ingreso del Diario";
                    }
                    case "et":
                    {
                        return "Pearaamatu kanne";
                    }
                    // The fa text matches the fa case of Journal_entries exactly, so singular and
                    // plural read the same in that language.
                    case "fa":
                    {
                        return "سند روزانه";
                    }
                    case "fi":
                    {
                        return "Kirjanpitovienti";
                    }
                    case "fr":
                    {
                        return "Entrée du journal";
                    }
                    case "fy":
                    {
                        return "Sjoernaalynstjoering";
                    }
                    case "gl":
                    {
                        return "Entrada do xornal";
                    }
                    case "hr":
                    {
                        return "Stavka dnevnika";
                    }
                    case "hu":
                    {
                        return "Naplóbejegyzés";
                    }
                    case "id":
                    {
                        return "Entri Jurnal";
                    }
                    case "is":
                    {
                        return "Dagbókarfærslur";
                    }
                    case "it":
                    {
                        return "Scrittura Libro Giornale";
                    }
                    case "ka":
                    {
                        return "ჟურნალის ჩანაწერი";
                    }
                    // The kk value is identical to the kk plural caption. Both getters return the
                    // same string for Name "kk".
                    case "kk":
                    {
                        return "Жазбаның журналы";
                    }
                    case "lt":
                    {
                        return "Žurnalo įrašas";
                    }
                    case "mk":
                    {
                        return "Внес на книжење";
                    }
                    case "nl":
                    {
                        return "Journaal Post";
                    }
                    case "no":
                    {
                        return "Postering";
                    }
                    case "pl":
                    {
                        return "Wpis księgi";
                    }
                    case "pt":
                    {
                        return "Entrada do Diário";
                    }
                    case "ro":
                    {
                        return "Înregistrare din jurnal";
                    }
                    case "ru":
                    {
                        return "Операция";
                    }
                    case "sl":
                    {
                        return "Vnos v dnevnik";
                    }
                    case "sr":
                    {
                        return "Knjiženje";
                    }
                    case "ta":
                    {
                        return "குறிப்பேட்டுப் பதிவு";
                    }
                    case "tr":
                    {
                        return "Yevmiye Kaydı";
                    }
                    case "uk":
                    {
                        return "Проводка";
                    }
                    case "ur":
                    {
                        return "روزنامچہ کا اندراج";
                    }
                    // The vi value is identical to the vi plural caption, so singular and plural
                    // read the same here too.
                    case "vi":
                    {
                        return "Bút toán nhật ký";
                    }
                }
                // Reached for every Name not listed above, including cs and sk, which the plural
                // property does list. Example: Name "sk" gives "Journal entry" here but the sk
                // literal from Journal_entries.
                return "Journal entry";
            }
        }

        /// <summary>
        /// Month name for July. July, June and March list exactly the same language labels, so a
        /// language with a localized name for one of these months has one for the other two. A
        /// language missing from one is missing from all three. Codes such as ms, uk and ro have
        /// captions elsewhere in the class but no case here, so they get the English month name.
        /// </summary>
        internal static string July
        {
            get
            {
                // The lookup matches on bare two-letter codes only. There is no region variant, so
                // "pt-BR" or "es-MX" falls through to the English month.
                switch (LanguageInfo.Current.Name)
                {
                    // The ar literal holds text in parentheses. It is returned as one string,
                    // exactly as written.
                    case "ar":
                    {
                        return "يوليو (تموز)";
                    }
                    case "bg":
                    {
                        return "Юли";
                    }
                    case "da":
                    {
                        return "Juli";
                    }
                    case "de":
                    {
                        return "Juli";
                    }
                    case "dv":
                    {
                        return "ޖުލައި";
                    }
                    case "el":
                    {
                        return "Ιούλιος";
                    }
                    case "es":
                    {
                        return "Julio";
                    }
                    case "et":
                    {
                        return "Juuli";
                    }
                    // The fi value starts with a lower-case letter, and the hr and no values below
                    // do as well. The getter returns them exactly as written, so a caller that
                    // needs an initial capital, for example at the start of a heading, must change
                    // the case itself.
                    case "fi":
                    {
                        return "heinäkuu";
                    }
                    case "fr":
                    {
                        return "Juillet";
                    }
                    // The lower-case first letter is part of the literal. No culture-aware casing
                    // is applied anywhere in this getter.
                    case "hr":
                    {
                        return "srpanj";
                    }
                    case "hu":
                    {
                        return "Július";
                    }
                    case "id":
                    {
                        return "Juli";
                    }
                    case "is":
                    {
                        return "Júlí";
                    }
                    case "it":
                    {
                        return "Luglio";
                    }
                    case "kk":
                    {
                        return "Шілде";
                    }
                    case "lt":
                    {
                        return "Liepa";
                    }
                    case "mk":
                    {
                        return "Јули";
                    }
                    case "nl":
                    {
                        return "Juli";
                    }
                    // Returned in lower case like the fi and hr values.
                    case "no":
                    {
                        return "juli";
                    }
                    case "pl":
                    {
                        return "Lipiec";
                    }
                    case "pt":
                    {
                        return "Julho";
                    }
                    case "ru":
                    {
                        return "Июль";
                    }
                    case "sk":
                    {
                        return "Júl";
                    }
                    case "sl":
                    {
                        return "Julij";
                    }
                    case "sr":
                    {
                        return "Jul";
                    }
                    case "ta":
                    {
                        return "ஜூலை";
                    }
                    case "tr":
                    {
                        return "Temmuz";
                    }
                    case "vi":
                    {
                        return "Tháng 7";
                    }
                }
                // English fallback. A caller that formats month names through culture data instead
                // of this property could get different text for the same language, since this
                // getter covers only the listed codes.
                return "July";
            }
        }

        /// <summary>
        /// Month name for June. Its label set is identical to July and March. Any language added to
        /// one month property must be added to each of them for month names to stay consistently
        /// localized.
        /// </summary>
        internal static string June
        {
            get
            {
                // Same exact-match rule as the other month properties. A Name that is empty, null,
                // or a different case all lead to the English "June".
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "يونيو (حزيران)";
                    }
                    case "bg":
                    {
                        return "Юни";
                    }
                    case "da":
                    {
                        return "Juni";
                    }
                    case "de":
                    {
                        return "Juni";
                    }
                    case "dv":
                    {
                        return "ޖޫން";
                    }
                    case "el":
                    {
                        return "Ιούνιος";
                    }
                    case "es":
                    {
                        return "Junio";
                    }
                    case "et":
                    {
                        return "Juuni";
                    }
                    // The fi, hr and no values in this getter are lower case, matching the pattern
                    // in July and March, and are returned unchanged.
                    case "fi":
                    {
                        return "kesäkuu";
                    }
                    case "fr":
                    {
                        return "Juin";
                    }
                    case "hr":
                    {
                        return "lipanj";
                    }
                    case "hu":
                    {
                        return "Június";
                    }
                    case "id":
                    {
                        return "Juni";
                    }
                    case "is":
                    {
                        return "Júní";
                    }
                    case "it":
                    {
                        return "Giugno";
                    }
                    case "kk":
                    {
                        return "Маусым";
                    }
                    case "lt":
                    {
                        return "Birželis";
                    }
                    case "mk":
                    {
                        return "Јуни";
                    }
                    case "nl":
                    {
                        return "Juni";
                    }
                    case "no":
                    {
                        return "juni";
                    }
                    case "pl":
                    {
                        return "Czerwiec";
                    }
                    case "pt":
                    {
                        return "Junho";
                    }
                    case "ru":
                    {
                        return "Июнь";
                    }
                    case "sk":
                    {
                        return "Jún";
                    }
                    case "sl":
                    {
                        return "Junij";
                    }
                    case "sr":
                    {
                        return "Jun";
                    }
                    case "ta":
                    {
                        return "ஜூன்";
                    }
                    case "tr":
                    {
                        return "Haziran";
                    }
                    case "vi":
                    {
                        return "Tháng 6";
                    }
                }
                // English fallback, used for every language not among the labels above, for
                // example "uk" or "ms".
                return "June";
            }
        }

        /// <summary>
        /// Caption for a field label. Only a small set of codes have cases here. The id and nl
        /// cases return exactly the same text as the fallback, so for those two languages the
        /// result is the same whether their cases exist or not. The es and pt cases also share one
        /// literal.
        /// </summary>
        internal static string Label
        {
            get
            {
                // Codes absent from this short list, such as ar, ru or it, get the English "Label"
                // even though other captions in this class are localized for them.
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                    {
                        return "Felt navn";
                    }
                    case "de":
                    {
                        return "Bezeichnung";
                    }
                    case "dv":
                    {
                        return "ލޭބަލް";
                    }
                    case "el":
                    {
                        return "Ετικέτα";
                    }
                    case "es":
                    {
                        return "Etiqueta";
                    }
                    case "et":
                    {
                        return "Nimetus";
                    }
                    case "fi":
                    {
                        return "Kentän nimi";
                    }
                    case "fr":
                    {
                        return "Etiquette";
                    }
                    case "hu":
                    {
                        return "Mező elnevezése";
                    }
                    // Same literal as the fallback. Name "id" gives the same result as a Name with
                    // no case.
                    case "id":
                    {
                        return "Label";
                    }
                    case "is":
                    {
                        return "Merking";
                    }
                    case "lt":
                    {
                        return "Antraštė";
                    }
                    // Same literal as the fallback. Name "nl" gives the same result as an
                    // unmatched Name.
                    case "nl":
                    {
                        return "Label";
                    }
                    case "no":
                    {
                        return "Etikett";
                    }
                    case "pt":
                    {
                        return "Etiqueta";
                    }
                    case "sr":
                    {
                        return "Oznaka";
                    }
                    case "ta":
                    {
                        return "புலப் பெயர்";
                    }
                    case "vi":
                    {
                        return "Nhãn";
                    }
                }
                // English fallback, and also the exact value returned for id and nl.
                return "Label";
            }
        }

        /// <summary>
        /// Caption for the language setting. This switch has cases for af, ne and sv, which many
        /// properties in this class lack. A user with one of those codes can see this caption
        /// translated while nearby captions stay in English.
        /// </summary>
        internal static string Language
        {
            get
            {
                // Several labels here map to the same literal: af, fy and nl; bs, hr, sl and sr;
                // id and ms; gl and it; es and pt; az and tr; cs and sk; no and sv; fa and ur.
                // Each label keeps its own case, so a correction made to one must be repeated in
                // each of its twins.
                switch (LanguageInfo.Current.Name)
                {
                    // The af case here shares its literal with the fy and nl cases below.
                    case "af":
                    {
                        return "Taal";
                    }
                    case "ar":
                    {
                        return "اللغة";
                    }
                    case "az":
                    {
                        return "Dil";
                    }
                    case "bg":
                    {
                        return "Език";
                    }
                    case "bn":
                    {
                        return "ভাষা নির্বাচন";
                    }
                    // The bs case and the hr, sl and sr cases below share one literal.
                    case "bs":
                    {
                        return "Jezik";
                    }
                    case "cs":
                    {
                        return "Jazyk";
                    }
                    case "da":
                    {
                        return "Sprog";
                    }
                    case "de":
                    {
                        return "Sprache";
                    }
                    case "dv":
                    {
                        return "ބަސް";
                    }
                    case "el":
                    {
                        return "Γλώσσα";
                    }
                    case "es":
                    {
                        return "Idioma";
                    }
                    case "et":
                    {
                        return "Keel";
                    }
                    case "fa":
                    {
                        return "زبان";
                    }
                    case "fi":
                    {
                        return "Kieli";
                    }
                    case "fr":
                    {
                        return "Langue";
                    }
                    case "fy":
                    {
                        return "Taal";
                    }
                    case "gl":
                    {
                        return "Lingua";
                    }
                    case "hr":
                    {
                        return "Jezik";
                    }
                    case "hu":
                    {
                        return "Nyelv";
                    }
                    case "id":
                    {
                        return "Bahasa";
                    }
                    case "is":
                    {
                        return "Tungumál";
                    }
                    case "it":
                    {
                        return "Lingua";
                    }
                    case "ka":
                    {
                        return "ენა";
                    }
                    case "kk":
                    {
                        return "Тіл";
                    }
                    case "lt":
                    {
                        return "Kalba";
                    }
                    case "mk":
                    {
                        return "Јазик";
                    }
                    case "ms":
                    {
                        return "Bahasa";
                    }
                    case "ne":
                    {
                        return "भाषा";
                    }
                    case "nl":
                    {
                        return "Taal";
                    }
                    case "no":
                    {
                        return "Språk";
                    }
                    case "pl":
                    {
                        return "Język";
                    }
                    case "pt":
                    {
                        return "Idioma";
                    }
                    case "ro":
                    {
                        return "Limba";
                    }
                    case "ru":
                    {
                        return "Язык";
                    }
                    case "sk":
                    {
                        return "Jazyk";
                    }
                    case "sl":
                    {
                        return "Jezik";
                    }
                    case "sr":
                    {
                        return "Jezik";
                    }
                    // The sv case returns the same literal as the no case above it.
                    case "sv":
                    {
                        return "Språk";
                    }
                    case "ta":
                    {
                        return "மொழி";
                    }
                    case "th":
                    {
                        return "ภาษา";
                    }
                    case "tr":
                    {
                        return "Dil";
                    }
                    case "uk":
                    {
                        return "Мова";
                    }
                    case "ur":
                    {
                        return "زبان";
                    }
                    case "vi":
                    {
                        return "Ngôn ngữ";
                    }
                }
                // English fallback for any Name without a case, for example "ja" or "ko", which do
                // have cases in Liabilities and Login.
                return "Language";
            }
        }

        /// <summary>
        /// Caption for the most recent transaction. The label set resembles JoinTranslationTeam but
        /// adds th. For Name "th" this getter returns a localized caption while the
        /// translation-team caption falls back to English.
        /// </summary>
        internal static string LastTransaction
        {
            get
            {
                // The getter is a pure function of the current Name. Two reads with the same
                // current language always return the same string instance of the same literal.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "آخر حركة";
                    }
                    case "bg":
                    {
                        return "Последна транзакция";
                    }
                    case "bs":
                    {
                        return "Posljedna transakcija";
                    }
                    case "cs":
                    {
                        return "Poslední transakce";
                    }
                    case "da":
                    {
                        return "Seneste transaktion";
                    }
                    case "de":
                    {
                        return "Letzte Transaktion";
                    }
                    case "dv":
                    {
                        return "އެންމެ ފަހުގެ ޓްރާންސެކްޝަން";
                    }
                    case "el":
                    {
                        return "Τελευταία Κίνηση";
                    }
                    case "es":
                    {
                        return "Última Transacción";
                    }
                    case "et":
                    {
                        return "Viimane tehing";
                    }
                    case "fa":
                    {
                        return "آخرین عملکرد";
                    }
                    case "fi":
                    {
                        return "Viimeinen tapahtuma";
                    }
                    case "fr":
                    {
                        return "Dernière transaction";
                    }
                    case "hr":
                    {
                        return "Posljednja transakcija";
                    }
                    case "hu":
                    {
                        return "Utolsó tarnzakció";
                    }
                    case "id":
                    {
                        return "Transaksi terakhir";
                    }
                    case "is":
                    {
                        return "Síðasta færsla á reikningi";
                    }
                    case "it":
                    {
                        return "Ultima transazione";
                    }
                    case "lt":
                    {
                        return "Paskutinė operacija";
                    }
                    case "mk":
                    {
                        return "Последна Трансакција";
                    }
                    case "ms":
                    {
                        return "Transaksi Terakhir";
                    }
                    case "nl":
                    {
                        return "Laatste transactie";
                    }
                    case "no":
                    {
                        return "Siste transaksjon";
                    }
                    case "pl":
                    {
                        return "Ostatnia transakcja";
                    }
                    case "pt":
                    {
                        return "Última transação";
                    }
                    case "ro":
                    {
                        return "Ultima tranzacție";
                    }
                    case "ru":
                    {
                        return "Последняя операция";
                    }
                    case "sk":
                    {
                        return "Posledná transakcia";
                    }
                    case "sl":
                    {
                        return "Zadnja transakcija";
                    }
                    case "sr":
                    {
                        return "Poslednja transakcija";
                    }
                    case "ta":
                    {
                        return "கடந்த பரிவர்த்தனை";
                    }
                    // The th case here has no counterpart in JoinTranslationTeam, so for that
                    // language the two properties differ in whether they are localized.
                    case "th":
                    {
                        return "รายการล่าสุด";
                    }
                    case "tr":
                    {
                        return "Son İşlem";
                    }
                    case "uk":
                    {
                        return "Остання операція";
                    }
                    case "vi":
                    {
                        return "Lần giao dịch cuối";
                    }
                }
                // Fallback for any unlisted Name. The English text is title-cased, and callers
                // showing it get that casing.
                return "Last Transaction";
            }
        }

        /// <summary>
        /// Caption for a "learn more" link or button. Its label set is smaller than
        /// LastTransaction's. For example, bg, cs, it, lt, ro, sk, tr and uk have cases there but
        /// not here, so they get the English "Learn More".
        /// </summary>
        internal static string LearnMore
        {
            get
            {
                // The same exact-match switch as elsewhere. The set of labels is specific to this
                // property and does not follow any shared list in this class.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "تعلّم المزيد";
                    }
                    case "da":
                    {
                        return "Lær mere";
                    }
                    case "de":
                    {
                        return "Mehr erfahren";
                    }
                    case "dv":
                    {
                        return "އިތުރު މަޢުލޫމާތު";
                    }
                    case "el":
                    {
                        return "Μάθετε Περισσότερα";
                    }
                    case "es":
                    {
                        return "Aprenda más";
                    }
                    case "et":
                    {
                        return "Loe lähemalt";
                    }
                    case "fi":
                    {
                        return "Opi lisää";
                    }
                    case "fr":
                    {
                        return "En savoir plus";
                    }
                    case "hr":
                    {
                        return "naučite više";
                    }
                    case "hu":
                    {
                        return "Bővebben";
                    }
                    case "id":
                    {
                        return "Pelajari Lebih";
                    }
                    case "is":
                    {
                        return "Lærðu meira";
                    }
                    case "mk":
                    {
                        return "Научи повеќе";
                    }
                    case "nl":
                    {
                        return "Lees meer";
                    }
                    case "no":
                    {
                        return "Lær mer";
                    }
                    case "pl":
                    {
                        return "Dowiedz sie więcej";
                    }
                    case "pt":
                    {
                        return "Saiba Mais";
                    }
                    case "ru":
                    {
                        return "Узнать больше";
                    }
                    case "sl":
                    {
                        return "Izvedi več";
                    }
                    case "sr":
                    {
                        return "Saznajte više";
                    }
                    case "ta":
                    {
                        return "மேலும் அறிய";
                    }
                    case "vi":
                    {
                        return "Tìm hiểu thêm";
                    }
                }
                // English fallback, used for every code not listed, including the bg, cs, it, lt,
                // ro, sk, tr and uk codes mentioned above.
                return "Learn More";
            }
        }

        /// <summary>
        /// Caption for legal fees as an expense category. This switch includes sv, which many
        /// properties here lack. Name "sv" gets a localized caption here but the English fallback
        /// from LastTransaction.
        /// </summary>
        internal static string Legal_fees
        {
            get
            {
                // The lookup runs on every read. A report that calls this once per row repeats the
                // comparison each time, since the getter keeps no result.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "أجور قانونية";
                    }
                    case "az":
                    {
                        return "Hüquqi xərclər";
                    }
                    case "bg":
                    {
                        return "Разходи за юридически услуги";
                    }
                    case "bs":
                    {
                        return "Dozvoljene naknade";
                    }
                    case "da":
                    {
                        return "Advokatsalærer";
                    }
                    case "de":
                    {
                        return "Anwaltskosten";
                    }
                    case "dv":
                    {
                        return "ޤާނޫނީ ފީތައް";
                    }
                    case "el":
                    {
                        return "Νομικά έξοδα";
                    }
                    case "es":
                    {
                        return "Costes legales";
                    }
                    case "et":
                    {
                        return "Õiguskulud";
                    }
                    case "fa":
                    {
                        return "هزینه های دادرسی";
                    }
                    case "fi":
                    {
                        return "Asianajokulut";
                    }
                    case "fr":
                    {
                        return "Frais légaux";
                    }
                    case "fy":
                    {
                        return "Juridyske kosten";
                    }
                    case "gl":
                    {
                        return "Honorarios advocatícios";
                    }
                    case "hr":
                    {
                        return "Odvjetničke naknade";
                    }
                    case "hu":
                    {
                        return "Jogi költségek";
                    }
                    case "id":
                    {
                        return "Beban Jasa Notaris";
                    }
                    case "is":
                    {
                        return "Heimiluð útgjöld";
                    }
                    case "it":
                    {
                        return "Spese legali";
                    }
                    case "lt":
                    {
                        return "Teisiniai mokesčiai";
                    }
                    case "mk":
                    {
                        return "Правни трошоци";
                    }
                    case "ms":
                    {
                        return "Bayaran guaman";
                    }
                    case "nl":
                    {
                        return "Juridische kosten";
                    }
                    case "no":
                    {
                        return "Advokatutgifter";
                    }
                    case "pl":
                    {
                        return "Usługi prawne";
                    }
                    case "pt":
                    {
                        return "Juros legais";
                    }
                    case "ro":
                    {
                        return "Taxe juridice";
                    }
                    case "ru":
                    {
                        return "Оплата юридических услуг";
                    }
                    case "sl":
                    {
                        return "Odvetniški stroški";
                    }
                    case "sr":
                    {
                        return "Pravni troškovi";
                    }
                    // The sv case, absent from most of the neighbouring properties, makes this
                    // caption localized for that code.
                    case "sv":
                    {
                        return "Juridiska kostnader";
                    }
                    case "ta":
                    {
                        return "சட்ட கட்டணங்கள்";
                    }
                    case "th":
                    {
                        return "ค่าธรรมเนียมทางกฎหมาย";
                    }
                    case "tr":
                    {
                        return "Yasal Ücretler";
                    }
                    case "uk":
                    {
                        return "Гонорари юристам";
                    }
                    case "vi":
                    {
                        return "Phí luật sư";
                    }
                }
                // English fallback. The lower-case "fees" is part of the literal and is returned
                // as written.
                return "Legal fees";
            }
        }

        /// <summary>
        /// Caption for "less", a subtraction marker placed before a deduction. The localized values
        /// differ in form: some are words, one includes a colon, one ends in a hyphen and one is a
        /// symbolic expression. Each is returned exactly as written, with no trimming.
        /// </summary>
        internal static string Less
        {
            get
            {
                // The switch is ordinal and case-sensitive like the others, so "AZ" does not match
                // the az case and reaches the identical fallback anyway.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "أقل";
                    }
                    // The az case returns the same literal as the fallback, so Name "az" gives the
                    // same result as an unmatched Name.
                    case "az":
                    {
                        return "Less";
                    }
                    case "bg":
                    {
                        return "Без";
                    }
                    case "bs":
                    {
                        return "Manje";
                    }
                    case "da":
                    {
                        return "Mindre";
                    }
                    case "de":
                    {
                        return "Weniger";
                    }
                    case "dv":
                    {
                        return "ލެސް";
                    }
                    case "el":
                    {
                        return "Μείον";
                    }
                    case "es":
                    {
                        return "Menos";
                    }
                    case "et":
                    {
                        return "Mahaarvamised";
                    }
                    case "fa":
                    {
                        return "منهای";
                    }
                    case "fi":
                    {
                        return "Lyhytaikaiset";
                    }
                    case "fr":
                    {
                        return "Moins";
                    }
                    case "hr":
                    {
                        return "Umanjeno";
                    }
                    case "id":
                    {
                        return "Dikurangi";
                    }
                    case "is":
                    {
                        return "Mínus";
                    }
                    case "it":
                    {
                        return "Meno";
                    }
                    case "lt":
                    {
                        return "Mažiau";
                    }
                    case "mk":
                    {
                        return "Минус";
                    }
                    case "ms":
                    {
                        return "Kurang";
                    }
                    case "nl":
                    {
                        return "Af te trekken";
                    }
                    case "no":
                    {
                        return "Trekk fra";
                    }
                    // The pl value below ends with a colon that belongs to the returned string.
                    // Text a caller appends follows the colon directly, with no space added by
                    // this getter.
                    case "pl":
                    {
                        return "Koszty:";
                    }
                    case "pt":
                    {
                        return "Menos";
                    }
                    case "ru":
                    {
                        return "За вычетом";
                    }
                    // The sl value below ends with a hyphen that belongs to the literal and is
                    // returned without trimming.
                    case "sl":
                    {
                        return "Zmanjšanje-";
                    }
                    case "sr":
                    {
                        return "Manje";
                    }
                    case "ta":
                    {
                        return "குறைவான";
                    }
                    case "th":
                    {
                        return "ลบ";
                    }
                    // The tr value below is a symbolic form made of parentheses, spaces and a
                    // minus sign. It is returned exactly as written, including its inner spaces.
                    case "tr":
                    {
                        return "( - )";
                    }
                    case "uk":
                    {
                        return "Відняти";
                    }
                    case "vi":
                    {
                        return "Trừ";
                    }
                }
                // English fallback, also the exact value returned for az.
                return "Less";
            }
        }

        /// <summary>
        /// Caption for liabilities on a balance sheet. This switch has the widest label set shown
        /// in this class. It includes bo, gu, he, hy, ja, kn, ko, lv, ml, mt, sq, sw and te, and
        /// both region-qualified labels zh-CN and zh-TW. For example, Name "zh-TW" gets a localized
        /// caption here but falls back to English in Journal_entries.
        /// </summary>
        internal static string Liabilities
        {
            get
            {
                // With this many labels, a string switch may be compiled into hashing rather than
                // sequential comparison. Either way the result is the case whose label equals
                // Name.
                switch (LanguageInfo.Current.Name)
                {
                    case "af":
                    {
                        return "Laste";
                    }
                    case "ar":
                    {
                        return "المطلوبات";
                    }
                    case "az":
                    {
                        return "Borclar";
                    }
                    case "bg":
                    {
                        return "Задължения";
                    }
                    case "bn":
                    {
                        return "দায়";
                    }
                    case "bo":
                    {
                        return "བུ་ལོན།";
                    }
                    // The bs case here, like the hr and sr cases below, returns the same literal.
                    // They are separate labels and must be edited separately.
                    case "bs":
                    {
                        return "Obaveze";
                    }
                    case "cs":
                    {
                        return "Závazky";
                    }
                    case "da":
                    {
                        return "Passiver";
                    }
                    case "de":
                    {
                        return "Verbindlichkeiten";
                    }
                    case "dv":
                    {
                        return "ލަޔަބިލިޓީސް";
                    }
                    case "el":
                    {
                        return "Υποχρεώσεις";
                    }
                    case "es":
                    {
                        return "Pasivos";
                    }
                    case "et":
                    {
                        return "Kohustused";
                    }
                    case "fa":
                    {
                        return "بدهی ها";
                    }
                    case "fi":
                    {
                        return "Velat";
                    }
                    case "fr":
                    {
                        return "Passifs";
                    }
                    case "fy":
                    {
                        return "Passiva";
                    }
                    case "gl":
                    {
                        return "Pasivo";
                    }
                    case "gu":
                    {
                        return "જવાબદારીઓ";
                    }
                    case "he":
                    {
                        return "התחייבויות";
                    }
                    case "hi":
                    {
                        return "देयताएं / ऋण";
                    }
                    case "hr":
                    {
                        return "Obaveze";
                    }
                    case "hu":
                    {
                        return "Kötelezettségek";
                    }
                    case "hy":
                    {
                        return "Պարտավորություններ";
                    }
                    case "id":
                    {
                        return "Pasiva";
                    }
                    case "is":
                    {
                        return "Skuldir";
                    }
                    case "it":
                    {
                        return "Passività";
                    }
                    case "ja":
                    {
                        return "負債";
                    }
                    case "ka":
                    {
                        return "ვალდებულებები";
                    }
                    case "kk":
                    {
                        return "Міндеттемелер";
                    }
                    case "kn":
                    {
                        return "ಲಯಾಬಿಲಿಟೀಸ್";
                    }
                    case "ko":
                    {
                        return "부채";
                    }
                    case "lt":
                    {
                        return "Įsipareigojimai";
                    }
                    case "lv":
                    {
                        return "Pasīvi";
                    }
                    case "mk":
                    {
                        return "Обврски";
                    }
                    case "ml":
                    {
                        return "ബാധ്യതകള്\u200D";
                    }
                    case "mn":
                    {
                        return "Өр, шир";
                    }
                    case "ms":
                    {
                        return "Liabiliti";
                    }
                    case "mt":
                    {
                        return "Passiv";
                    }
                    case "ne":
                    {
                        return "दायित्व";
                    }
                    case "nl":
                    {
                        return "Passiva";
                    }
                    case "no":
                    {
                        return "Gjeld";
                    }
                    case "pl":
                    {
                        return "Zobowiązania";
                    }
                    case "pt":
                    {
                        return "Obrigações";
                    }
                    case "ro":
                    {
                        return "Angajamente";
                    }
                    case "ru":
                    {
                        return "Обязательства";
                    }
                    case "sk":
                    {
                        return "Záväzky";
                    }
                    case "sl":
                    {
                        return "Obveznosti";
                    }
                    case "sq":
                    {
                        return "Detyrimet";
                    }
                    case "sr":
                    {
                        return "Obaveze";
                    }
                    case "sv":
                    {
                        return "Skulder";
                    }
                    case "sw":
                    {
                        return "Madeni";
                    }
                    case "ta":
                    {
                        return "பொறுப்புக்கள்";
                    }
                    case "te":
                    {
                        return "బాధ్యతలు";
                    }
                    case "th":
                    {
                        return "หนี้สิน";
                    }
                    case "tr":
                    {
                        return "Yükümlülükler";
                    }
                    // The uk value below contains a hexadecimal HTML character reference, &#x27;.
                    // It is returned as literal characters, unlike the decimal &#39; form in the
                    // fr cases of this class, and shows as an apostrophe only when rendered as
                    // HTML.
                    case "uk":
                    {
                        return "Зобов&#x27;язання";
                    }
                    case "ur":
                    {
                        return "واجب الادائیگیاں";
                    }
                    case "vi":
                    {
                        return "Công nợ";
                    }
                    // zh-CN and zh-TW are distinct labels that must match Name exactly. A bare
                    // "zh" matches neither and gets the English fallback.
                    case "zh-CN":
                    {
                        return "负债";
                    }
                    case "zh-TW":
                    {
                        return "負債";
                    }
                }
                // English fallback for every Name not among the labels above, for example "en" or
                // "zh".
                return "Liabilities";
            }
        }

        /// <summary>
        /// Caption for restricted permissions. Only a small group of languages has cases here.
        /// Codes such as ru, pl, it, tr and uk, localized in many neighbouring properties, get the
        /// English "Limited access" from this one.
        /// </summary>
        internal static string LimitedAccess
        {
            get
            {
                // Same exact-match rule. Because the label set is short, the fallback below is the
                // most common outcome across the languages handled elsewhere in this class.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "محدود الصلاحية";
                    }
                    case "da":
                    {
                        return "Begrænset adgang";
                    }
                    case "de":
                    {
                        return "Eingeschränkter Zugriff";
                    }
                    case "dv":
                    {
                        return "ކޮންމެވެސް ވަރަކަށް އެކްސެސްދެވިފައި";
                    }
                    case "el":
                    {
                        return "Περιορισμένη πρόσβαση";
                    }
                    // The es case here and the pt case below return literals that differ by only
                    // one letter. They are distinct strings, not one shared value.
                    case "es":
                    {
                        return "Acceso limitado";
                    }
                    case "et":
                    {
                        return "Piiratud juurdepääs";
                    }
                    case "fi":
                    {
                        return "Rajoitettu oikeus";
                    }
                    case "fr":
                    {
                        return "Accès limité";
                    }
                    case "hu":
                    {
                        return "Korlátozott hozzáférés";
                    }
                    case "id":
                    {
                        return "Akses Terbatas";
                    }
                    case "is":
                    {
                        return "Takmarkaður aðgangur";
                    }
                    case "lt":
                    {
                        return "Ribota prieiga";
                    }
                    case "nl":
                    {
                        return "Beperkte toegang";
                    }
                    case "no":
                    {
                        return "Begrenset tilgang";
                    }
                    case "pt":
                    {
                        return "Acesso limitado";
                    }
                    case "sr":
                    {
                        return "Ograničeni pristup";
                    }
                    case "ta":
                    {
                        return "கட்டுப்படுத்தப்பட்ட அனுமதி";
                    }
                    case "vi":
                    {
                        return "Hạn chế truy cập";
                    }
                }
                // English fallback. Only the first letter is capitalized, and the text is returned
                // as written.
                return "Limited access";
            }
        }

        /// <summary>
        /// Caption for logging in. The id, lv, mt, pl, ro and sw cases each return exactly the same
        /// literal as the fallback, so for those six codes the result would not change if their
        /// cases were removed. This switch has both zh-CN and zh-TW.
        /// </summary>
        internal static string Login
        {
            get
            {
                // Label matching is exact. "zh-TW" reaches its own case here, while Logout has no
                // zh-TW case, so a zh-TW user sees a localized login caption and an English logout
                // caption.
                switch (LanguageInfo.Current.Name)
                {
                    case "af":
                    {
                        return "Teken in";
                    }
                    case "ar":
                    {
                        return "تسجيل الدخول";
                    }
                    case "az":
                    {
                        return "Daxil ol";
                    }
                    case "bg":
                    {
                        return "Потребителски вход";
                    }
                    case "bn":
                    {
                        return "লগইন";
                    }
                    case "bs":
                    {
                        return "Prijavite se";
                    }
                    case "cs":
                    {
                        return "Přihlášení";
                    }
                    case "da":
                    {
                        return "Log ind";
                    }
                    case "de":
                    {
                        return "Anmelden";
                    }
                    case "dv":
                    {
                        return "ލޮގިން";
                    }
                    case "el":
                    {
                        return "Σύνδεση";
                    }
                    case "es":
                    {
                        return "Iniciar sesión";
                    }
                    case "et":
                    {
                        return "Logi sisse";
                    }
                    case "fa":
                    {
                        return "ورود به سیستم";
                    }
                    case "fi":
                    {
                        return "Kirjautuminen";
                    }
                    case "fr":
                    {
                        return "Connexion";
                    }
                    case "fy":
                    {
                        return "Ynlogge";
                    }
                    case "gl":
                    {
                        return "Inicio da sesión";
                    }
                    case "gu":
                    {
                        return "લૉગિન";
                    }
                    case "he":
                    {
                        return "התחברות";
                    }
                    case "hi":
                    {
                        return "प्रवेश";
                    }
                    case "hr":
                    {
                        return "Prijava";
                    }
                    case "hu":
                    {
                        return "Bejelentkezés";
                    }
                    case "hy":
                    {
                        return "Մուտք";
                    }
                    // Same literal as the fallback, as are the lv, mt, pl, ro and sw cases further
                    // down.
                    case "id":
                    {
                        return "Login";
                    }
                    case "is":
                    {
                        return "Innskráning";
                    }
                    case "it":
                    {
                        return "Accesso";
                    }
                    case "ja":
                    {
                        return "ログイン";
                    }
                    case "ka":
                    {
                        return "შესვლა";
                    }
                    case "kk":
                    {
                        return "Кіру";
                    }
                    case "kn":
                    {
                        return "ಲಾಗಿನ್";
                    }
                    case "ko":
                    {
                        return "로그인";
                    }
                    case "lt":
                    {
                        return "Įėjimas";
                    }
                    case "lv":
                    {
                        return "Login";
                    }
                    case "mk":
                    {
                        return "Најава";
                    }
                    case "mn":
                    {
                        return "Нэвтрэх";
                    }
                    case "ms":
                    {
                        return "Log Masuk";
                    }
                    case "mt":
                    {
                        return "Login";
                    }
                    case "nl":
                    {
                        return "Inloggen";
                    }
                    case "no":
                    {
                        return "Innlogging";
                    }
                    case "pl":
                    {
                        return "Login";
                    }
                    case "pt":
                    {
                        return "Iniciar Sessão";
                    }
                    case "ro":
                    {
                        return "Login";
                    }
                    case "ru":
                    {
                        return "Войти";
                    }
                    case "sk":
                    {
                        return "Prihlásenie";
                    }
                    case "sl":
                    {
                        return "Prijava";
                    }
                    case "sq":
                    {
                        return "Hyrje";
                    }
                    case "sr":
                    {
                        return "Prijava";
                    }
                    case "sv":
                    {
                        return "Inloggning";
                    }
                    case "sw":
                    {
                        return "Login";
                    }
                    case "ta":
                    {
                        return "உள்புகு";
                    }
                    case "te":
                    {
                        return "లాగిన్";
                    }
                    case "th":
                    {
                        return "เข้าสู่ระบบ";
                    }
                    case "tr":
                    {
                        return "Giriş";
                    }
                    case "uk":
                    {
                        return "Увійти";
                    }
                    case "ur":
                    {
                        return "لاگ ان کریں";
                    }
                    case "vi":
                    {
                        return "Đăng nhập";
                    }
                    case "zh-CN":
                    {
                        return "登录";
                    }
                    // The zh-TW case has no counterpart in Logout, which lists only zh-CN among
                    // the region-qualified labels.
                    case "zh-TW":
                    {
                        return "登錄";
                    }
                }
                // English fallback, and also the exact value returned for id, lv, mt, pl, ro and
                // sw.
                return "Login";
            }
        }

        /// <summary>
        /// Caption for logging out. The ro case returns the same literal as the fallback. Among the
        /// region-qualified labels only zh-CN appears, so Name "zh-TW" ends at the English text
        /// even though Login localizes it.
        /// </summary>
        internal static string Logout
        {
            get
            {
                // The getter does not check Name against Login's label set. The two properties are
                // independent lists, and a language can be present in one and absent from the
                // other.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "تسجيل الخروج";
                    }
                    case "az":
                    {
                        return "Çıxış";
                    }
                    case "bg":
                    {
                        return "Изход";
                    }
                    case "bn":
                    {
                        return "লগ আউট";
                    }
                    case "bs":
                    {
                        return "Odjava";
                    }
                    case "cs":
                    {
                        return "Odhlásit";
                    }
                    case "da":
                    {
                        return "Log ud";
                    }
                    case "de":
                    {
                        return "Abmelden";
                    }
                    case "dv":
                    {
                        return "ލޮގް އައުޓް";
                    }
                    case "el":
                    {
                        return "Αποσύνδεση";
                    }
                    case "es":
                    {
                        return "Cerrar sesión";
                    }
                    case "et":
                    {
                        return "Lahku";
                    }
                    case "fa":
                    {
                        return "خروج";
                    }
                    case "fi":
                    {
                        return "Kirjaudu ulos";
                    }
                    case "fr":
                    {
                        return "Déconnexion";
                    }
                    case "fy":
                    {
                        return "Útlogge";
                    }
                    case "gl":
                    {
                        return "Saír";
                    }
                    case "hr":
                    {
                        return "Odjava";
                    }
                    case "hu":
                    {
                        return "Kijelentkezés";
                    }
                    case "id":
                    {
                        return "Keluar";
                    }
                    case "is":
                    {
                        return "Skrá út";
                    }
                    case "it":
                    {
                        return "Esci";
                    }
                    case "ka":
                    {
                        return "სისტემიდან გასვლა";
                    }
                    case "kk":
                    {
                        return "Шығу";
                    }
                    case "lt":
                    {
                        return "Atsijungti";
                    }
                    case "mk":
                    {
                        return "Одјава";
                    }
                    case "mn":
                    {
                        return "Гарах";
                    }
                    case "ms":
                    {
                        return "Log keluar";
                    }
                    case "nl":
                    {
                        return "Uitloggen";
                    }
                    case "no":
                    {
                        return "Logg ut";
                    }
                    case "pl":
                    {
                        return "Wyloguj";
                    }
                    case "pt":
                    {
                        return "Terminar Sessão";
                    }
                    // Same literal as the fallback below, so Name "ro" gives the same result as an
                    // unmatched Name.
                    case "ro":
                    {
                        return "Logout";
                    }
                    case "ru":
                    {
                        return "Выход";
                    }
                    case "sk":
                    {
                        return "Odhlásiť";
                    }
                    case "sl":
                    {
                        return "Odjava";
                    }
                    case "sr":
                    {
                        return "Izloguj se";
                    }
                    case "sv":
                    {
                        return "Logga ut";
                    }
                    case "ta":
                    {
                        return "வெளியேறு";
                    }
                    case "th":
                    {
                        return "ออกจากระบบ";
                    }
                    case "tr":
                    {
                        return "Çıkış";
                    }
                    case "uk":
                    {
                        return "Вийти";
                    }
                    case "ur":
                    {
                        return "لاگ آوٹ";
                    }
                    case "vi":
                    {
                        return "Đăng xuất";
                    }
                    // This is the only region-qualified label in this switch. It needs the exact
                    // text "zh-CN".
                    case "zh-CN":
                    {
                        return "登出";
                    }
                }
                // English fallback for unmatched Names, including zh-TW, sv-less variants such as
                // "sv-SE", and the empty string.
                return "Logout";
            }
        }

        /// <summary>
        /// Caption for the loss on disposing of an asset. It has one of the shortest label sets in
        /// this class, so most languages handled by neighbouring properties get the English text
        /// here.
        /// </summary>
        internal static string LossOnDisposal
        {
            get
            {
                // Exact ordinal matching as elsewhere. With few labels, most Names fall through to
                // the end.
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                    {
                        return "Netto tab";
                    }
                    case "de":
                    {
                        return "Verlust aus dem Abgang";
                    }
                    case "dv":
                    {
                        return "ލޮސް އޮން ޑިސްޕޯސަލް";
                    }
                    case "el":
                    {
                        return "Ζημιά από διάθεση";
                    }
                    case "es":
                    {
                        return "Pérdida en venta de activo fijo";
                    }
                    case "et":
                    {
                        return "Võõrandamiskahjum";
                    }
                    case "fi":
                    {
                        return "Poistot";
                    }
                    // The fr value below embeds the same &#39; decimal character reference as the
                    // fr caption in JoinTranslationTeam and is returned unchanged.
                    case "fr":
                    {
                        return "Perte sur cession d&#39;immobilisations";
                    }
                    case "id":
                    {
                        return "Kerugian atas penjualan";
                    }
                    case "is":
                    {
                        return "Sölutap";
                    }
                    case "nl":
                    {
                        return "Verlies op verkoop";
                    }
                    case "no":
                    {
                        return "Trekk";
                    }
                    case "pt":
                    {
                        return "Perdas de Investimento por Alienação";
                    }
                    case "ru":
                    {
                        return "Потери от списания";
                    }
                    case "ta":
                    {
                        return "அப்புறப்படுத்துதலால் ஏற்பட்ட இழப்பு";
                    }
                    case "vi":
                    {
                        return "Lỗ do thanh lý tài sản cố định";
                    }
                }
                // English fallback. The lower-case words after the first are part of the literal.
                return "Loss on disposal";
            }
        }

        /// <summary>
        /// Month name for March. Its label set is identical to July and June, so the three month
        /// properties localize exactly the same languages.
        /// </summary>
        internal static string March
        {
            get
            {
                // Same exact-match switch. Every Name outside the shared month list, such as "uk",
                // "ro" or "cs", gets the English "March".
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "مارس (آذار)";
                    }
                    case "bg":
                    {
                        return "Март";
                    }
                    case "da":
                    {
                        return "Marts";
                    }
                    case "de":
                    {
                        return "März";
                    }
                    case "dv":
                    {
                        return "މާރޗް";
                    }
                    case "el":
                    {
                        return "Μάρτιος";
                    }
                    case "es":
                    {
                        return "Marzo";
                    }
                    case "et":
                    {
                        return "Märts";
                    }
                    // The fi value is lower case, as are the hr and no values below, matching the
                    // other two month properties. No casing adjustment is made.
                    case "fi":
                    {
                        return "maaliskuu";
                    }
                    case "fr":
                    {
                        return "Mars";
                    }
                    case "hr":
                    {
                        return "ožujak";
                    }
                    case "hu":
                    {
                        return "Március";
                    }
                    case "id":
                    {
                        return "Maret";
                    }
                    case "is":
                    {
                        return "Mars";
                    }
                    case "it":
                    {
                        return "Marzo";
                    }
                    case "kk":
                    {
                        return "Наурыз";
                    }
                    case "lt":
                    {
                        return "Kovas";
                    }
                    // The mk and ru cases return the same literal. Each is its own label and can
                    // be changed on its own.
                    case "mk":
                    {
                        return "Март";
                    }
                    case "nl":
                    {
                        return "Maart";
                    }
                    case "no":
                    {
                        return "mars";
                    }
                    case "pl":
                    {
                        return "Marzec";
                    }
                    case "pt":
                    {
                        return "Março";
                    }
                    case "ru":
                    {
                        return "Март";
                    }
                    case "sk":
                    {
                        return "Marec";
                    }
                    case "sl":
                    {
                        return "Marec";
                    }
                    case "sr":
                    {
                        return "Mart";
                    }
                    case "ta":
                    {
                        return "மார்ச்";
                    }
                    case "tr":
                    {
                        return "Mart";
                    }
                    case "vi":
                    {
                        return "Tháng 3";
                    }
                }
                // English fallback for any language outside the shared month list.
                return "March";
            }
        }

        /// <summary>
        /// Caption for a margin, for example a profit margin on a report. Only a short list of
        /// languages has cases. The id case returns the same literal as the fallback, so Name "id"
        /// gives the same result whether or not that case exists.
        /// </summary>
        internal static string Margin
        {
            get
            {
                // Same lookup as every other property in this class. Name is compared exactly
                // against the literals, and anything unmatched, including null or an empty string,
                // reaches the English return after the switch.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                    {
                        return "هامش الربح";
                    }
                    case "da":
                    {
                        return "Dækningsbidrag";
                    }
                    case "de":
                    {
                        return "Gewinnmarge";
                    }
                    case "dv":
                    {
                        return "މާޖިން";
                    }
                    case "el":
                    {
                        return "Περιθώριο";
                    }
                    case "es":
                    {
                        return "Margen";
                    }
                    case "et":
                    {
                        return "Kasumimarginaal";
                    }
                    case "fi":
                    {
                        return "Voittomarginaali";
                    }
                    case "fr":
                    {
                        return "Marge";
                    }
                    case "hu":
                    {
                        return "Árrés";
                    }
                    // Same literal as the fallback at the end of this getter.
                    case "id":
                    {
                        return "Margin";
                    }
                    case "is":
                    {
                        return "Spássía";
                    }
                    case "nl":
                    {
                        return "Marge";
                    }
                    case "pt":
                    {
                        return "Margem Lucro";
                    }
                    case "ru":
                    {
                        return "Маржа";
                    }
                    case "sr":
                    {
                        return "Marža";
                    }
                    case "ta":
                    {
                        return "விகிதம்";
                    }
                    case "vi":
                    {
                        return "Tỷ suất lợi nhuận";
                    }
                }
                // English fallback, and also the exact value returned for id.
                return "Margin";
            }
        }
    }
}
