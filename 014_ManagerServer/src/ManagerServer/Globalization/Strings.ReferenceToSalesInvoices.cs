/*
 * Supplies localized interface labels, from Reference through SalesInvoices in alphabetical order,
 * as read-only static properties of the partial Strings class. Each getter reads
 * LanguageInfo.Current.Name at the moment it is called and switches on that name. It returns a
 * fixed string literal for a listed language code, or the English text in its default branch for
 * any other code. Nothing is stored or cached here, so a change to the current language shows up
 * on the very next property read, with no refresh step. Each property lists its own set of
 * language codes, so one screen can mix translated labels with English fallbacks.
 */
namespace ManagerServer.Globalization
{
    static partial class Strings
    {
        /// <summary>
        /// Label for a reference field. The lookup matches the whole Name against each case label;
        /// there is no step that strips a region suffix, so a Name such as "es-MX" does not reach
        /// the "es" case and returns "Reference". Trace: Name "es" hits its case and returns
        /// "Referencia"; Name "cs" has no case here and falls through to default. Remove_Business
        /// in this same class does return Czech text for cs, so the two labels can appear in
        /// different languages side by side.
        /// </summary>
        internal static string Reference
        {
            // The lookup runs again on every read and holds no field. Each branch returns a string
            // literal, so repeated reads under one language give the same interned instance and
            // allocate nothing.
            get
            {
                // C# compares string switch labels with ordinal, case-sensitive equality. "ZH-CN"
                // or "zh-cn" therefore misses the zh-CN case below and takes default. A null Name
                // matches no constant label and also ends in default, so a missing language name
                // gives the English text rather than an exception from this switch.
                switch (LanguageInfo.Current.Name)
                {
                    // Cases are kept in alphabetical order of code, but the order does not change
                    // any result because every label in one switch is distinct. C# rejects a
                    // duplicate case label at compile time, so adding a language means writing
                    // exactly one new case and its return anywhere before default.
                    case "ar":
                        return "المرجع";
                    case "az":
                        return "İstinad";
                    case "bg":
                        return "Референтен №";
                    case "bn":
                        return "রেফারেন্স";
                    case "bs":
                        return "Preporuka";
                    case "da":
                        return "Bilags nr. #";
                    case "de":
                        return "Referenz";
                    case "dv":
                        return "ރިފަރެންސް";
                    case "el":
                        return "Παραπομπή";
                    // es and gl both return "Referencia", yet each needs its own case: without the
                    // gl case, a Name of "gl" would return the English default instead.
                    case "es":
                        return "Referencia";
                    case "et":
                        return "Viide";
                    case "fa":
                        return "رفرنس";
                    case "fi":
                        return "Viite #";
                    case "fr":
                        return "Référence";
                    case "fy":
                        return "Referinsje #";
                    case "gl":
                        return "Referencia";
                    case "hr":
                        return "Veza";
                    case "hu":
                        // This value begins with a '#' character and is returned verbatim; no
                        // formatting is applied to any label in this file.
                        return "# Hivatkozási szám";
                    case "id":
                        return "Referensi";
                    case "is":
                        return "Tilvísun";
                    case "it":
                        return "Riferimento";
                    case "ku":
                        return "سەرچاوە";
                    case "lt":
                        return "Nuoroda";
                    case "mk":
                        return "Број";
                    case "mn":
                        return "Лавлах дугаар";
                    case "ms":
                        return "Rujukan";
                    case "nl":
                        return "Referentie #";
                    case "no":
                        return "Referanse";
                    case "pl":
                        return "Numer dokumentu";
                    case "pt":
                        return "Referência";
                    case "ro":
                        return "Număr referintă";
                    case "ru":
                        return "Документ";
                    case "sl":
                        return "Sklic";
                    case "sr":
                        return "Napomena";
                    case "sv":
                        return "Referens";
                    case "ta":
                        return "குறிப்புரை";
                    case "th":
                        return "อ้างอิง";
                    case "tr":
                        return "Referans no";
                    case "uk":
                        return "Посилання";
                    case "ur":
                        return "حوالہ";
                    case "vi":
                        return "Tham chiếu";
                    // The only region-qualified code in this property. A Name of plain "zh" or
                    // "zh-TW" matches nothing here and gets "Reference". SalesInvoice is the one
                    // property in this file with a separate zh-TW case.
                    case "zh-CN":
                        return "参考";
                    // Reached by every code not listed above, for example "ka", "kk" or "ne",
                    // which other properties in this file do translate.
                    default:
                        return "Reference";
                }
            }
        }

        /// <summary>
        /// Label for a refund. It covers far fewer languages than Reference: 19 codes, and ar, az,
        /// bg, bn, bs, fa, fy, gl, hr, it, ku, lt, mk, mn, ms, pl, ro, sl, sv, th, uk, ur and zh-CN
        /// are all absent. Trace: with Name "ar", Reference returns "المرجع" while Refund falls to
        /// default and returns "Refund". Giving another language a translated Refund means adding
        /// its case here; a case added to a neighbouring property has no effect on this one.
        /// </summary>
        internal static string Refund
        {
            get
            {
                // Same exact-match lookup as Reference. A code absent from this list never reaches
                // a neighbouring property's translation; it takes this switch's own default.
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                        return "Refusion";
                    case "de":
                        return "Rückerstattung";
                    case "dv":
                        return "ރީފަންޑް";
                    case "el":
                        return "Επιστροφή Χρημάτων";
                    case "es":
                        return "Reembolso";
                    case "et":
                        return "Tagasimaksmine";
                    case "fi":
                        return "Palautus";
                    case "fr":
                        return "Remboursement";
                    case "hu":
                        return "Visszatérít";
                    case "id":
                        return "Pengembalian Pembayaran";
                    case "is":
                        return "Endurgreiðsla";
                    case "nl":
                        return "Terugbetaling";
                    case "no":
                        return "Refusjon";
                    // pt returns the same text as es ("Reembolso"). The two codes still need
                    // separate cases, because the switch has no shared-language fallback.
                    case "pt":
                        return "Reembolso";
                    case "ru":
                        return "Возмещение";
                    case "sr":
                        return "Povraćaj novca";
                    case "ta":
                        return "பணம் திருப்பிக்கொடுத்தல்";
                    case "tr":
                        return "İade";
                    case "vi":
                        return "Hoàn lại";
                    // English fallback for all codes outside the 19 listed.
                    default:
                        return "Refund";
                }
            }
        }

        /// <summary>
        /// Singular label for a remittance advice. It lists 12 codes: da, de, dv, el, es, fi, id,
        /// is, nl, pt, ta and vi. The plural property RemittanceAdvices also handles et and it, so
        /// those two languages get a translated plural but the English singular. Trace: with Name
        /// "it", RemittanceAdvices returns "Avviso di Pagamento" and this property returns
        /// "Remittance Advice".
        /// </summary>
        internal static string RemittanceAdvice
        {
            get
            {
                // Matched independently of RemittanceAdvices. Nothing links the two switches, so a
                // language added to one is not added to the other.
                switch (LanguageInfo.Current.Name)
                {
                    // For da, dv, id and is this property returns exactly the same text as
                    // RemittanceAdvices, so for those languages the singular and plural labels
                    // cannot be told apart by their text.
                    case "da":
                        return "Kvittering";
                    case "de":
                        return "Überweisungsanzeige";
                    case "dv":
                        return "ރެމިޓަންސް އެޑްވައިސް";
                    case "el":
                        return "Σύσταση Εμβάσματος";
                    case "es":
                        return "Aviso de Pago de Remesa";
                    case "fi":
                        return "Lähete";
                    case "id":
                        return "Nota Pembayaran";
                    case "is":
                        return "Staðfesting greiðslu";
                    case "nl":
                        return "Bericht van Vergoeding";
                    case "pt":
                        return "Aviso de Remessa";
                    case "ta":
                        return "பணச்செலுத்து சான்று";
                    case "vi":
                        return "Giấy báo thanh toán";
                    // Returned for any code not among the 12 listed, including et and it.
                    default:
                        return "Remittance Advice";
                }
            }
        }

        /// <summary>
        /// Plural counterpart of RemittanceAdvice, with 14 codes: the same 12 plus et and it. Where
        /// both properties list a code, the plural text matches the singular only for da, dv, id
        /// and is. For de, el, es, fi, nl, pt, ta and vi the two return different strings, so a
        /// caller must choose the property that fits the count it shows.
        /// </summary>
        internal static string RemittanceAdvices
        {
            get
            {
                switch (LanguageInfo.Current.Name)
                {
                    case "da":
                        return "Kvittering";
                    case "de":
                        return "Überweisungsanzeigen";
                    case "dv":
                        return "ރެމިޓަންސް އެޑްވައިސް";
                    case "el":
                        return "Συστάσεις εμβασμάτων";
                    case "es":
                        return "Avisos de Pago de Remesa";
                    // et has a case here but none in RemittanceAdvice, so Estonian readers see
                    // this text beside the English singular.
                    case "et":
                        return "Maksekorralduse selgitus";
                    case "fi":
                        return "Maksuvahvistus";
                    case "id":
                        return "Nota Pembayaran";
                    case "is":
                        return "Staðfesting greiðslu";
                    // it likewise appears only in the plural property; the Italian singular falls
                    // to default.
                    case "it":
                        return "Avviso di Pagamento";
                    case "nl":
                        return "Berichten van Vergoeding";
                    case "pt":
                        return "Avisos de Envio";
                    case "ta":
                        return "பணம் கட்டிய சான்று சீட்டுகள்";
                    case "vi":
                        return "Giấy báo chuyển tiền";
                    // English plural fallback for every other code.
                    default:
                        return "Remittance Advices";
                }
            }
        }

        /// <summary>
        /// Label for an action that removes a business. Its switch includes ka and ne: ka also
        /// appears in Reports, Sales and SalesInvoice, while ne appears in no other property here.
        /// Trace: with Name "ne", this property returns its Nepali text, but Rename, the next
        /// property, returns "Rename" because it has no ne case. It also has a tr case that Rename
        /// lacks.
        /// </summary>
        internal static string Remove_Business
        {
            get
            {
                // One lookup per read. A caller that shows this label several times under a
                // changing language gets the text for the language current at each read.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "حذف نشاط";
                    case "az":
                        return "Şirkətin adını sil";
                    case "bg":
                        return "Премахнете предприятие";
                    case "bn":
                        return "ব্যবসা মুছে ফেলুন";
                    case "bs":
                        return "Odstrani posao";
                    case "cs":
                        return "Odebrat firmu";
                    case "da":
                        return "SLET et Regnskab";
                    case "de":
                        return "Unternehmen entfernen";
                    case "dv":
                        return "ވިޔަފާރިއެއް ފޮހެލާ";
                    case "el":
                        return "Αφαίρεση εταιρείας";
                    case "es":
                        return "Eliminar Negocio";
                    case "et":
                        return "Kustuta ettevõte";
                    case "fa":
                        return "حذف شرکت";
                    case "fi":
                        return "Poista yritys";
                    case "fr":
                        return "Supprimer une entreprise";
                    case "fy":
                        return "Bedriuw fuorthelje";
                    case "gl":
                        return "Eliminar Negocio";
                    case "hr":
                        return "Ukloni tvrtku";
                    case "hu":
                        return "Könyv eltávolítása";
                    case "id":
                        return "Hapus Perusahaan";
                    case "is":
                        return "Eyða fyrirtæki";
                    case "it":
                        return "Rimuovi Impresa";
                    case "ka":
                        return "ბიზნესის წაშლა";
                    case "lt":
                        return "Pašalinti verslą";
                    case "mk":
                        return "Избриши фирма";
                    case "ms":
                        return "Buang Perniagaan";
                    // The only ne case in this file. Every other property here sends ne to its
                    // English default.
                    case "ne":
                        return "व्यवसाय हटाउनुहोस";
                    case "nl":
                        return "Bedrijf Verwijderen";
                    case "no":
                        return "Fjern firma";
                    case "pl":
                        return "Usuń firmę";
                    case "pt":
                        return "Remover Negócio";
                    case "ro":
                        return "Ștergeți o afacere";
                    case "ru":
                        return "Удалить бизнес";
                    case "sk":
                        return "Odober firmu";
                    case "sl":
                        return "Odstrani podjetje";
                    case "sr":
                        return "Obriši firmu";
                    case "sv":
                        return "Ta bort företag";
                    case "ta":
                        return "வர்த்தகத்தை நீக்க";
                    case "th":
                        return "ลบธุรกิจ";
                    case "tr":
                        return "Şirketi kaldır";
                    case "uk":
                        return "Видалити бізнес";
                    case "ur":
                        return "کاروبار کا خاتمہ";
                    case "vi":
                        return "Loại bỏ doanh nghiệp";
                    // English fallback for codes outside this list, for example kk or ja.
                    default:
                        return "Remove Business";
                }
            }
        }

        /// <summary>
        /// Label for a rename action. Compared with Remove_Business, it has no case for bn, ka, ne,
        /// tr or ur, so those languages get "Rename" even though the neighbouring remove label is
        /// translated for them. Trace: Name "tr" gives "Şirketi kaldır" from Remove_Business and
        /// the default "Rename" here. It does list cs and sk, like Remove_Business.
        /// </summary>
        internal static string Rename
        {
            get
            {
                // The exact-match rule holds here as in every property in this file: a regional
                // tag such as "sv-FI" does not reach the sv case.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "إعادة تسمية";
                    case "az":
                        return "Şirkətin adını dəyiş";
                    case "bg":
                        return "Преименувай";
                    case "bs":
                        return "Preimenuj posao";
                    case "cs":
                        return "Přejmenovat";
                    case "da":
                        return "Omdøb forretning";
                    case "de":
                        return "Umbennen";
                    case "dv":
                        return "ނަން ބަދަލުކުރުމަށް";
                    case "el":
                        return "Μετονομασία";
                    case "es":
                        return "Renombrar";
                    case "et":
                        return "Muuda ettevõtte nime";
                    case "fa":
                        return "اصلاح نام شرکت";
                    case "fi":
                        return "Nimeä uudelleen";
                    case "fr":
                        return "Renommer";
                    case "fy":
                        return "Bedriuwnamme Wizigje";
                    case "gl":
                        return "Renomear Negocio";
                    case "hr":
                        return "Preimenovati";
                    case "hu":
                        return "Átnevez";
                    case "id":
                        return "Ubah Nama";
                    case "is":
                        return "Endurnefna fyrirtæki";
                    case "it":
                        return "Rinomina Impresa";
                    case "lt":
                        return "Pervardinti verslą";
                    case "mk":
                        return "Измени фирма";
                    case "ms":
                        return "Menamakan semula";
                    case "nl":
                        return "Hernoemen";
                    case "no":
                        return "Gi firmaet et nytt navn";
                    case "pl":
                        return "Zmień nazwę firmy";
                    case "pt":
                        return "Renomear";
                    case "ro":
                        return "Redenumește Afacerea";
                    case "ru":
                        return "Переименовать";
                    case "sk":
                        return "Premenovať";
                    case "sl":
                        return "Preimenuj podjetje";
                    case "sr":
                        return "Preimenuj";
                    case "sv":
                        return "Döp om företag";
                    case "ta":
                        return "மறுபெயரிடு";
                    case "th":
                        return "เปลี่ยนชื่อธุรกิจ";
                    case "uk":
                        return "Перейменувати бізнес";
                    case "vi":
                        return "Đổi tên";
                    // Reached for tr, bn, ka, ne, ur and every other unlisted code.
                    default:
                        return "Rename";
                }
            }
        }

        /// <summary>
        /// Label for rent. It lists the same language codes as Repairs_and_maintenance, 39 in all.
        /// The lists only match because each was written out in full; nothing keeps them in step,
        /// so adding a language to one leaves the other on its English default. Neither property
        /// has a bn, ur or zh-CN case.
        /// </summary>
        internal static string Rent
        {
            get
            {
                // Trace: with Name "sk" this switch returns "Prenájom", while Reports, which has
                // no sk case, returns "Reports" under the same language.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "إيجار";
                    case "az":
                        return "İcarə";
                    case "bg":
                        return "Наеми";
                    case "bs":
                        return "Iznajmljivanje";
                    // cs is listed here and in Repairs_and_maintenance, but not in Reference or
                    // Reports, which give Czech readers English text.
                    case "cs":
                        return "Pronájem";
                    case "da":
                        return "Husleje";
                    case "de":
                        return "Miete";
                    case "dv":
                        return "މަހު ކުލި";
                    case "el":
                        return "Ενοίκιο";
                    case "es":
                        return "Alquiler";
                    case "et":
                        return "Rent";
                    case "fa":
                        return "اجاره";
                    case "fi":
                        return "Vuokra";
                    case "fr":
                        return "Loyer";
                    case "fy":
                        return "Hiere";
                    case "gl":
                        return "Alquiler";
                    case "hr":
                        return "Najam";
                    case "hu":
                        return "Bérlés";
                    case "id":
                        return "Beban Sewa";
                    case "is":
                        return "Leiga";
                    case "it":
                        return "Affitto";
                    case "lt":
                        return "Nuoma";
                    case "mk":
                        return "Изнајмување";
                    case "ms":
                        return "Sewa";
                    case "nl":
                        return "Huur";
                    case "no":
                        return "Leie";
                    case "pl":
                        return "Czynsz";
                    case "pt":
                        return "Renda";
                    case "ro":
                        return "Chirie";
                    case "ru":
                        return "Аренда";
                    case "sk":
                        return "Prenájom";
                    case "sl":
                        return "Najem";
                    case "sr":
                        return "Zakup";
                    case "sv":
                        return "Hyra";
                    case "ta":
                        return "வாடகை";
                    case "th":
                        return "ให้เช่า";
                    case "tr":
                        return "Kira";
                    case "uk":
                        return "Оренда";
                    case "vi":
                        return "Tiền thuê";
                    // English fallback for codes outside the 39 listed, for example bn or ur.
                    default:
                        return "Rent";
                }
            }
        }

        /// <summary>
        /// Label for repairs and maintenance, with exactly the same 39 codes as Rent. Trace: Name
        /// "ur" gets the Urdu text from Reports a few properties below, but here it misses every
        /// case and returns "Repairs and maintenance".
        /// </summary>
        internal static string Repairs_and_maintenance
        {
            get
            {
                // Exact, case-sensitive match on the full name, as in Rent. A Name that differs
                // from a label only by letter case falls through to default.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "تصليح وصيانة";
                    case "az":
                        return "Təmir və cari baxım işləri";
                    case "bg":
                        return "Ремонт и поддръжка";
                    case "bs":
                        return "Popravke i održavanje";
                    case "cs":
                        return "Opravy a údržby";
                    case "da":
                        return "Reparationer og vedligehold";
                    case "de":
                        return "Reparatur und Wartung";
                    case "dv":
                        return "ރިޕެއަރ ކުރުމަށާއި މެއިންޓެއިން ކުރުމަށް";
                    case "el":
                        return "Επισκευές και συντήρηση";
                    case "es":
                        return "Reparaciones y mantenimiento";
                    case "et":
                        return "Remont ja hooldus";
                    case "fa":
                        return "تعمیرات و نگهداری";
                    case "fi":
                        return "Korjaus ja ylläpito";
                    case "fr":
                        return "Réparations et maintenance";
                    case "fy":
                        return "Reparaasjes en ûnderhâld";
                    case "gl":
                        return "Reparacións e mantemento";
                    case "hr":
                        return "Popravak i održavanje";
                    case "hu":
                        return "Javítás és karbantartás";
                    case "id":
                        return "Beban Perbaikan dan Pemeliharaan";
                    case "is":
                        return "Viðhald og viðgerðir";
                    case "it":
                        return "Riparazioni e manutenzione";
                    case "lt":
                        return "Priežiūra";
                    case "mk":
                        return "Поправки и одржување";
                    case "ms":
                        return "Pembaikan dan penyelenggaraan";
                    case "nl":
                        return "Reparaties en onderhoud";
                    case "no":
                        return "Reperasjoner og vedlikehold";
                    case "pl":
                        return "Naprawy i obsługa";
                    case "pt":
                        return "Reparações e manutenção";
                    case "ro":
                        return "Reparații și întreținere";
                    case "ru":
                        return "Ремонт и обслуживание";
                    case "sk":
                        return "Opravy a údžba";
                    case "sl":
                        return "Popravila in vzdrževanje";
                    case "sr":
                        return "Popravke i održavanje";
                    case "sv":
                        return "Reparationer och underhåll";
                    case "ta":
                        return "பழுது பார்த்தல் மற்றும் பராமரிப்பு";
                    case "th":
                        return "ซ่อมแซมและบำรุงรักษา";
                    case "tr":
                        return "Onarım ve Bakım";
                    case "uk":
                        return "Ремонти";
                    case "vi":
                        return "Sửa chữa và bảo trì";
                    // English fallback, returned for ur, bn, ka and every other code not in the
                    // 39.
                    default:
                        return "Repairs and maintenance";
                }
            }
        }

        /// <summary>
        /// Label for the reports section. It includes bn, ka and ur, but has no cs or sk case even
        /// though Rent and Repairs_and_maintenance do. Trace: Name "sk" returns "Reports" here and
        /// "Prenájom" from Rent. Name "ka" returns its Georgian text here but "Rent" from Rent,
        /// which lacks ka.
        /// </summary>
        internal static string Reports
        {
            get
            {
                // Evaluated on each access, so a report screen built after a language switch picks
                // up the new label without any reset.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "التقارير";
                    case "az":
                        return "Hesabatlar";
                    case "bg":
                        return "Отчети";
                    case "bn":
                        return "প্রতিবেদন";
                    case "bs":
                        return "Izvještaji";
                    case "da":
                        return "Rapporter";
                    case "de":
                        return "Berichte";
                    case "dv":
                        return "ރިޕޯޓްތައް";
                    case "el":
                        return "Αναφορές";
                    case "es":
                        return "Reportes";
                    case "et":
                        return "Aruanded";
                    case "fa":
                        return "گزارشات";
                    case "fi":
                        return "Raportit";
                    case "fr":
                        return "Rapports";
                    case "fy":
                        return "Rapporten";
                    case "gl":
                        return "Informes";
                    case "hr":
                        return "Izvještaji";
                    case "hu":
                        return "Kimutatások";
                    case "id":
                        return "Laporan";
                    case "is":
                        return "Skýrslur";
                    case "it":
                        return "Report";
                    // ka is one of the codes that only some properties in this file list:
                    // Remove_Business, Reports, Sales and SalesInvoice.
                    case "ka":
                        return "ანგარიშები";
                    case "lt":
                        return "Ataskaitos";
                    case "mk":
                        return "Извештаи";
                    case "ms":
                        return "Laporan";
                    case "nl":
                        return "Rapporten";
                    case "no":
                        return "Rapporter";
                    case "pl":
                        return "Raporty";
                    case "pt":
                        return "Relatórios";
                    case "ro":
                        return "Rapoarte";
                    case "ru":
                        return "Отчеты";
                    case "sl":
                        return "Poročila";
                    case "sr":
                        return "Izveštaji";
                    case "sv":
                        return "Rapporter";
                    case "ta":
                        return "அறிக்கைகள்";
                    case "th":
                        return "รีพอร์ต";
                    case "tr":
                        return "Raporlar";
                    case "uk":
                        return "Звіти";
                    case "ur":
                        return "دستاویزات";
                    case "vi":
                        return "Báo cáo";
                    // English fallback for cs, sk, kk and any other code not listed.
                    default:
                        return "Reports";
                }
            }
        }

        /// <summary>
        /// Label for a restricted user, with 25 codes. Its list includes hr, mk, pl and sl, which
        /// Role just below also partly covers: Role lists mk and pl but not hr or sl. Trace: with
        /// Name "sl", this property returns "Omejen Uporabnik" and Role returns "Role".
        /// </summary>
        internal static string RestrictedUser
        {
            get
            {
                // Nothing cached: every read looks up LanguageInfo.Current.Name again.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "مستخدم محدود الصلاحية";
                    case "da":
                        return "Begrænset bruger";
                    case "de":
                        return "Eingeschränkter Benutzer";
                    case "dv":
                        return "އާދައިގެ ޔޫސަރ";
                    case "el":
                        return "Χρήστης με περιορισμένη πρόσβαση";
                    case "es":
                        return "Usuario Restringido";
                    case "et":
                        return "Piiratud kasutaja";
                    case "fi":
                        return "Rajoitettu käyttäjä";
                    case "fr":
                        return "Utilisateur restreint";
                    case "hr":
                        return "nedozvoljeni korisnik";
                    case "hu":
                        return "Kizárt felhasználó";
                    case "id":
                        return "Pengguna izin terbatas";
                    case "is":
                        return "Notandi með skertan aðgang";
                    case "lt":
                        return "Ribotas naudotojas";
                    case "mk":
                        return "Ограничен корисник";
                    case "nl":
                        return "Beperkte gebruiker";
                    case "no":
                        return "Begrenset bruker";
                    case "pl":
                        return "Użytkownik z ograniczeniami";
                    case "pt":
                        return "Usuário restrito";
                    case "ru":
                        return "Пользователь с ограничениями";
                    case "sl":
                        return "Omejen Uporabnik";
                    case "sr":
                        return "Korisnik sa ograničenim pristupom";
                    case "ta":
                        return "வரையறுக்கப்பட்ட பயனர்";
                    case "tr":
                        return "Kısıtlı Kullanıcı";
                    case "vi":
                        return "Người dùng bị hạn chế";
                    // English fallback for codes outside the 25 listed, for example az or bg.
                    default:
                        return "Restricted user";
                }
            }
        }

        /// <summary>
        /// Label for retained earnings. It shares most codes with Reports but has no lt or ka case,
        /// so Lithuanian readers see "Ataskaitos" from Reports and "Retained earnings" here. Its
        /// list does include bn and ur.
        /// </summary>
        internal static string Retained_earnings
        {
            get
            {
                // Trace: Name "uk" matches its case and returns the Ukrainian text. Name "uk-UA"
                // matches no label, because the comparison does not drop the region part, and
                // returns "Retained earnings".
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "الأرباح المحتجزة";
                    case "az":
                        return "Hesabda saxlanılan qazanc";
                    case "bg":
                        return "Неразпределена печалба";
                    case "bn":
                        return "রিটেইন্ড আরনিং";
                    case "bs":
                        return "Zadržana dobit";
                    case "da":
                        return "Overført resultat";
                    case "de":
                        return "Gewinnrücklagen";
                    case "dv":
                        return "ރިޓެއިންޑް އަރނިންގްސް";
                    case "el":
                        return "Κέρδη εις νέον";
                    case "es":
                        return "Resultados acumulados";
                    case "et":
                        return "Eelmiste perioodide jaotamata kasum";
                    case "fa":
                        return "درآمد های محقق شده";
                    case "fi":
                        return "Kertyneet voittovarat";
                    case "fr":
                        return "Bénéfices non distribués";
                    case "fy":
                        return "Ynhâlden winsten";
                    case "gl":
                        return "Beneficios retidos";
                    case "hr":
                        return "Zadržana dobit";
                    case "hu":
                        return "Felhalmozott eredmény";
                    case "id":
                        return "Laba Ditahan";
                    case "is":
                        return "Óráðstafað eigið fé";
                    case "it":
                        return "Utili Trattenuti";
                    case "mk":
                        return "Задржана добивка";
                    case "ms":
                        return "Perdapatan terkumpul";
                    case "nl":
                        return "Ingehouden winsten";
                    case "no":
                        return "Overskudd";
                    case "pl":
                        return "Zysk zatrzymany";
                    case "pt":
                        return "Lucros Acumulados";
                    case "ro":
                        return "Câștiguri reținute";
                    case "ru":
                        return "Нераспределенная прибыль";
                    case "sl":
                        return "Zadržani prihodki";
                    case "sr":
                        return "Zadržana dobit";
                    case "sv":
                        return "Intäkter att behålla";
                    case "ta":
                        return "தக்க வருமானம்";
                    case "th":
                        return "กำไรสะสม";
                    case "tr":
                        return "Dağıtılmamış Karlar";
                    case "uk":
                        return "Нерозподілений прибуток";
                    case "ur":
                        return "بچت کردہ آمدنی";
                    case "vi":
                        return "Lợi nhuận giữ lại";
                    // English fallback for lt, ka and all other unlisted codes.
                    default:
                        return "Retained earnings";
                }
            }
        }

        /// <summary>
        /// Label for a user role, with 23 codes. There is no tr case, although SalePrice right
        /// after it has one. Trace: with Name "tr", SalePrice returns "Satış Tutarı" while this
        /// property falls to default and returns "Role". Likewise az, bs, fa and th have no case
        /// here.
        /// </summary>
        internal static string Role
        {
            get
            {
                // The exact-match rule means only a Name spelled exactly like a label gets its
                // translation; every other Name gets "Role".
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "الدور";
                    case "bg":
                        return "Роля";
                    case "da":
                        return "Brugerrolle";
                    case "de":
                        return "Rolle";
                    case "dv":
                        return "ރޯލް";
                    case "el":
                        return "Ρόλος";
                    case "es":
                        return "Función";
                    case "et":
                        return "Roll";
                    case "fi":
                        return "Rooli";
                    case "fr":
                        return "Permissions";
                    case "hu":
                        return "Szerep";
                    case "id":
                        return "Aturan";
                    case "is":
                        return "Notendareglur";
                    case "lt":
                        return "Naudotojo rolė";
                    case "mk":
                        return "Улога";
                    case "nl":
                        return "Rol";
                    case "no":
                        return "Rolle";
                    case "pl":
                        return "Rola";
                    case "pt":
                        return "Função";
                    case "ru":
                        return "Роль";
                    case "sr":
                        return "Uloga";
                    case "ta":
                        return "பங்கு";
                    case "vi":
                        return "Vai trò người dùng";
                    // English fallback for tr and every other code not listed.
                    default:
                        return "Role";
                }
            }
        }

        /// <summary>
        /// Label for a sale price, with 21 codes. It has no pl or mk case, although Role just above
        /// translates both. Trace: Name "pl" gives "Rola" from Role and "Sale Price" from this
        /// property.
        /// </summary>
        internal static string SalePrice
        {
            get
            {
                // Looked up per read, so a price column header follows the language that is
                // current when it is read.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "سعر البيع";
                    case "da":
                        return "Salgspris";
                    case "de":
                        return "Verkaufspreis";
                    case "dv":
                        return "ސޭލް ޕްރައިސް";
                    case "el":
                        return "Τιμή Πώλησης";
                    case "es":
                        return "Precio de Venta";
                    case "et":
                        return "Müügi hind";
                    case "fi":
                        return "Myyntihinta";
                    case "fr":
                        return "Prix de vente";
                    case "hu":
                        return "Eladási ár";
                    case "id":
                        return "Harga Penjualan";
                    case "is":
                        return "Söluverð";
                    case "lt":
                        return "Pardavimo kaina";
                    case "nl":
                        return "Verkoopprijs";
                    case "no":
                        return "Salgs Pris";
                    case "pt":
                        return "Preço de Venda";
                    case "ru":
                        return "Продажная стоимость";
                    case "sr":
                        return "Prodajna cena";
                    case "ta":
                        return "விற்பனை விலை";
                    case "tr":
                        return "Satış Tutarı";
                    case "vi":
                        return "Giá bán";
                    // English fallback for pl, mk and every other code not listed.
                    default:
                        return "Sale Price";
                }
            }
        }

        /// <summary>
        /// Label for the sales area. It is the only property in this file with a kk case, so Name
        /// "kk" returns "Сату" here and the English default from every other property in this file.
        /// It also lists bn, ka and ur.
        /// </summary>
        internal static string Sales
        {
            get
            {
                // Trace: Name "ka" matches its case and returns "გაყიდვები"; Name "cs" has no case
                // and returns "Sales".
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "المبيعات";
                    case "az":
                        return "Satış";
                    case "bg":
                        return "Приходи от продажби";
                    case "bn":
                        return "বিক্রয়";
                    case "bs":
                        return "Prodaja";
                    case "da":
                        return "Salg";
                    case "de":
                        return "Verkäufe";
                    case "dv":
                        return "ސޭލްސް";
                    case "el":
                        return "Πωλήσεις";
                    case "es":
                        return "Ventas";
                    case "et":
                        return "Müügid";
                    case "fa":
                        return "فروش";
                    case "fi":
                        return "Myyntilaskut";
                    case "fr":
                        return "Ventes";
                    case "fy":
                        return "Ferkeap";
                    case "gl":
                        return "Ventas";
                    case "hr":
                        return "Prodaja";
                    case "hu":
                        return "Értékesítés";
                    case "id":
                        return "Penjualan";
                    case "is":
                        return "Sala";
                    case "it":
                        return "Vendite";
                    case "ka":
                        return "გაყიდვები";
                    // kk appears nowhere else in this file; adding Kazakh to another label
                    // requires a new case in that property.
                    case "kk":
                        return "Сату";
                    case "lt":
                        return "Pardavimai";
                    case "mk":
                        return "Продажба";
                    case "ms":
                        return "Jualan";
                    case "nl":
                        return "Sales";
                    case "no":
                        return "Salg";
                    case "pl":
                        return "Sprzedaż";
                    case "pt":
                        return "Vendas";
                    case "ro":
                        return "Vânzări";
                    case "ru":
                        return "Продажи";
                    case "sl":
                        return "Prodaja";
                    case "sr":
                        return "Prodaja";
                    case "sv":
                        return "Försäljning";
                    case "ta":
                        return "விற்பனை";
                    case "th":
                        return "ขายสินค้าและบริการ";
                    case "tr":
                        return "Satışlar";
                    case "uk":
                        return "Реалізація";
                    case "vi":
                        return "Bán hàng";
                    // English fallback for cs, sk, zh-CN and all other unlisted codes.
                    default:
                        return "Sales";
                }
            }
        }

        /// <summary>
        /// Singular label for a sales invoice, with the widest language list in this file. It is
        /// the only property here with cases for af, gu, he, hi, hy, ja, kn, ko, lv, mt, sq, sw, te
        /// and zh-TW, and one of two, with Reference, that lists zh-CN. Trace: with Name "ja", this
        /// property returns its Japanese text, while SalesInvoices and every other property here
        /// return English, because none of them has a ja case.
        /// </summary>
        internal static string SalesInvoice
        {
            get
            {
                // Every case is an exact full-name match. zh-CN and zh-TW are separate labels, and
                // a Name of plain "zh" matches neither.
                switch (LanguageInfo.Current.Name)
                {
                    case "af":
                        return "Faktuur";
                    case "ar":
                        return "فاتورة بيع";
                    case "az":
                        return "Faktura";
                    case "bg":
                        return "Фактура";
                    case "bn":
                        return "বিক্রয় চালান";
                    case "bs":
                        return "Faktura prodaje";
                    case "cs":
                        return "Faktura";
                    case "da":
                        return "Faktura";
                    case "de":
                        return "Ausgangsrechnung";
                    case "dv":
                        return "ސޭލްސް އިންވޮއިސް";
                    case "el":
                        return "Τιμολόγιο Πώλησης";
                    case "es":
                        return "Factura";
                    case "et":
                        return "Müügiarve";
                    case "fa":
                        return "فاکتور فروش";
                    case "fi":
                        return "Lasku";
                    case "fr":
                        return "Facture";
                    case "fy":
                        return "Faktuer";
                    case "gl":
                        return "Factura de venta";
                    case "gu":
                        return "ભરતિયું";
                    case "he":
                        return "חשבונית";
                    case "hi":
                        return "बिक्री चालान";
                    case "hr":
                        return "Izlazni račun";
                    case "hu":
                        return "Vevői számla";
                    case "hy":
                        return "Ապրանքագիր";
                    case "id":
                        return "Faktur Penjualan";
                    case "is":
                        return "Reikningur";
                    case "it":
                        return "Fattura";
                    // ja appears only in this property.
                    case "ja":
                        return "請求";
                    case "ka":
                        return "ფაქტურა";
                    case "kn":
                        return "ಸರಕುಪಟ್ಟಿ";
                    case "ko":
                        return "송장";
                    case "ku":
                        return "پسوولەی فرۆشتن";
                    case "lt":
                        return "Sąskaita faktūra";
                    case "lv":
                        return "Rēķins";
                    case "mk":
                        return "Фактура";
                    case "mn":
                        return "Нэхэмжлэх";
                    case "ms":
                        return "Invois Jualan";
                    case "mt":
                        return "Fattura";
                    case "nl":
                        return "Verkoopfactuur";
                    case "no":
                        return "Faktura";
                    case "pl":
                        return "Faktura sprzedażowa";
                    case "pt":
                        return "Fatura de Venda";
                    case "ro":
                        return "Factură";
                    case "ru":
                        return "Счет-фактура";
                    case "sk":
                        return "Faktúra";
                    case "sl":
                        return "Prodajni račun";
                    case "sq":
                        return "Faturë";
                    case "sr":
                        return "Račun";
                    case "sv":
                        return "Faktura";
                    case "sw":
                        return "Ankara";
                    case "ta":
                        return "விற்பனை பொருள் விவரப்பட்டியல்";
                    case "te":
                        return "అమ్మకాలు ఇన్వాయి";
                    case "th":
                        return "ใบกำกับสินค้า";
                    case "tr":
                        return "Yeni Satış Faturası";
                    case "uk":
                        return "Рахунок-фактура (продаж)";
                    case "ur":
                        return "سیل بل";
                    case "vi":
                        return "Hóa đơn bán hàng";
                    // zh-CN also appears in Reference, but not in SalesInvoices. So with Name
                    // "zh-CN" the singular is translated and the plural falls back to "Sales
                    // Invoices".
                    case "zh-CN":
                        return "销售发票";
                    // The only zh-TW case in this file. Every other property sends zh-TW to its
                    // English default.
                    case "zh-TW":
                        return "發票";
                    // English fallback for the codes not listed, such as kk, ne or ur-PK.
                    default:
                        return "Sales Invoice";
                }
            }
        }

        /// <summary>
        /// Label for one line item on a sales invoice, with 21 codes. It has no mk case, while
        /// SalesInvoiceItems right after it does. Trace: with Name "mk", this property returns
        /// "Sales Invoice Item" and the plural returns "Ставки во Фактура".
        /// </summary>
        internal static string SalesInvoiceItem
        {
            get
            {
                // Evaluated independently of SalesInvoiceItems. The two lists must be edited
                // separately to keep singular and plural coverage the same.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "بند فاتورة البيع";
                    case "da":
                        return "Salgsfaktura emne";
                    case "de":
                        return "Ausgangsrechnungs-Posten";
                    case "dv":
                        return "ސޭލްސް އިންވޮއިސް އައިޓަމް";
                    case "el":
                        return "Είδος Τιμολογίου Πώλησης";
                    case "es":
                        return "Artículo de Factura de Ventas";
                    case "et":
                        return "Müügiartikkel";
                    case "fi":
                        return "Myyntinimike";
                    case "fr":
                        return "article pour la vente";
                    case "hu":
                        return "Vevői számla tétel";
                    case "id":
                        return "Faktur Penjualan";
                    case "is":
                        return "Sölureikningur, vara";
                    case "nl":
                        return "Verkoopfactuur regel";
                    case "no":
                        return "Salgs Vare";
                    case "pl":
                        return "Pozycja faktury sprzedażowej";
                    case "pt":
                        return "Fatura de venda de bens";
                    case "ru":
                        return "Товар в документах продаж";
                    case "sr":
                        return "Stavka izlazne fakture";
                    case "ta":
                        return "விற்பனை விலைப்பட்டியல் பொருள்";
                    case "tr":
                        return "Satış Faturası Ürünü";
                    // vi returns exactly the same text here and in SalesInvoiceItems, so
                    // Vietnamese singular and plural item labels are identical.
                    case "vi":
                        return "Mục hóa đơn bán hàng";
                    // English fallback for mk and all other codes not listed.
                    default:
                        return "Sales Invoice Item";
                }
            }
        }

        /// <summary>
        /// Plural counterpart of SalesInvoiceItem, with the same 21 codes plus mk, for 22 in all.
        /// </summary>
        internal static string SalesInvoiceItems
        {
            get
            {
                // Trace: Name "pl" matches and returns "Pozycje faktur sprzedaży"; Name "bg" has
                // no case and returns "Sales Invoices Items"'s English default, "Sales Invoice
                // Items".
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "بنود فاتورة البيع";
                    case "da":
                        return "Faktura indhold";
                    case "de":
                        return "Ausgangsrechnuns-Posten";
                    case "dv":
                        return "ސޭލްސް އިންވޮއިސް އައިޓަމްތަށް";
                    case "el":
                        return "Είδη Τιμολογίων Πώλησης";
                    case "es":
                        return "Artículos de Factura de Venta";
                    case "et":
                        return "Müügiartiklid";
                    case "fi":
                        return "Myyntinimikkeet";
                    case "fr":
                        return "Eléments de la facture de vente";
                    case "hu":
                        return "Vevői számla tételek";
                    case "id":
                        return "Item Invoice Penjualan";
                    case "is":
                        return "Vörur á sölureikningi";
                    // mk is listed only in the plural item label, not in SalesInvoiceItem.
                    case "mk":
                        return "Ставки во Фактура";
                    case "nl":
                        return "Verkoopfactuur Item";
                    case "no":
                        return "Salgs Varer";
                    case "pl":
                        return "Pozycje faktur sprzedaży";
                    case "pt":
                        return "Fatura de vendas de bens";
                    case "ru":
                        return "Элементы счета-фактуры";
                    case "sr":
                        return "Stavke izlazne fakture";
                    case "ta":
                        return "விற்பனை விலைப்பட்டியல் பொருட்கள்";
                    case "tr":
                        return "Satış Faturası Ürünleri";
                    case "vi":
                        return "Mục hóa đơn bán hàng";
                    // English fallback for codes outside the 22 listed.
                    default:
                        return "Sales Invoice Items";
                }
            }
        }

        /// <summary>
        /// Plural label for sales invoices. It covers many codes, but not the extra ones in
        /// SalesInvoice such as ja, ko, he or zh-CN, so those languages see a translated singular
        /// beside the English plural. For bn and dv it returns exactly the same text as
        /// SalesInvoice, so for those two languages the singular and plural cannot be told apart by
        /// their text.
        /// </summary>
        internal static string SalesInvoices
        {
            get
            {
                // Trace: Name "cs" matches and returns "Faktury prodeje"; Name "zh-CN" has no case
                // here and returns "Sales Invoices", though SalesInvoice translates it.
                switch (LanguageInfo.Current.Name)
                {
                    case "ar":
                        return "فواتير البيع";
                    case "az":
                        return "Satış fakturaları";
                    case "bg":
                        return "Издадени фактури";
                    case "bn":
                        return "বিক্রয় চালান";
                    case "bs":
                        return "Račun prodaje";
                    case "cs":
                        return "Faktury prodeje";
                    case "da":
                        return "Salgsfakturaer";
                    case "de":
                        return "Ausgangsrechnungen";
                    case "dv":
                        return "ސޭލްސް އިންވޮއިސް";
                    case "el":
                        return "Τιμολόγια Πωλήσεων";
                    case "es":
                        return "Facturas de Ventas";
                    case "et":
                        return "Müügiarved";
                    case "fa":
                        return "فاکتورهای فروش";
                    case "fi":
                        return "Myyntilaskut";
                    case "fr":
                        return "Factures des ventes";
                    case "fy":
                        return "Ferkeapfaktuer";
                    case "gl":
                        return "Facturas de venta";
                    case "hr":
                        return "Izlazni računi";
                    case "hu":
                        return "Vevő számlák";
                    case "id":
                        return "Bukti Penjualan";
                    case "is":
                        return "Sala reikningar";
                    case "it":
                        return "Fatture";
                    case "lt":
                        return "Sąskaitos";
                    case "mk":
                        return "Излезни Фактури";
                    case "ms":
                        return "Invois jualan";
                    case "nl":
                        return "Verkoopfacturen";
                    case "no":
                        return "Fakturaer";
                    case "pl":
                        return "Faktury sprzedażowe";
                    case "pt":
                        return "Faturas de Venda";
                    case "ro":
                        return "Facturi";
                    case "ru":
                        return "Выставленные счета";
                    case "sk":
                        return "Faktúry-Predaj";
                    case "sl":
                        return "Izstavljeni računi";
                    case "sr":
                        return "Fakturisanje";
                    case "sv":
                        return "Fakturor";
                    case "ta":
                        return "விற்பனை விவரப்பட்டியல்கள்";
                    case "th":
                        return "ใบแจ้งหนี้ / ใบแจ้งชำระเงิน";
                    case "tr":
                        return "Satış Faturaları";
                    case "uk":
                        return "Рахунки-фактури (Продаж)";
                    case "ur":
                        return "فروخت  کے چالان بل";
                    case "vi":
                        return "Hoá đơn bán hàng";
                    // English fallback for zh-CN, zh-TW, ja and every other code not listed.
                    default:
                        return "Sales Invoices";
                }
            }
        }
    }
}
