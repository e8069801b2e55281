/*
 * Supplies localized text for bank reconciliation, currency, billable time, billing address and
 * business details as read-only static string properties. Each property uses the same lookup: its
 * getter reads the current language name from LanguageInfo.Current at the moment it is called,
 * matches that name against a fixed set of language codes in a switch, and returns a literal
 * translation. Any name without a case gets the English text in the default branch. The properties
 * share no state and cache nothing, so the same property can return different text on successive
 * calls if the current language changes between them.
 */
namespace ManagerServer.Globalization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static partial class Strings {

        /// <summary>
        ///   Looks up a localized string similar to
        ///إذا لم تتوفر الخدمات الإلكترونية لهذا الحساب البنكي، فهذا يعني يمكنك تسوية هذا الحساب عند استلام القوائم المالية من البنك فقط. قم بإدخال تاريخ إصدار قائمة البنك المالية لهذا الحساب البنكي أعلاه لغرض التسوية.
        ///.
        /// </summary>
        internal static string BankReconciliationDateDescription {
            // The language is read again on every access, so a caller that stores the returned
            // string keeps the text for the language that was current when it was read. Every path
            // through the switch, default included, returns a non-empty literal, so the getter
            // never produces null or an empty string itself.
            get {
                // The switch compares the whole Name with ordinal, case-sensitive string equality.
                // Only an exact match such as "de" selects German, while "de-DE" or "DE" has no
                // case and falls to the English default. A null Name also reaches default, because
                // no case tests for null.
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar":
						return "إذا لم تتوفر الخدمات الإلكترونية لهذا الحساب البنكي، فهذا يعني يمكنك تسوية هذا الحساب عند استلام القوائم المالية من البنك فقط. قم بإدخال تاريخ إصدار قائمة البنك المالية لهذا الحساب البنكي أعلاه لغرض التسوية.";
					case "da":
						return "Hvis internet bankkontakt ikke er mulig for denne bank konto, betyder det, at du kun kan afstemme denne konto efter at du har fået et kontoudskrift. Indtast dato for det sidste kontoudskrift for denne konto af hensyn til afstemning.";
					case "de":
						// The \r\n escape puts a carriage return and line feed between the two
						// German sentences, so this value spans two lines. Whether that shows as a
						// line break depends on where the text is displayed.
						return "Falls für dieses Konto kein Online-Banking möglich ist, können Sie erst nachdem Sie Ihren Kontoauszug erhalten haben die Daten abgleichen.\r\nGeben Sie das Datum Ihres letzten Kontoauszuges für dieses Konto zum späteren Abgleich ein.";
					case "dv":
						return "އޮންލައިން ބޭންކިންގ ނެތްކަމުގައިވާނަމަ، މި ބޭންކް އެކައުންޓް ރީކޮންސައިލްކުރެވޭނީ ބޭންކް ސްޓޭޓްމަންޓް ލިބުމުންނެވެ. ރީކޮންސައިލް ކުރެއްވުމަށް، އެންމެފަހުން ސްޓޭޓްމަންޓް ލިބުނު ތާރީޚް މަތީގައި ޖައްސަވާ.";
					case "el":
						return "Εάν το Internet banking δεν είναι διαθέσιμο γι αυτό τον λογαριασμό, θα μπορέσετε να τον συμφωνήσετε μόνο όταν λάβετε την τραπεζική ενημέρωση. Εισάγετε την ημερομηνία της τελευταίας ενημέρωσης γι αυτό τον λογαριασμό, για συμφωνία με την τράπεζα.";
					case "es":
						return "Si banca electrónica no está disponible para esta cuenta bancaria, significa que podrá conciliar esta cuenta solo tras recibir el último extracto. Ingrese la fecha del último extracto para fines de conciliación bancaria.";
					case "fi":
						return "Jos internettiä ei voi käyttää tälle pankkitilille, niin sinun on täsmättävä tämä pankkitili manuaalisesti pankin tiliotteen mukaisesti.";
					case "fr":
						// This French text holds HTML character references (&#39;) that are
						// returned as they stand. The property performs no decoding, so they only
						// show as apostrophes where the string is written into HTML unescaped.
						return "Si la gestion en ligne n&#39;est pas disponible pour ce compte bancaire, vous ne pourrez préparer votre rapprochement bancaire qu’après avoir reçu votre relevé de compte. Entrez la date du relevé bancaire émis par votre banque pour ce compte afin d&#39;effectuer votre rapprochement..";
					case "hu":
						return "Amennyiben internetes bankolás ezen a számlán nem érhető el, úgy a bankszámla kivonat kézhezvételével lehetséges a számla egyeztetése. Adja meg az utolsó számlakivonat dátumát az egyeztetéshez.";
					case "id":
						return "Jika internet banking tidak tersedia untuk akun bank ini, artinya Anda akan dapat merekonsiliasi akun bank ini hanya setelah Anda menerima rekening koran. Masukkan tanggal terakhir rekening koran akun bank ini di atas untuk keperluan rekonsiliasi bank.";
					case "is":
						return "Ef Netbanki er ekki til staðar fyrir þennan reikning, þá þarf að afstemma hann, eftir að þú hefur fengið yfirlýsingu um stöðu frá bankanum þínum. Færðu inn dagsetningu síðasta bankayfirlits til afstemmingar.";
					case "mk":
						return "Ако интернет банкарството е недостапно за оваа сметка тогаш ќе можете да ја усогласите само откога ќе го добиете банкарскиот извод. Внесете ја датата на последниот банкарски извод за оваа банкарска сметка за да започнете со усогласувањето.";
					case "nl":
						return "Als interenet bankieren niet beschikbaar is voor deze rekening, dan kan hij alleen worden afgestemd na het ontvangen van een bank afschrift. Voer de datum van de laatste bank afschrift voor deze rekening in om hem af te kunnen stemmen";
					case "no":
						return "Hvis nettbanken ikke er tilgjengelig for denne bankkontoen, betyr det at du vil være i stand til å forene denne bankkontoen først etter at du har mottat kontoutskriften. Angi datoen for siste kontoutskrift utstedt for denne bankkontoen ovenfor for bankavstemmingsformål";
					case "pl":
						return "Jeśli bankowośc internetowa nie jest dostepna dla tego rachunku to znaczy że uzdgonienie sald będzie możliwe tylko po uzyskaniu wyciągów bankowych. Podaj datę ostatniego wyciągu dla powyższego rachunku w celach uzgodnienia sald.";
					case "pt":
						return "Se o internet banking não está disponível para esta conta bancária, isso significa que você será capaz de conciliar esta conta bancária somente depois de receber extrato bancário. Entre a data da última declaração do banco emitido para esta conta bancária acima para fins de reconciliação bancária.";
					case "sr":
						return "Ukoliko internet bankarstvo nije dostupno za ovaj bankovni račun, to znači da ćete moći da usaglasite ovaj račun tek po prijemu bankovnog izvoda. Unesite datum poslednjeg bankovnog izvoda za ovaj račun u polje iznad u svrhu usaglašavanja računa";
					case "ta":
						return "இந்த வங்கி கணக்கிற்கு இணைய வழி வங்கிச் சேவைகள் இல்லையெனில், உங்கள் வங்கி கணக்கு அறிக்கை வந்த பிறகே அதனை நீங்கள் சரி பார்க்க முடியும். வங்கி கணக்கை சரி பார்ப்பதற்கு, உங்கள் சென்ற வங்கி கணக்கு அறிக்கை நாளை மேலே பதியவும்.";
					case "vi":
						return "Nếu thanh toán trực tuyến không sử dụng cho tài khoản này, nghĩa là bạn có thể đối chiếu tài khoản ngân hàng này sau khi nhận được bản sao kê ngân hàng. Nhập ngày lập bản sao kê ngân hàng gần nhất phát hành cho tài khoản này cho các mục đích đối chiếu của ngân hàng.";
					// Any language without a case here gets this English text, including codes
					// that other properties in this class handle, such as "ja" in Billing_address.
					// Supporting a new language therefore means adding a case to each property
					// separately.
					default:
						return "If internet banking is not available for this bank account, it means you will be able to reconcile this bank account only after you receive bank statement. Enter the date of last bank statement issued for this bank account above for bank reconciliation purposes.";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///إذا كانت الحركات أعلاه المسجلة في برنامج Manager صحيحة، ومطابقة لقوائم البنك المالية تماماً، فهذا يعني أن الأرصدة الختامية التي قمت بإدخالها سابقاً خاطئة. قم بتصحيحها.
        ///.
        /// </summary>
        internal static string BankReconciliationInstructions {
            // Uses the same lookup as the property above but with its own list of cases. "dv",
            // "hu", "pl" and "sr" are handled there but have no case here, so for this text those
            // languages get the English default.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar":
						return "إذا كانت الحركات أعلاه المسجلة في برنامج Manager صحيحة، ومطابقة لقوائم البنك المالية تماماً، فهذا يعني أن الأرصدة الختامية التي قمت بإدخالها سابقاً خاطئة. قم بتصحيحها.";
					case "da":
						// The product name Manager is kept untranslated inside the sentences that
						// mention it, so it reads the same across these languages.
						return "Hvis de ovenstående transaktioner, der er indtastet i Manager er korrekte, og stemmer med dit kontoudtog, så må den tidligere indtastede slutsaldo være forkert. Ret den.";
					case "de":
						return "Wenn die obigen Transaktionen korrekt sind und Ihrem Kontoauszug genau gleichen, dann sind die Schlussbilanzen, die Sie zuvor eingegeben haben, falsch. Bitte korrigieren Sie diese.";
					case "el":
						return "Αν οι παραπάνω κινήσεις που έχουν καταγραφεί στο Manager είναι σωστές και ταιριάζουν ακριβώς με την τραπεζική ενημέρωση, τότε τα υπόλοιπα κλεισίματος που είχαν εισαχθεί στο παρελθόν είναι λάθος. Διορθώστε τα.";
					case "es":
						return "Si las transacciones almacenadas en Manager mencionadas arriba son correctas, y coinciden perfectamente con su estado de cuenta bancaria, entonces sus saldos ingresados anteriormente son incorrectos. Corríjalos.";
					case "fi":
						return "Jos ylläolevat tallennetut tapahtumat ovat oikein ja täsmäävät tiliotteeseen, sinun syöttämät aiemmat tiliotteen saldot ovat väärin. Korjaa ne.";
					case "fr":
						return "Si les transaction précédentes enregistrées dans Manager sont correctes et correspondent exactement à votre relevé bancaire, les soldes de fermeture entrés précédemment sont incorrectes. Veuillez les corriger.";
					case "id":
						return "Jika transaksi di atas sudah benar, dan sama persis dengan rekening koran Anda, maka saldo akhir Anda dimasukkan sebelumnya salah. Silahkan diperbaiki.";
					case "is":
						return "Ef ofangreind millifærsla er rétt og passar við bankayfirlit þitt, þá eru eldri færslur þínar rangar. - Leiðréttu þær.";
					case "mk":
						return "Ако горните трансакции внесени во Manager се точни и одговараат на банковите изводи, тогаш претходно внесените крајни состојби се грешни. Поправете ги.";
					case "nl":
						return "Als de in Manager ingevoerde transacties kloppen, en precies overeen komen met de bank afschriften, dan kloppen eerder ingevoerde eind saldos niet. Controlleer ze en pas ze aan.";
					case "no":
						return "Hvis de ovennevnte transaksjoner registrert på Manager er riktige, og matche din kontoutskrift nøyaktig, da vil din utgående balanse tidligere inngåtte være feil. Korrigere dem.";
					case "pt":
						return "Se as transações acima gravadas no Manager estão corretas, e o seu extrato bancário combina exatamente, então os seus saldos finais inseridos anteriormente estão errados. Corrija-os.";
					case "ta":
						return "Manager ல், மேலே பதியப்பட்ட பரிமாற்றங்கள் சரியாக உங்கள் வங்கிக் கணக்கு அறிக்கையுடன் ஒத்துப் போகிறதென்றால், நீங்கள் முன்பு பதிவு செய்த இறுதி இருப்புகள் தவறு. அவற்றை சரி செய்யவும்.";
					case "vi":
						return "Nếu giao dịch trên ghi lại vào phần mềm là đúng, và cân đối với bản sao kê ngân hàng của bạn một cách chính xác, thì số dư cuối kỳ của bạn đã nhập trước đó là sai. Chỉnh sửa chúng.";
					// Reached for every name not listed above, including null and region-qualified
					// names. Example: with Name equal to "pt-BR" no label matches, so this English
					// sentence is returned rather than the "pt" text.
					default:
						return "If the above transactions recorded on Manager are correct, and match your bank statement exactly, then your closing balances previously entered are wrong. Correct them.";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Base Currency.
        /// </summary>
        internal static string BaseCurrency {
            // This list has cases for "et", "lt", "ru" and "tr", which the two reconciliation
            // texts lack. It has no "ar" case, so Arabic gets the English "Base Currency" even
            // though both reconciliation texts above have Arabic cases.
            get {
                // The order of the cases does not affect the result. Each label is a distinct
                // constant, so at most one can match, and C# rejects duplicate case labels at
                // compile time, so the same code cannot be listed twice.
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da":
						return "Basisvaluta";
					case "de":
						return "Basis-Währung";
					case "dv":
						return "ބޭސް ކަރަންސީ";
					case "el":
						return "Βασικό Νόμισμα";
					case "es":
						return "Moneda Base";
					case "et":
						return "Baasvaluuta";
					case "fi":
						return "Perusvaluutta";
					case "fr":
						return "Monnaie par defaut";
					case "hu":
						return "Bázis devizanem";
					case "is":
						return "Grunn gjaldmiðill";
					case "lt":
						return "Pagrindinė valiuta";
					case "nl":
						return "Basisvaluta";
					case "no":
						return "Primær Valuta";
					case "ru":
						return "Базовая валюта";
					case "sr":
						return "Osnovna valuta";
					case "ta":
						return "அடிப்படை நாணயம்";
					case "tr":
						return "Ana Para Birimi";
					case "vi":
						return "Cơ sở tiền tệ";
					// English fallback for every language code without a case in this switch, for
					// example "ar", "ja" or "pl".
					default:
						return "Base Currency";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Billable amount.
        /// </summary>
        internal static string BillableAmount {
            // "fr" has no case here, so French gets the English "Billable amount", while the
            // neighbouring BillableTime has a French case. Example: with Name "fr" this switch
            // skips to default, and BillableTime returns "Temps facturable".
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da":
						return "Fakturabeløb";
					case "de":
						return "verrechenbare Menge";
					case "dv":
						return "ބިލްކުރެވޭ އަދަދު";
					case "el":
						return "Χρεώσιμο ποσό";
					case "es":
						return "Cantidad Facturable";
					case "et":
						return "Tasustatav kogus";
					case "fi":
						return "Laskutettava summa";
					case "hu":
						return "Számlázható mennyiség";
					case "id":
						return "Jumlah tertagih";
					case "is":
						return "Innheimtanleg upphæð";
					case "nl":
						return "Factureerbaar bedrag";
					case "no":
						return "Fakturerbart beløp";
					case "pt":
						return "Custo de Tempo em Mão de Obra";
					case "ru":
						return "Оплачиваемых часов";
					case "ta":
						return "பணமாக்கக்கூடிய தொகை";
					case "vi":
						return "Số lượng hoá đơn đã lập";
					// English fallback, also used when Name is null or carries a region suffix
					// that no case spells out exactly.
					default:
						return "Billable amount";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Billable Time.
        /// </summary>
        internal static string BillableTime {
            // Example traced through the switch: with Name "nl" control jumps to the "nl" case and
            // returns "Factureerbare Tijd". With "nl-BE" no label matches, so the English
            // "Billable Time" is returned.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da":
						return "Fakturerbar tid";
					case "de":
						return "verrechenbare Zeit";
					case "dv":
						return "ބިލްކުރެވޭ ވަޤުތު";
					case "el":
						return "Χρεώσιμος Χρόνος";
					case "es":
						return "Tiempo Facturable";
					case "et":
						return "Tasustatav aeg";
					case "fi":
						return "Laskutettava työaika";
					case "fr":
						return "Temps facturable";
					case "hu":
						return "Kiszámlázható óraszám";
					case "id":
						return "Waktu Tertagih";
					case "is":
						return "Vinnustundir";
					case "nl":
						return "Factureerbare Tijd";
					case "no":
						return "Loggført Arbeidstid";
					case "pt":
						return "Tempo Usado";
					case "ru":
						return "Учет времени";
					case "ta":
						return "தவணைக் காலம்";
					case "vi":
						return "Thời gian lập hóa đơn";
					// Reached for every unmatched name. The returned literal is the same string
					// instance on each call, because C# interns string literals.
					default:
						return "Billable Time";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Billable Time Adjustment.
        /// </summary>
        internal static string BillableTimeAdjustment {
            // There is no "no" or "fr" case here, so Norwegian and French get the English label.
            // BillableTimeEntry below does have a Norwegian case, so those two related labels can
            // appear in different languages at once.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da":
						return "Ændring af fakturerbar tid";
					case "de":
						return "abrechenbare Zeit-Anpassung";
					case "dv":
						return "ބިލްކުރެވޭ ވަޤުތުގެ އެޖަސްޓްމެންޓްތައް";
					case "el":
						return "Προσαρμογή Χρεώσιμου Χρόνου";
					case "es":
						return "Ajuste de Tiempo Facturable";
					case "et":
						return "Tasustatava aja seadistus";
					case "fi":
						return "Laskutettavan työajan muutos";
					case "hu":
						return "Számlázott óraszám beállítás";
					// The Indonesian literal ends with \r\n, so the returned label carries a
					// trailing carriage return and line feed. Code that compares it with other
					// text or measures its length sees those two characters.
					case "id":
						return "Penyesuaian Waktu Tertagih\r\n";
					case "is":
						return "Innheimtir tímar. - Leiðrétting";
					case "nl":
						return "Factureerbare Tijd Aanpassing";
					case "pt":
						return "Ajuste ao Tempo Faturado";
					case "ru":
						return "Корректировка учетного времени";
					case "ta":
						return "பணமாக்கக்கூடிய நேர மாற்றங்கள்";
					case "vi":
						return "Điều chỉnh thời gian lập hóa đơn";
					default:
						return "Billable Time Adjustment";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Billable Time Entry.
        /// </summary>
        internal static string BillableTimeEntry {
            // Same case list as BillableTimeAdjustment plus "no". Example: with Name "no" this
            // returns "Ny loggføring", while the adjustment label above falls back to English for
            // the same language.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da":
						return "Indtastning af fakturerbar tid";
					case "de":
						return "verrechenbarer Zeit-Eintrag";
					case "dv":
						return "ބިލްކުރެވޭ ވަޤުތު އެންޓްރީ";
					case "el":
						return "Καταχώριση Χρεώσιμου Χρόνου";
					case "es":
						return "Registro de Tiempo Facturable";
					case "et":
						return "Tasustatava aja sisestus";
					case "fi":
						return "Laskutettavan työajan merkintä";
					case "hu":
						return "Számlázott óraszám bevitel";
					case "id":
						return "Input Waktu Tertagih";
					case "is":
						return "Innheimtir timar, færsla";
					case "nl":
						return "Factureerbare Tijd Post";
					case "no":
						return "Ny loggføring";
					case "pt":
						return "Tempo Faturado";
					case "ru":
						return "Запись учетного времени";
					case "ta":
						return "பணமாக்கக்கூடிய நேரப் பதிவு";
					case "vi":
						return "Nhập thời gian lập hóa đơn";
					// English fallback for all names without a case above, including "fr".
					default:
						return "Billable Time Entry";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Billing address.
        /// </summary>
        internal static string Billing_address {
            // The only property in this class with region-qualified codes, "zh-CN" and "zh-TW".
            // Because matching is exact and case-sensitive, a bare "zh" or a lowercase "zh-cn"
            // matches neither and gets the English default.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "af":
						return "Faktuur adres";
					case "ar":
						return "عنوان إرسال الفواتير";
					case "az":
						return "Faktura ünvanı";
					case "bg":
						return "Адрес за фактуриране";
					case "bn":
						return "বিলিং ঠিকানা";
					case "bs":
						return "Adresa naplate";
					case "cs":
						return "Fakturační adresa";
					case "da":
						return "Faktureringsadresse";
					case "de":
						return "Rechnungsadresse";
					case "dv":
						return "ބިލިންގ އެޑްރެސް";
					case "el":
						return "Διεύθυνση χρέωσης";
					case "es":
						return "Dirección de facturación";
					case "et":
						return "Arveaadress";
					case "fa":
						return "آدرس صورت حساب";
					case "fi":
						return "Laskutusosoite";
					case "fr":
						return "Adresse de facturation";
					case "fy":
						return "Faktueradres";
					case "gl":
						return "Enderezo de cobro";
					case "gu":
						return "બિલિંગ સરનામા";
					case "he":
						return "כתובת לחיוב";
					case "hi":
						return "बिलिंग पता";
					case "hr":
						return "Adresa računa";
					case "hu":
						return "Számlázási cím";
					case "hy":
						return "Վճարման հասցե";
					case "id":
						return "Alamat Penagihan";
					case "is":
						return "Heimilisfang";
					case "it":
						return "Indirizzo di fatturazione";
					case "ja":
						return "請求先住所";
					case "ka":
						return "ბილინგ მისამართი";
					case "kn":
						return "ಬಿಲ್ಲಿಂಗ್ ವಿಳಾಸ";
					case "ko":
						return "청구서 수신 주소";
					case "lt":
						return "Sąskaitos pateikimo adresas";
					case "lv":
						return "Norēķinu adrese";
					case "mk":
						return "Адреса";
					case "ml":
						return "വില്\u200Cപനച്ചീട്ട്\u200C മേല്\u200Dവിലാസം";
					case "mn":
						return "Нэхэмжлэх хаяг";
					case "ms":
						return "Alamat bil";
					case "mt":
						// The Maltese text contains the reference &#x27; verbatim. As with the
						// other encoded entries, it reads correctly only when emitted into HTML
						// without further escaping.
						return "Indirizz ta &#x27;kontijiet";
					case "ne":
						return "बिल पठाउने ठेगाना";
					case "nl":
						return "Factuuradres";
					case "no":
						return "Fakturaadresse";
					case "pl":
						return "Dane adresowe";
					case "pt":
						return "Endereço de Faturação";
					case "ro":
						return "Adresa de facturare";
					case "ru":
						return "Адрес для выставления счета";
					case "sk":
						return "Fakturačná adresa";
					case "sl":
						return "Naslov za račun";
					case "sq":
						return "Adresën e faturimit";
					case "sr":
						return "Adresa za dostavu računa";
					case "sv":
						return "Faktureringsadress";
					case "sw":
						return "Bili anwani";
					case "ta":
						return "வாங்குபவர் முகவரி";
					case "te":
						return "బిల్లింగ్ చిరునామా";
					case "th":
						return "ที่อยู่การเรียกเก็บเงิน";
					case "tr":
						return "Fatura adresi";
					case "uk":
						return "Адреса для виставлення рахунку";
					case "ur":
						return "بل بھیجنے کا پتہ";
					case "vi":
						return "Địa chỉ thanh toán";
					// Matches only the exact text "zh-CN". The neighbouring "zh-TW" case returns
					// the other Chinese form, and no case covers plain "zh".
					case "zh-CN":
						return "帐单地址";
					case "zh-TW":
						return "帳單地址";
					// English fallback for any code not among the cases above, including null and
					// exact-match misses such as "pt-PT".
					default:
						return "Billing address";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Book Value.
        /// </summary>
        internal static string BookValue {
            // Same lookup as the other properties. Example: with Name "da" this returns "Indre
            // værdi", and with "ar", which has no case here, it returns "Book Value".
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da":
						return "Indre værdi";
					case "de":
						return "Buchwert";
					case "dv":
						return "ބުކް ވެލިއު";
					case "el":
						return "Λογιστική Αξία";
					case "es":
						return "Valor en Libros";
					case "et":
						return "Arvestuslik väärtus";
					case "fi":
						return "Kirjanpitoarvo";
					case "fr":
						return "Valeur comptable";
					case "hu":
						return "Könyv szerinti érték";
					case "id":
						return "Nilai Buku";
					case "is":
						return "Bókfært verð";
					case "nl":
						return "Boekwaarde";
					case "pt":
						return "Valor registrado";
					case "ru":
						return "Учетная стоимость";
					case "sr":
						return "Knjigovodstvena vrednost";
					case "ta":
						return "பேரேட்டு மதிப்பு";
					case "vi":
						return "Giá trị hạch toán";
					default:
						return "Book Value";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Bulk Update.
        /// </summary>
        internal static string BulkUpdate {
            // The switch only selects and returns a constant, so reading this property changes no
            // state and can be repeated freely. The text depends only on the current language name
            // at the time of each read.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar":
						return "تحديث جماعي";
					case "da":
						return "Masseopdatering";
					case "de":
						return "Massen-Update";
					case "dv":
						return "ބަލްކްކޮށް އަޕްޑޭޓް";
					case "el":
						return "Μαζική Ενημέρωση";
					case "es":
						return "Actualización masiva";
					case "et":
						return "Hulgivärskendamine";
					case "fi":
						return "Massapäivitys";
					case "fr":
						return "Mises à jour en masse";
					case "hu":
						return "Csoport művelet";
					case "id":
						return "Perbaharui Jumlah Besar";
					case "is":
						return "Fjölda uppfærsla";
					case "lt":
						return "Masinis atnaujinimas";
					case "nl":
						return "Bulk update";
					case "no":
						return "Bulk oppdatering";
					case "pl":
						return "Duża aktualizacja.";
					case "pt":
						return "Atualização em massa";
					case "ru":
						return "Массовое обновление";
					case "ta":
						return "மொத்த புதுப்பிப்பு";
					case "vi":
						return "Cập nhật số lượng lớn";
					// English fallback for unmatched names, for example "it" or "ja", which other
					// properties in this class do handle.
					default:
						return "Bulk Update";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Business Name.
        /// </summary>
        internal static string Business_Name {
            // Has a long list of cases, though not the same list as Billing_address. For example
            // "gu", "he" and "ja" are handled there but not here, so those languages get "Business
            // Name" in English.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar":
						return "إسم النشاط";
					case "az":
						return "Şirkətin adı";
					case "bg":
						return "Име на предприятие";
					case "bn":
						return "ব্যবসার নাম:";
					case "bs":
						return "Naziv posla";
					case "cs":
						return "Název firmy";
					case "da":
						return "Foreningen / Regnskabets navn";
					case "de":
						return "Unternehmensname";
					case "dv":
						return "ވިޔަފާރި ނަން";
					case "el":
						return "Όνομα εταιρείας";
					case "es":
						return "Nombre Comercial";
					case "et":
						return "Ettevõtte nimi";
					case "fa":
						return "نام شرکت/فروشگاه";
					case "fi":
						return "Yrityksen nimi";
					// This French literal uses the hexadecimal reference &#x27;, where
					// BusinessDetails and BusinessIdentifier use the decimal form &#39;. In HTML
					// both name the apostrophe, so they look the same when the text is emitted
					// without further escaping.
					case "fr":
						return "Nom de l&#x27;entreprise";
					case "fy":
						return "Bedriuwnamme";
					case "gl":
						return "Nome do Negocio";
					case "hr":
						return "Ime tvrtke";
					case "hu":
						return "Könyv elnevezése";
					case "id":
						return "Nama Perusahaan";
					case "is":
						return "Nafn fyrirtækis";
					case "it":
						return "Nome Impresa";
					case "ka":
						return "ბიზნესის სახელი";
					case "lt":
						return "Verslo pavadinimas";
					case "mk":
						return "Назив на Фирма";
					case "ms":
						return "Nama Perniagaan";
					case "ne":
						return "व्यवसायको नाम";
					case "nl":
						return "Naam Bedrijf";
					case "no":
						return "Firmanavn";
					case "pl":
						return "Nazwa firmy";
					case "pt":
						return "Nome do Negócio";
					case "ro":
						return "Numele afacerii";
					case "ru":
						return "Название";
					case "sk":
						return "Názov firmy";
					case "sl":
						return "Ime podjetja";
					case "sr":
						return "Naziv firme";
					case "sv":
						return "Företagsnamn";
					case "ta":
						return "வர்த்தகத்தின் பெயர்";
					case "th":
						return "ชื่อธุรกิจ";
					case "tr":
						return "Şirket İsmi";
					case "uk":
						return "Назва бізнесу";
					case "ur":
						return "کاروبار کا نام";
					case "vi":
						return "Tên doanh nghiệp";
					// English fallback for every name without an exact case match above.
					default:
						return "Business Name";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Business Details.
        /// </summary>
        internal static string BusinessDetails {
            // Example: with Name "bg" this returns "Фирмени данни", because "bg" has a case here.
            // BaseCurrency has no "bg" case, so the same session gets English "Base Currency" from
            // it.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar":
						return "بيانات النشاط";
					case "bg":
						return "Фирмени данни";
					case "da":
						return "Forretningsoplysninger";
					case "de":
						return "Firmendetails";
					case "dv":
						return "ވިޔަފާރި ތަފްޞީލް";
					case "el":
						return "Λεπτομέρειες Επιχείρησης";
					case "es":
						return "Detalles del Negocio";
					case "et":
						return "Ettevõtte detailandmed";
					case "fi":
						return "Lisätiedot";
					case "fr":
						// This text holds an encoded apostrophe (&#39;) that is passed through
						// unchanged, so the consumer decides whether it appears decoded.
						return "Détails de l&#39;entreprise";
					case "hu":
						return "Cégadatok";
					case "id":
						return "Detil Perusahaan";
					case "is":
						return "Upplýsingar um fyrirtækið";
					case "mk":
						return "Детали на Бизнисот";
					case "nl":
						return "Bedrijfsgegevens";
					case "no":
						return "Firma Detaljer";
					case "pl":
						return "Informacje o firmie";
					case "pt":
						return "Detalhes do Negócio";
					case "ru":
						return "Описание бизнеса";
					case "sl":
						return "Informacije o podjetju";
					case "sr":
						return "Poslovni podaci";
					case "ta":
						return "வணிக விபரங்கள்";
					case "tr":
						return "Şirket Bilgileri";
					case "vi":
						return "Chi tiết doanh nghiệp";
					// English fallback, also taken when Name is null.
					default:
						return "Business Details";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Businesses.
        /// </summary>
        internal static string Businesses {
            // The literal for each case is returned exactly as written. No trimming, encoding or
            // case conversion happens in this getter, so any change to the displayed text must be
            // made in the literal itself.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar":
						return "نشاط العمل";
					case "az":
						return "Şirkətlər";
					case "bg":
						return "Предприятие";
					case "bn":
						return "ব্যবসায়";
					case "bs":
						return "Poslovi";
					case "cs":
						return "Firmy";
					case "da":
						return "Regnskaber";
					case "de":
						return "Unternehmen";
					case "dv":
						return "ވިޔަފާރިތައް";
					case "el":
						return "Εταιρείες";
					case "es":
						return "Negocios";
					case "et":
						return "Ettevõtted";
					case "fa":
						return "شرکت ها";
					case "fi":
						return "Yritykset";
					case "fr":
						return "Entreprises";
					case "fy":
						return "Bedriuw";
					case "gl":
						return "Negocio";
					case "hr":
						return "Tvrtke";
					case "hu":
						return "Könyvek";
					case "id":
						return "Perusahaan";
					case "is":
						return "Fyrirtæki";
					case "it":
						return "Imprese";
					case "ka":
						return "ბიზნესები";
					case "lt":
						return "Verslai";
					case "mk":
						return "Фирми";
					case "ms":
						return "Perniagaan";
					case "nl":
						return "Bedrijf";
					case "no":
						return "Firma";
					case "pl":
						return "Firma";
					case "pt":
						return "Negócios";
					case "ro":
						return "Afaceri";
					case "ru":
						return "Бизнесы";
					case "sl":
						return "Podjetja";
					case "sr":
						return "Naziv firme";
					case "sv":
						return "Företag";
					case "ta":
						return "வணிகங்கள்";
					case "th":
						return "ธุรกิจ";
					case "tr":
						return "İşler";
					case "uk":
						return "Бізнеси";
					case "ur":
						return "کاروبار";
					case "vi":
						return "Các doanh nghiệp";
					// English fallback for names not listed, for example "ja" or "he".
					default:
						return "Businesses";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///Business Identifier.
        /// </summary>
        internal static string BusinessIdentifier {
            // Same exact-match lookup. Example: with Name "fi" this returns "Y-tunnus", and with
            // "fi-FI" it returns the English "Business Identifier".
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "ar":
						return "معرّف النشاط";
					case "bg":
						return "ЕИК";
					case "da":
						return "Regnskabs identifikation";
					case "de":
						return "Geschäftskennzeichen";
					case "dv":
						return "ވިޔަފާރި ނަމްބަރ";
					case "el":
						return "Αναγνωριστικό Επιχείρησης";
					case "es":
						return "Nombre Comercial";
					case "et":
						return "Ettevõtte ID";
					case "fi":
						return "Y-tunnus";
					case "fr":
						// The French identifier label contains &#39; verbatim, like the other
						// encoded French entries in this class.
						return "Identifiant de l&#39;entreprise";
					case "hu":
						return "Cég szlogen";
					case "id":
						return "Tanda pengenal bisnis";
					case "is":
						return "Kennitala";
					case "mk":
						return "Идентификатор на Бизнис";
					case "nl":
						return "Bedrijfs identificatie";
					case "no":
						return "Organisasjons Nummer";
					case "pl":
						return "Oznaczenie przedsiębiorcy";
					case "pt":
						return "Nome do Negócio";
					case "ru":
						return "Название бизнеса";
					case "sr":
						return "Poslovni identifikator";
					case "ta":
						return "வர்த்தக அடையாளம்";
					case "vi":
						return "ID Doanh nghiệp";
					// English fallback for every name without a case above.
					default:
						return "Business Identifier";
				}
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to
        ///VAT XXX XXX XXX, TIN XXX XXX XXX, ABN XXX XXX XXX etc..
        /// </summary>
        internal static string BusinessIdentifierExamples {
            // Returns example text only. The XXX groups are literal characters in the string, and
            // nothing in this getter inserts real identifier values into them or checks input
            // against them.
            get {
                switch (global::Manager.Globalization.LanguageInfo.Current.Name) {
					case "da":
						return "CVR nummer";
					case "de":
						return "USt-IdNr., DE XXX XXX XXX, etc.";
					case "dv":
						return "ޓިން ނަމްބަރ";
					case "el":
						return "ΑΦΜ ΧΧΧΧΧΧΧΧΧ, TIN XXX XXX XXX, ABN XXX XXX XXX κλπ.";
					case "es":
						return "RIF CUIT";
					case "et":
						return "VAT XXX XXX XXX, TIN XXX XXX XXX, ABN XXX XXX XXX jne";
					case "fi":
						// The sample Finnish identifiers are plain text inside the literal. This
						// property does not validate anything against them.
						return "Y-tunnus esim. 0123456-7 tai FI01234567";
					case "fr":
						return "SIRET XXXXXXXXXXXXXX, N° TVA Intracommunautaire XX XX XXXXXXXXX";
					case "id":
						return "NPWP";
					case "is":
						return "Kennitala";
					case "mk":
						return "ЕДБ";
					case "nl":
						return "BTW-nr XXX XXX XXX, KvK XXX XXX XXX, Bank XXX XXX XXX enz.";
					case "no":
						return "Organisasjons Nummer";
					case "pl":
						return "NIP, REGON etc.";
					case "pt":
						return "VAT XXX XXX XXX, TIN XXX XXX XXX, ABN XXX XXX XXX etc.";
					case "ru":
						return "Примеры названий бизнеса";
					case "sr":
						return "PIB br.";
					case "ta":
						return "VAT XXX XXX XXX, TIN XXX XXX XXX, ABN XXX XXX XXX மற்றும்";
					case "vi":
						return "Ví dụ : VAT XXX XXX XXX, TIN XXX XXX XXX,.v.v..";
					// English fallback, used for every name without an exact match above,
					// including null and region-qualified names.
					default:
						return "VAT XXX XXX XXX, TIN XXX XXX XXX, ABN XXX XXX XXX etc.";
				}
            }
        }
    }
}
