/*
 * Supplies localized interface text for financial and invoicing features as read-only properties
 * of the shared Strings partial class. The texts cover help about a financial-period start date,
 * fixed-asset labels, footer text, access and user labels, and a date-range format. Every getter
 * reads LanguageInfo.Current.Name on each access and matches it in a switch against a fixed list
 * of language codes, returning the literal for a match and English otherwise. Nothing is cached or
 * stored, so the same property can return different text from one call to the next if the current
 * language changes. Each property translates its own set of codes, so text shown together can be
 * partly translated and partly English. For_the_period_from_XXX_to_XXX returns a two-placeholder
 * composite format string instead of finished text.
 */
namespace ManagerServer.Globalization {
   
    internal static partial class Strings
    {

        /// <summary>
        /// Returns a paragraph of help text, not a short label. It explains that Summary totals
        /// cover all periods unless a start date is set to the beginning of the current period.
        /// Only ar, da, de, el, es, fi, fr, id, is, nl, no, pt, ta and vi have cases here. Codes
        /// that other properties in this file translate, such as dv, et, hu or sr, get the English
        /// paragraph.
        /// </summary>
        internal static string FinancialPerformanceStartDateDescription {
            get {
                // A C# switch on a string uses exact, case-sensitive ordinal equality, so only the
                // bare codes written in the cases match. A value such as "de-DE" or "DE" matches
                // no case and goes to default. A null Name also goes to default and does not
                // throw, because no case is null. The same rules apply to every switch in this
                // file.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "إذا كانت عمليات النشاط مسجلة في أكثر من فترة زمنية، فإن قسم الملخص يظهر إجمالي الدخل والمصاريف تلقائياً لجميع الفترات المالية. عادة ينبغي تحديد هذا التاريخ كبداية للفترة الزمنية الحالية حتى تتمكن من الدخل والمصاريف في قسم الملخص للسنة نفسها أو لفترات ربع السنوية من السنة.";
                    case "da":
                        return "Når en virksomhed har transaktioner, der er registreret på tværs af mere end én regnskabsperiode, viser fanen Resume, som standard, samlede indtægter og udgifter for alle finansielle perioder. Normalt ønsker du at indstille denne dato til begyndelsen af \u200B\u200Bden aktuelle regnskabsperiode, så du kun ser indtægter og udgifter på fanen Resume som år-til-dato (ÅTD) eller kvartal-til-dato (KTD).";
                    case "de":
                        return "Wenn ein Unternehmen Transaktionen über mehr als eine Rechnungsperiode aufgezeichnet hat, zeigt der Übersichts-Reiter standardmäßig das komplette Einkommen und die Ausgaben für alle Rechnungsperioden. Gewöhnlich willst du dieses Datum auf den Anfang der aktuellen Rechnungsperiode setzen, damit du das Einkommen und die Ausgaben auf dem Übersichts-Reiter nur seit Jahresbeginn oder Quartalsbeginn siehst.";
                    case "el":
                        return "Όταν μια επιχείρηση έχει κινήσεις σε περισσότερες από μία οικονομική περίοδο, η καρτέλα Ανασκόπηση εμφανίζει από προεπιλογή έσοδα και έξοδα συνολικά για όλες τις περιόδους. Ορίστε την ημερομηνία αυτή στην αρχή της τρέχουσας οικονομικής περιόδου, \u200B\u200Bέτσι ώστε να βλέπετε τα έσοδα και έξοδα στην καρτέλα Ανασκόπηση, ως τρέχον έτος-έως-σήμερα (YTD) ή ως τρέχον τρίμηνο-έως-σήμερα (QTD) μόνο.";
                    case "es":
                        return "Cuando una empresa tiene operaciones registradas en más de un ejercicio económico, en la pestaña Resumen se muestra por defecto el ingreso total y los gastos para todos los ejercicios económicos. Por lo general, se prefiere establecer esta fecha para el inicio del ejercicio económico en curso, para visualizar los ingresos y gastos en la pestaña Resumen como del año a la fecha (YTD) o del trimestre a la fecha (QTD) solamente.";
                    case "fi":
                        return "Kun yrityksellä on tapahtumia useammalla kaudella, yhteenvedossa näkyy tulot ja menot kaikilla tilikausilla. Tavallisesti halutaan merkitä nykyisen kauden aloituspäivämäärä jotta nähtäisiin tulot ja menot vuoden ja neljännesvuoden tasalla.";
                    case "fr":
                        // The apostrophes here are written as the HTML character reference &#39;.
                        // The getter returns these six characters as they stand and does no
                        // decoding, so a plain-text display shows the reference text itself.
                        return "Quand une entreprise a des transactions enregistrées à travers plus d&#39;une période financière, l&#39;onget Résumé affiche par défaut le revenu total et les dépences pour toutes les périodes financières. Habituellement, vous voudriez définir cette date comme le début de la période financière en cours afin que vous puissiez voir les revenus et les dépenses dans l&#39;onglet Résumé comme ...";
                    case "id":
                        return "Ketika sebuah transaksi dicatat di lebih dari satu periode keuangan, tab ringkasan menunjukkan total default pendapatan dan pengeluaran untuk semua periode keuangan. Jika Anda ingin menetapkan tanggal ini sebagai awal periode keuangan saat ini maka Anda melihat pendapatan dan pengeluaran pada tab ringkasan hanya sebagai year-to-date (YTD) atau quarter-to-date (QTD).";
                    case "is":
                        return "Þegar fyrirtæki hefur farið í gegnum fjárhagsárið. Þá mun samtölu gluggi sýna útgjöld og tekjur ársins. Hins vegar getur þú stillt dagsetningu á upphafsfærslur ársins eða tímabilsins til að fá út veltu þess tímabils sem við á hverju sinni. - Td. Árið eða hluta tímabils, t.d. VSK tímabil.";
                    case "nl":
                        // An embedded carriage return and line feed (\r\n) split this text into
                        // two lines wherever line breaks in the returned string are honoured. No
                        // other entry of this property has one.
                        return "Wanneer een bedrijf transacties heeft vastgelegd over meerdere financiële periodes, dan toont de Samenvatting standaard inkomens- en kosten totalen voor alle financiële periodes. \r\nNormaliter zal je deze datum naar het begin van de huidige financiële periode willen zetten zodat de samenvatting alleen het inkomen en de onkosten toont voor het huidige boekjaar of het huidige kwartaal.";
                    case "no":
                        return "Når en bedrift har registrert transaksjoner på tvers av mer enn én regnskapsperiode, viser fanen som standard totale inntekter og kostnader for alle økonomiske perioder. Vanligvis ønsker du å sette denne datoen til begynnelsen av inneværende regnskapsperiode slik at du ser inntekter og utgifter på fanen som år-til-dato (YTD) eller kvart-til-dato (QTD) bare.";
                    case "pt":
                        // The quotation marks are HTML references (&quot;), returned without
                        // decoding, like the French entry above.
                        return "Quando uma empresa tem operações registadas em mais do que um período financeiro, na aba Resumo mostra por padrão total receitas e despesas para todos os períodos financeiros. Geralmente você quer marcar esta data para o início do período financeiro atual então apenas vê as receitas e despesas na guia do Resumo como &quot;ano até á data&quot; (YTD) ou &quot;trimestre até à data&quot; (QTD).";
                    case "ta":
                        return "ஒரு வர்த்தகத்தில், ஒரு நிதி ஆண்டிற்கு மேற்பட்ட வர்த்தக பரிமாற்றங்கள் பதியப்படும் பொழுது, சுருக்கக் கீற்றில் எல்லா நிதி ஆண்டுகளுக்குமான மொத்த வரவு செலவுகள் காட்டப்படும். தற்போதைய நிதி ஆண்டிற்கான தொடக்கத் தேதியை அமைத்தால், சுருக்கக் கீற்றில், அந்த வருடத்தில் தேதி வாரியாக (YTD) அல்லது அந்த காலாண்டில் தேதி வாரியாக (QTD) வரவு செலவுகளை பார்க்கலாம்.";
                    case "vi":
                        return "Khi doanh nghiệp có giao dịch ghi nhận qua kỳ tài chính nhiều hơn, tab Tổng hợp cho thấy tổng doanh thu mặc định và chi phí cho tất cả thời kỳ tài chính. Thường bạn muốn xác lập ngày này đến khi bắt đầu của kỳ tài chính hiện tại nên bạn xem thu nhập và chi phí trên tab Tổng hợp như ngày đầu của năm đến ngày hiện tại (YTD) hoặc ngày đầu của quý đến ngày hiện tại (QTD).";
                    // Every code without a case, and a null Name, reaches this branch. For
                    // example, "ru" returns this English paragraph even though FirstUser and
                    // FixedAssets have Russian text. Because there is a default and every return
                    // is a non-null literal, the getter never returns null.
                    default:
                        return "When a business has transactions recorded across more than one financial period, the Summary tab shows by default total income and expenses for all financial periods. Usually you want to set this date to the beginning of the current financial period so you see income and expenses on the Summary tab as year-to-date (YTD) or quarter-to-date (QTD) only.";
                }
            }
        }
        /// <summary>
        /// Heading text for financial statements. Its case list adds dv, et, hr, hu and sr compared
        /// with the description above, so for those codes the heading is translated while the
        /// start-date help stays English.
        /// </summary>
        internal static string FinancialStatements{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "القوائم المالية";
                    case "da":
                        return "Årsregnskab";
                    case "de":
                        return "Finanzielle Auszüge";
                    case "dv":
                        return "ފައިނޭންޝިއަލް ސްޓޭޓްމަންޓްތައް";
                    case "el":
                        return "Οικονομικές Καταστάσεις";
                    case "es":
                        return "Estados Financieros";
                    case "et":
                        return "Finantsaruanded";
                    case "fi":
                        return "Tilinpäätös";
                    case "fr":
                        return "Etats Financiers";
                    case "hr":
                        return "financijski izvještaji";
                    case "hu":
                        return "Üzleti kimutatások";
                    case "id":
                        return "Laporan Keuangan";
                    case "is":
                        return "Ársreikningur";
                    case "nl":
                        return "Financieel overzicht";
                    case "no":
                        return "Årsregnskap";
                    case "pt":
                        return "Declarações financeiras";
                    case "sr":
                        return "Finansijske izjave";
                    case "ta":
                        return "நிதிநிலை அறிக்கைகள்";
                    case "vi":
                        return "Báo cáo tài chính";
                    default:
                        return "Financial Statements";
                }
            }
        }
        /// <summary>
        /// Label for the first user. It has one of the broader case lists here: besides the common
        /// codes it covers lt, mk, pl, ru, sl and tr. For example, "pl" gives "Pierwszy użytkownik"
        /// here, while FullAccess gives English for the same code.
        /// </summary>
        internal static string FirstUser{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "المستخدم الأول";
                    case "da":
                        return "Første bruger";
                    case "de":
                        return "Erster Benutzer";
                    case "dv":
                        return "ފުރަތަމަ ޔޫސަރ";
                    case "el":
                        return "Πρώτος Χρήστης";
                    case "es":
                        return "Primer Usuario";
                    case "et":
                        return "Esmane kasutaja";
                    case "fi":
                        return "Ensimmäinen käyttäjä";
                    case "fr":
                        return "Premier utilisateur";
                    case "hr":
                        return "prvi korisnik";
                    case "hu":
                        return "Első felhasználó";
                    case "id":
                        return "Pengguna Pertama";
                    case "is":
                        return "Aðal notandi";
                    case "lt":
                        return "Pirmas Naudotojas";
                    case "mk":
                        return "Прв Корисник";
                    case "nl":
                        return "Eerste Gebruiker";
                    case "no":
                        return "Første Bruker";
                    case "pl":
                        return "Pierwszy użytkownik";
                    case "pt":
                        return "Primeiro Usuário";
                    case "ru":
                        return "Первый пользователь";
                    case "sl":
                        return "Prvi Uporabnik";
                    case "sr":
                        return "Prvi korisnik";
                    case "ta":
                        return "முதல் பயனர்";
                    case "tr":
                        return "İlk Kullanıcı";
                    case "vi":
                        return "Người dùng đầu tiên";
                    default:
                        return "First User";
                }
            }
        }
        /// <summary>
        /// Singular label for one fixed asset. For da, de, fi, id, nl, ru, sr and vi it returns
        /// exactly the same literal as FixedAssets, so in those languages the singular and plural
        /// labels cannot be told apart by their displayed text. There are no "no" or "pl" cases
        /// here, although FixedAssets has them. Norwegian therefore gets "Fixed Asset" here but
        /// "Anleggsmidler" from the plural property.
        /// </summary>
        internal static string FixedAsset{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "الموجود الثابت";
                    case "da":
                        return "Anlægsaktiver";
                    case "de":
                        return "Anlagevermögen";
                    case "dv":
                        return "ފިކްސްޑް އެސެޓް";
                    case "el":
                        return "Πάγιο Ενεργητικό";
                    case "es":
                        return "Activo Fijo";
                    case "et":
                        return "Põhivara";
                    case "fi":
                        return "Käyttöomaisuus";
                    case "fr":
                        return "Immobilisation corporelle";
                    case "hu":
                        return "Tárgyi eszközök";
                    case "id":
                        return "Aktiva Tetap";
                    case "is":
                        return "Fastar eignir";
                    case "nl":
                        return "Vaste Activa";
                    case "pt":
                        return "Ativo Fixo";
                    case "ru":
                        return "Имущество";
                    case "sr":
                        return "Osnovna sredstva";
                    case "ta":
                        return "நிரந்தர சொத்து";
                    case "tr":
                        return "Duran Varlık";
                    case "vi":
                        return "Tài sản cố định";
                    default:
                        return "Fixed Asset";
                }
            }
        }
        /// <summary>
        /// Label for fixed-asset depreciation. It lacks the hu, sr and tr cases that FixedAsset
        /// has. A Hungarian user therefore sees "Tárgyi eszközök" for the asset label but the
        /// English "Fixed Asset Depreciation" here.
        /// </summary>
        internal static string FixedAssetDepreciation{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "بيان الموجودات الثابتة";
                    case "da":
                        return "Afskrivning på anlægsaktiver";
                    case "de":
                        return "Anlagevermögen-Abschreibungen";
                    case "dv":
                        return "ފިކްސްޑް އެސެޓް ޑިޕްރިސިއޭޝަން";
                    case "el":
                        return "Αποσβέσεις Παγίων";
                    case "es":
                        return "Depreciación de Activo Fijo";
                    case "et":
                        return "Põhivara kulum";
                    case "fi":
                        return "Kiinteän omaisuuden poistot";
                    case "fr":
                        return "Amortissement des immobilisations corporelles";
                    case "id":
                        return "Penyusutan Aktiva Tetap";
                    case "is":
                        return "Fastar eignir - Afskriftir";
                    case "nl":
                        return "Afschrijving Vaste Activa";
                    case "pt":
                        return "Amortizações ativo fixo";
                    case "ru":
                        return "Аммортизация имущества";
                    case "ta":
                        return "நிரந்தர சொத்து தேய்மானம்";
                    case "vi":
                        return "Khấu hao tài sản cố định";
                    default:
                        return "Fixed Asset Depreciation";
                }
            }
        }
        /// <summary>
        /// Label for disposing of a fixed asset. There is no "ar" case, so Arabic falls through to
        /// default and gets "Fixed Asset Disposal" in English, even though the neighbouring
        /// depreciation and summary labels have Arabic text.
        /// </summary>
        internal static string FixedAssetDisposal{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                        return "Nedskrivning af anlægsaktiver";
                    case "de":
                        return "Anlagevermögen-Abgänge";
                    case "dv":
                        return "ފިކްސްޑް އެސެޓް ޑިސްޕޯސަލް";
                    case "el":
                        return "Διάθεση Παγίου";
                    case "es":
                        return "Disposición de Activos Fijos";
                    case "et":
                        return "Põhivara võõrandamine";
                    case "fi":
                        return "Käyttöomaisuuden poisto";
                    case "fr":
                        return "Immobilisation corporelle mise au rebut";
                    case "id":
                        return "Penjualan Aktiva Tetap";
                    case "is":
                        return "Fastar eignir - Afskriftir";
                    case "nl":
                        return "Verkoop Vaste Activa";
                    case "pt":
                        return "Eliminação de Ativo Fixo";
                    case "ru":
                        return "Списание имущества";
                    case "ta":
                        return "நிரந்தர சொத்து அப்புறப்படுத்தல்";
                    case "vi":
                        return "Xử lý tài sản cố định";
                    // Reached by "ar" as well as by all codes absent from the list, including hu,
                    // sr and tr.
                    default:
                        return "Fixed Asset Disposal";
                }
            }
        }
        /// <summary>
        /// Plural label for fixed assets, with one of the larger case lists in this group. It is
        /// the only fixed-asset property here with a "pl" case, and one of two with "no". Spanish
        /// uses a different term here than in the singular FixedAsset.
        /// </summary>
        internal static string FixedAssets{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "الموجودات الثابتة";
                    case "da":
                        return "Anlægsaktiver";
                    case "de":
                        return "Anlagevermögen";
                    case "dv":
                        return "ފިކްސްޑް އެސެޓް";
                    case "el":
                        return "Πάγια Ενεργητικά";
                    case "es":
                        return "Propiedad Planta y Equipo";
                    case "et":
                        return "Põhivarad";
                    case "fi":
                        return "Käyttöomaisuus";
                    case "fr":
                        return "Immobilisations corporelles";
                    case "hu":
                        return "Tárgyi eszközök";
                    case "id":
                        return "Aktiva Tetap";
                    case "is":
                        return "Fastafjármunir";
                    case "nl":
                        return "Vaste Activa";
                    case "no":
                        return "Anleggsmidler";
                    case "pl":
                        return "Środki trwałe";
                    case "pt":
                        return "Activos fixos";
                    case "ru":
                        return "Имущество";
                    case "sr":
                        return "Osnovna sredstva";
                    case "ta":
                        return "நிரந்தர சொத்துக்கள்";
                    case "tr":
                        return "Duran Varlıklar";
                    case "vi":
                        return "Tài sản cố định";
                    default:
                        return "Fixed Assets";
                }
            }
        }
        /// <summary>
        /// Label for the accumulated-depreciation account of fixed assets. It has no "ar" or "hu"
        /// case, so both get the English text. Unlike FixedAsset and FixedAssetDepreciation, it
        /// does translate "no" and "tr".
        /// </summary>
        internal static string FixedAssetsAccumulatedDepreciation{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                        return "Anlægsaktiver, akkumulerede afskrivninger";
                    case "de":
                        return "Anlagevermögen, kumulierten Abschreibungen";
                    case "dv":
                        return "ފިކްސްޑް އެސެޓް އެކުމުލޭޓަޑް ޑިޕްރިސިއޭޝަން";
                    case "el":
                        return "Συσσωρευμένες σποσβέσεις παγίων";
                    case "es":
                        return "Activos fijos, depreciación acumulada";
                    case "et":
                        return "Põhivarad, akumuleeritud kulum";
                    case "fi":
                        return "Käyttöomaisuus, poistokertymä";
                    case "fr":
                        return "Immobilisations corporelles, amortissement cumulé";
                    case "id":
                        return "Aktiva Tetap, Akumulasi Penyusutan";
                    case "is":
                        return "Varanlegir rekstrarfjármunir, uppsafnaðar afskriftir";
                    case "nl":
                        return "Vaste activa, gecumuleerde afschrijving";
                    case "no":
                        return "Anleggsmidler, akkumulert avskrivning";
                    case "pt":
                        return "Ativos fixos, depreciação acumulada";
                    case "ru":
                        return "Имущество, аккумулированная аммортизация";
                    case "ta":
                        return "நிரந்தர சொத்துக்கள், கூட்டப்பட்ட தேய்மானம்";
                    case "tr":
                        return "Duran varlıklar, birikmiş amortisman";
                    case "vi":
                        return "Tài sản cố định, khấu hao lũy kế";
                    default:
                        return "Fixed assets, accumulated depreciation";
                }
            }
        }
        /// <summary>
        /// Summary heading for fixed assets. The list has no "fr" case, so French gets "Fixed Asset
        /// Summary" in English even though FixedAsset, FixedAssets and the depreciation labels all
        /// return French.
        /// </summary>
        internal static string FixedAssetSummary{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "ملخص الموجودات الثابتة";
                    case "da":
                        return "Anlægsaktiver sammendrag";
                    case "de":
                        return "Anlagevermögen-Übersicht";
                    case "dv":
                        return "ފިކްސްޑް އެސެޓް ސަމަރީ";
                    case "el":
                        return "Σύνοψη Πάγιου Ενεργητικού";
                    case "es":
                        return "Vistas";
                    case "et":
                        return "Põhivarade kokkuvõte";
                    case "fi":
                        return "Yhteenveto käyttöomaisuudesta";
                    case "hu":
                        return "Tárgyi eszközök kimutatása";
                    case "id":
                        return "Ringkasan Aset Tetap";
                    case "is":
                        return "Föst efnislýsing";
                    case "nl":
                        return "Overzicht Vaste Activa";
                    case "no":
                        return "Anleggsmidler";
                    case "pt":
                        return "Resumo de Ativos Fixos";
                    case "ru":
                        return "Сводка по имуществу";
                    case "sr":
                        return "Pregled osnovnih sredstava";
                    case "ta":
                        return "நிரந்தர சொத்துக்களின் சுருக்கம்";
                    case "tr":
                        return "Duran Varlık Özeti";
                    case "vi":
                        return "Tổng hợp tài sản cố định";
                    // For example, "fr" and "ar" lead to different results here: "ar" has its own
                    // case above and returns Arabic, while "fr" has none and lands on this English
                    // text.
                    default:
                        return "Fixed Asset Summary";
                }
            }
        }
        /// <summary>
        /// Short label for the footer setting. It is paired with FooterDescription, but the two
        /// case lists differ, so the label and its help text can appear in different languages.
        /// </summary>
        internal static string Footer{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "ذيل الصفحة";
                    case "da":
                        return "Dokument footer";
                    case "de":
                        return "Fußzeile";
                    case "dv":
                        return "ފުޓަރ";
                    case "el":
                        return "Υποσέλιδο";
                    case "es":
                        return "Pie";
                    case "et":
                        return "Jalus";
                    case "fi":
                        return "Alatunniste";
                    case "fr":
                        return "Pied de page";
                    case "hu":
                        return "Lábléc";
                    case "id":
                        return "Catatan kaki";
                    case "is":
                        return "Fótur reiknings";
                    case "nl":
                        return "Voettekst";
                    case "no":
                        return "Bunntekst";
                    case "pl":
                        return "Stopka";
                    case "pt":
                        return "Rodapé";
                    case "ru":
                        return "Футер";
                    case "ta":
                        return "அடிக்குறிப்பு";
                    case "vi":
                        return "Tiêu đề cuối trang";
                    default:
                        return "Footer";
                }
            }
        }
        /// <summary>
        /// Help sentence for the footer setting. It lacks the dv, hu and ru cases that Footer has,
        /// so for those codes the label is translated while this sentence falls back to English.
        /// </summary>
        internal static string FooterDescription{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "ذيل الصفحة سيظهر في أسفل الفواتير التي تقوم بطباعتها أو إرسالها بالبريد الإلكتروني.";
                    case "da":
                        return "Footer vil blive vist i bunden af alle fakturaer du printer eller sender.";
                    case "de":
                        return "Fußzeile wird unten auf allen gedruckten und gesendeten Rechnungen erscheinen.";
                    case "el":
                        return "Το υποσέλιδο θα εμφανίζεται στην κάτω πλευρά όλων των τιμολογίων που εκτυπώνετε ή στέλνετε.";
                    case "es":
                        return "El pie de página aparecerá en la parte inferior de todas las facturas que imprima o envíe.";
                    case "et":
                        return "Kõikidel trükitavatel või saadetavatel arvetel tuleb jalus nähtavale!";
                    case "fi":
                        // The Finnish entry is a short noun phrase rather than a full sentence
                        // like the others.
                        return "Laskun alatunniste.";
                    case "fr":
                        return "Le pied de page apparaîtra en bas de toutes les factures que vous imprimerez ou enverrez.";
                    case "id":
                        return "Catatan kai akan muncul di bagian bawah semua tagihan yang Anda cetak atau kirim.";
                    case "is":
                        return "Skilaboð á síðufæti birtast neðst á öllum reikningum.";
                    case "nl":
                        return "Voettekst zal onderaan alle uitgeprinte over verstuurde facturen worden getoond.";
                    case "no":
                        return "Bunntekst vises nederst på alle fakturaer som du skriver ut eller sender.";
                    case "pl":
                        return "Stopka pojawi się na wszystkich fakturach które drukujesz lub wysyłasz.";
                    case "pt":
                        return "O rodapé aparecerá no fundo de todas as faturas que você imprime ou envia.";
                    case "ta":
                        return "நீங்கள் அச்சிடும் அல்லது அனுப்பும் அனைத்து விவரப்பட்டியல்களின் அடிப்பக்கம், அடிக்குறிப்பு தோன்றும்.";
                    case "vi":
                        return "Tiêu đề cuối trang sẽ xuất hiện ở cuối các hóa đơn mà bạn in ra hoặc gửi đi";
                    default:
                        return "Footer will appear at the bottom of all invoices you print or send.";
                }
            }
        }
        /// <summary>
        /// Returns a composite format string, not display text. Every case, and the default,
        /// contains exactly the placeholders {0} and {1}, with {0} first in the text. A caller
        /// fills them in, for example with string.Format. With Name "de" and the arguments "A" and
        /// "B", the result is "Für den Zeitraum von A bis B". Passed to string.Format with fewer
        /// than two arguments, that call throws FormatException. There are no literal braces in any
        /// entry, so none needed escaping as {{ or }}.
        /// </summary>
        internal static string For_the_period_from_XXX_to_XXX{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "للفترة من {0}\u200E إلى \u200E{1}\u200E";
                    case "az":
                        return "{0} - {1} tarixləri arasında";
                    case "bg":
                        return "За периода от  {0} до {1}";
                    case "bn":
                        return "{0} থেকে {1} তারিখ পর্যন্ত";
                    case "bs":
                        return "Za razdoblje od {0} do {1}";
                    case "da":
                        return "For perioden fra {0} til {1}";
                    case "de":
                        return "Für den Zeitraum von {0} bis {1}";
                    case "dv":
                        // Unlike the Arabic entry, the Dhivehi format and the Persian one below
                        // carry no directional marks around their placeholders, so the renderer's
                        // default bidirectional handling decides how inserted values display.
                        return "{0} ން {1} އާއި ދޭތެރޭ";
                    case "el":
                        return "Για την περίοδο από {0} έως {1}";
                    case "es":
                        return "Para el período del {0} hasta {1}";
                    case "et":
                        return "Alates  {0} kuni {1}";
                    case "fa":
                        return "برای دوره ی {0} تا {1}";
                    case "fi":
                        // The Finnish suffixes attach directly to the placeholders, so the
                        // inserted value becomes the stem of a word. With arguments "A" and "B",
                        // the result is "Ajanjaksolle Asta Bn".
                        return "Ajanjaksolle {0}sta {1}n";
                    case "fr":
                        return "Pour la période du {0} au {1}";
                    case "fy":
                        return "Yn de perioade fan {0} oant {1}";
                    case "gl":
                        return "Para o periodo dende {0} a {1}";
                    case "hr":
                        return "Za razdoboje od {0} do {1}";
                    case "hu":
                        // The Hungarian suffixes are joined to the values by hyphens. With "A" and
                        // "B", the result is "A-tól B-ig terjedő időszakra".
                        return "{0}-tól {1}-ig terjedő időszakra";
                    case "id":
                        return "Untuk Periode Dari Tanggal {0} sampai dengan Tanggal {1}";
                    case "is":
                        return "Fyrir tímabil frá  {0} til {1}";
                    case "it":
                        return "Per il periodo dal {0} al {1}";
                    case "lt":
                        return "Laikotrapiui nuo {0} iki {1}";
                    case "mk":
                        return "Период од {0} до {1}";
                    case "mn":
                        return "{0} -с {1} -ний хугацаанд";
                    case "ms":
                        return "Bagi tempoh dari {0} kepada {1}";
                    case "nl":
                        return "Voor de periode van {0} tot {1}";
                    case "no":
                        return "For perioden {0} til {1}";
                    case "pl":
                        return "Na okres od {0} do {1}";
                    case "pt":
                        return "Para o período de {0} até {1}";
                    case "ro":
                        return "Pentru perioada de la {0} la {1}";
                    case "ru":
                        return "В периоде с {0} по {1}";
                    case "sk":
                        return "Za obdobie od {0} do {1}";
                    case "sl":
                        return "Za obdobje od {0} do {1}";
                    case "sr":
                        return "Za period od {0} do {1}";
                    case "sv":
                        return "För perioden {0} till {1}";
                    case "ta":
                        return "கால அளவு {0} லிருந்து {1} வரை";
                    case "th":
                        return "ในระยะเวลาจาก {0} ถึง {1}";
                    case "tr":
                        return "{0} - {1} dönemi için";
                    case "uk":
                        return "За період з {0} по {1}";
                    case "vi":
                        return "Trong thời kỳ từ {0} đến {1}";
                    // This entry includes a region subtag. Because the switch compares ordinally,
                    // it matches only the exact text "zh-CN"; "zh", "zh-cn" or "zh-TW" fall to the
                    // English default. The From property below matches this code the same way.
                    case "zh-CN":
                        return "从{0}到{1}期间";
                    // The English format is used for any unlisted code. Its argument order matches
                    // every translated entry, so callers can pass the start value first and the
                    // end value second whatever the language.
                    default:
                        return "For the period from {0} to {1}";
                }
            }
        }
        /// <summary>
        /// Label for a form. There is no "ar" case, so Arabic gets "Form" in English. The "id" and
        /// "lt" entries use words for a screen or window rather than a document form.
        /// </summary>
        internal static string Form{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                        return "Fra";
                    case "de":
                        return "Formular";
                    case "dv":
                        return "ފޯމް";
                    case "el":
                        return "Φόρμα";
                    case "es":
                        return "Formulario";
                    case "et":
                        return "Vorm";
                    case "fi":
                        return "Lomake";
                    case "fr":
                        return "Formulaire";
                    case "hu":
                        return "Űrlap";
                    case "id":
                        return "Layar";
                    case "is":
                        return "Eyðublað";
                    case "lt":
                        return "Langas";
                    case "nl":
                        return "Van";
                    case "no":
                        return "Skjema";
                    case "pt":
                        return "Formulário";
                    case "sr":
                        return "Formular";
                    case "ta":
                        return "படிவம்";
                    case "vi":
                        return "Mẫu";
                    default:
                        return "Form";
                }
            }
        }
        /// <summary>
        /// Label for a forum link. Its case list includes bg, bs, fa, it, ms, ro, sk, th and uk,
        /// which most other properties in this file do not translate. Several of those cases return
        /// the same spelling as the English default.
        /// </summary>
        internal static string Forum{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "المنتدى";
                    case "bg":
                        return "Форум";
                    case "bs":
                        return "Forum";
                    case "da":
                        return "Forum";
                    case "de":
                        return "Forum";
                    case "dv":
                        return "ފޯރަމް";
                    case "el":
                        return "Φόρουμ";
                    case "es":
                        return "Foro";
                    case "et":
                        return "Foorum";
                    case "fa":
                        return "محل بحث";
                    case "fi":
                        return "Foorumi";
                    case "fr":
                        return "Forum";
                    case "hr":
                        return "forum";
                    case "hu":
                        return "Közösség";
                    case "id":
                        return "Forum";
                    case "is":
                        return "Spjallborð";
                    case "it":
                        return "Forum";
                    case "lt":
                        return "Forumas";
                    case "mk":
                        return "Форум";
                    case "ms":
                        return "Forum";
                    case "nl":
                        return "Forum";
                    case "no":
                        return "Forum";
                    case "pl":
                        return "Forum";
                    case "pt":
                        return "Fórum";
                    case "ro":
                        return "Forum";
                    case "ru":
                        return "Форум";
                    case "sk":
                        return "Fórum";
                    case "sl":
                        return "Forum";
                    case "sr":
                        return "Forum";
                    case "ta":
                        return "பொது மன்றம்";
                    case "th":
                        return "แสดงความคิดเห็น";
                    case "uk":
                        return "Форум";
                    case "vi":
                        return "Diễn đàn";
                    default:
                        return "Forum";
                }
            }
        }
        /// <summary>
        /// The word shown before a sender or start value. It has the widest case list in this file
        /// and is the only property here with af, cs, he, hi, ka, kk, ku, ne and ur. Several
        /// entries use a sender word, such as sv "Avsändare" and tr "Gönderen", rather than a plain
        /// "from", so the text suits sender contexts in those languages.
        /// </summary>
        internal static string From{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "af":
                        return "Van";
                    case "ar":
                        return "من";
                    case "az":
                        return "Kimdən";
                    case "bg":
                        return "От";
                    case "bn":
                        return "প্রেরক";
                    case "bs":
                        return "Od";
                    case "cs":
                        return "Od";
                    case "da":
                        return "Fra";
                    case "de":
                        return "Von";
                    case "dv":
                        return "ފޮނުވި ފަރާތް";
                    case "el":
                        return "Από";
                    case "es":
                        return "de";
                    case "et":
                        return "Alates";
                    case "fa":
                        return "از";
                    case "fi":
                        return "Alkaen";
                    case "fr":
                        return "De";
                    case "fy":
                        return "Fan";
                    case "gl":
                        return "Dende";
                    case "he":
                        return "מ";
                    case "hi":
                        return "व्यक्ति / संस्था द्वारा";
                    case "hr":
                        return "Šalje";
                    case "hu":
                        return "Küldő";
                    case "id":
                        return "Dari";
                    case "is":
                        return "Frá";
                    case "it":
                        return "Da";
                    case "ka":
                        return "ვისგან";
                    case "kk":
                        return "Дан";
                    case "ku":
                        return "لە لایەن";
                    case "lt":
                        return "Nuo";
                    case "mk":
                        return "Од";
                    case "mn":
                        return "Хаанаас";
                    case "ms":
                        return "Dari";
                    case "ne":
                        return "पठाउने";
                    case "nl":
                        return "Van";
                    case "no":
                        return "Fra";
                    case "pl":
                        return "Od";
                    case "pt":
                        return "De";
                    case "ro":
                        return "De la";
                    case "ru":
                        return "От";
                    case "sk":
                        return "Od";
                    case "sl":
                        return "Od";
                    case "sr":
                        return "Od";
                    case "sv":
                        return "Avsändare";
                    case "ta":
                        return "இருந்து";
                    case "th":
                        return "จาก";
                    case "tr":
                        return "Gönderen";
                    case "uk":
                        return "Від:";
                    case "ur":
                        return "منجانب";
                    case "vi":
                        return "Từ";
                    // The only other region-qualified code in this file. It matches exactly
                    // "zh-CN" and nothing else.
                    case "zh-CN":
                        return "来自";
                    default:
                        return "From";
                }
            }
        }
        /// <summary>
        /// Label for full access rights. Codes such as pl, ru or tr are translated in FirstUser but
        /// have no case here, so those users see "Full access" in English next to a translated
        /// first-user label.
        /// </summary>
        internal static string FullAccess{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "كامل الصلاحيات";
                    case "da":
                        return "Fuld adgang";
                    case "de":
                        return "Voller Zugriff";
                    case "dv":
                        return "ފުލް އެކްސެސް";
                    case "el":
                        return "Πλήρης πρόσβαση";
                    case "es":
                        return "Full acceso";
                    case "et":
                        return "Kõik õigused";
                    case "fi":
                        return "Täysi oikeus";
                    case "fr":
                        return "Accès illimité";
                    case "hu":
                        return "Teljes hozzáférés";
                    case "id":
                        return "Akses Penuh";
                    case "is":
                        return "Fullur aðgangur";
                    case "lt":
                        return "Pilna prieiga";
                    case "nl":
                        return "Volledige toegang";
                    case "no":
                        return "Full tilgang";
                    case "pt":
                        return "Acesso total";
                    case "sr":
                        return "Puni pristup";
                    case "ta":
                        return "முழு அனுமதி";
                    case "vi":
                        return "Truy cập đầy đủ";
                    default:
                        return "Full access";
                }
            }
        }
        /// <summary>
        /// Label for contributed funds, with the fewest cases of any property in this file. There
        /// are no "ar", "fr" or "pt" cases, so those three codes all get "Funds contributed" in
        /// English, even though each has a translation in most neighbouring properties.
        /// </summary>
        internal static string FundsContributed{
            get {
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                        return "Tilførte midler";
                    case "de":
                        return "beigetragenes Kapital";
                    case "dv":
                        return "ފަންޑްސް ކޮންޓްރިބިއުޓަޑް";
                    case "el":
                        return "Συνεισφορά κονδυλίων";
                    case "es":
                        return "Capital Pagado";
                    case "et":
                        return "Rahalised toetused";
                    case "fi":
                        return "Lahjoitukset";
                    case "id":
                        return "Dana Disetor";
                    case "is":
                        return "Sjóðir, staðlað";
                    case "nl":
                        return "Bijgedragen fondsen";
                    case "ru":
                        return "Взносы";
                    case "ta":
                        return "கொடுக்கப்பட்ட தொகைகள்";
                    case "vi":
                        return "Kinh phí góp";
                    // For example, Name "pt" matches none of the cases above and returns this
                    // English text, while "es" returns "Capital Pagado".
                    default:
                        return "Funds contributed";
                }
            }
        }
    }
    
} // ManagerServer.Globalization
