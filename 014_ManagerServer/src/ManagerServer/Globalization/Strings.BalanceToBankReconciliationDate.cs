/*
 * Supplies localized interface labels for balances, balance sheets, bank accounts and bank
 * reconciliation, with one read-only static property per label. Every getter reads
 * LanguageInfo.Current.Name each time it is called and matches it against a fixed list of language
 * tags in a switch. It returns the text for the matching tag, or the English default when none
 * matches. Nothing is cached, and the current language is the only state the getters share, so the
 * same property can return different text once that language changes. Each property has its own
 * case list, so support for a language varies from label to label.
 */
namespace ManagerServer.Globalization {
	internal static partial class Strings {
		/// <summary>
		/// Returns the short label for a balance. The switch uses exact, case-sensitive string
		/// equality, so a value such as "DE" or a region-qualified "de-DE" matches none of the
		/// two-letter cases and gets the English "Balance". The only region-qualified tag here is
		/// "zh-CN".
		/// </summary>
		internal static string Balance { get {
			// The language is read on every access rather than captured once, so a caller that
			// keeps the returned string keeps the language that was current when it read it.
			switch (LanguageInfo.Current.Name) {
				// Order has no effect on matching because every case label is distinct. C# rejects
				// two cases with the same tag at compile time, so a duplicated language entry
				// cannot build.
				case "af": return "Belans";
				case "ar": return "الرصيد";
				case "az": return "Balans";
				case "bg": return "Салдо";
				case "bn": return "ব্যালেন্স";
				case "bs": return "Balans";
				case "cs": return "Zůstatek";
				case "da": return "Balance";
				case "de": return "Bilanz";
				case "dv": return "ބެލެންސް";
				case "el": return "Υπόλοιπο";
				case "es": return "Saldo";
				case "et": return "Saldo";
				case "fa": return "مانده";
				case "fi": return "Tase";
				case "fr": return "Solde";
				case "fy": return "Balâns";
				case "gl": return "Saldo";
				case "he": return "יתרה";
				case "hi": return "बकाया";
				case "hr": return "Saldo";
				case "hu": return "Egyenleg";
				case "id": return "Saldo";
				case "is": return "Samtals";
				case "it": return "Ammontare";
				case "ka": return "ბალანსი";
				case "lt": return "Balansas";
				case "mk": return "Биланс";
				case "ml": return "ബാക്കി";
				case "mn": return "Баланс";
				case "ms": return "Baki";
				case "ne": return "शेष";
				case "nl": return "Saldo";
				case "no": return "Balanse";
				// The Polish entry carries the English word in parentheses after the Polish one,
				// so this string is longer than its neighbours wherever it is laid out.
				case "pl": return "Bilans (Balance)";
				case "pt": return "Saldo";
				case "ro": return "Sold";
				case "ru": return "Баланс";
				case "sk": return "Stav";
				case "sl": return "Saldo";
				case "sr": return "Saldo";
				case "sv": return "Saldo";
				case "ta": return "இருப்பு";
				case "te": return "మిగిలిన మొత్తాన్ని";
				case "th": return "ยอดคงเหลือ";
				case "tr": return "Bakiye";
				case "uk": return "Залишок";
				case "ur": return "میزان";
				case "vi": return "Số dư";
				case "zh-CN": return "余额";
			// Reached for every name not listed above. A null or empty Name lands here too,
			// because neither equals any case label, so this getter never returns null.
			default: return "Balance";
			}
		} }
		/// <summary>
		/// Returns the label for an amount still owed, with no date. Its translations are separate
		/// from those of Balance_due_on_XXX below, so a language can have one and not the other.
		/// </summary>
		internal static string Balance_due { get {
			switch (LanguageInfo.Current.Name) {
				case "af": return "balans verskuldig";
				case "ar": return "الرصيد المستحق";
				case "az": return "Ödənilməmiş məbləğ";
				case "bg": return "Дължима стойност";
				case "bn": return "বকেয়া ব্যালেন্স";
				case "bs": return "Bilans stanja";
				case "cs": return "Doplatek";
				case "da": return "Resterende beløb";
				case "de": return "geschuldeter Betrag";
				case "dv": return "ބެލެންސް ޑިއު";
				case "el": return "Οφειλόμενο υπόλοιπο";
				case "es": return "Saldo debido";
				case "et": return "Tasumata";
				case "fa": return "مانده تا تاریخ";
				case "fi": return "Velkasaldo";
				case "fr": return "Solde à échéance";
				case "fy": return "Saldo";
				case "gl": return "Saldo debedor";
				case "he": return "תוקף יתרה";
				case "hi": return "बकाया रकम";
				case "hr": return "Saldo dugovanja";
				case "hu": return "Fennálló követelés";
				case "id": return "Saldo Jatuh Tempo";
				case "is": return "Samt. til greiðslu";
				case "it": return "Ammontare dovuto";
				case "mk": return "Должи";
				case "ml": return "ബാക്കി കിട്ടാനുള്ളത്\u200C";
				case "mn": return "Үлдэгдэл";
				case "ms": return "Baki Tertunggak";
				case "ne": return "तिर्न बाकी शेष";
				case "nl": return "Verschuldigd saldo";
				case "no": return "Utestående balanse";
				case "pl": return "Należności";
				case "pt": return "Saldo devedor";
				case "ro": return "Soldul scadent";
				case "ru": return "Баланс на дату";
				case "sk": return "Nedoplatok";
				case "sl": return "Zapadli saldo";
				case "sr": return "Bilans na";
				case "sv": return "Förfallet saldo";
				case "ta": return "நிலுவை";
				case "te": return "నిలువ బాకీ";
				case "th": return "ยอดเงินที่ครบกําหนด";
				case "tr": return "Vadesi Gelmiş Borç";
				case "uk": return "Залишок до сплати";
				case "ur": return "بقایہ جات";
				case "vi": return "Số dư nợ";
				case "zh-CN": return "结欠余额";
			default: return "Balance due";
			}
		} }
		/// <summary>
		/// Returns a composite format string, not finished text: {0} marks where the caller's value
		/// goes, as with string.Format. The slot moves by language, at the start in "bn" and at the
		/// end in "de", so the whole string must be formatted and the value not appended. Traced:
		/// with Name "de" and argument X, formatting gives "Saldo fällig am X"; with "bn" the X
		/// comes first. Each case holds exactly one {0} and no other braces, so one argument
		/// suffices. A new translation must keep that, since a stray brace makes formatting throw
		/// FormatException.
		/// </summary>
		internal static string Balance_due_on_XXX { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "الرصيد المستحق في {0}\u200E";
				case "az": return "Borc {0} tarixinədək ödənilməlidir";
				case "bg": return "Неизплатени суми към {0}";
				case "bn": return "{0} তারিখের বকেয়া";
				case "da": return "Forfalden saldo på {0}";
				case "de": return "Saldo fällig am {0}";
				case "dv": return "ބެލެންސް ޑިއުވަނީ {0}";
				case "el": return "Λήγει στις {0}";
				case "es": return "Saldo vence el {0}";
				case "et": return "Maksmisele kuulu seisuga {0}";
				case "fa": return "مانده تا تاریخ {0}";
				case "fi": return "Eräpäivä {0}";
				case "fr": return "Solde dû le {0}";
				case "fy": return "Saldo ferfalt op {0}";
				case "gl": return "Balance na data {0}";
				case "hr": return "Saldo duga na dan {0}";
				case "hu": return "Az esedékes egyenleg {0} napon";
				case "id": return "Jumlah yang telah jatuh tempo {0}";
				case "is": return "Skuld þann {0}";
				case "it": return "Importo dovuto al {0}";
				case "mk": return "Рок на плаќање до {0}";
				case "ms": return "Baki tertunggak pada {0}";
				case "nl": return "Saldo te betalen voor {0}";
				case "no": return "Balansen forfaller {0}";
				case "pl": return "Płatne do {0}";
				case "pt": return "Balanço vence-se em {0}";
				case "ro": return "Soldul la data de {0}";
				case "ru": return "Баланс на дату {0}";
				case "sl": return "Zapadli saldo na dan {0}";
				case "sr": return "Bilans na {0}";
				case "sv": return "Belopp att betala tills {0}";
				case "ta": return "எஞ்சிய தொகை செலுத்த வேண்டிய இறுதி நாள் {0}";
				case "tr": return "Vadesi Gelmiş Borç {0}";
				case "uk": return "Строк сплати залишку: {0}";
				case "vi": return "Số dư ngày {0}";
			// Used for every language without a case above. This includes several that Balance_due
			// does translate, such as "af", "he", "hi" and "zh-CN", so those users see a
			// translated plain label but this English sentence.
			default: return "Balance due on {0}";
			}
		} }
		/// <summary>
		/// Returns the title of the balance-sheet statement. Its case list is the longest in this
		/// file, and it is the only property with "zh-TW", "ja", "ko" or "bo". Users in those
		/// languages therefore get this title translated and every other label here in English.
		/// </summary>
		internal static string Balance_sheet { get {
			switch (LanguageInfo.Current.Name) {
				case "af": return "Balansstaat";
				case "ar": return "الميزانية العمومية";
				case "az": return "Balans hesabatı";
				case "bg": return "Баланс";
				case "bn": return "উদ্বর্ত-পত্র";
				case "bo": return "མ་རྩའི་ཤོག་ངོས།";
				case "bs": return "Bilans stanja";
				case "cs": return "Rozvaha";
				case "da": return "Balance";
				case "de": return "Bilanz";
				case "dv": return "ބެލެންސް ޝީޓް";
				case "el": return "Ισολογισμός";
				case "es": return "Balance General";
				case "et": return "Bilanss";
				case "fa": return "ترازنامه";
				case "fi": return "Tase";
				case "fr": return "Bilan";
				case "fy": return "Balâns";
				case "gl": return "Folla do balance";
				case "gu": return "સરવૈયું";
				case "he": return "מאזן";
				case "hi": return "वित्तीय स्थिति विवरण";
				case "hr": return "Bilanca";
				case "hu": return "Mérleg";
				case "hy": return "Հաշվեկշիռ";
				case "id": return "Neraca";
				case "is": return "Efnahagsreikningur";
				case "it": return "Stato patrimoniale";
				case "ja": return "バランスシート";
				case "ka": return "ბალანსი";
				case "kn": return "ಬ್ಯಾಲೆನ್ಸ್ ಶೀಟ್";
				case "ko": return "대차 대조표";
				case "lt": return "Balansas";
				case "lv": return "Bilance";
				case "mk": return "Биланс на состојба";
				case "ml": return "വരവുചെലവു വിവരപ്പട്ടിക";
				case "mn": return "Тайлан тэнцэл";
				case "ms": return "Kunci kira-kira";
				case "mt": return "Karta tal-Bilanċ";
				case "nl": return "Balans";
				case "no": return "Balanse";
				case "pl": return "Bilans";
				case "pt": return "Balancete";
				case "ro": return "Bilanţ";
				case "ru": return "Баланс";
				case "sk": return "Súvaha";
				case "sl": return "Bilanca stanja";
				case "sq": return "Bilanc";
				case "sr": return "Bilans stanja";
				case "sv": return "Balansräkning";
				case "sw": return "Mizania";
				case "ta": return "இருப்புநிலைக் குறிப்பு";
				case "te": return "జమా ఖర్చుల పట్టీ";
				case "th": return "งบดุล";
				case "tr": return "Bilanço";
				case "uk": return "Баланс";
				case "ur": return "آمدن اور خرچ کا میزان";
				case "vi": return "Bảng cân đối kế toán";
				case "zh-CN": return "资产负债对照表";
				// Like "zh-CN", this matches only when Name is exactly "zh-TW". A bare "zh"
				// matches neither Chinese case and gets the English default.
				case "zh-TW": return "資產負債表";
			default: return "Balance Sheet";
			}
		} }
		/// <summary>
		/// Returns the label for a period's opening balance. It lists the same languages as
		/// BalanceAtEndOfPeriod, so a report that shows both labels shows them in one language.
		/// Adding a language to only one of them would break that pairing.
		/// </summary>
		internal static string BalanceAtBeginningOfPeriod { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "الميزانية في بداية الفترة";
				case "da": return "Åbningsbalance for perioden";
				case "de": return "Guthaben am Anfang des Zeitraums";
				case "dv": return "ބެލެންސް އެޓް ބިގިނިންގ އޮފް ބެލެންސް";
				case "el": return "Υπόλοιπο στην αρχή της περιόδου";
				case "es": return "Saldo al comienzo del período";
				case "et": return "Saldo perioodi alguses";
				case "fi": return "Alkusaldo";
				case "fr": return "Balance en début de période";
				case "hu": return "Időszaki nyitó egyenleg";
				case "id": return "Saldo Awal";
				case "is": return "Staða í byrjun tímabils";
				case "lt": return "Balansas periodo pradžiai";
				case "nl": return "Balans aan het begin van de periode";
				case "no": return "Balanse ved begynnelsen av perioden";
				case "pt": return "Balanço no ínicio do período";
				case "ru": return "Баланс на начало периода";
				case "sr": return "Stanje na početku perioda";
				case "ta": return "தவணைக் கால ஆரம்ப இருப்பு";
				case "tr": return "Dönem Başlangıcındaki Bakiye";
				case "vi": return "Cân đối ở đầu kỳ";
			default: return "Balance at beginning of period";
			}
		} }
		/// <summary>
		/// Closing-balance counterpart of the property above. Its case list matches that one tag
		/// for tag.
		/// </summary>
		internal static string BalanceAtEndOfPeriod { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "الميزانية في نهاية الفترة";
				case "da": return "Balance ved afslutning af periode";
				case "de": return "Guthaben am Ende des Zeitraums";
				case "dv": return "ބެލެންސް އެޓް އެންޑް އޮފް ޕީރިއަޑް";
				case "el": return "Υπόλοιπο στο τέλος της περιόδου";
				case "es": return "Saldo al final del período";
				case "et": return "Saldo perioodi lõpus";
				case "fi": return "Loppusaldo";
				case "fr": return "Balance en fin de période";
				case "hu": return "Időszaki záró egyenleg";
				case "id": return "Saldo Akhir";
				case "is": return "Staða í lok tímabils";
				case "lt": return "Balansas periodo pabaigai";
				case "nl": return "Balans aan het einde van de periode";
				case "no": return "Balanse ved slutten av perioden";
				case "pt": return "Balanço no fim do período";
				case "ru": return "Баланс на конец периода";
				case "sr": return "Stanje na kraju perioda";
				case "ta": return "தவணைக் கால முடிவு இருப்பு";
				case "tr": return "Dönem Sonundaki Bakiye";
				case "vi": return "Cân đối ở cuối kỳ";
			default: return "Balance at end of period";
			}
		} }
		/// <summary>
		/// Returns the label for the change in a balance. With fifteen languages it has the
		/// shortest case list in this file. Arabic, French and Turkish, which translate the opening
		/// and closing balance labels, get the English text here.
		/// </summary>
		internal static string BalanceMovement { get {
			switch (LanguageInfo.Current.Name) {
				case "da": return "Saldoændring";
				case "de": return "Kontostand-Bewegung";
				case "dv": return "ބެލެންސް މޫވްމަންޓް";
				case "el": return "Υπόλοιπο κίνησης";
				case "es": return "Movimiento de saldo";
				case "et": return "Saldo muutus";
				case "fi": return "Saldon muutos";
				case "hu": return "Egyenleg változás";
				case "id": return "Mutasi Saldo";
				case "is": return "Jafnvægi hreyfinga";
				case "nl": return "Balans mutaties";
				case "pt": return "Movimento no saldo de conta";
				case "ru": return "Движения по балансу";
				case "ta": return "இருப்பு மாற்றம்";
				case "vi": return "Hoạt động cân đối";
			default: return "Balance movement";
			}
		} }
		/// <summary>
		/// Returns the single-account label with the lower-case default "Bank account". BankAccount
		/// further down returns nearly the same words with a capitalised default and its own case
		/// list: "az", "fy", "gl" and "sv" appear only here. The two properties are independent, so
		/// editing a translation in one leaves the other unchanged.
		/// </summary>
		internal static string Bank_account { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "حساب البنك";
				case "az": return "Bankaccount";
				case "bg": return "Банкова сметка";
				case "bs": return "Žiro račun";
				case "cs": return "Bankovní účet";
				case "da": return "Bankkonto";
				case "de": return "Bankkonto";
				case "dv": return "ބެންކު އެކައުންޓް";
				case "el": return "Τραπεζικός λογαριασμός";
				case "es": return "Cuenta Bancaria";
				case "et": return "Pangakonto";
				case "fa": return "حساب بانکی";
				case "fi": return "Pankkitili";
				case "fr": return "Compte bancaire";
				case "fy": return "Bankrekkening";
				case "gl": return "Conta Bancaria";
				case "hr": return "Bankovni račun";
				case "hu": return "Bankszámla";
				case "id": return "Akun Bank";
				case "is": return "Bankareikningur";
				case "it": return "Conto Bancario";
				case "lt": return "Banko sąskaita";
				case "mk": return "Сметка во Банка";
				case "ms": return "Akaun bank";
				case "nl": return "Bankrekening";
				case "no": return "Bankkonto";
				case "pl": return "Rachunek bankowy";
				case "pt": return "Conta Bancária";
				case "ro": return "Cont bancar";
				case "ru": return "Банковский счет";
				case "sk": return "Bankový účet";
				case "sl": return "Bančni račun";
				case "sr": return "Račun u banci";
				case "sv": return "Bankkonto";
				case "ta": return "வங்கி கணக்கு";
				case "th": return "บัญชีธนาคาร";
				case "tr": return "Banka Hesabı";
				case "uk": return "Банківський рахунок";
				case "vi": return "Tài khoản Ngân hàng";
			default: return "Bank account";
			}
		} }
		/// <summary>
		/// Returns the label for fees a bank charges. Its case list has "bn" but not "cs", the
		/// reverse of Bank_account, so a Czech user sees a translated account label beside the
		/// English "Bank charges".
		/// </summary>
		internal static string Bank_charges { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "الرسوم المصرفية";
				case "az": return "Bank xərcləri";
				case "bg": return "Банкови такси";
				case "bn": return "ব্যাংক চার্জ";
				case "bs": return "Naknada banke";
				case "da": return "Bankopkrævninger";
				case "de": return "Bankgebühren";
				case "dv": return "ބެންކު ޗާރޖުތައް";
				case "el": return "Χρεώσεις τράπεζας";
				case "es": return "Gastos bancarios";
				case "et": return "Panga kulud";
				case "fa": return "کارمزد های بانکی";
				case "fi": return "Pankkikulut";
				case "fr": return "Frais bancaires";
				case "fy": return "Bankkosten";
				case "gl": return "Cargos bancarios";
				case "hr": return "Bankovne naknade";
				case "hu": return "Banki költségek";
				case "id": return "Beban Administrasi Bank";
				case "is": return "Þjónustugjöld";
				case "it": return "Spese bancarie";
				case "lt": return "Banko mokesčiai";
				case "mk": return "Банкарски трошоци";
				case "ms": return "Caj bank";
				case "nl": return "Bankkosten";
				case "no": return "Bankrelaterte utgifter";
				case "pl": return "Opłaty bankowe";
				case "pt": return "Despesas Bancárias";
				case "ro": return "Taxe bancare";
				case "ru": return "Банковские расходы";
				case "sk": return "Bankové poplatky";
				case "sl": return "Bančni stroški";
				case "sr": return "Bankarski troškovi";
				case "sv": return "Bankavgifter";
				case "ta": return "வங்கி கட்டணங்கள்";
				case "th": return "ค่าธรรมเนียมธนาคาร";
				case "tr": return "Banka Masrafları";
				case "uk": return "Банківські комісії";
				case "vi": return "Phí Ngân hàng";
			default: return "Bank charges";
			}
		} }
		/// <summary>
		/// Title-cased single-account label. The choice between this and Bank_account decides both
		/// the capitalisation of the English default and which languages get a translation.
		/// </summary>
		internal static string BankAccount { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "حساب بنكي";
				case "bg": return "Банкова сметка";
				case "bs": return "Žiro račun";
				case "da": return "Bank konto";
				case "de": return "Bankkonto";
				case "dv": return "ބެންކު އެކައުންޓް";
				case "el": return "Τραπεζικός Λογαριαμός";
				case "es": return "Cuenta Bancaria";
				case "et": return "Pangakonto";
				case "fa": return "حساب بانکی";
				case "fi": return "Pankkitili";
				case "fr": return "Compte bancaire";
				case "hr": return "Bankovni račun";
				case "hu": return "Bankszámla";
				case "id": return "Akun Bank";
				case "is": return "Bankareikningur";
				case "it": return "Conto Bancario";
				case "lt": return "Banko sąskaita";
				case "mk": return "Банкарска Сметка";
				case "ms": return "Akaun bank";
				case "nl": return "Bankrekening";
				case "no": return "Bankkonto";
				case "pl": return "Rachunek bankowy";
				case "pt": return "Conta Bancária";
				case "ro": return "Cont bancar";
				case "ru": return "Банковский счет";
				case "sk": return "Bankový účet";
				case "sl": return "Bančni račun";
				case "sr": return "Račun u banci";
				case "ta": return "வங்கி கணக்கு";
				case "th": return "บัญชีธนาคาร";
				case "tr": return "Banka Hesabı";
				case "uk": return "Банківський рахунок";
				case "vi": return "Tài khoản ngân hàng";
			default: return "Bank Account";
			}
		} }
		/// <summary>
		/// Returns hint text that lists sample account names. The examples differ in number and
		/// kind from language to language: "pl" gives two where the English default gives three.
		/// The text is only fit for display and not for splitting into items.
		/// </summary>
		internal static string BankAccountNameExamples { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "مثال: حساب الشيكات، حساب التوفير، وبطاقات الائتمان";
				case "bg": return "пр. Чекова сметка, Спестовна сметка, Бизнес кредитна карта";
				case "bs": return "npr. Provjeravanje računa, Snimanje računa, Poslovna kreditna kartica";
				case "da": return "f.eks. kontrollere konti, gemme konti, forretnings kredit kort";
				case "de": return "z.B. Girokonto, Sparkonto, Geschäfts-Kreditkarte";
				case "dv": return "މިސާލު: ޗެކިންގ އެކައުންޓް، ސޭވިންގ އެކައުންޓް، ކްރެޑިޓް ކާޑު";
				case "el": return "π.χ. Ταμιευτηρίου , Όψης, Επιταγών, Πιστωτικής Κάρτας";
				case "es": return "Por ej. Cuenta Corriente, Caja de Ahorros, Tarjeta de Crédito corporativa";
				case "et": return "Nt. arvelduskonto, krediidikonto, investeerimiskonto";
				case "fa": return "مانند٬  حساب پس انداز٬ حساب جاری٬ حساب قرض الحسنه";
				case "fi": return "esim. Shekkitili, Säästötili, Luottotili";
				// This literal holds the HTML character reference &#39; instead of a plain
				// apostrophe. It reads correctly only where the text goes into HTML without being
				// escaped again. Output that escapes it would show the reference literally.
				case "fr": return "ex: Compte de chèque, compte d&#39;épargne, Carte de crédit d&#39;affaire";
				case "hr": return "npr. tekući račun, štedni račun, poslovna kreditna kartica";
				case "hu": return "pl: megtakarítási számla, üzleti bankkártya stb.";
				case "id": return "misalnya Rekening Giro, Rekening Rabungan, Kartu Kredit Bisnis";
				case "is": return "Ávísanareikningur, Sparisjóðsbók,. Viðskipta Credit Kort";
				case "mk": return "пр. Штедна сметка, бизнис кредитна картичка";
				case "ms": return "Contoh; Akaun Cek, Akaun Simpanan, Kad Kredit Perniagaan";
				case "nl": return "bijv. betaalrekening, spaarrekening, zakelijke creditcard";
				case "no": return "f.eks sjekk konto, sparekonto, kredittkort";
				case "pl": return "np. konto oszczędnościowe, karta kredytowa";
				case "pt": return "Ex. Verificar conta, Poupanças, Cartão de crédito";
				case "ru": return "т.е. Текущий расчетный счет, Сберегательный счет, Бизнес кредитная карта";
				case "sr": return "na pr. Račun čekova, Štedni računi, Poslovne kreditne karte";
				case "ta": return "எ.கா: காசோலை கணக்கு, சேமிப்பு கணக்கு, வர்த்தக கடன் அட்டை";
				case "th": return "เช่น บัญชีเช็ค บัญชีเงินฝาก บัตรเครดิต";
				case "uk": return "наприклад, розрахунковий рахунок, депозітний разунок і т. ін.";
				case "vi": return "Ví dụ : chi phiếu, tài khoản tiết kiệm, thẻ tín dụng doanh nghiệp";
			// Every other name gets this English list. That includes "it", "lt", "ro", "sk", "sl"
			// and "tr", which do have translated account labels above.
			default: return "e.g. Checking account, Savings account, Business credit card";
			}
		} }
		/// <summary>
		/// Plural counterpart of BankAccount. Its case list matches that one except that it adds
		/// "sv", so a Swedish user sees this plural translated next to an English singular.
		/// </summary>
		internal static string BankAccounts { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "الحسابات البنكية";
				case "bg": return "Банкови сметки";
				case "bs": return "Žiro računi";
				case "da": return "Bank konti";
				case "de": return "Bankkonten";
				case "dv": return "ބެންކް އެކައުންޓުތަށް";
				case "el": return "Τραπεζικοί Λογαριασμοί";
				case "es": return "Cuentas Bancarias";
				case "et": return "Pangakontod";
				case "fa": return "حساب های بانکی";
				case "fi": return "Pankkitilit";
				case "fr": return "Compte bancaire";
				case "hr": return "Dobavljači";
				case "hu": return "Bankszámlák";
				case "id": return "Akun Bank";
				case "is": return "Banka reikningar";
				case "it": return "Conti Bancari";
				case "lt": return "Banko Sąskaitos";
				case "mk": return "Банкарски Сметки";
				case "ms": return "Akaun Bank";
				case "nl": return "Bankrekeningen";
				case "no": return "Bankkonti";
				case "pl": return "Rachunki bankowe";
				case "pt": return "Contas Bancárias";
				case "ro": return "Conturi bancare";
				case "ru": return "Банковские счета";
				case "sk": return "Bankové účty";
				case "sl": return "Bančni računi";
				case "sr": return "Bankovni računi";
				case "sv": return "Bankkonton";
				case "ta": return "வங்கி கணக்குகள்";
				case "th": return "บัญชีธนาคาร";
				case "tr": return "Banka Hesapları";
				case "uk": return "Банківські рахунки";
				case "vi": return "Tài khoản ngân hàng";
			default: return "Bank Accounts";
			}
		} }
		/// <summary>
		/// Returns the title for reconciling recorded transactions with the bank. Languages with
		/// bank-account labels such as "it", "th" and "uk" have no case here and get the English
		/// default.
		/// </summary>
		internal static string BankReconciliation { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "تسوية بنكية";
				case "da": return "Bank afstemning";
				case "de": return "Bank-Abstimmung";
				case "dv": return "ބޭންކް ރީކޮންސިލިއޭޝަން";
				case "el": return "Συμφωνία με τράπεζα";
				case "es": return "Conciliación Bancaria";
				case "et": return "Pangaväljavõtte vastavusse viimine";
				case "fi": return "Pankkitäsmäytys";
				case "fr": return "État de rapprochement bancaire";
				case "hu": return "Bank egyzetetés";
				case "id": return "Rekonsiliasi Bank";
				case "is": return "Bankaafstemming";
				case "mk": return "Усогласување со Банка";
				case "nl": return "Bank afstemming";
				case "no": return "Bankavstemmning";
				case "pl": return "Uzgodnienie sald";
				case "pt": return "Reconciliação bancária";
				case "ru": return "Согласование банковских транзакций";
				case "sr": return "Bankarsko usaglašavanje";
				case "ta": return "வங்கி நல்லிணக்கம்";
				case "vi": return "Đối chiếu ngân hàng";
			default: return "Bank Reconciliation";
			}
		} }
		/// <summary>
		/// The property name mentions reconciliation, but the English default asks for the date of
		/// the most recent bank statement. The text shown is that wording, whatever the name
		/// suggests.
		/// </summary>
		internal static string BankReconciliationDate { get {
			switch (LanguageInfo.Current.Name) {
				case "ar": return "تاريخ آخر قائمة مالية من البنك";
				case "bg": return "Дата на последното банково извлечение";
				case "da": return "Dato for den seneste kontoudskrift fra banken";
				case "de": return "Datum des letzten Kontoauszugs";
				case "dv": return "އެންމެފަހުގެ ބޭންކް ސްޓޭޓްމަންޓް";
				case "el": return "Ημερομηνία της τελευταίας τραπεζικής ενημέρωσης";
				case "es": return "Fecha del último estado de cuenta bancaria";
				case "et": return "Viimase pangaväljavõtte kuupäev";
				case "fi": return "Edellinen tiliote";
				case "fr": return "Date du dernier relevé de compte bancaire";
				case "hr": return "datum posljednjeg bankovnog izvoda";
				case "hu": return "Az utolsó bankszámla kivonat dátuma";
				case "id": return "Tanggal akhir rekening koran";
				case "is": return "Dagsetning síðasta bankayfirlits";
				case "mk": return "Дата на последниот банкарски извод";
				case "nl": return "Datum van de laatste bank afschrift";
				case "no": return "Dato for siste kontoutskrift";
				case "pl": return "Data ostatniego wyciągu bankowego";
				case "pt": return "Data da última declaração do banco";
				case "ru": return "Дата последного банковского выписки";
				case "sl": return "Datum zadnjega bančneka izpiska";
				case "sr": return "Datum poslednjeg bankarskog izvoda";
				case "ta": return "கடந்த வங்கி அறிக்கை திகதி";
				case "vi": return "Ngày lập bản sao kê ngân hàng gần nhất";
			// Languages without a case above, such as "it", "lt" and "tr", get this English
			// wording.
			default: return "Date of the last bank statement";
			}
		} }
	}
}
