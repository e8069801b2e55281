/*
 * Supplies localized captions for tax reports, contact fields, payment terms, headings and totals.
 * Each read-only property works out its text on every read by switching on
 * LanguageInfo.Current.Name: a matching language code returns that literal, and anything else
 * returns English. The class keeps no state of its own, so the result depends only on the language
 * current at the moment of the call. If the language changes between two reads, the same property
 * returns different text. The properties cover different sets of codes, and several values contain
 * HTML character entities, so placing the text into markup as it stands is what makes those values
 * display correctly.
 */
namespace ManagerServer.Globalization
{
    static partial class Strings
    {
        /// <summary>
        /// Nothing is cached, and the getter looks up the language again on each read. A caller
        /// that stores the returned string keeps the text of the language that was current when it
        /// read it, even after the language changes.
        /// </summary>
        internal static string Tax_Audit
        {
            get
            {
                // A C# switch on a string compares the whole value with ordinal, case-sensitive
                // equality, so only an exact code such as "de" reaches its case. "DE" or "de-AT"
                // falls through to the English default. A null Name also reaches the default
                // without throwing. Only a null Current would throw, and it would do so before the
                // switch runs.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "المراجعة الضريبية";
                    case "bg": return "Данъчен одит";
                    case "bs": return "Porezna revizija";
                    case "da": return "Skatteeftersyn";
                    case "de": return "Steuerprüfung";
                    case "dv": return "ޓެކުސް އޯޑިޓް";
                    case "el": return "Φορολογικός Έλεγχος";
                    case "es": return "Auditoria de impuestos";
                    case "et": return "Maksuarvestuse audit";
                    case "fa": return "ممیزی مالیاتی";
                    case "fi": return "Verotarkastus";
                    case "fr": return "Contrôle fiscal";
                    case "hr": return "Porezna revizija";
                    case "hu": return "Adó kimutatás";
                    case "id": return "Audit Pajak";
                    case "is": return "VSK flokkar";
                    case "lt": return "Mokesčių auditas";
                    case "mk": return "Ревизија на Данок";
                    case "ms": return "Audit Cukai";
                    case "nl": return "Belasting controle";
                    case "no": return "Skatterevisjon";
                    case "pl": return "Kontrola podatkowa";
                    case "pt": return "Controlo Fiscal";
                    case "ru": return "Налоговый аудит";
                    case "sl": return "Davčni nadzor";
                    case "sr": return "Poreska revizija";
                    case "sv": return "Skatterevision";
                    case "ta": return "வரி தணிக்கை";
                    case "th": return "การตรวจสอบภาษี";
                    case "tr": return "Vergi Denetimi";
                    case "uk": return "Податковий аудит";
                    case "vi": return "Kiểm toán thuế";
                    // Any code without a case here gets the English text, for example "it" or
                    // "zh-CN". Because every arm, including this one, returns a string literal,
                    // the getter never returns null.
                    default: return "Tax Audit";
                }
            }
        }

        /// <summary>
        /// This property covers more codes than Tax_Audit. "az", "bn" and "it" have a case here but
        /// not there, so an Italian screen that shows both captions shows this one translated and
        /// the audit caption in English.
        /// </summary>
        internal static string Tax_liability
        {
            get
            {
                // The order of the cases does not affect the result, because each label is
                // distinct. C# rejects a repeated case label at compile time, so each language can
                // appear only once per property.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "المستحقات الضريبية";
                    case "az": return "Vergi borcları";
                    case "bg": return "Данъчни задължения";
                    case "bn": return "ট্যাক্স দেনা";
                    case "bs": return "Poreska obaveza";
                    case "da": return "Momspligtig";
                    case "de": return "Steuerpflicht";
                    case "dv": return "ޓެކުސް ލަޔަބިލިޓީ";
                    case "el": return "Φορολογική υποχρέωση";
                    case "es": return "Deudas fiscales";
                    case "et": return "Maksuvõlgnevus";
                    case "fa": return "ذخیره مالیاتی";
                    case "fi": return "Verovelvollisuus";
                    // The apostrophe is stored as the numeric entity "&#39;", so this value reads
                    // correctly only when it is written into HTML without being encoded again. If
                    // it is encoded again, the reader sees the six characters "&#39;" instead of
                    // an apostrophe.
                    case "fr": return "Assujettissement à l&#39;imposition";
                    case "fy": return "Belêsting ferplicht";
                    case "gl": return "Responsabilidade fiscal";
                    case "hr": return "Obveze za porez";
                    case "hu": return "Áfa fizetési kötelezettség";
                    case "id": return "Hutang Pajak";
                    case "is": return "Skattskyld";
                    case "it": return "Responsabilità fiscale";
                    case "ka": return "საგადასახადო ვალდებულება";
                    case "mk": return "Даночна обврска";
                    case "mn": return "Татварын өр";
                    case "ms": return "Liabiliti cukai";
                    case "ne": return "कर दायित्व";
                    case "nl": return "Belastingverplichting";
                    case "no": return "Ubetalte skatter og avgifter";
                    case "pl": return "Podatek do zapłacenia";
                    case "pt": return "Taxa Obrigatória";
                    case "ro": return "Taxe datorate";
                    case "ru": return "Обязательства по налогам";
                    case "sl": return "Davčna obveznost";
                    case "sr": return "Poreske obaveze";
                    case "sv": return "Skatteskuld";
                    case "ta": return "வரி பொறுப்பு";
                    case "th": return "ยอดรวมภาษีจ่าย";
                    case "tr": return "Vergi Borcu";
                    // This is the same numeric entity as in the "fr" entry. Replacing it with a
                    // plain apostrophe changes how the value has to be emitted, so any such edit
                    // must match how the other entity-bearing values are handled.
                    case "uk": return "Податкове зобов&#39;язання";
                    case "vi": return "Nộp thuế";
                    default: return "Tax liability";
                }
            }
        }

        /// <summary>
        /// This is the only tax caption in this group with cases for "ur" and "zh-CN". For those
        /// two languages it returns translated text, while the neighbouring tax captions return
        /// English.
        /// </summary>
        internal static string Tax_summary
        {
            get
            {
                // The lookup works the same way as in the properties above. For example, when Name
                // is "sk", this switch hits its "sk" case, but Tax_Audit, which has no "sk" case,
                // returns "Tax Audit".
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "ملخص الضريبة";
                    case "az": return "Vergi siyahısı";
                    case "bg": return "Данъчни резюме";
                    case "bn": return "ট্যাক্স সারসংক্ষেপ";
                    case "bs": return "Pregled poreza";
                    case "da": return "Momsopgørelse";
                    case "de": return "Steuer-Zusammenfassung";
                    case "dv": return "ޓެކުސް ޙުލާސާ";
                    case "el": return "Σύνοψη φόρων";
                    case "es": return "Resúmen de Impuestos";
                    case "et": return "Maksuaruanne";
                    case "fa": return "گزارش مالیات";
                    case "fi": return "Alv -erittely";
                    case "fr": return "Résumé des taxes";
                    case "fy": return "Belêstinggearfetting";
                    case "gl": return "Resumo fiscal";
                    case "hr": return "Ukupno porez";
                    case "hu": return "Áfa kimutatás";
                    case "id": return "Ringkasan Pajak, Ikhtisar Pajak";
                    case "is": return "Samt. VSK";
                    case "lt": return "Mokesčių suvestinė";
                    case "mk": return "Преглед на данок";
                    case "mn": return "Татварын хураангуй";
                    case "ms": return "Ringkasan cukai";
                    case "ne": return "कर सारांश";
                    case "nl": return "BTW Overzicht";
                    case "no": return "Sammendrag skatt og avgift";
                    case "pl": return "Podatek w sumie";
                    case "pt": return "Resumo dos Impostos";
                    case "ro": return "Rezumatul taxelor";
                    case "ru": return "Итог по налогам";
                    case "sk": return "Daňové zhrnutie";
                    case "sl": return "Povzetek davka";
                    case "sr": return "Pregled poreza";
                    case "sv": return "Skattesammanfattning";
                    case "ta": return "வரி சுருக்கம்";
                    case "th": return "รวมภาษี";
                    case "tr": return "Vergi Özeti";
                    case "uk": return "Податковий звіт";
                    case "ur": return "ٹیکس کا خلاصہ";
                    case "vi": return "Báo cáo thuế";
                    // This label includes a region suffix with an upper-case "CN", and it matches
                    // only that exact spelling. "zh", "zh-cn" or "zh-TW" all fall through to "Tax
                    // Summary".
                    case "zh-CN": return "税务摘要";
                    default: return "Tax Summary";
                }
            }
        }

        /// <summary>
        /// The singular caption covers a smaller set of codes than TaxCodes below. For "bg", "hr"
        /// or "it", TaxCodes returns translated text while this property returns "Tax Code".
        /// </summary>
        internal static string TaxCode
        {
            get
            {
                // The languages here are a subset of those handled in the plural property. Adding
                // a case in one of the two does not add it to the other.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "الرمز الضريبي";
                    case "da": return "Momskode";
                    case "de": return "Steuerkennzeichen";
                    case "dv": return "ޓެކުސް ކޯޑު";
                    case "el": return "Κατηγορία Φ.Π.Α.";
                    case "es": return "Código de Impuesto";
                    case "et": return "Maksukood";
                    case "fi": return "Alv -koodi";
                    case "fr": return "Code de taxation";
                    case "hu": return "Adó azonosító";
                    case "id": return "Kode Pajak";
                    case "is": return "VSK prósenta";
                    case "nl": return "BTW Tarief";
                    case "no": return "Skatteklasse";
                    case "pl": return "Kod podatkowy";
                    case "pt": return "Código do Imposto";
                    case "ru": return "Код налога";
                    case "sr": return "Poreska šifra";
                    case "ta": return "வரிக் குறியீடு";
                    case "tr": return "Vergi Kodu";
                    case "vi": return "Mã số thuế";
                    default: return "Tax Code";
                }
            }
        }

        /// <summary>
        /// The plural caption has its own switch, independent of TaxCode. Each of the two
        /// properties has to be edited separately.
        /// </summary>
        internal static string TaxCodes
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "رموز ضريبة مخصصة";
                    case "bg": return "Данъчни кодове";
                    case "bs": return "Šifre poreza";
                    case "da": return "Momskoder";
                    // This "de" value is the same text that TaxCode returns for "de", so in German
                    // the singular and plural captions read alike. A change to one of them does
                    // not carry over to the other.
                    case "de": return "Steuerkennzeichen";
                    case "dv": return "ޓެކުސް ކޯޑުތައް";
                    case "el": return "Κατηγορίες Φ.Π.Α.";
                    case "es": return "Códigos tributarios";
                    case "et": return "Maksumäärad";
                    case "fa": return "شاخص های مالیاتی شخصی سازی شده";
                    case "fi": return "Arvonlisäverot";
                    case "fr": return "Codes de taxation";
                    case "hr": return "Porezni broj";
                    case "hu": return "Adó azonosítók";
                    case "id": return "Kode Pajak";
                    case "is": return "VSK prósentuflokkar";
                    case "it": return "Tasse";
                    case "lt": return "Mokesčių kodai";
                    case "mk": return "Даночни Шифри";
                    case "nl": return "BTW Tarieven";
                    case "no": return "Skatteavgifter: MVA og Moms";
                    case "pl": return "Kody podatkowe";
                    case "pt": return "Códigos de Impostos";
                    case "ru": return "Виды налогов";
                    case "sl": return "Davčne kode";
                    case "sr": return "PIB";
                    case "ta": return "வரி குறியீடுகள்";
                    case "th": return "รหัสภาษี";
                    case "tr": return "Vergi Kodları";
                    case "uk": return "Податкові коди користувача";
                    case "vi": return "Mã số thuế";
                    default: return "Tax Codes";
                }
            }
        }

        /// <summary>
        /// This property has no case for "ar", "it" or "tr", so those languages get "Tax Collected"
        /// even though TaxPaid translates them.
        /// </summary>
        internal static string TaxCollected
        {
            get
            {
                // The same exact-match rule applies here. "fr-FR" would not reach the "fr" case
                // and would return the English default.
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return "Moms udgående";
                    case "de": return "gesammelte Steuern";
                    case "dv": return "ވިޔަފާރިން ނެގުނު ޓެކްސް";
                    case "el": return "Φ.Π.Α. που εισπράχθηκε";
                    case "es": return "Impuestos retenidos";
                    case "et": return "Maksude koond";
                    case "fi": return "Perityt maksut";
                    case "fr": return "TVA collectée";
                    case "hu": return "Kapott áfa";
                    case "id": return "Pajak Terkumpul";
                    case "is": return "Útskattur";
                    case "nl": return "BTW Ontvangen";
                    case "no": return "Innsamlet Skatt";
                    case "pl": return "Podatek zgromadzony (Collected)";
                    case "pt": return "Imposto Cobrado";
                    case "ru": return "Собрано налогов";
                    case "sr": return "Prikupljeni porez";
                    case "ta": return "வரி வசூலித்தது";
                    case "vi": return "Thuế thu";
                    default: return "Tax Collected";
                }
            }
        }

        /// <summary>
        /// TaxPaid has cases for "ar", "it" and "tr", which TaxCollected lacks. With Name "tr", a
        /// view showing both captions gets "Ödenen Vergi" next to the English "Tax Collected".
        /// </summary>
        internal static string TaxPaid
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "الضريبة المدفوعة";
                    case "da": return "Momsafregning";
                    case "de": return "bezahlte Steuern";
                    case "dv": return "ދެއްކުނު ޓެކްސް";
                    case "el": return "Φ.Π.Α. που πληρώθηκε";
                    case "es": return "Impuesto Pagado";
                    case "et": return "Tasutud maksud";
                    case "fi": return "Maksetut verot";
                    case "hu": return "Fizetett áfa";
                    case "id": return "Pajak Dibayarkan";
                    case "is": return "Innskattur";
                    case "it": return "Tasse Pagate";
                    case "nl": return "BTW Betaald";
                    case "no": return "Innbetalt Skatt";
                    case "pl": return "Podatek wpłacony";
                    case "pt": return "Imposto Pago";
                    case "ru": return "Налогов уплачено";
                    case "sr": return "Plaćeni porez";
                    case "ta": return "வரி கொடுத்தது";
                    case "tr": return "Ödenen Vergi";
                    case "vi": return "Thuế đã nộp";
                    default: return "Tax Paid";
                }
            }
        }

        /// <summary>
        /// This property handles codes such as "bg" and "mk" that TaxPaid and TaxCollected do not,
        /// so its language set does not line up with either of them.
        /// </summary>
        internal static string TaxPayable
        {
            get
            {
                // The default is written "Tax payable" in lower case. Because the lookup returns
                // the literal unchanged, callers get exactly that casing for any code not listed.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "خاضع للضريبة";
                    case "bg": return "Дължими данъци";
                    case "da": return "Skyldig moms";
                    case "de": return "Mehrwertsteuer";
                    case "dv": return "ޓެކުސް ޕޭޔަބަލް";
                    case "el": return "Πληρωτεος φόρος";
                    case "es": return "Impuesto a Pagar";
                    case "et": return "Maksu tasumine";
                    case "fi": return "Maksettava vero";
                    case "fr": return "TVA à décaisser";
                    case "hu": return "Fizetendő adó";
                    case "id": return "Hutang Pajak";
                    case "is": return "VSK til greiðslu";
                    case "mk": return "Даночни Обврски";
                    case "nl": return "BTW af te dragen";
                    case "no": return "Merverdiavgift";
                    case "pl": return "Zobowiązania podatkowe";
                    case "pt": return "Imposto a pagar";
                    case "ru": return "Оплачиваемые налоги";
                    case "sr": return "Isplativ PDV";
                    case "ta": return "கொடுக்க வேண்டிய வரி";
                    case "tr": return "Ödenecek Vergi";
                    case "vi": return "Thuế phải nộp";
                    default: return "Tax payable";
                }
            }
        }

        /// <summary>
        /// This property covers the widest set of codes in this group, including "cs", "ka", "kk"
        /// and "zh-CN". Most languages therefore get a translated phone label even where the tax
        /// captions fall back to English.
        /// </summary>
        internal static string Telephone
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "هاتف";
                    case "az": return "Telefon";
                    case "bg": return "Телефон";
                    // Unlike most values here, this value already ends in a space and a colon. A
                    // layout that adds its own separator after the label would show two colons for
                    // "bn".
                    case "bn": return "টেলিফোন নং :";
                    case "bs": return "Telefon";
                    case "cs": return "Telefon";
                    case "da": return "Telefon";
                    case "de": return "Telefon";
                    case "dv": return "ޓެލެފޯން ނަމްބަރ";
                    case "el": return "Τηλέφωνο";
                    case "es": return "Teléfono";
                    case "et": return "Telefon";
                    case "fa": return "تلفن";
                    case "fi": return "Puhelin";
                    case "fr": return "Téléphone";
                    case "fy": return "Tillefoan";
                    case "gl": return "Teléfono";
                    case "hr": return "Telefon";
                    case "hu": return "Telefon";
                    case "id": return "Telepon";
                    case "is": return "Sími";
                    case "it": return "Telefono";
                    case "ka": return "ტელეფონი";
                    case "kk": return "Телефон";
                    case "lt": return "Telefonas";
                    case "mk": return "Телефон";
                    case "mn": return "Утас";
                    case "ms": return "Telefon";
                    case "ne": return "टेलिफोन";
                    case "nl": return "Telefoon";
                    case "no": return "Telefon";
                    case "pl": return "Telefon";
                    case "pt": return "Telefone";
                    case "ro": return "Telefon";
                    case "ru": return "Телефон";
                    case "sk": return "Telefón";
                    case "sl": return "Telefon";
                    // The "sr" text is not the same text as the "bs" or "hr" entries, even though
                    // those three codes return the same text in some other properties. Each code
                    // is matched and edited separately.
                    case "sr": return "Br. telefona";
                    case "sv": return "Telefonnummer";
                    case "ta": return "தொலைபேசி";
                    case "th": return "โทรศัพท์";
                    case "tr": return "Telefon";
                    case "uk": return "Телефон";
                    case "ur": return "ٹیلے فون";
                    case "vi": return "Điện thoại";
                    case "zh-CN": return "电话";
                    default: return "Telephone";
                }
            }
        }

        /// <summary>
        /// This property has cases for "it", "lt" and "mk". Codes such as "bg", "cs" or "zh-CN"
        /// fall through to "Terms".
        /// </summary>
        internal static string Terms
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "الشروط";
                    case "da": return "Betingelser";
                    case "de": return "Bedingungen";
                    case "dv": return "ޓާމްސް";
                    case "el": return "Όροι";
                    case "es": return "Términos";
                    case "et": return "Tingimused";
                    case "fi": return "Ehdot";
                    case "fr": return "Conditions de paiement";
                    case "hu": return "Feltételek";
                    case "id": return "Peraturan";
                    case "is": return "Sölu- og afhendingar skilmálar";
                    case "it": return "Termini";
                    case "lt": return "Sąlygos";
                    case "mk": return "Услови";
                    case "nl": return "Voorwaarden";
                    case "no": return "Vilkår";
                    case "pl": return "Warunki";
                    // "&amp;" here becomes a single ampersand only when the text is rendered as
                    // HTML.
                    case "pt": return "Termos &amp; Condições";
                    case "ru": return "Условия использования";
                    // This value ends with a colon, while the other entries in this switch do not.
                    // Any surrounding punctuation the caller adds applies on top of it.
                    case "sl": return "Pogoji:";
                    case "sr": return "Uslovi";
                    case "ta": return "விதிமுறைகள்";
                    case "tr": return "Şartlar";
                    case "vi": return "Điều khoản thanh toán";
                    default: return "Terms";
                }
            }
        }

        /// <summary>
        /// This help text covers fewer codes than TermsPaymentAdvice. "dv" and "hu" have a case
        /// there but not here, so for those languages the caption is translated while this
        /// description stays English.
        /// </summary>
        internal static string TermsAndPaymentAdviceDescription
        {
            get
            {
                // The values are whole sentences, yet the lookup is the same exact match. A
                // missing or misspelled code silently returns the English sentence rather than
                // failing.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "أدخل الشروط والأحكام كما يجب أن تظهر في أسفل الفواتير غير المدفوعة التي تقوم بطباعتها أو إرسالها بالبريد الإلكتروني.";
                    case "da": return "Indtast vilkår og betalingsinformationer, som vil blive vist nedenfor ubetalte eller delvist ubetalte fakturaer du printer eller sender.";
                    // Like several other translations in this switch, this one keeps the "&amp;"
                    // entity, so it shares the same markup requirement as the default.
                    case "de": return "Gebe Geschäftsbedingungen &amp; Zahlungshinweise an, wie diese oben auf unbezahlten oder teilweise unbezahlten Rechnungen erscheinen soll, die du druckst oder sendest";
                    case "el": return "ΕΙσάγετε τους όρους πληρωμής όπως θα πρέπει να εμφανίζονται στην κάτω πλευρά των ανεξόφλητων ή μερικώς εξοφλημένων τιμολογίων που εκτυπώνετε ή στέλνετε.";
                    case "es": return "Ingrese los términos y condiciones de venta como debe aparecer en la parte inferior de las facturas pendientes de pago o parcialmente pagadas que imprima o envíe.";
                    case "et": return "Sisesta maksetingimused ja märkused, mida soovitakse näha maksmata või osaliselt maksmata arvete alaservas!";
                    case "fi": return "Anna myynti- ja maksuehdot niin kuin ne pitäisi näkyä laskun alaosassa.";
                    case "fr": return "Entrer vos conditions de vente et de paiement comme vous voulez les faire afficher en pied de page des factures en retard ou non payée (à imprimer ou à envoyer par email)";
                    case "id": return "Masukkan aturan dan saran pembayaran yang akan ditampilkan dibagian bawah faktur yang belum lunas yang Anda cetak atau kirimkan.";
                    case "is": return "Færði inn sölu- og greiðsluskilmála eins og þú vilt að þeir birtist neðst á reikningi.";
                    case "nl": return "Voer de voorwaarden &amp; betalingsspecificatie in zoals die onderaan verstuurde of uitgeprinte niet- of gedeeltelijk betaalde facturen moeten worden getoond.";
                    case "no": return "Skriv inn vilkår og Betalingsbetingelser slik det skal vises på bunnen av ubetalte eller delvis ubetalte fakturaer som du skriver ut eller sender.";
                    case "pl": return "Opisz warunki i sposób płatności który pojawi się na dole faktur nieopłaconych bądź opłaconych częściowo, zarówno drukowanych jak i wysyłanych.";
                    case "pt": return "Introduza termos &amp; condições de pagamento como deve aparecer no fundo das faturas não pagas ou parcialmente não pagas que vai imprimir ou enviar.";
                    case "ru": return "Введите условия оплаты так, как они должны отображаться внизу неоплаченного или частично оплаченного счета-фактуры, который вы отправляете или печатаете.";
                    case "sr": return "Unesite uslove i instrukcije za plaćanje koje treba da budu u dnu neplaćenih ili delimično plaćenih računa koje štampate ili šaljete.";
                    case "ta": return "நீங்கள் அச்சிடும் அல்லது அனுப்பும் கொடுபடா அல்லது ஒரு பகுதி கொடுபடா விவரப்பட்டியல்களின் அடிப்பக்கம் தோன்ற வேண்டிய கட்டுப்பாடுகள் மற்றும் பணம் செலுத்துதல் குறித்த அறைவுரைகளை பதியவும்.";
                    case "vi": return "Nhập điều khoản và thông báo trả tiền theo những gì cần trình bày ở cuối các hóa đơn chưa thanh toán hoặc mới thanh toán một phần mà bạn in ra hoặc gửi đi";
                    // The default English sentence also holds "&amp;". Like every other value
                    // here, it is treated as markup.
                    default: return "Enter terms &amp; payment advice as it should appear at the bottom of unpaid or partially unpaid invoices you print or send.";
                }
            }
        }

        /// <summary>
        /// This caption's language set differs from that of TermsAndPaymentAdviceDescription.
        /// Editing the codes in one switch leaves the other unchanged.
        /// </summary>
        internal static string TermsPaymentAdvice
        {
            get
            {
                // For codes such as "tr" or "it" that appear in neither of the two terms switches,
                // both the caption and the description fall back to English.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "الشروط والأحكام";
                    case "da": return "Vilkår og betalingsinformationer";
                    case "de": return "Allgemeine Geschäftsbedingungen &amp; Zahlungsanweisungen";
                    case "dv": return "ޕޭމަންޓް އެޑްވައިސް އަދި ޓާމްސް";
                    case "el": return "Όροι πληρωμής";
                    case "es": return "Términos y Condiciones de Venta";
                    case "et": return "Maksetingimused";
                    case "fi": return "Myynti- ja maksuehdot";
                    case "fr": return "Conditions de vente et de paiement";
                    case "hu": return "Feltételek és fizetési utasítások";
                    case "id": return "Aturan dan Saran Pembayaran";
                    case "is": return "Skilmálar og Greiðslur.";
                    case "nl": return "Voorwaarden &amp; Betalingsspecificatie";
                    case "no": return "Vilkår &amp; Betalingsbetingelser";
                    case "pl": return "Informacja dotycząca warunków i sposobu płatności.";
                    // The entity sits directly between the two words with no spaces. Rendered as
                    // HTML, the ampersand therefore appears with no space on either side.
                    case "pt": return "Termos&amp;Condições de Pagamento";
                    case "ru": return "Условия оплаты";
                    case "sr": return "Instrukcije za plaćanje";
                    case "ta": return "விதிமுறைகள் &amp; கொடுப்பனவு ஆலோசனை";
                    case "vi": return "Điều khoản &amp; Thông báo trả tiền";
                    // The English default also holds "&amp;", so the markup requirement applies
                    // even when no translation matches.
                    default: return "Terms &amp; Payment Advice";
                }
            }
        }

		/// <summary>
		/// This caption covers a small set of codes. "ar", "pl" and "tr" have no case here, so they
		/// read "Time spent".
		/// </summary>
		internal static string TimeSpent
        {
            get
            {
                // The lookup runs again on every read, like all the others. The cost per read is
                // one string switch and no allocation, since every arm returns a literal.
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return "Brugt tid";
                    case "de": return "benötigte Zeit";
                    case "dv": return "ފާއިތުވީ ވަޤުތު";
                    case "el": return "Χρόνος που δαπανήθηκε";
                    case "es": return "Tiempo gastado";
                    case "et": return "Ajakulu";
                    case "fi": return "Käytetty aika";
                    case "fr": return "Temps passé";
                    case "hu": return "Eltöltött idő";
                    case "id": return "Waktu yang digunakan";
                    case "is": return "Vinnustundir";
                    case "nl": return "Besteedde Tijd";
                    case "no": return "Tid brukt";
                    case "pt": return "Tempo Utilizado";
                    case "ru": return "Времени потрачено";
                    case "sr": return "Utrošeno vreme";
                    case "ta": return "செலவிட்ட நேரம்";
                    case "vi": return "Thời gian";
                    default: return "Time spent";
                }
            }
        }

        /// <summary>
        /// This property has no case for "pt", "pl" or "ar", although Topic and many neighbouring
        /// captions translate "pt". A Portuguese screen therefore shows "Title" in English.
        /// </summary>
        internal static string Title
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "da": return "Titel";
                    case "de": return "Titel";
                    case "dv": return "ޓައިޓްލް";
                    case "el": return "Τίτλος";
                    case "es": return "Título";
                    case "et": return "Pealkiri";
                    case "fi": return "Otsikko";
                    case "fr": return "Titre";
                    case "hu": return "Cím";
                    case "id": return "Judul";
                    case "is": return "Titill";
                    case "lt": return "Antraštė";
                    case "nl": return "Titel";
                    case "no": return "Tittel";
                    case "ru": return "Заголовок";
                    case "sr": return "Naslov";
                    // For "ta", this value is the same text that Topic returns for "ta". In Tamil,
                    // the Title and Topic captions cannot be told apart on screen.
                    case "ta": return "தலைப்பு";
                    case "tr": return "Başlık";
                    case "vi": return "Tiêu đề";
                    default: return "Title";
                }
            }
        }

        /// <summary>
        /// This property covers a wide set of codes, including "af", "ku" and "zh-CN".
        /// </summary>
        internal static string To
        {
            get
            {
                // Several codes here return a single letter or a very short word, for example "es"
                // and "it" both return "A". The text relies on its surrounding layout to read as a
                // label.
                switch (LanguageInfo.Current.Name)
                {
                    case "af": return "aan";
                    case "ar": return "إلى";
                    case "az": return "Kimə";
                    case "bg": return "До";
                    case "bn": return "প্রাপক";
                    case "bs": return "Za";
                    case "cs": return "Pro";
                    case "da": return "Til";
                    case "de": return "An";
                    case "dv": return "ލިބެންވީ ފަރާތް";
                    case "el": return "Προς";
                    case "es": return "A";
                    case "et": return "Kuni";
                    case "fa": return "به";
                    // The "fi" value is not a word: it holds an HTML entity "&gt;" that renders as
                    // a ">" character. It is only correct when output as markup.
                    case "fi": return "··&gt;";
                    case "fr": return "À";
                    case "fy": return "Oan";
                    case "gl": return "Para";
                    // This value ends in a colon, as does the "uk" entry below. Other codes return
                    // the bare word, so a caller cannot assume the label either has or lacks
                    // trailing punctuation.
                    case "hr": return "Prima:";
                    case "hu": return "Részére";
                    case "id": return "Kepada";
                    case "is": return "Til";
                    case "it": return "A";
                    case "kk": return "үшін";
                    case "ku": return "بۆ";
                    case "lt": return "Kam";
                    case "mk": return "За";
                    case "mn": return "Хэнд";
                    case "ms": return "Kepada";
                    case "ne": return "लाई";
                    case "nl": return "Aan";
                    case "no": return "Til";
                    case "pl": return "Do";
                    case "pt": return "Para";
                    case "ro": return "Pentru";
                    case "ru": return "К";
                    case "sl": return "Za";
                    case "sr": return "Za";
                    case "sv": return "Till";
                    case "ta": return "க்கு";
                    case "th": return "ถึง";
                    case "tr": return "Alıcı";
                    // This value carries a trailing colon, like "hr" above. A separator added
                    // after the label doubles it for these two languages only.
                    case "uk": return "До:";
                    case "ur": return "کی جانب";
                    case "vi": return "Đến";
                    case "zh-CN": return "致";
                    default: return "To";
                }
            }
        }

        /// <summary>
        /// This property covers a broad set of codes, including "cs", "kk" and "sk". Languages such
        /// as "zh-CN" and "ur" fall back to "Today".
        /// </summary>
        internal static string Today
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "اليوم";
                    case "bg": return "Днес";
                    case "bs": return "Danas";
                    case "cs": return "Dnes";
                    case "da": return "I dag";
                    case "de": return "Heute";
                    case "dv": return "މިއަދު";
                    case "el": return "Σήμερα";
                    case "es": return "Hoy";
                    case "et": return "Täna";
                    case "fa": return "امروز";
                    case "fi": return "Tänään";
                    // The apostrophe is stored as "&#39;", as in the "fr" entries of other
                    // properties, so this value also needs to be emitted as markup to display
                    // correctly.
                    case "fr": return "Aujourd&#39;hui";
                    case "hr": return "Danas";
                    case "hu": return "Ma";
                    case "id": return "Hari ini";
                    case "is": return "Í dag";
                    case "it": return "Oggi";
                    case "kk": return "Бүгін";
                    case "lt": return "Šiandien";
                    case "mk": return "Денес";
                    case "ms": return "Hari ini";
                    case "nl": return "Vandaag";
                    case "no": return "idag";
                    case "pl": return "Dzisiaj";
                    case "pt": return "Hoje";
                    case "ro": return "Azi";
                    case "ru": return "Сегодня";
                    case "sk": return "Dnes";
                    case "sl": return "Danes";
                    case "sr": return "Danas";
                    case "ta": return "இன்று";
                    case "th": return "วันนี้";
                    case "tr": return "Bugün";
                    case "uk": return "Сьогодні";
                    case "vi": return "Hôm nay";
                    default: return "Today";
                }
            }
        }

        /// <summary>
        /// This property covers a moderate set of codes that includes "kk" but not "pl" or "it".
        /// For those two languages Topic returns "Topic" while Title also returns English, so the
        /// two captions differ only by the English default.
        /// </summary>
        internal static string Topic
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar": return "موضوع";
                    case "da": return "Emne";
                    case "de": return "Thema";
                    case "dv": return "ޓޮޕިކް";
                    case "el": return "Θέμα";
                    case "es": return "Tema";
                    case "et": return "Teema";
                    case "fi": return "Aihe";
                    case "fr": return "Sujet";
                    case "hu": return "Téma";
                    case "id": return "Topik";
                    case "is": return "Atriði";
                    case "kk": return "Тақырып";
                    case "nl": return "Onderwerp";
                    case "no": return "Emne";
                    case "pt": return "Tópico";
                    case "ru": return "Тема";
                    case "sr": return "Tema";
                    // This value is the same text that Title returns for "ta", so the two captions
                    // share one string in Tamil.
                    case "ta": return "தலைப்பு";
                    case "tr": return "Konu";
                    case "vi": return "Đề tài";
                    default: return "Topic";
                }
            }
        }

        /// <summary>
        /// Several codes return exactly the English default text "Total": "af", "da", "es", "fr",
        /// "gl", "id", "pt" and "ro". Their cases do not change today's output, but they keep those
        /// languages on "Total" even if the default text is edited.
        /// </summary>
        internal static string Total
        {
            get
            {
                // This switch matches exact codes like all the others, so "zh-CN" reaches its
                // case, but "zh-Hans" or "zh" returns "Total".
                switch (LanguageInfo.Current.Name)
                {
                    case "af": return "Total";
                    case "ar": return "الإجمالي";
                    case "az": return "Cəmi";
                    case "bg": return "Общо";
                    case "bn": return "মোট";
                    case "bs": return "Ukupno";
                    case "da": return "Total";
                    case "de": return "Insgesamt";
                    case "dv": return "ޖުމްލަ";
                    case "el": return "Σύνολο";
                    case "es": return "Total";
                    case "et": return "Kokku";
                    case "fa": return "جمع کل";
                    case "fi": return "Loppusumma";
                    case "fr": return "Total";
                    case "fy": return "Totaal";
                    case "gl": return "Total";
                    case "hr": return "Ukupno";
                    case "hu": return "Összesen";
                    case "id": return "Total";
                    case "is": return "Samtals";
                    case "it": return "Totale";
                    case "ka": return "სრული";
                    case "kk": return "Ортақ";
                    case "ku": return "سەرجەم";
                    case "lt": return "Iš viso";
                    case "mk": return "Вкупно";
                    case "mn": return "Нийт дүн";
                    case "ms": return "Jumlah";
                    case "ne": return "कुल";
                    case "nl": return "Totaal";
                    case "no": return "Totalt";
                    case "pl": return "Wyniki";
                    case "pt": return "Total";
                    case "ro": return "Total";
                    case "ru": return "Всего";
                    case "sk": return "Celkom";
                    case "sl": return "Skupaj";
                    case "sr": return "Ukupno";
                    case "sv": return "Totalt";
                    case "ta": return "மொத்தம்";
                    case "th": return "ทั้งหมด";
                    case "tr": return "Toplam";
                    case "uk": return "Усього";
                    case "ur": return "کُل";
                    case "vi": return "Tổng";
                    case "zh-CN": return "总";
                    // Any code not listed above, such as "cs", reaches this arm. Although "cs" has
                    // a case in Telephone and To, here it returns the English word.
                    default: return "Total";
                }
            }
        }
    }
}
