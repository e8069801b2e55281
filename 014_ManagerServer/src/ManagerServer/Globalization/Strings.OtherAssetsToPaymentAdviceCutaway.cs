/*
 * Supplies localized display text for a set of financial, payment and account labels, each exposed
 * as a read-only static property on the partial Strings class. Every getter reads
 * LanguageInfo.Current.Name at the moment it is called and switches on it. A matching language
 * code returns a literal for that language, and any other value returns an English literal from
 * the default arm. Nothing is stored or cached here, so a change to the current language shows up
 * on the next read without any reset call. Page_XXX_of_XXX is the one property whose text is a
 * composite format string with two numbered slots for the caller to fill.
 */
namespace ManagerServer.Globalization {
    internal static partial class Strings {
      /// <summary>
  /// أصول أخرى
  /// </summary>
  internal static string Other_assets {
    // The value is computed fresh on every read, with no backing field. A caller that reads the
    // property after the current language changes gets the new language's text, at the cost of one
    // string switch per access.
    get {
      // A C# switch on a string compares the whole value with ordinal, case-sensitive equality.
      // "ar" matches here, but "AR" or "ar-SA" matches no case and falls through to the English
      // default. A null Name also reaches the default arm instead of throwing.
      switch (LanguageInfo.Current.Name) {
        // Right-to-left text such as this is returned exactly as stored. The getter does no
        // directional handling, so any layout concerns belong to whoever renders the string.
        case "ar": return "أصول أخرى";
        case "bg": return "Други активи";
        case "bs": return "Ostala sredstva";
        case "da": return "Andre aktiver";
        case "de": return "Andere Aktivposten";
        case "dv": return "އެހެނިހެން އެސެޓްތައް";
        case "el": return "Άλλα Ενεργητικά";
        case "es": return "Otros activos";
        case "et": return "Muud varad";
        case "fa": return "دیگر دارائی ها";
        case "fi": return "Muut varat";
        case "fr": return "Autres actifs";
        case "hr": return "Ostala imovina";
        case "hu": return "Egyéb eszközök";
        case "id": return "Aktiva Lainnya";
        case "is": return "Aðrar eignir";
        case "it": return "Altri Attivi";
        case "lt": return "Kitas turtas";
        case "mk": return "Други Средства";
        case "ms": return "Aset-aset lain";
        case "nl": return "Overige activa";
        case "no": return "Andre eiendeler";
        case "pl": return "Inne aktywa";
        case "pt": return "Outros Ativos";
        case "ru": return "Другие активы";
        case "sl": return "Druga sredstva";
        case "sr": return "Ostala sredstva";
        case "sv": return "Övriga tillgångar";
        case "ta": return "பிற சொத்துக்கள்";
        case "th": return "สินทรัพย์อื่น ๆ";
        case "tr": return "Diğer Varlıklar";
        case "uk": return "Інші активи";
        case "vi": return "Tài sản khác";
        // The default arm is the fallback for every language without its own case. It is also what
        // lets the getter compile: if it were removed, some code paths would end without a return
        // value.
        default: return "Other assets";
      }
    }
  }

      /// <summary>
  /// مطلوبات أخرى
  /// </summary>
  internal static string Other_liabilities {
    // The lookup has the same shape as Other_assets, but each property has its own list of cases.
    // A language gets translated text only for the properties that list its code, and English for
    // the rest.
    get {
      // Case labels must be unique within one switch. Adding a second "de" arm here would not
      // compile, so changing a translation means editing the existing arm rather than appending a
      // new one.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "مطلوبات أخرى";
        case "bg": return "Други задължения";
        case "bs": return "Ostale obaveze";
        case "da": return "Andre passiver";
        case "de": return "Andere Verbindlichkeiten";
        case "dv": return "އެހެނިހެން ލަޔަބިލިޓީސް";
        case "el": return "Άλλα Παθητικά";
        case "es": return "Otros pasivos";
        case "et": return "Muud kohustused";
        case "fa": return "دیگر بدهی ها";
        case "fi": return "Muut velat";
        case "fr": return "Autres passifs";
        case "hr": return "Ostale obaveze";
        case "hu": return "Egyéb kötelezettségek";
        case "id": return "Kewajiban Lainnya";
        case "is": return "Aðrar skuldbindingar";
        case "it": return "Altre Passività";
        case "lt": return "Kiti įsipareigojimai";
        case "mk": return "Други Обврски";
        case "ms": return "Liabiliti - liabiliti lain";
        case "nl": return "Overige passiva";
        case "no": return "Annen gjeld";
        case "pl": return "Inne zobowiązania";
        case "pt": return "Outros Passivos";
        case "ru": return "Иные обязательства";
        case "sl": return "Druge obveznosti";
        case "sr": return "Ostala pasiva";
        case "sv": return "Övriga skulder";
        case "ta": return "பிற பொறுப்புகள்";
        case "th": return "หนี้สินอื่น ๆ";
        case "tr": return "Diğer Yükümlülükler";
        case "uk": return "Інші зобов&#39;язання";
        case "vi": return "Các khoản nợ khác";
        // For a Name such as "ja", which has no arm in this switch, the result is this English
        // literal.
        default: return "Other liabilities";
      }
    }
  }

      /// <summary>
  /// Andre bevægelser
  /// </summary>
  internal static string OtherMovements {
    // This property lists fewer languages than the two above. For example, with Name "ar",
    // Other_assets returns Arabic text but this getter matches no case and returns "Other
    // movements". A screen that shows both labels together can therefore mix languages.
    get {
      // The switch reads LanguageInfo.Current.Name again here, not a value saved by an earlier
      // property. Two reads on either side of a language change can therefore return different
      // languages.
      switch (LanguageInfo.Current.Name) {
        case "da": return "Andre bevægelser";
        case "de": return "Andere Bewegungen";
        case "dv": return "އެހެނިހެން މޫވްމަންޓް";
        case "el": return "Άλλες κινήσεις";
        case "es": return "Otros movimientos";
        case "et": return "Teised muutused";
        case "fi": return "Muut muutokset";
        case "fr": return "Autres variations";
        case "hu": return "Egyéb változások";
        case "id": return "Mutasi Lainnya";
        case "is": return "Aðrar hreyfingar";
        case "nl": return "Overige mutaties";
        case "pt": return "Outros movimentos no saldo de conta";
        case "ru": return "Другие движения";
        case "ta": return "பிற மாற்றங்கள்";
        case "vi": return "Các hoạt động khác";
        // The English fallback is used for every language code missing from the list above,
        // including ones that other properties in this class do translate.
        default: return "Other movements";
      }
    }
  }

      /// <summary>
  /// Udgifter
  /// </summary>
  internal static string Outflows {
    // The Outflows label is resolved on each read, in the same way as the other getters. Adding a
    // language means adding one case line with the exact Name value that LanguageInfo.Current
    // reports.
    get {
      // Only "da" through "vi" as listed are recognized here. For example, "fr" has no case, so a
      // French user sees "Outflows" here while Other_assets in the same class returns "Autres
      // actifs".
      switch (LanguageInfo.Current.Name) {
        case "da": return "Udgifter";
        case "de": return "Abgänge";
        case "dv": return "އައުޓްފްލޯސް";
        case "el": return "Εκροές";
        case "es": return "Salidas";
        case "et": return "Väljaminekud";
        case "fi": return "Lähtevä raha";
        case "id": return "Pengeluaran";
        case "is": return "Útstreymi";
        case "lt": return "Išlaidos";
        case "nl": return "uitstromen";
        case "no": return "Utgående";
        case "sr": return "Odliv";
        case "ta": return "வெளிப்போக்குகள்";
        case "tr": return "Çıkışlar";
        case "vi": return "Dòng tiền chi ra";
        // Reached for any Name value not listed above, including null, as the switch matches no
        // case label.
        default: return "Outflows";
      }
    }
  }

      /// <summary>
  /// مستحق
  /// </summary>
  internal static string Overdue {
    // The Overdue label follows the same per-read lookup. Its set of translated languages overlaps
    // with Overdue_yesterday below but is smaller. For example, "bg" is translated there but falls
    // back to English here.
    get {
      // The match is on the exact Name string, so a regional form such as "de-AT" does not reach
      // the "de" arm below. It goes to the default instead.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "مستحق";
        case "da": return "Forfaldt";
        case "de": return "Überfällig";
        case "dv": return "މުއްދަތު ހަމަވެފައި";
        case "el": return "Εκπρόθεσμο";
        case "es": return "Vencido";
        case "et": return "Tähtaja ületanud";
        case "fi": return "Myöhässä";
        case "fr": return "Échu";
        case "hu": return "Lejárt";
        case "id": return "Lewat Jatuh Tempo";
        case "is": return "Fallið í gjalddaga";
        case "it": return "Scaduto";
        case "nl": return "Achterstallig";
        case "no": return "Forfalt";
        case "pl": return "Przedawnione";
        case "pt": return "Atrasado";
        case "ru": return "Превышено";
        case "sr": return "Zakasneli";
        case "ta": return "கெடு முடிதல்";
        case "vi": return "Quá hạn";
        // The English text is returned for every unlisted language and for a null Name.
        default: return "Overdue";
      }
    }
  }

      /// <summary>
  /// تجاوز الإستحقاق يوم أمس
  /// </summary>
  internal static string Overdue_yesterday {
    // The Overdue_yesterday text is fixed. The label does not compute or format a date, so a
    // caller showing a number of days overdue needs a different string.
    get {
      // The case list mixes bare two-letter codes with one region-qualified code. Each is matched
      // literally against the whole Name.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "تجاوز الإستحقاق يوم أمس";
        case "az": return "Dünən ödənilməli idi";
        case "bg": return "Просрочени вчера";
        case "bn": return "গতকাল মেয়াদ উত্তীর্ণ";
        case "bs": return "Dužan od jučer";
        case "da": return "Forfalden igår";
        case "de": return "Gestern überfällig";
        case "dv": return "އިއްޔެ މުއްދަތު ހަމަވި";
        case "el": return "Ληξιπρόθεσμο χθές";
        case "es": return "Vencido ayer";
        case "et": return "Maksetähtaeg oli eile";
        case "fa": return "دیروز سررسید شده";
        case "fi": return "Erääntynyt eilen";
        case "fr": return "Échu depuis hier";
        case "fy": return "Efterstallich sûnt juster";
        case "gl": return "Demorado de onte";
        case "hr": return "Kašnjenje";
        case "hu": return "Tegnap lejárt";
        case "id": return "Jatuh Tempo Kemarin";
        case "is": return "Gjaldfallið í gær";
        case "it": return "Scaduto ieri";
        case "ka": return "ვადა გაუვიდა გუშინ";
        case "mk": return "Задоцнето од вчера";
        case "mn": return "Хугацаа 1 хоногоор хэтэрсэн";
        case "ms": return "Lampau tempoh semalam";
        case "nl": return "Gisteren vervallen";
        case "no": return "Forfalt i går";
        case "pl": return "Przedawnione o 1 dzień";
        case "pt": return "Vencido (ontem)";
        case "ro": return "Restante ieri";
        case "ru": return "Истекло вчера";
        case "sl": return "Zapadlo včeraj";
        case "sr": return "Valuta istekla juče";
        case "sv": return "Förföll igår";
        case "ta": return "நேற்று தவணை கடந்தது";
        case "th": return "เกินกำหนดเมื่อวานนี้";
        case "tr": return "Dün";
        case "uk": return "Прострочено вчора";
        case "ur": return "تاریخ ادائیگی کل تھی";
        case "vi": return "Quá hạn một ngày";
        // "zh-CN" matches only when Name is exactly that string. With Name "zh" or "zh-TW", no
        // case here matches and the result is "Overdue yesterday".
        case "zh-CN": return "昨日已过期";
        // The English fallback covers every language code not listed in this switch.
        default: return "Overdue yesterday";
      }
    }
  }

      /// <summary>
  /// دفع زائد
  /// </summary>
  internal static string Overpaid {
    // The Overpaid label uses the same lookup as the others. Its translated set includes codes
    // such as "cs" and "sk" that several neighbouring properties do not list, which leaves those
    // languages with English there.
    get {
      // The current language is read on each access, so no earlier call has to prime or select a
      // language for this property.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "دفع زائد";
        case "az": return "Lazım olandan artıq ödənilmə";
        case "bg": return "Надплатени";
        case "bn": return "অতিরিক্ত পরিশোধিত";
        case "bs": return "Pretplaćen";
        case "cs": return "Přeplatek";
        case "da": return "Mér-betalt";
        case "de": return "Zuviel";
        case "dv": return "އިތުރަށް ދެވިފައި";
        case "el": return "Υπερπληρωμή";
        case "es": return "Sobrepagado";
        case "et": return "Enammakstud";
        case "fa": return "بیش از میزان پرداخت شده";
        case "fi": return "Ylisuoritus";
        case "fr": return "Surfacturé";
        case "fy": return "Tefolle betelle";
        case "gl": return "Exceso de pago";
        case "hr": return "Preplaćeno";
        case "hu": return "Túlfizetett";
        case "id": return "Kelebihan Pembayaran";
        case "is": return "Ofgreitt / Inneign";
        case "it": return "Eccessivamente retribuito";
        case "ka": return "ზედმეტად იქნა გადახდილი";
        case "lt": return "Permoka";
        case "mk": return "Преплатување";
        case "mn": return "Илүү төлөгдсөн";
        case "ms": return "Terlebih bayar";
        case "nl": return "Te veel betaald";
        case "no": return "For mye betalt";
        case "pl": return "Nadpłacone";
        case "pt": return "Recebido em Excesso";
        case "ro": return "Plătită suplimentar";
        case "ru": return "Переплата";
        case "sk": return "Preplatok";
        case "sl": return "Preplačilo";
        case "sr": return "Pretplaćeno";
        case "sv": return "Överbetald";
        case "ta": return "அதிகம் செலுத்தியது";
        case "tr": return "Fazla ödeme";
        case "uk": return "Переплачено";
        case "ur": return "زیادہ ادائیگی کی";
        case "vi": return "Nộp thừa";
        // This default is returned for any Name outside the list above.
        default: return "Overpaid";
      }
    }
  }

      /// <summary>
  /// صفحة {0} من {1}
  /// </summary>
  internal static string Page_XXX_of_XXX {
    // The returned text is a composite format pattern with slots {0} and {1}. The caller fills
    // them, for example through string.Format. With Name "de", string.Format(Page_XXX_of_XXX, 3,
    // 10) yields "Seite 3 von 10". With an unlisted Name, the same call yields "Page 3 of 10".
    get {
      // Only the pattern depends on the language. The numbers substituted into it come from the
      // caller, so every translation must keep both slot indexes exactly as written.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "صفحة {0} من {1}";
        case "bg": return "Страница {0} от {1}";
        case "da": return "Side {0} af {1}";
        case "de": return "Seite {0} von {1}";
        case "dv": return "ޞަފްޙާ {0} ން \u200E\u200E{1}\u200E";
        case "el": return "Σελίδα {0} από {1}";
        case "es": return "Página {0} de {1}";
        // Here {0} comes before the word for page rather than after it. Callers must pass
        // arguments by index, page first and total second, and must not rely on the slots
        // appearing in the English word order.
        case "et": return "{0} lehekülg {1}-st";
        case "fi": return "Sivu {0} {1}sta";
        case "fr": return "Page {0} sur {1}";
        case "hr": return "stranica {0} od {1}";
        // As in the "et" line, the page slot opens the phrase. With arguments 3 and 10,
        // string.Format gives "3. oldal a 10 közül", with the total in the second slot.
        case "hu": return "{0}. oldal a {1} közül";
        case "id": return "halaman {0} dari {1}";
        case "is": return "Síða {0} til {1}";
        case "lt": return "Lapas {0} iš {1}";
        case "mk": return "Страница {0} од {1}";
        case "nl": return "Pagina {0} van {1}";
        case "no": return "Side {0} av {1}";
        case "pl": return "Strona {0} z {1}";
        case "pt": return "Página {0} de {1}.";
        case "ru": return "Страница {0} из {1}";
        case "sl": return "Stran {0} od {1}";
        case "sr": return "Strana {0} od {1}";
        case "ta": return "பக்கம் {0} of {1}";
        case "vi": return "Trang {0} của {1}";
        // For Name values with no arm above, the English pattern "Page {0} of {1}" is formatted.
        // Any literal brace added to a translation would need doubling, because the text is used
        // as a format pattern.
        default: return "Page {0} of {1}";
      }
    }
  }

      /// <summary>
  /// مدفوع بالكامل
  /// </summary>
  internal static string Paid_in_full {
    // The Paid_in_full label is looked up per read, like the others. Its list includes "zh-CN" but
    // not "zh-TW", so only the exact "zh-CN" Name gets Chinese text.
    get {
      // The exact-match rule applies here too: a Name that differs from a case label by letter
      // case or by a region suffix gets the English default.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "مدفوع بالكامل";
        case "az": return "Tam ödənilib";
        case "bg": return "Изплатена в пълен размер";
        case "bn": return "সম্পূর্ণ পরিশোধিত";
        case "bs": return "Plaćen u potpunosti";
        case "cs": return "Zaplaceno v plné výši";
        case "da": return "Betalt";
        case "de": return "In voller Höhe gezahlt";
        case "dv": return "އެއްކޮށް ދައްކާފައި";
        case "el": return "Εξωφλήθη πλήρως";
        case "es": return "Pagado por completo";
        case "et": return "Makstud";
        case "fa": return "تسویه کامل";
        case "fi": return "Maksettu kokonaisuudessaan";
        case "fr": return "Payé au complet";
        case "fy": return "Bedrach folslein betelle";
        case "gl": return "Pagado íntegramente";
        case "hr": return "Plaćeno u cijelosti";
        case "hu": return "Teljes egészében kifizetett";
        case "id": return "Lunas";
        case "is": return "Greitt að fullu";
        case "it": return "Pagato";
        case "ka": return "სრულად ანაზღაურებული";
        case "lt": return "Pilnai apmokėta";
        case "mk": return "ПЛАТЕНО";
        case "mn": return "Бүтнээр нь төлсөн";
        case "ms": return "Bayaran penuh";
        case "nl": return "Volledig betaald";
        case "no": return "BETALT";
        case "pl": return "Zapłacone w całości";
        case "pt": return "Pago na Totalidade";
        case "ro": return "Plătită integral";
        case "ru": return "Полностью оплачено";
        case "sk": return "Zaplatené";
        case "sl": return "Plačano v celoti";
        case "sr": return "Plaćeno u potpunosti";
        case "sv": return "Betald till fullo";
        case "ta": return "முழுமையாக செலுத்தப்பட்டது";
        case "th": return "ชำระเงินเต็มจำนวน";
        case "tr": return "Tamamı ödendi";
        case "uk": return "Сплачено повністю";
        case "ur": return "پورا ادا کر دیا";
        case "vi": return "Đã thanh toán đủ";
        case "zh-CN": return "已付全款";
        // The English fallback for all unlisted codes and for a null Name.
        default: return "Paid in full";
      }
    }
  }

      /// <summary>
  /// مدفوع من
  /// </summary>
  internal static string PaidFrom {
    // The PaidFrom label covers a smaller set of languages than Paid_in_full above. For example,
    // "cs" gets Czech for Paid_in_full but "Paid from" here.
    get {
      // The Name is read again for this property. No value is carried over from other getters in
      // the class.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "مدفوع من";
        case "bg": return "Изплатено от";
        case "bs": return "Plaćeno iz";
        case "da": return "Betalt af";
        case "de": return "Bezahlt von";
        case "dv": return "ލާރި ދިނީ";
        case "el": return "Πληρωτέα από";
        case "es": return "Pagado de";
        case "et": return "Maksja";
        case "fa": return "پرداخت شده از";
        case "fi": return "Maksettu";
        case "fr": return "Payé de";
        case "hr": return "Platio:";
        case "hu": return "Kifizető";
        case "id": return "Dibayarkan dari";
        case "is": return "Greiðsla frá";
        case "it": return "Pagato da";
        case "mk": return "Платено од";
        case "ms": return "Bayaran Terima Daripada";
        case "nl": return "Betaald van";
        case "no": return "Betalt fra";
        case "pl": return "Płatność od";
        case "pt": return "Pago Por";
        case "ru": return "Расход со счета";
        case "sl": return "Plačilo prejeto od";
        case "sr": return "Plaćeno od";
        case "ta": return "பணம் கொடுப்பவர்";
        case "tr": return "Hesaptan Öde";
        case "uk": return "Сплачено від:";
        case "vi": return "Đã thanh toán từ";
        // The default arm returns this English text whenever none of the codes above equals Name.
        default: return "Paid from";
      }
    }
  }

      /// <summary>
  /// Kennwort
  /// </summary>
  internal static string Password {
    // Password has the largest case list in this file. It includes both "zh-CN" and "zh-TW", each
    // matched literally. A Name of "zh-HK" still matches neither and returns "Password".
    get {
      // Adding a language here does not affect any other property. Each switch is independent, so
      // a new language has to be added property by property.
      switch (LanguageInfo.Current.Name) {
        case "af": return "Wagwoord";
        case "ar": return "كلمة السر";
        case "az": return "Şifrə";
        case "bg": return "Парола";
        case "bn": return "পাসওয়ার্ড";
        case "bs": return "Lozinka";
        case "cs": return "Heslo";
        case "da": return "Password";
        case "de": return "Kennwort";
        case "dv": return "ޕާސްވޯޑް";
        case "el": return "Κωδικός πρόσβασης";
        case "es": return "Contraseña";
        case "et": return "Parool";
        case "fa": return "رمز عبور";
        case "fi": return "Salasana";
        case "fr": return "Mot de passe";
        case "fy": return "Wachtwurd";
        case "gl": return "Contrasinal";
        case "gu": return "પાસવર્ડ";
        case "he": return "סיסמה";
        case "hi": return "सांकेतिक शब्द";
        case "hr": return "Lozinka";
        case "hu": return "Jelszó";
        case "hy": return "Գաղտնաբառ";
        case "id": return "Sandi";
        case "is": return "Lykilorð";
        case "it": return "Password";
        case "ja": return "パスワード";
        case "ka": return "პაროლი";
        case "kn": return "ಪಾಸ್ವರ್ಡ್";
        case "ko": return "암호";
        case "lt": return "Slaptažodis";
        case "lv": return "Parole";
        case "mk": return "Лозинка";
        case "mn": return "Нууц үг";
        case "ms": return "Kata laluan";
        case "mt": return "Password";
        case "nl": return "Wachtwoord";
        case "no": return "Passord";
        case "pl": return "Hasło";
        case "pt": return "Senha";
        case "ro": return "Parolă";
        case "ru": return "Пароль";
        case "sk": return "Heslo";
        case "sl": return "Geslo";
        case "sq": return "Fjalëkalim";
        case "sr": return "Šifra";
        case "sv": return "Lösenord";
        case "sw": return "Password";
        case "ta": return "கடவுச்சொல்";
        case "te": return "పాస్వర్డ్ను";
        case "th": return "รหัสผ่าน";
        case "tr": return "Parola";
        case "uk": return "Пароль";
        case "ur": return "پاس ورڈ";
        case "vi": return "Mật khẩu";
        // The two Chinese entries are distinguished only by the region part of the Name. A Name
        // without a region, such as "zh", reaches neither arm.
        case "zh-CN": return "密码";
        case "zh-TW": return "密碼";
        // Unlisted languages, and a null Name, receive this English word.
        default: return "Password";
      }
    }
  }

      /// <summary>
  /// المدفوع له
  /// </summary>
  internal static string Payee {
    // The Payee label is resolved per read. It lists "kk", which Payer below does not. With Name
    // "kk", this property returns translated text but Payer returns "Payer".
    get {
      // As elsewhere, the switch compares the full Name string ordinally, so "KK" or "kk-KZ" would
      // fall to the default.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "المدفوع له";
        case "az": return "Payee";
        case "bg": return "Получател на плащането";
        case "bs": return "Primalac";
        case "da": return "Betalingsmodtager";
        case "de": return "Zahlungsempfänger";
        case "dv": return "ލާރި ލިބޭފަރާތް";
        case "el": return "Δικαιούχος";
        case "es": return "Beneficiario";
        case "et": return "Saaja";
        case "fa": return "دریافت کننده";
        case "fi": return "Kenelle";
        case "fr": return "Bénéficiaire";
        case "hr": return "Primatelj plaćanja";
        case "hu": return "Kedvezményezett";
        case "id": return "Diterima oleh";
        case "is": return "Viðtakandi greiðslu";
        case "it": return "Beneficiario";
        case "kk": return "Алушы";
        case "lt": return "Gavėjas";
        case "mk": return "Примач";
        case "ms": return "Penerima";
        case "nl": return "Ontvanger";
        case "no": return "Betalingsmottaker";
        case "pl": return "Odbiorca";
        case "pt": return "Sacador";
        case "ro": return "Beneficiar";
        case "ru": return "Получатель платежа";
        case "sk": return "Príjemnca platby";
        case "sl": return "Prejemnik plačila";
        case "sr": return "Primalac";
        case "sv": return "Betalningsmottagare";
        case "ta": return "பணம் பெறுபவர்";
        case "th": return "ผู้รับเงิน";
        case "tr": return "Ödenen Kişi";
        case "uk": return "Отримувач";
        case "vi": return "Người nhận tiền";
        // The English text is returned for every language not in the list above.
        default: return "Payee";
      }
    }
  }

      /// <summary>
  /// دافع
  /// </summary>
  internal static string Payer {
    // The Payer label uses the same lookup shape. Its case list is close to Payee's but not
    // identical, so check both when adding or removing a language.
    get {
      // The Name is read on every access, so the result follows whatever language
      // LanguageInfo.Current reports at that moment.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "دافع";
        case "az": return "Payer";
        case "bg": return "Платец";
        case "bs": return "Platiša";
        case "da": return "Betaler";
        case "de": return "Kostenträger";
        case "dv": return "ލާރި ދޭފަރާތް";
        case "el": return "Πληρωτής";
        case "es": return "Pagador";
        case "et": return "Maksja";
        case "fa": return "پرداخت کننده";
        case "fi": return "Maksaja";
        case "fr": return "Payeur";
        case "hr": return "Platitelj";
        case "hu": return "Kifizető";
        case "id": return "Diterima dari";
        case "is": return "Greiðandi";
        case "it": return "Pagante";
        case "lt": return "Mokėtojas";
        case "mk": return "Плаќач";
        case "ms": return "Pembayar";
        case "nl": return "Betaler";
        case "no": return "Betalingsavsender";
        case "pl": return "Płatnik";
        case "pt": return "Sacado";
        case "ro": return "Plătitor";
        case "ru": return "Плательщик";
        case "sk": return "Platca";
        case "sl": return "Plačnik";
        case "sr": return "Platiša";
        case "sv": return "Betalningssändare";
        case "ta": return "பணம் கொடுப்பவர்";
        case "th": return "ผู้ชำระเงิน";
        case "tr": return "Ödeyen Kişi";
        case "uk": return "Платник";
        case "vi": return "Người thanh toán";
        // This fallback covers all codes not matched above, including "kk", which only Payee
        // translates.
        default: return "Payer";
      }
    }
  }

      /// <summary>
  /// مدفوع
  /// </summary>
  internal static string Payment {
    // The Payment label is looked up on each read. The getter writes no state and has no side
    // effect beyond reading the current language.
    get {
      // An exact, case-sensitive match decides the arm. For example, "Ru" would not match "ru" and
      // would return "Payment".
      switch (LanguageInfo.Current.Name) {
        case "ar": return "مدفوع";
        case "az": return "Ödəniş";
        case "bg": return "Плащане";
        case "bn": return "প্রদান";
        case "bs": return "Isplata";
        case "cs": return "Platba";
        case "da": return "Betaling";
        case "de": return "Zahlung";
        case "dv": return "ޕޭމަންޓް";
        case "el": return "Πληρωμή";
        case "es": return "Pago";
        case "et": return "Makse";
        case "fa": return "پرداخت";
        case "fi": return "Maksu";
        case "fr": return "Paiement";
        case "fy": return "Betelling";
        case "gl": return "Pago";
        case "hr": return "Plaćanje";
        case "hu": return "Kifizetés";
        case "id": return "Pembayaran";
        case "is": return "Greiðsla";
        case "it": return "Pagamento";
        case "ka": return "გადახდა";
        case "lt": return "Mokėjimas";
        case "mk": return "Плаќање";
        case "ms": return "Pembayaran";
        case "nl": return "Betaling";
        case "no": return "Betaling";
        case "pl": return "Płatność";
        case "pt": return "Pagamento";
        case "ro": return "Plată";
        case "ru": return "Платеж";
        case "sk": return "Platba";
        case "sl": return "Plačilo";
        case "sr": return "Plaćanje";
        case "sv": return "Betalning";
        case "ta": return "செலுத்துதல்";
        case "th": return "การชำระเงิน";
        case "tr": return "Ödeme";
        case "uk": return "Оплата";
        case "ur": return "ادائیگی";
        case "vi": return "Thanh toán";
        // Reached whenever Name equals none of the case labels, or is null.
        default: return "Payment";
      }
    }
  }

      /// <summary>
  /// مستحق الدفع
  /// </summary>
  internal static string Payment_due {
    // The Payment_due text is fixed. The label carries no date or amount and no format slots,
    // unlike Page_XXX_of_XXX.
    get {
      // This switch includes "zh-CN" and "ur", but "zh-TW" gets the English text.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "مستحق الدفع";
        case "az": return "Ödəniş edilməli tarix";
        case "bg": return "Дължимо плащане";
        case "bn": return "মূল্য অপরিশোধিত";
        case "bs": return "Datum plaćanja";
        case "da": return "Skyldigt beløb";
        case "de": return "Zahlung fällig";
        case "dv": return "ދައްކަންޖެހޭ ޕޭމަންޓް";
        case "el": return "Οφειλή";
        case "es": return "Vencimiento de pago";
        case "et": return "Maksetähtaeg";
        case "fa": return "تاریخ بازپرداخت";
        case "fi": return "Eräpäivä";
        case "fr": return "Échéance du paiement";
        case "fy": return "Betelling skuldich";
        case "gl": return "Pagamento debido";
        case "hr": return "Dospijeće plaćanja";
        case "hu": return "Esedékes";
        case "id": return "Jatuh tempo pembayaran";
        case "is": return "Greiðslustaða";
        case "it": return "Scadenza pagamento";
        case "mk": return "Плаќање до";
        case "mn": return "Төлөгдөх дүн";
        case "ms": return "Bayaran tertunggak";
        case "nl": return "Openstaande betaling";
        case "no": return "Betaling forfaller";
        case "pl": return "Płatne do";
        case "pt": return "Pagamento em atraso";
        case "ro": return "Plată scadentă";
        case "ru": return "Дата оплаты";
        case "sl": return "Rok plačila";
        case "sr": return "Dospeće plaćanja";
        case "sv": return "Betalning";
        case "ta": return "செலுத்தவேண்டிய பணம்";
        case "th": return "ครบกำหนดชำระเิงิน";
        case "tr": return "Ödeme";
        case "uk": return "Строк сплати";
        case "ur": return "واجب الادا رقم";
        case "vi": return "Kỳ hạn thanh toán";
        case "zh-CN": return "已到期应付款";
        // The English fallback applies to any Name not listed in this switch.
        default: return "Payment due";
      }
    }
  }

      /// <summary>
  /// سند دفع
  /// </summary>
  internal static string Payment_slip {
    // The Payment_slip label uses the same per-read lookup. Adding or editing a translation
    // changes only this property.
    get {
      // The arms are matched by exact string equality, so their order does not affect the result.
      // Cases can be rearranged freely as long as no label is repeated.
      switch (LanguageInfo.Current.Name) {
        case "ar": return "سند دفع";
        case "az": return "Ödəniş qəbzi";
        case "bg": return "Пропуснати плащания";
        case "bn": return "অর্থ প্রদান নোট / পেমেন্ট স্লিপ";
        case "bs": return "Uplatnica";
        case "da": return "Indbetalingskort";
        case "de": return "Einzahlungsschein";
        case "dv": return "ޕޭމަންޓް ސްލިޕް";
        case "el": return "Απόδειξη πληρωμής";
        case "es": return "Carta de pago";
        case "et": return "Maksekviitung";
        case "fa": return "رسید پرداخت";
        case "fi": return "Maksukuitti";
        case "fr": return "Bordereau de paiment";
        case "fy": return "Akseptgiro";
        case "gl": return "Boleto";
        case "hr": return "Potvrda isplate";
        case "hu": return "Kifizetési pénztárbizonylat";
        case "id": return "Slip pembayaran";
        case "is": return "Greiðsluseðill";
        case "lt": return "Alga";
        case "mk": return "Уплатница";
        case "mn": return "Төлбөрийн даалгавар";
        case "ms": return "Slip pembayaran";
        case "nl": return "Acceptgiro";
        case "no": return "Lønnslipp";
        case "pl": return "Opóźnienie w płatności";
        case "pt": return "Recibo de Pagamento";
        case "ro": return "Chitanţă";
        case "ru": return "Отсрочка платежа";
        case "sl": return "Seznam plačil";
        case "sr": return "Uplatnica";
        case "ta": return "செலுத்துதல் சீட்டு";
        case "th": return "สลิปการชำระเงิน";
        case "tr": return "Ödeme makbuzu";
        case "uk": return "Квитанція про оплату";
        case "ur": return "رقم کی رسید";
        case "vi": return "Phiếu thanh toán";
        case "zh-CN": return "支付清单";
        // Returned for every language code absent from the list above.
        default: return "Payment slip";
      }
    }
  }

      /// <summary>
  /// Kvitteringskupon
  /// </summary>
  internal static string PaymentAdviceCutaway {
    // PaymentAdviceCutaway covers the smallest set of languages among the properties here. For
    // example, "fr" has no arm, so a French user sees the English text.
    get {
      // The Name is read once per access and compared against each listed code in full.
      switch (LanguageInfo.Current.Name) {
        case "da": return "Kvitteringskupon";
        case "de": return "Zahlungsanweisungen Abtrennung";
        case "dv": return "ޕޭމަންޓް އެޑްވައިސް ކަޓް-އަވޭ";
        case "el": return "Απόκομμα Πληρωμής";
        case "es": return "Aviso de Corte de Pago";
        case "et": return "Maksekorralduse lõikejoon";
        case "fi": return "Poisleikattava maksuohje";
        case "id": return "Guntingan Struk Pembayaran";
        case "is": return "Greiðsluáskorun - Fjarlægja";
        case "nl": return "Betalingsspecificatie strook";
        case "ru": return "Отрезная часть платежа";
        case "ta": return "பணச்செலுத்து சான்று தள்ளி வை";
        case "vi": return "Phần cắt bỏ trên giấy báo thanh toán";
        // This English text is returned for all unlisted languages, and for a null Name, as in
        // every other getter in this class.
        default: return "Payment Advice Cut-away";
      }
    }
  }
    }
}
