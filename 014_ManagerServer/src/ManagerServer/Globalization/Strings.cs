/*
 * Supplies user-facing text in the current interface language. Each static property reads
 * LanguageInfo.Current.Name every time it is accessed and switches on that string against a fixed
 * set of language codes. It returns the literal for the matching code, or an English default for
 * any code that has no case. Nothing is cached and the class keeps no state of its own, so the
 * only input is whatever LanguageInfo.Current holds at the moment of the read. Each property
 * covers a different set of languages, so one screen can mix translated and English labels. One
 * property returns a composite-format template with a {0} slot that the caller fills.
 */
namespace ManagerServer.Globalization {
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static partial class Strings {
        
        /// <summary>
        ///   Looks up a localized string similar to 30-01 يوماً بعد تاريخ الإستحقاق.
        /// </summary>
        internal static string _1_30_days_overdue {
            // The getter computes its result again on every read, because LanguageInfo.Current is
            // consulted inside the getter rather than stored in a field. A language change
            // therefore shows up on the next access. A caller that keeps the returned string in a
            // variable or a field still holds the old language's text until it reads the property
            // again.
            get {
                // A C# switch on a string compares by exact, case-sensitive ordinal equality. "de"
                // matches the German case, but "DE" and "de-DE" match nothing and fall to the
                // English default. A null Name matches no case constant and also reaches the
                // default, so the getter still returns text for it.
                switch (LanguageInfo.Current.Name) {
                    // Case order has no effect on the result. Each label is a distinct constant,
                    // and the compiler rejects a second case with the same string, so a duplicate
                    // code cannot silently shadow an earlier one.
                    case "ar":
                        return "30-01 يوماً بعد تاريخ الإستحقاق";
                    case "az":
                        return "1-30 gün gecikmə";
                    case "bg":
                        return "1-30 дни просрочване";
                    case "bn":
                        return "১-৩০ দিনের বকেয়া সমূহ";
                    case "bs":
                        return "1-30 dana duga";
                    case "da":
                        return "1-30 dage overskredet";
                    case "de":
                        return "1-30 Tage überfällig";
                    case "dv":
                        return "1 ދުވަހާއި 30 ދުވަހަށްވުރެ ގިނަދުވަސްވެފައި";
                    case "el":
                        return "Ληξιπρόθεσμα 1-30 μέρες";
                    case "es":
                        return "1-30 días vencido";
                    case "et":
                        return "1-30 päeva üle tähtaja";
                    case "fa":
                        return "معوق ۱ الی ۳۰ روز";
                    case "fi":
                        return "1-30 päivää myöhässä";
                    case "fr":
                        return "en retard de 1-30 jours";
                    case "fy":
                        return "1-30 dagen efterstallich";
                    case "gl":
                        return "1-30 días atrasado";
                    case "hr":
                        return "1-30 dana kašnjenja";
                    case "hu":
                        return "1-30 napja lejárt";
                    case "id":
                        return "Jatuh Tempo dalam 1-30 hari";
                    case "is":
                        return "1-30 daga skuld";
                    case "it":
                        return "Scaduto 1-30 giorni";
                    case "ka":
                        return "1-30 დღემდე ვადაგადაცილება";
                    case "lt":
                        return "vėluojama 1-30 dienų";
                    case "mk":
                        return "1-30 дена";
                    case "ms":
                        return "1-30 hari tertunggak";
                    case "nl":
                        return "1-30 dagen te laat";
                    case "no":
                        return "Forfalt for 1-30 dager siden";
                    case "pl":
                        return "1-30 dni opóźnienia";
                    case "pt":
                        return "1-30 dias de atraso";
                    case "ro":
                        return "Depăşit cu 1-30 zile";
                    case "ru":
                        return "Превышение 1-30 дней";
                    case "sk":
                        return "1-30 dní po splatnosti";
                    case "sl":
                        return "Zapadlo 1-30 dni";
                    case "sr":
                        return "1-30 dana kašnjenja";
                    case "sv":
                        return "1-30 dagar försenad";
                    case "ta":
                        return "1-30 நாட்கள் நிலுவை";
                    case "th":
                        return "เกินกำหนด 1-30 วัน";
                    case "tr":
                        return "1-30 gün vadeli";
                    // The Ukrainian text uses an en dash between the numbers, while the default
                    // and most other cases use a plain hyphen. Code that searches the output for
                    // "1-30" would find it in English but not in Ukrainian.
                    case "uk":
                        return "Прострочено 1–30 днів";
                    case "ur":
                        return "1 سے 30 دن زائد المیعاد";
                    case "vi":
                        return "Quá hạn 1 - 30 ngày";
                    // "zh-CN" is the only region-qualified code in this switch. A Name of "zh" or
                    // "zh-TW" has no case here and gets the English default.
                    case "zh-CN":
                        return "逾期1-30日";
                    // The default is the single fallback path. It covers "en", every code without
                    // a case (for example "he" or "ja" in this property), an empty Name and a null
                    // Name. Any new language therefore needs an explicit case with its exact code
                    // string, or its users keep seeing this English text.
                    default:
                        return "1-30 days overdue";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to يوم واحد.
        /// </summary>
        internal static string _1_day {
            // This getter has a narrower set of cases than the overdue labels next to it. "az",
            // "bg", "bn", "bs" and several others get cases in the overdue properties but not
            // here. A user with one of those codes sees a translated overdue range beside an
            // English "1 day".
            get {
                // The lookup is the same exact-match switch as the other properties. Codes that
                // appear only here and in Account, such as "kk", resolve to translated text for
                // these two properties and to English in the properties that lack them.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "يوم واحد";
                    case "da":
                        return "1 dag";
                    case "de":
                        return "1 Tag";
                    case "dv":
                        return "1 ދުވަސް";
                    case "el":
                        return "1 ημέρα";
                    case "es":
                        return "1 día";
                    case "et":
                        return "1 päev";
                    case "fi":
                        return "1 päivä";
                    case "fr":
                        return "1 jour";
                    case "hu":
                        return "1 nap";
                    case "id":
                        return "1 hari";
                    case "is":
                        return "Dags";
                    case "it":
                        return "1 giorno";
                    case "kk":
                        return "1 күн";
                    case "lt":
                        return "1 diena";
                    case "nl":
                        return "1 dag";
                    case "no":
                        return "1 dag";
                    case "pl":
                        return "1 dzień";
                    case "pt":
                        return "1 dia";
                    case "ru":
                        return "1 день";
                    case "sr":
                        return "1 dan";
                    case "ta":
                        return "1 நாள்";
                    case "tr":
                        return "1 gün";
                    case "vi":
                        return "1 ngày";
                    default:
                        // Unlisted codes, including "az", "bg", "cs" and "zh-CN", all end here and
                        // return the English phrase. The string has no placeholder, so it is
                        // returned as is and needs no formatting by the caller.
                        return "1 day";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 60-31 يوماً بعد تاريخ الإستحقاق.
        /// </summary>
        internal static string _31_60_days_overdue {
            // This getter follows the same per-read lookup as _1_30_days_overdue. Its set of
            // language codes matches that property's set exactly, so both labels fall back to
            // English for the same users.
            get {
                // The texts carry the range 31-60, which starts where the 1-30 label ends. Taken
                // together, the four range properties spell out the sequence 1-30, 31-60, 61-90
                // and 90+ in their returned text. Nothing in this class selects which one applies;
                // the caller chooses the property.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "60-31 يوماً بعد تاريخ الإستحقاق";
                    case "az":
                        return "31-60 gün gecikmə";
                    case "bg":
                        return "31-60 дни просрочване";
                    case "bn":
                        return "৩১-৬০ দিনের বকেয়া সমূহ";
                    case "bs":
                        return "31-60 dana duga";
                    case "da":
                        return "31-60 dage overskredet";
                    case "de":
                        return "31-60 Tage überfällig";
                    case "dv":
                        return "31 ދުވަހާއި 60 ދުވަހަށްވުރެ ގިނަދުވަސްވެފައި";
                    case "el":
                        return "Ληξιπρόθεσμα 31-60 μέρες";
                    case "es":
                        return "31-60 días vencido";
                    case "et":
                        return "31-60 päeva üle tähtaja";
                    case "fa":
                        return "معوق ۳۱ الی ۶۰ روز";
                    case "fi":
                        return "31-60 päivää myöhässä";
                    case "fr":
                        return "en retard de 31-60 jours";
                    case "fy":
                        return "31-60 dagen efterstallich";
                    case "gl":
                        return "31-60 días atrasado";
                    case "hr":
                        return "31-60 dana kašnjenja";
                    case "hu":
                        return "31-60 napja lejárt";
                    case "id":
                        return "Jatuh Tempo dalam 31-60 hari";
                    case "is":
                        return "31-60 daga skuld";
                    case "it":
                        return "Scaduto 31-60 giorni";
                    case "ka":
                        // The Georgian literal is returned exactly as written, including its
                        // internal spacing. Any change to this text changes what the user sees,
                        // because no trimming or normalisation happens in the getter.
                        return "31-60  დღემდე ვადაგადაცილება";
                    case "lt":
                        return "vėluojama 31-60 dienų";
                    case "mk":
                        return "31-60 дена";
                    case "ms":
                        return "31-60 hari tertunggak";
                    case "nl":
                        return "31-60 dagen te laat";
                    case "no":
                        return "Forfalt for 31-60 dager siden";
                    case "pl":
                        return "31-60 dni opóźnienia";
                    case "pt":
                        return "31-60 dias de atraso";
                    case "ro":
                        return "Depăşit cu 31-60 zile";
                    case "ru":
                        return "Превышение 31-60 дней";
                    case "sk":
                        return "31-60 dní po splatnosti";
                    case "sl":
                        return "Zapadlo 31-60 dni";
                    case "sr":
                        return "31-60 dana kašnjenja";
                    case "sv":
                        return "31-60 dagar försenad";
                    case "ta":
                        return "31-60 நாட்கள் நிலுவை";
                    case "th":
                        return "เกินกำหนด 31-60 วัน";
                    case "tr":
                        return "31-60 gün vadeli";
                    case "uk":
                        return "Прострочено 31–60 днів";
                    case "ur":
                        return "31 سے 60 دن زائد المیعاد";
                    case "vi":
                        return "Quá hạn 31 - 60 ngày";
                    // As in the 1-30 property, only the exact string "zh-CN" reaches the Chinese
                    // text. Other Chinese codes take the English default below.
                    case "zh-CN":
                        return "逾期31-60日";
                    default:
                        return "31-60 days overdue";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 90-61 يوماً بعد تاريخ الإستحقاق.
        /// </summary>
        internal static string _61_90_days_overdue {
            // This getter uses the same pattern as the other range labels. Unlike the 1-30 and
            // 31-60 getters, it also has a "he" case. A Hebrew user therefore sees Hebrew here but
            // English for the two lower ranges.
            get {
                // The switch value is read at call time, so two reads of this property on either
                // side of a language change can return different strings. Each read costs one
                // property access on LanguageInfo.Current plus one string comparison dispatch.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "90-61 يوماً بعد تاريخ الإستحقاق";
                    case "az":
                        return "61-90 gün gecikmə";
                    case "bg":
                        return "61-90 дни просрочване";
                    case "bn":
                        return "৬১-৯০ দিনের বকেয়া সমূহ";
                    case "bs":
                        return "61-90 dana duga";
                    case "da":
                        return "61-90 dage overskredet";
                    case "de":
                        return "61-90 Tage überfällig";
                    case "dv":
                        return "61 ދުވަހާއި 90 ދުވަހަށްވުރެ ގިނަދުވަސްވެފައި";
                    case "el":
                        return "Ληξιπρόθεσμα 61-90 μέρες";
                    case "es":
                        return "61-90 días vencido";
                    case "et":
                        return "61-90 päeva üle tähtaja";
                    case "fa":
                        return "معوق ۶۱ الی ۹۰ روز";
                    case "fi":
                        return "61-90 päivää myöhässä";
                    case "fr":
                        return "en retard de 61-90 jours";
                    case "fy":
                        return "61-90 dagen efterstallich";
                    case "gl":
                        return "61-90 días atrasado";
                    // The Hebrew case is present in this property and in _90plus_days_overdue and
                    // Account, but not in the 1-30, 31-60 or _XXX_days_overdue getters. Adding
                    // Hebrew coverage to those other labels means adding a "he" case to each of
                    // them separately.
                    case "he":
                        return "לא בתוקף 61-90 ימים";
                    case "hr":
                        return "61-90 dana kašnjenja";
                    case "hu":
                        return "61-90 napja lejárt";
                    case "id":
                        return "Jatuh Tempo dalam 61-90 hari";
                    case "is":
                        return "61-90 daga skuld";
                    case "it":
                        return "Scaduto 61-90 giorni";
                    case "ka":
                        return "61-90  დღემდე ვადაგადაცილება";
                    case "lt":
                        return "vėluojama 61-90 dienų";
                    case "mk":
                        return "61-90 дена";
                    case "ms":
                        return "61-90 hari tertunggak";
                    case "nl":
                        return "61-90 dagen te laat";
                    case "no":
                        return "Forfalt for 61-90 dager siden";
                    case "pl":
                        return "61-90 dni opóźniena";
                    case "pt":
                        return "61-90 dias de atraso";
                    case "ro":
                        return "Depăşit cu 61-90 zile";
                    case "ru":
                        return "Превышение 61-90 дней";
                    case "sk":
                        return "61-90 dní po splatnosti";
                    case "sl":
                        return "Zapadlo 61-90 dni";
                    case "sr":
                        return "61-90 dana kašnjenja";
                    case "sv":
                        return "61-90 dagar försenad";
                    case "ta":
                        return "61-90 நாட்கள் நிலுவை";
                    case "th":
                        return "เกินกำหนด 61-90 วัน";
                    case "tr":
                        return "61-90 gün vadeli";
                    case "uk":
                        return "Прострочено 61–90 днів";
                    case "ur":
                        return "61 سے 90 دن زائد المیعاد";
                    case "vi":
                        return "Quá hạn 61 - 90 ngày";
                    case "zh-CN":
                        return "逾期61-90日";
                    default:
                        // The English fallback keeps the same hyphenated range form as the other
                        // range labels. Users whose code has no case see a consistent English set
                        // only for the properties that all lack their code.
                        return "61-90 days overdue";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to أكثر من 90 يوم استحقاق.
        /// </summary>
        internal static string _90plus_days_overdue {
            // The top bucket has no upper bound in its text. Translations express it in different
            // ways: "90+", "more than 90", "over 90", or the Persian case below. Callers should
            // not expect a common symbol or number format in the output.
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "أكثر من 90 يوم استحقاق";
                    case "az":
                        return "90+ gün gecikmə";
                    case "bg":
                        return "90+ дни просрочване";
                    case "bn":
                        return "৯০+ দিনের বকেয়া সমূহ";
                    case "bs":
                        return "90+ dana duga";
                    case "da":
                        return "90+ dage overskredet";
                    case "de":
                        return "90+ Tage überfällig";
                    case "dv":
                        return "90 އަށްވުރެ ގިނަދުވަސްވެފައި";
                    case "el":
                        return "Ληξιπρόθεσμα 90+ μέρες";
                    case "es":
                        return "Más de 90 días vencido";
                    case "et":
                        return "90 + päeva üle tähtaja";
                    case "fa":
                        // The Persian text states the threshold in months rather than as the
                        // number 90. Output for "fa" therefore does not contain the digits that
                        // the other cases contain.
                        return "معوق بالای سه ماه";
                    case "fi":
                        return "yli 90 päivää myöhässä";
                    case "fr":
                        return "en retard de plus de 90 jours";
                    case "fy":
                        return "90+ dagen efterstallich";
                    case "gl":
                        return "Máis de 90 días atrasado";
                    // Hebrew is covered here, matching the 61-90 property, so the two upper ranges
                    // are translated for "he" while the two lower ones are not.
                    case "he":
                        return "יותר מ- 90 ימים לא בתוקף";
                    case "hr":
                        return "90 i više dana kašnjenja";
                    case "hu":
                        return "90 napon túl lejárt";
                    case "id":
                        return "Jatuh Tempo diatas 90 hari";
                    case "is":
                        return "90+ daga skuld";
                    case "it":
                        return "Scaduto da più di 90 giorni";
                    case "ka":
                        return "90  დღეზე მეტი ვადაგადაცილება";
                    case "lt":
                        return "vėluojama 90 ir daugiau dienų";
                    case "mk":
                        return "90+ дена";
                    case "ms":
                        return "90+ hari tertunggak";
                    case "nl":
                        return "90 of meer dagen te laat";
                    case "no":
                        return "Forfalt for over 90 dager siden";
                    case "pl":
                        return "Ponad 90 dni opóźnienia";
                    case "pt":
                        return "mais de 90 dias de atraso";
                    case "ro":
                        return "Depăşit cu peste 90 zile";
                    case "ru":
                        return "Превышение более 90 дней";
                    case "sk":
                        return "90+ dní po splatnosti";
                    case "sl":
                        return "Zapadlo nad 90 dni";
                    case "sr":
                        return "Kašnjenje preko 90 dana";
                    case "sv":
                        return "90+ dagar försenad";
                    case "ta":
                        return "90 நாட்களுக்கும் மேற்பட்ட நிலுவை";
                    case "th":
                        return "เกินกำหนดมากกว่า 90 วัน";
                    case "tr":
                        return "90+ gün vadeli";
                    case "uk":
                        return "Прострочено більше 90 днів";
                    case "ur":
                        return "90+ دن زائد المیعاد";
                    case "vi":
                        return "Quá hạn hơn 90 ngày";
                    case "zh-CN":
                        return "逾期超过90日";
                    default:
                        // The default is reached for every unlisted code, empty and null. It
                        // returns the fixed string "90+ days overdue" with no placeholder to fill.
                        return "90+ days overdue";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} أيام متأخرة.
        /// </summary>
        internal static string _XXX_days_overdue {
            // This is the only property in this class whose results contain a {0} composite-format
            // item, so the caller must pass the result to string.Format with the day count. For
            // example, with Name "de" and a count of 45, string.Format(Strings._XXX_days_overdue,
            // 45) gives "45 Tage überfällig". Returning the template instead of a finished string
            // lets each language put the number where its grammar needs it.
            get {
                // The set of languages differs from the fixed-range labels. There is no "ur" case
                // here, although the four range properties have one, so an Urdu user gets the
                // English template "{0} days overdue" while the range labels appear in Urdu.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "{0} أيام متأخرة";
                    case "az":
                        return "{0} gün gecikmə";
                    case "bg":
                        return "{0} дни просрочване";
                    case "bn":
                        return "{0} দিনের বকেয়া";
                    case "bs":
                        return "{0} dana duga";
                    case "da":
                        return "{0} dage overskredet";
                    case "de":
                        return "{0} Tage überfällig";
                    case "dv":
                        return "{0} ދުވަސް ހަމަވެފައި";
                    case "el":
                        return "{0} μέρες ληξιπρόθεσμο";
                    case "es":
                        return "{0} días vencido";
                    case "et":
                        return "{0} päeva üle tähtaja";
                    case "fa":
                        return "{0} از زمان سررسید پرداخت گذشته";
                    case "fi":
                        return "{0} päivää myöhässä";
                    // The French template places {0} inside the sentence, not at the start.
                    // Formatting it with 12 produces "Échu depuis 12 jours". The caller must
                    // therefore use positional formatting and must not concatenate the number in
                    // front of the text.
                    case "fr":
                        return "Échu depuis {0} jours";
                    case "fy":
                        return "{0} dagen efterstallich";
                    case "gl":
                        return "{0} días atrasado";
                    case "hr":
                        return "{0} dana kašnjenja";
                    case "hu":
                        return "{0} napja lejárt";
                    case "id":
                        return "{0} hari terlambat";
                    case "is":
                        return "{0} daga skuld";
                    case "it":
                        return "Scaduto da {0} giorni";
                    case "ka":
                        return "{0} დღემდე ვადაგადაცილება";
                    case "lt":
                        return "{0} dienų vėluojama";
                    case "mk":
                        return "{0} дена задоцнето";
                    case "ms":
                        return "Tertunggak {0} hari";
                    case "nl":
                        return "{0} dagen te laat";
                    case "no":
                        return "Forfalt for {0} dager siden";
                    case "pl":
                        return "{0} dni opóźnienia";
                    case "pt":
                        return "{0} dias de atraso";
                    case "ro":
                        return "Depăşit cu {0} zile";
                    case "ru":
                        return "{0} дней превышено";
                    case "sk":
                        return "{0} dní po splatnosti";
                    case "sl":
                        return "Zapadlo {0} dan/dni";
                    case "sr":
                        return "{0} dana kašnjenja";
                    case "sv":
                        return "{0} dagar försenad";
                    case "ta":
                        return "{0} நாட்கள் நிலுவை";
                    case "th":
                        return "เกินกำหนด {0} วัน";
                    case "tr":
                        return "{0} gün vadeli";
                    // The Ukrainian template puts the number last, after a colon. Formatting it
                    // with 7 yields "Прострочено днів: 7". Only {0} is used, so passing extra
                    // format arguments has no effect and passing none throws a FormatException in
                    // string.Format.
                    case "uk":
                        return "Прострочено днів: {0}";
                    case "vi":
                        return "Quá hạn {0} ngày";
                    case "zh-CN":
                        return "逾期{0}日";
                    // The English fallback also carries {0}, so every branch of this switch
                    // returns a template. Callers can format the result the same way whatever the
                    // current language is.
                    default:
                        return "{0} days overdue";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to رقم أمر الشراء.
        /// </summary>
        internal static string AbbreviatedPurchaseOrderNumber {
            // This label covers a small set of languages. Codes with cases in nearby properties,
            // such as "it", "sv", "tr" and "zh-CN", reach the default and get "PO #".
            get {
                // The lookup is again by exact code, so the same language with a region suffix,
                // for example "pt-BR", gets the English short form rather than the Portuguese
                // "O.C. #".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "رقم أمر الشراء";
                    case "bg":
                        return "Поръчка №";
                    case "da":
                        return "Ordre nr.";
                    case "de":
                        return "Bestell #";
                    case "dv":
                        return "ޕީއޯ #";
                    case "el":
                        return "ΕΑ #";
                    case "es":
                        return "Compra No.";
                    case "et":
                        return "OT nr";
                    case "fi":
                        return "Ostotilausnumero";
                    case "fr":
                        return "Bon de commande N°";
                    case "hu":
                        return "Száll.ren. #";
                    case "id":
                        return "Order Pembelian";
                    case "is":
                        return "Nr.";
                    case "mk":
                        return "Нарачка Бр.";
                    case "nl":
                        return "AO #";
                    case "no":
                        return "Postboks #";
                    case "pl":
                        return "Zamówienie #";
                    case "pt":
                        return "O.C. #";
                    case "ru":
                        return "заказ на покупку";
                    case "ta":
                        return "கொ.ஆ. எண்";
                    case "vi":
                        return "P.O";
                    default:
                        // The fallback is a short English label containing a literal "#"
                        // character. It has no placeholder, so callers that append a number do so
                        // themselves.
                        return "PO #";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to حول برنامج Manager.
        /// </summary>
        internal static string AboutManager {
            // The getter returns a title string and does nothing else. Most translations keep the
            // word "Manager" untranslated inside the text, so a search for that word in the output
            // still finds it for most languages.
            get {
                // "cs" has a case here but is absent from most other properties in this class.
                // Czech users therefore see this title translated while most nearby labels stay in
                // English.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "حول برنامج Manager";
                    case "bg":
                        return "За Мениджър";
                    case "bs":
                        return "O Menadžeru";
                    case "cs":
                        return "O manažerovi";
                    case "da":
                        return "Om Manager";
                    case "de":
                        return "Über Manager";
                    case "dv":
                        return "މެނޭޖަރއަކީ...";
                    case "el":
                        return "Σχετικά με το Manager";
                    case "es":
                        return "Acerca de Manager";
                    case "et":
                        return "Managerist";
                    case "fa":
                        return "درباره Manager";
                    case "fi":
                        return "Lisätietoa Manageristä";
                    case "fr":
                        return "À propos de Manager";
                    case "hr":
                        return "O Manageru";
                    case "hu":
                        return "A Manager alkalmazás";
                    case "id":
                        return "Tentang Manager";
                    case "is":
                        return "Um Manager forritið";
                    case "it":
                        return "Riguardo Manager";
                    case "lt":
                        return "Apie Manager programą";
                    case "mk":
                        return "За Manager";
                    case "ms":
                        return "Tentang Manager";
                    case "nl":
                        return "Over Manager";
                    case "no":
                        return "Om Manager";
                    case "pl":
                        return "O programie Manager";
                    case "pt":
                        return "Sobre o Manager";
                    case "ro":
                        return "Despre Manager";
                    case "ru":
                        return "О программе";
                    case "sl":
                        return "O programu Manager";
                    case "sr":
                        return "O Manager-u";
                    case "sv":
                        return "Om Manager";
                    case "ta":
                        return "Manager பற்றி";
                    case "th":
                        return "เกี่ยวกับ Manager";
                    case "tr":
                        return "Manager Hakkında";
                    case "uk":
                        return "Про Manager";
                    case "vi":
                        return "Về phần mềm";
                    default:
                        // Any code without a case, including "ka", "ur" and "zh-CN" in this
                        // property, gets the English title.
                        return "About Manager";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to كامل المسار مطلوب.
        /// </summary>
        internal static string AbsolutePathRequired {
            // This property only returns a message. No path is inspected here, so whatever code
            // checks that a path is absolute must read this property when it reports the failure.
            // That code gets the text in the language current at that moment.
            get {
                // The covered set is small. Languages such as "it", "ru" and "sv" have no case and
                // receive the English message.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "كامل المسار مطلوب";
                    case "bs":
                        return "Potreban apsolutna putanja";
                    case "da":
                        return "Nøjagtig sti er krævet";
                    case "de":
                        return "Absoluter Pfad benötigt";
                    case "dv":
                        return "އެބްސޮލިއުޓް ޕާތު ބޭނުންވާނެ";
                    case "el":
                        return "Ακριβής διαδρομή απαιτείται";
                    case "es":
                        return "Ruta absoluta requerida";
                    case "et":
                        return "Täisrada on nõutav";
                    case "fi":
                        return "Tarkka osoite tarvitaan";
                    case "fr":
                        return "Chemin absolu requis";
                    case "hu":
                        return "Közvetlen elérési út megadása szükséges";
                    case "id":
                        return "Lokasi absolut diperlukan";
                    case "is":
                        return "Nákvæm skráarslóð er nauðsynleg";
                    case "lt":
                        return "Būtinas pilnas kelias iki bylos";
                    case "mk":
                        return "Потребна е целосната дестинација";
                    case "nl":
                        return "Absoluut pad is verplicht";
                    case "no":
                        return "Fullstendig lagringsplass er påkrevd";
                    case "pl":
                        return "Wymagana ścieżka absolutna";
                    case "pt":
                        return "Caminho absoluto necessário";
                    case "sr":
                        return "Zahteva apsolutnu putanju";
                    case "ta":
                        return "தேவையான நேரடி பாதை";
                    case "vi":
                        return "Yêu cầu đường dẫn tuyệt đối";
                    default:
                        // This is the English message returned for every code without a case, and
                        // for an empty or null Name.
                        return "Absolute path required";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to حساب.
        /// </summary>
        internal static string Account {
            // This getter has the widest language list in this class. It includes codes that
            // appear nowhere else here, such as "af", "bo", "hi", "ml", "mn" and "ne". Those users
            // see only this label translated.
            get {
                // The case labels are listed roughly alphabetically, but the switch does not
                // depend on that order. New codes can be added anywhere as long as each string is
                // unique.
                switch (LanguageInfo.Current.Name) {
                    case "af":
                        return "Rekening";
                    case "ar":
                        return "الحساب";
                    case "az":
                        return "Hesab";
                    case "bg":
                        return "Сметка";
                    case "bn":
                        return "হিসাব বিবরণী";
                    case "bo":
                        return "རྩིས་ཁྲ།";
                    case "bs":
                        return "Račun";
                    case "da":
                        return "Konto";
                    case "de":
                        return "Konto";
                    case "dv":
                        return "އެކައުންޓު";
                    case "el":
                        return "Λογαριασμός";
                    case "es":
                        return "Cuenta";
                    case "et":
                        return "Konto";
                    case "fa":
                        return "حساب";
                    case "fi":
                        return "Tili";
                    case "fr":
                        return "Compte";
                    case "fy":
                        return "Rekkening";
                    case "gl":
                        return "Conta";
                    case "he":
                        return "חשבון";
                    case "hi":
                        return "लेखा / खाता";
                    case "hr":
                        return "Konto";
                    case "hu":
                        return "Könyvelési számla";
                    case "id":
                        return "Akun";
                    case "is":
                        return "Reikningur";
                    case "it":
                        return "Conto";
                    case "ka":
                        return "ანგარიში";
                    case "kk":
                        return "Есепшот";
                    case "lt":
                        return "Sąskaita";
                    case "mk":
                        return "Сметки";
                    case "ml":
                        return "കണക്കുകൂട്ടല്\u200D";
                    case "mn":
                        return "Данс";
                    case "ms":
                        return "Akaun";
                    case "ne":
                        return "खाता";
                    case "nl":
                        return "Rekening";
                    case "no":
                        return "Kontoplan";
                    case "pl":
                        return "Konto";
                    case "pt":
                        return "Conta";
                    case "ro":
                        return "Cont";
                    case "ru":
                        return "Счет";
                    case "sk":
                        return "Účet";
                    case "sl":
                        return "Konto";
                    case "sr":
                        return "Račun";
                    case "sv":
                        return "Konto";
                    case "ta":
                        return "கணக்கு";
                    case "th":
                        return "บัญชี";
                    case "tr":
                        return "Hesap";
                    case "uk":
                        return "Рахунок";
                    case "ur":
                        return "کھاتہ";
                    case "vi":
                        return "Tài khoản";
                    case "zh-CN":
                        return "账户";
                    default:
                        // The default covers "en", every unlisted code, empty and null.
                        return "Account";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konto koder.
        /// </summary>
        internal static string AccountCodes {
            // This label has no "ar" case, although almost every other property here does. An
            // Arabic user therefore sees "Account codes" in English next to Arabic labels.
            get {
                // The switch follows the same exact-match rule. "tr" and "vi" are covered here
                // while "fr", "pl" and "pt" are not, so the set of translated users differs from
                // the neighbouring Account property.
                switch (LanguageInfo.Current.Name) {
                    case "da":
                        return "Konto koder";
                    case "de":
                        return "Kontoschlüssel";
                    case "dv":
                        return "އެކައުންޓް ކޯޑުތައް";
                    case "el":
                        return "Κωδικοί λογαριασμών";
                    case "es":
                        return "Códigos de Cuenta";
                    case "et":
                        return "Konto koodid";
                    case "fi":
                        return "Tili -koodit";
                    case "hu":
                        return "Számla azonosító";
                    case "id":
                        return "Kode Akun";
                    case "is":
                        return "Reiknings kóðar";
                    case "lt":
                        return "Sąskaitų kodai";
                    case "nl":
                        return "Rekeningcodes";
                    case "no":
                        return "Konto Koder";
                    case "ta":
                        return "கணக்குக் குறியீடுகள்";
                    case "tr":
                        return "Hesap Kodları";
                    case "vi":
                        return "Mã tài khoản";
                    default:
                        // The English text is returned for any code without a case above.
                        return "Account codes";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to أجور المحاسبة.
        /// </summary>
        internal static string Accounting_fees {
            // The getter returns a category name in the current language, with the usual fallback.
            // It contains no placeholder, so callers use the result directly.
            get {
                // Coverage differs from AccountCodes just above: "fr", "pl", "pt" and "ar" have
                // cases here. One screen listing both labels can therefore show one translated and
                // one in English for the same user.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "أجور المحاسبة";
                    case "az":
                        return "Mühasibatlıq xərcləri";
                    case "bg":
                        return "Счетоводни разходи";
                    case "bn":
                        return "একাউন্টিং ফি";
                    case "bs":
                        return "Naknada za knjigovodstvo";
                    case "da":
                        return "Regnskabsgebyrer";
                    case "de":
                        return "Buchführungsgebühren";
                    case "dv":
                        return "އެކައުންޓިންގ ފީތައް";
                    case "el":
                        return "Λογιστικά έξοδα";
                    case "es":
                        return "Gasto de contabilidad";
                    case "et":
                        return "Raamatupidamise kulud";
                    case "fa":
                        return "هزینه های حسابداری";
                    case "fi":
                        return "Kirjanpitokulut";
                    case "fr":
                        return "Frais de comptabilité";
                    case "fy":
                        return "Boekhâldingskosten";
                    case "gl":
                        return "Costes da contabilidade";
                    case "hr":
                        return "Knjigovodstvena naknada";
                    case "hu":
                        return "Könyvelési költségek";
                    case "id":
                        return "Beban Jasa Akunting";
                    case "is":
                        return "Umsýslukostnaður";
                    case "mk":
                        return "Сметководствени такси";
                    case "ms":
                        return "Bayaran perakaunan";
                    case "nl":
                        return "Boekhoudkundige kosten";
                    case "no":
                        return "Regnskapsutgifter";
                    case "pl":
                        return "Opłaty księgowe";
                    case "pt":
                        return "Juros Contabilísticos";
                    case "ro":
                        return "Taxe contabile";
                    case "ru":
                        return "Оплата бухгалтерских услуг";
                    case "sl":
                        return "Računovodski stroški";
                    case "sr":
                        return "Knjigovodstvena naknada";
                    case "sv":
                        return "Bokföringsavgifter";
                    case "ta":
                        return "கணக்கீட்டு கட்டணம்";
                    case "th":
                        return "ค่าธรรมเนียมทางบัญชี";
                    case "tr":
                        return "Muhasebe Ücretleri";
                    case "uk":
                        return "Гонорар бухгалтера";
                    case "vi":
                        return "Phí kế toán";
                    default:
                        return "Accounting fees";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to القاعدة المحاسبية.
        /// </summary>
        internal static string Accounting_Method {
            // This getter follows the same per-read, exact-code lookup as its neighbours, and its
            // text carries no formatting slots.
            get {
                // There is no "it" case here, although Account and AccountNumber have one, so
                // Italian users get the English "Accounting method" for this label.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "القاعدة المحاسبية";
                    case "az":
                        return "Mühasibatlıq metodu";
                    case "bg":
                        return "Счетоводен метод";
                    case "bn":
                        return "একাউন্টিং পদ্ধতি";
                    case "bs":
                        return "Računovodstveni metod";
                    case "da":
                        return "Bogføringsmetode";
                    case "de":
                        return "Abrechnungsmethode";
                    case "dv":
                        return "އެކައުންޓިންގް މެތަޑް";
                    case "el":
                        return "Λογιστική μέθοδος";
                    case "es":
                        return "Método de Contabilidad";
                    case "et":
                        return "Raamatupidamismeetod";
                    case "fa":
                        return "شیوه حسابداری";
                    case "fi":
                        return "Kirjanpitomenetelmä";
                    case "fr":
                        return "Méthode comptable";
                    case "fy":
                        return "Boekhâlderkundiche Metoade";
                    case "gl":
                        return "Método contable";
                    case "hr":
                        return "Knjigovodstvena metoda";
                    case "hu":
                        return "Számviteli módszer";
                    case "id":
                        return "Metode Akuntansi";
                    case "is":
                        return "Reiknings aðferð";
                    case "lt":
                        return "Skaičiavimo metodas";
                    case "mk":
                        return "Сметковотствен метод";
                    case "ms":
                        return "Kaedah perakaunan";
                    case "nl":
                        return "Boekhoudkundige Methode";
                    case "no":
                        return "Bokføringsmetode";
                    case "pl":
                        return "Metoda rozliczeń";
                    case "pt":
                        return "Método Contabilista";
                    case "ro":
                        return "Metoda contabilă";
                    case "ru":
                        return "Метод учета";
                    case "sl":
                        return "Računovodska metoda";
                    case "sr":
                        return "Metod knjiženja";
                    case "sv":
                        return "Redovisningsmetod";
                    case "ta":
                        return "கணக்கியல் முறை";
                    case "tr":
                        return "Muhasebe Yöntemi";
                    case "uk":
                        return "Принцип ведення обліку";
                    case "vi":
                        return "Phương pháp hạch toán";
                    default:
                        return "Accounting method";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to رقم الحساب.
        /// </summary>
        internal static string AccountNumber {
            // This getter resolves the label for account numbers in the same per-read way. Its
            // result is a plain label with no {0} slot, so callers display it as returned.
            get {
                // Unlisted codes, for example "az", "bn", "gl" and "zh-CN", reach the English
                // default "Account Number". Unlike most defaults in this class, it capitalises the
                // second word.
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "رقم الحساب";
                    case "bg":
                        return "Номер на сметка";
                    case "bs":
                        return "Broj računa";
                    case "da":
                        return "Kontonummer";
                    case "de":
                        return "Kontonummer";
                    case "dv":
                        return "އެކައުންޓު ނަމްބަރ";
                    case "el":
                        return "Αριθμός Λογαριασμού";
                    case "es":
                        return "Número de Cuenta";
                    case "et":
                        return "Konto number";
                    case "fa":
                        return "شماره حساب بانکی";
                    case "fi":
                        return "Tilinumero";
                    case "fr":
                        return "Numéro de compte";
                    case "hr":
                        return "Broj računa";
                    case "hu":
                        return "Bankszámlaszám";
                    case "id":
                        return "Nomor Akun";
                    case "is":
                        return "Reikn. númer";
                    case "it":
                        return "Numero di conto";
                    case "lt":
                        return "Sąskaitos numeris";
                    case "mk":
                        return "Број на Сметка";
                    case "ms":
                        return "Normbor Akaun";
                    case "nl":
                        return "Rekeningnummer";
                    case "no":
                        return "Kontonummer";
                    case "pl":
                        return "Numer rachunku";
                    case "pt":
                        return "Número da Conta";
                    case "ro":
                        return "Cont";
                    case "ru":
                        return "Номер счета";
                    case "sl":
                        return "Številka računa";
                    case "sr":
                        return "Broj računa";
                    case "ta":
                        return "கணக்கு எண்";
                    case "th":
                        return "เลขที่บัญชี";
                    case "tr":
                        return "Hesap Numarası";
                    case "uk":
                        return "Номер рахунку";
                    case "vi":
                        return "Số tài khoản";
                    default:
                        return "Account Number";
                }
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ذمم دائنة.
        /// </summary>
        internal static string Accounts_payable {
            // The getter works like the others: it reads the current language name on each access
            // and returns the literal for the matching case, or English.
            get {
                // The covered set is close to that of Accounting_fees but without "ro". A Romanian
                // user sees a translated fees label but an English "Accounts payable".
                switch (LanguageInfo.Current.Name) {
                    case "ar":
                        return "ذمم دائنة";
                    case "az":
                        return "Ödəniş etməli olduğumuz tərəfdaşlar";
                    case "bg":
                        return "Задължения";
                    case "bn":
                        return "পাওনাদার হিসাব";
                    case "bs":
                        return "Obaveze prema dobavljačima";
                    case "da":
                        return "Skyldige poster (kreditorer)";
                    case "de":
                        return "Konten auszahlbar";
                    case "dv":
                        return "އެކައުންޓްސް ޕޭޔަބަލް";
                    case "el":
                        return "Πληρωτέοι λογαριασμοί";
                    case "es":
                        return "Cuentas por pagar";
                    case "et":
                        return "Kreditoorne võlgnevus";
                    case "fa":
                        return "حساب های پرداختنی";
                    case "fi":
                        return "Ostovelat";
                    case "fr":
                        return "Comptes payables";
                    case "fy":
                        return "Krediteuren";
                    case "gl":
                        return "Contas a pagar";
                    case "hr":
                        return "Rashodovni računi";
                    case "hu":
                        return "Szállítók";
                    case "id":
                        return "Hutang Usaha";
                    case "is":
                        return "Viðskiptaskuldir";
                    case "it":
                        return "Debiti a Fornitori";
                    case "mk":
                        return "Обврски";
                    case "ms":
                        return "Akaun belum bayar";
                    case "nl":
                        return "Crediteuren";
                    case "no":
                        return "Ventet Utgift";
                    case "pl":
                        return "Zobowiązania";
                    case "pt":
                        return "Contas a pagar";
                    case "ru":
                        return "Кредиторская задолженность";
                    case "sl":
                        return "Obveznosti";
                    case "sr":
                        return "Računi obaveza";
                    case "sv":
                        return "Leverantörsskulder";
                    case "ta":
                        return "செலுத்தத்தக்க கணக்குகள்";
                    case "th":
                        return "เจ้าหนี้การค้า";
                    case "tr":
                        return "Borç Hesabı";
                    case "uk":
                        return "Кредиторська заборгованість";
                    case "vi":
                        return "Tài khoản phải trả";
                    default:
                        // This last fallback behaves like every other default here. It is returned
                        // for "en", for any code without a case, and for an empty or null language
                        // name.
                        return "Accounts payable";
                }
            }
        }
    }
}
