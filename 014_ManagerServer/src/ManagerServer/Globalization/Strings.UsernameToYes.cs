/*
 * Supplies localized interface labels and format templates as static read-only properties of an
 * internal partial class. Each getter reads LanguageInfo.Current.Name when it is accessed and runs
 * a string switch over culture codes. It returns the matching translation, or the English text in
 * the default branch. Nothing is cached or shared between properties, so the same property can
 * return different text before and after the current language changes. The only thing that must be
 * in place before the first access is LanguageInfo.Current. Properties whose names begin with XXX
 * or Xxx return composite-format templates containing a {0} placeholder rather than finished text.
 */
namespace ManagerServer.Globalization {
    internal static partial class Strings {

        /// <summary>
        /// Label text for a user name. The switch compares the whole Name string exactly and
        /// case-sensitively. So "de" yields "Benutzername", but "de-DE", "DE" or "deu" reach the
        /// default and yield "Username". A null Name also lands in the default branch, because a C#
        /// string switch with no null case sends null there.
        /// </summary>
        internal static string Username {
            get {
                // Name is read again on every get, and the result is not stored anywhere here. A
                // caller that keeps the returned string keeps the text of the language that was
                // current when it read the property, not the language current later.
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "اسم المستخدم";
                    case "bg": return "Потребител";
                    case "da": return "Brugernavn";
                    case "de": return "Benutzername";
                    case "dv": return "ޔޫސަރ ނޭމް";
                    case "el": return "Όνομα Χρήστη";
                    case "es": return "Nombre de Usuario";
                    case "et": return "Kasutajanimi";
                    case "fi": return "Käyttäjänimi";
                    // The French text holds the HTML character reference &#39; in place of an
                    // apostrophe. The string is returned exactly as written, so it shows as an
                    // apostrophe only where the text is interpreted as HTML; as plain text the
                    // five characters appear.
                    case "fr": return "Nom d&#39;utilisateur";
                    case "hr": return "korisničko ime";
                    case "hu": return "Felhasználó név";
                    case "id": return "Nama Pengguna";
                    case "is": return "Notendanafn";
                    case "lt": return "Naudotojo vardas";
                    case "mk": return "Корисничко име";
                    case "nl": return "Gebruikersnaam";
                    case "no": return "Brukernavn";
                    case "pl": return "Nazwa użytkownika";
                    case "pt": return "Nome de Usuário";
                    case "ru": return "Логин";
                    case "sl": return "Uporabniško ime";
                    case "sr": return "Korisničko ime";
                    case "ta": return "பயனாளர் பெயர்";
                    case "tr": return "Kullanıcı Adı";
                    case "vi": return "Tên đăng nhập";
                    // The default branch is the only fallback. No step retries with a shorter or
                    // parent code, so a regional name such as "pt-BR" or "nl-BE" gets the English
                    // text even though "pt" and "nl" have entries.
                    default: return "Username";
                }
            }
        }

        /// <summary>
        /// Covers fewer languages than Username. Codes such as "fr", "bg", "pl", "ru" and "tr" have
        /// no case here, so they receive "User Permissions" in English while Username is translated
        /// for them. Each property keeps its own case list, and nothing ties the lists together.
        /// Adding a language therefore means adding a case to each property that should translate
        /// it.
        /// </summary>
        internal static string UserPermissions {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "صلاحيات المستخدم";
                    case "da": return "Brugertilladelser";
                    case "de": return "Benutzerrechte";
                    case "dv": return "ޔޫސަރ ޕާރމިޝަންސް";
                    case "el": return "Δικαιώματα χρήστη";
                    case "es": return "Permisos de Usuario";
                    case "et": return "Kasutajaõigused";
                    case "fi": return "Käyttäjän oikeudet";
                    case "hu": return "Felhasználói jogosultságok";
                    case "id": return "Akses Pengguna";
                    case "is": return "Leyfi notanda";
                    case "lt": return "Naudotojo teisės";
                    case "nl": return "Gebruikersrechten";
                    case "no": return "Bruker Tillatelser";
                    case "pt": return "Permissões de utilizador";
                    case "sr": return "Korisnička prava";
                    case "ta": return "உபயோகிப்பாளர் அனுமதிகள்";
                    case "vi": return "Quyền sử dụng";
                    default: return "User Permissions";
                }
            }
        }

        /// <summary>
        /// Covers "bs", "it" and "sk", which Username does not. For those codes the translated
        /// plural label and the English singular label "Username" can appear side by side.
        /// </summary>
        internal static string Users {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "أسماء المستخدمين";
                    case "bg": return "Потребители";
                    case "bs": return "Korisnici";
                    case "da": return "Brugere";
                    case "de": return "Benutzer";
                    case "dv": return "ޔޫސަސް";
                    case "el": return "Χρήστες";
                    case "es": return "Usuarios";
                    case "et": return "Kasutajad";
                    case "fi": return "Käyttäjät";
                    case "fr": return "Utilisateurs";
                    case "hr": return "korisnici";
                    case "hu": return "Felhasználók";
                    case "id": return "Pengguna";
                    case "is": return "Notendur";
                    case "it": return "Utenti";
                    case "lt": return "Naudotojai";
                    case "mk": return "Корисници";
                    case "nl": return "Gebruikers";
                    case "no": return "Brukere";
                    case "pl": return "Użytkownicy";
                    case "pt": return "Usuários";
                    case "ru": return "Пользователи";
                    case "sk": return "Užívatelia";
                    case "sl": return "Uporabniki";
                    case "sr": return "Korisnici";
                    case "ta": return "பயனர்கள்";
                    case "tr": return "Kullanıcılar";
                    case "vi": return "Người sử dụng";
                    default: return "Users";
                }
            }
        }

        /// <summary>
        /// Label text only, with no setting behind it. Codes missing from this switch, for example
        /// "bg", "it", "mk" or "tr", fall through to "Use SSL". Most translations keep the acronym
        /// unchanged inside the localized phrase.
        /// </summary>
        internal static string UseSSL {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "استخدم اتصال (SSL) الآمن";
                    case "da": return "Brug SSL";
                    case "de": return "Benutze SSl";
                    case "dv": return "އެސް އެސް އެލް ބޭނުންކުރޭ";
                    case "el": return "Χρήση SSL";
                    case "es": return "Usa SSL";
                    case "et": return "Kasuta SSL";
                    case "fi": return "Käytetään SSL";
                    case "fr": return "Utiliser SSL";
                    case "hu": return "SSL használata";
                    case "id": return "Gunakal SSL";
                    case "is": return "Nota SSL";
                    case "lt": return "Naudoti SSL";
                    case "nl": return "Gebruik SSL";
                    case "no": return "Bruk SSL";
                    case "pl": return "Używaj SSL";
                    case "pt": return "Usar SSL";
                    case "ru": return "Использовать SSL";
                    case "sr": return "Koristi SSL";
                    case "ta": return "பாதுகாப்பான இணைய குறியாக்கத்தை(SSL) பயன்படுத்துக";
                    case "vi": return "SSL sử dụng";
                    default: return "Use SSL";
                }
            }
        }

        /// <summary>
        /// One of the broadest case lists in this part, and it includes "zh-CN". Because matching
        /// is exact, "zh-CN" gets its own text, while "zh-TW" or a bare "zh" falls back to "View".
        /// Website below has a "zh-TW" case, so for that Name the two labels come out in different
        /// languages.
        /// </summary>
        internal static string View {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "عرض";
                    case "az": return "Baxmaq";
                    case "bg": return "Преглед";
                    case "bn": return "রিপোর্ট";
                    case "bs": return "Pregled";
                    case "cs": return "Zobrazit";
                    case "da": return "Vis";
                    case "de": return "Ansehen";
                    case "dv": return "ބަލާ";
                    case "el": return "Προβολή";
                    case "es": return "Ver";
                    case "et": return "Vaata";
                    case "fa": return "مشاهده";
                    case "fi": return "Näytä";
                    case "fr": return "Voir";
                    case "fy": return "Toan";
                    case "gl": return "Ver";
                    case "hr": return "Pregled";
                    case "hu": return "Nézet";
                    case "id": return "Lihat";
                    case "is": return "Skoða";
                    case "it": return "Visualizza";
                    case "ka": return "ნახვა";
                    case "kk": return "Көрініс";
                    case "lt": return "Žiūrėti";
                    case "mk": return "Преглед";
                    case "mn": return "Харах";
                    case "ms": return "Papar";
                    case "ne": return "हेर्नुहोस्";
                    case "nl": return "Bekijk";
                    case "no": return "Vis";
                    case "pl": return "Widok";
                    case "pt": return "Ver";
                    case "ro": return "Vizualizare";
                    case "ru": return "Просмотр";
                    case "sk": return "Náhľad";
                    case "sl": return "Pogled";
                    case "sr": return "Pregled";
                    case "sv": return "Visa";
                    case "ta": return "பார்க்க";
                    case "th": return "ดู";
                    case "tr": return "Göster";
                    case "uk": return "Переглянути";
                    case "ur": return "دیکھیں";
                    case "vi": return "Xem";
                    // Region-qualified codes like this one match only when Name carries the same
                    // region suffix with the same casing; "zh-cn" would not match.
                    case "zh-CN": return "查看";
                    default: return "View";
                }
            }
        }

        /// <summary>
        /// A plural label kept separate from View, with its own, shorter case list. The "da" case
        /// returns exactly the default text, so removing it would not change the output for Danish.
        /// </summary>
        internal static string Views {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da": return "Views";
                    case "de": return "Ansichten";
                    case "dv": return "ވިޔު";
                    case "el": return "Προβολές";
                    case "es": return "Vistas";
                    case "et": return "Vaatamisi";
                    case "fi": return "Katselut";
                    case "fr": return "Vues";
                    case "hu": return "Megtekintések";
                    case "id": return "Dilihat";
                    case "is": return "Skoðað";
                    case "nl": return "Aantal keer bekeken";
                    case "no": return "Visninger";
                    case "pt": return "Nº Visualizações";
                    case "ru": return "Просмотры";
                    case "sr": return "Pregledi";
                    case "ta": return "பார்வைகள்";
                    case "vi": return "Lượt xem";
                    default: return "Views";
                }
            }
        }

        /// <summary>
        /// Same pattern as the labels above. Codes such as "ar", "bg", "it" or "pl" have no entry
        /// and return "Visible".
        /// </summary>
        internal static string Visible {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da": return "Synlig";
                    case "de": return "Sichtbar";
                    case "dv": return "ވިޒިބަލް";
                    case "el": return "Ορατό";
                    case "es": return "Visible";
                    case "et": return "Nähtaval";
                    case "fi": return "Näkyvä";
                    case "fr": return "Visible";
                    case "hu": return "Látható";
                    case "id": return "Terlihat";
                    case "is": return "Sýnilegt";
                    case "lt": return "Matomas";
                    case "nl": return "Zichtbaar";
                    case "no": return "Synlig";
                    case "ru": return "Видимый";
                    case "sr": return "Vidljivo";
                    case "ta": return "தோற்றமளிக்கும்";
                    case "vi": return "Có thể nhìn thấy";
                    default: return "Visible";
                }
            }
        }

        /// <summary>
        /// The default entry and the "de", "ta" and "tr" entries write the ampersand as the HTML
        /// reference &amp;amp;. The value is returned unchanged, so it shows as &amp; only where
        /// the text is interpreted as HTML. The other languages spell out a conjunction and contain
        /// no reference.
        /// </summary>
        internal static string WagesAndSalaries {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da": return "Løn og honoraer";
                    case "de": return "Löhne &amp; Gehälter";
                    case "dv": return "މުސާރަ އަދި އިނާޔަތްތައް";
                    case "el": return "Μισθοδοσία";
                    case "es": return "Sueldos y remuneraciones";
                    case "et": return "Töötasud";
                    case "fi": return "Palkat ja palkkiot";
                    case "is": return "Laun og launatengt";
                    case "it": return "Salari e Stipendi";
                    case "nl": return "Lonen";
                    case "ta": return "ஊதியங்கள் &amp; சம்பளங்கள்";
                    case "tr": return "Ücretler &amp; Maaşlar";
                    case "vi": return "Tiền lương";
                    default: return "Wages &amp; salaries";
                }
            }
        }

        /// <summary>
        /// The widest case list in this part, including both "zh-CN" and "zh-TW". Any other Chinese
        /// tag still reaches the default. The "lv", "mt", "nl", "ro", "sq" and "sw" entries return
        /// the same text as the default, so deleting any of them would not change what those codes
        /// display.
        /// </summary>
        internal static string Website {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "af": return "Webwerf";
                    case "ar": return "الموقع الإلكتروني";
                    case "az": return "İnternet səhifəsi";
                    case "bg": return "Интернет страница";
                    case "bn": return "ওয়েবসাইট";
                    case "bs": return "Internet stranica";
                    case "cs": return "Webové stránky";
                    case "da": return "Hjemmeside";
                    case "de": return "Webseite";
                    case "dv": return "ވެބްސައިޓް";
                    case "el": return "Δικτυακός τόπος";
                    case "es": return "Sitio web";
                    case "et": return "www-aadress";
                    case "fa": return "وب سایت";
                    case "fi": return "Verkkosivusto";
                    case "fr": return "Site Web";
                    case "fy": return "Webside";
                    case "gl": return "Páxina web";
                    case "gu": return "વેબસાઈટ";
                    case "he": return "אתר אינטרנט";
                    case "hi": return "संकेतस्थल";
                    case "hr": return "Internet stranica";
                    case "hu": return "Weboldal";
                    case "hy": return "Կայք";
                    case "id": return "Situs";
                    case "is": return "Vefsíða";
                    case "it": return "Sito web";
                    case "ja": return "ウェブサイト";
                    case "ka": return "ვებგვერდი";
                    case "kk": return "Сайт";
                    case "kn": return "ವೆಬ್ಸೈಟ್";
                    case "ko": return "웹사이트";
                    case "lt": return "Interneto svetainėje";
                    case "lv": return "Website";
                    case "mk": return "Веб-страница";
                    case "mn": return "Цахим хуудас";
                    case "ms": return "Laman Web";
                    case "mt": return "Website";
                    case "nl": return "Website";
                    case "no": return "Nettsted";
                    case "pl": return "Strona WWW";
                    case "pt": return "Site da Web";
                    case "ro": return "Website";
                    case "ru": return "Веб-сайт";
                    case "sk": return "Webové stránky";
                    case "sl": return "Spletna stran";
                    case "sq": return "Website";
                    case "sr": return "Internet prezentacija";
                    case "sv": return "Webbplats";
                    case "sw": return "Website";
                    case "ta": return "இணையத்தளம்";
                    case "te": return "వెబ్ సైట్";
                    case "th": return "เว็บไซต์";
                    case "tr": return "Web sitesi";
                    case "uk": return "Веб-сайт";
                    case "ur": return "ویب سائٹ";
                    case "vi": return "Trang web";
                    case "zh-CN": return "网站";
                    // "zh-TW" is present here but in no other property of this part. Every other
                    // property returns English for that Name.
                    case "zh-TW": return "網站";
                    default: return "Website";
                }
            }
        }

        /// <summary>
        /// Several translations are full phrases much longer than the English. Examples are the
        /// Arabic entry and the Portuguese entry, so any layout that shows this label needs room
        /// for text of very different lengths. The "hu", "it" and "tr" codes have no entry and get
        /// English.
        /// </summary>
        internal static string WindowFacedEnvelope {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "خاص بالمغلف الذي يحتوي على نافذه شفافه لاظهار العنوان";
                    case "da": return "Vindues konvolut";
                    case "de": return "Sichtfensterumschlag";
                    case "el": return "Φάκελος με παράθυρο";
                    case "es": return "Sobre con Ventana";
                    case "et": return "Aknaga kirjaümbrik";
                    case "fi": return "Ikkunakirjekuori";
                    case "fr": return "Enveloppe à fenêtre";
                    case "id": return "Kolom Data Penerima";
                    case "is": return "Gluggaumslag";
                    case "nl": return "Vensterenvelop";
                    case "no": return "Konvolutt med Vindu";
                    case "pl": return "Koperty z okienkiem";
                    case "pt": return "Janela no envelope para endereço postal";
                    case "ru": return "Конверт с окошком";
                    case "sr": return "Koverat sa prorezom za adresu";
                    case "ta": return "சாளர முக உறை";
                    case "vi": return "Cửa sổ trên mặt phong bì";
                    default: return "Window Faced Envelope";
                }
            }
        }

        /// <summary>
        /// Label text with its own case list. "it", "pl" and "tr" are among the codes that return
        /// the English "Work in progress".
        /// </summary>
        internal static string WorkInProgress {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da": return "Igangværende arbejde";
                    case "de": return "In Arbeit";
                    case "dv": return "މަސައްކަތް ކުރިިޔަށްދަނީ";
                    case "el": return "Εργασία σε εξέλιξη";
                    case "es": return "Trabajo en curso";
                    case "et": return "Lõpetamata toodang";
                    case "fi": return "Keskeneräinen työ";
                    case "fr": return "En-cours de production";
                    case "hu": return "Folyamatban";
                    case "id": return "Pengerjaan sedang berlangsung";
                    case "is": return "Verk í vinnslu";
                    case "nl": return "Werk in uitvoering";
                    case "no": return "Arbeid pågår";
                    case "pt": return "Trabalho em andamento";
                    case "ru": return "Учетное время";
                    case "sr": return "Rad u toku";
                    case "ta": return "நடந்துகொண்டிருக்கும் வேலை";
                    case "vi": return "Chi phí sản xuất kinh doanh dở dang";
                    default: return "Work in progress";
                }
            }
        }

        /// <summary>
        /// Most translations extend the matching WorkInProgress entry with a dash and a second
        /// word, so the two labels read as a pair. They are separate switches, though, and editing
        /// one translation does not update the other. Unlike WorkInProgress, this list has no "dv",
        /// "hu" or "sr" case, so those codes pair a translated WorkInProgress with an English one
        /// here.
        /// </summary>
        internal static string WorkInProgressMovement {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da": return "Igangværende arbejde - bevægelser";
                    case "de": return "halbfertige Erzeugnisse - Bewegung";
                    case "el": return "Εργασία σε εξέλιξη - κίνηση";
                    case "es": return "Trabajo en progreso - movimiento";
                    case "et": return "Lõpetamata toodang - muutus";
                    case "fi": return "Keskeneräinen työ - muutos";
                    case "fr": return "En-cours de production - variation";
                    case "id": return "Pengerjaan sedang berlangsung - mutasi";
                    case "is": return "Verk í vinnslu - Hreyfing";
                    case "nl": return "Werk in uitvoering - mutatie";
                    case "no": return "Arbeid pågår - bevegelse";
                    case "pt": return "Trabalho em andamento";
                    case "ru": return "Учетное время – движение";
                    case "ta": return "நடந்துகொண்டிருக்கும் வேலை - இயக்கம்";
                    case "vi": return "Hoạt động - Sản xuất kinh doanh dở dang";
                    default: return "Work in progress - movement";
                }
            }
        }

        /// <summary>
        /// Paired with WriteOn below. The two case lists are identical except that this one also
        /// has "fr". So for French this returns "Extourne", while WriteOn returns the English
        /// "Write-on".
        /// </summary>
        internal static string WriteOff {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da": return "Afskrivning";
                    case "de": return "Abbuchung";
                    case "dv": return "ރައިޓް-އޯފް";
                    case "el": return "Παραγραφή";
                    case "es": return "Liquidar";
                    case "et": return "Mahakanne";
                    case "fi": return "Oikaisu";
                    case "fr": return "Extourne";
                    case "id": return "Penghapusan Kredit";
                    case "is": return "Afskrift";
                    case "nl": return "Afschrijven";
                    case "no": return "Avrunding";
                    case "pt": return "Liquidar";
                    case "ru": return "Списание";
                    case "sr": return "Otpis";
                    case "ta": return "தள்ளுபடி செய்";
                    case "vi": return "Xóa sổ (khoản đã thanh toán)";
                    default: return "Write-off";
                }
            }
        }

        /// <summary>
        /// Counterpart of WriteOff, with the same codes apart from "fr". As a worked case, Name
        /// "ru" yields "Начисление" here and "Списание" from WriteOff.
        /// </summary>
        internal static string WriteOn {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da": return "Opskrivning";
                    case "de": return "Gutschrift";
                    case "dv": return "ރައިޓް-އޯން";
                    case "el": return "Ακύρωση παραγραφής";
                    case "es": return "No liquidar";
                    case "et": return "Sissekanne";
                    case "fi": return "Ylöskirjaus";
                    case "id": return "Penimbulan Kredit";
                    case "is": return "Skrifa á";
                    case "nl": return "Opvoeren";
                    case "no": return "Oppskrivning";
                    case "pt": return "Não Liquidar";
                    case "ru": return "Начисление";
                    case "sr": return "Pripis";
                    case "ta": return "தள்ளுபடி நீக்கு";
                    case "vi": return "Ghi sổ";
                    default: return "Write-on";
                }
            }
        }

        /// <summary>
        /// Returns a composite-format template, not finished text; the {0} slot is filled by the
        /// caller's formatting. The position of the amount differs by language. With 150, the
        /// default gives "150 Cr", "fr" gives "Cr 150", "ru" gives "Кт 150" and "ro" gives "150C"
        /// with no space. Code that builds or parses these strings must not assume the number comes
        /// first or is followed by a space.
        /// </summary>
        internal static string XXX_Cr {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "دائن {0}\u200E";
                    case "az": return "{0} Avans";
                    case "bg": return "{0} Cr";
                    case "bn": return "ক্রে. {0}";
                    case "da": return "{0} + kr.";
                    case "de": return "{0} Kr";
                    case "dv": return "{0} ކްރެޑިޓް";
                    case "el": return "{0} Πι.";
                    case "es": return "{0} Cred";
                    case "et": return "{0} Cr";
                    case "fa": return "بس {0}";
                    case "fi": return "{0} Kredit";
                    case "fr": return "Cr {0}";
                    case "fy": return "{0} Cr";
                    case "gl": return "{0} Cr";
                    case "hr": return "{0} Potražuje";
                    case "hu": return "{0} követel";
                    case "id": return "{0} Kr";
                    case "is": return "{0} Cr";
                    case "it": return "{0} Cr";
                    case "lt": return "{0} Kr";
                    case "mk": return "{0} Побарува";
                    case "mn": return "{0} Кт";
                    case "ms": return "{0} Cr";
                    case "nl": return "{0} Cr";
                    case "no": return "{0} kr (kredit)";
                    case "pl": return "{0} Cr";
                    case "pt": return "{0} Cr";
                    case "ro": return "{0}C";
                    case "ru": return "Кт {0}";
                    case "sl": return "{0} Dr";
                    case "sr": return "{0} kredit";
                    case "ta": return "{0} வ";
                    case "th": return "{0} เครดิต";
                    case "tr": return "{0} Alacak";
                    case "uk": return "{0} К-т";
                    case "ur": return "\u200E{0}\u200E کریڈٹ";
                    case "vi": return "{0} Ghi Có";
                    case "zh-CN": return "贷额{0}";
                    default: return "{0} Cr";
                }
            }
        }

        /// <summary>
        /// One form per language, with no branch that depends on the count. The number only fills
        /// {0}: for 3 the default gives "3 days", "de" gives "3 Tage" and "dv" gives the number
        /// wrapped in left-to-right marks before the word.
        /// </summary>
        internal static string XXX_days {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "{0} أيام";
                    case "da": return "{0} dage";
                    case "de": return "{0} Tage";
                    case "dv": return "\u200E{0}\u200E ދުވަސް";
                    case "el": return "{0} ημέρες";
                    case "es": return "{0} días";
                    case "et": return "{0} päeva";
                    case "fi": return "{0} päivää";
                    case "fr": return "{0} jours";
                    case "hu": return "{0} nap";
                    case "id": return "{0} hari";
                    case "is": return "{0} dagar";
                    case "kk": return "{0} күндердің";
                    case "lt": return "{0} dienos";
                    case "nl": return "{0} dagen";
                    case "no": return "{0} dager";
                    case "pl": return "{0} dni";
                    case "pt": return "{0} dias";
                    case "ru": return "{0} дней";
                    case "sr": return "{0} dana";
                    case "ta": return "{0} நாட்கள்";
                    case "tr": return "{0} gün";
                    case "vi": return "{0} ngày";
                    default: return "{0} days";
                }
            }
        }

        /// <summary>
        /// Has exactly the same language codes as XXX_Cr. For any Name, a debit and a credit label
        /// therefore come out in the same language, either both translated or both English. Word
        /// order can still differ between the pair. With 150, "fr" gives "Cr 150" from XXX_Cr but
        /// "150 Dr" here, while "zh-CN" gives "借额150" and the default "150 Dr".
        /// </summary>
        internal static string XXX_Dr {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "مدين {0}\u200E";
                    case "az": return "{0} Borc";
                    case "bg": return "{0} Dr";
                    case "bn": return "ডে. {0}";
                    case "da": return "{0} - kr.";
                    case "de": return "{0} Lastschriften";
                    case "dv": return "{0} ޑެބިޓް";
                    case "el": return "{0} Χρ.";
                    case "es": return "{0} Deb";
                    case "et": return "{0} Dr";
                    case "fa": return "بد {0}";
                    case "fi": return "{0} Debet";
                    case "fr": return "{0} Dr";
                    case "fy": return "{0} Dr";
                    case "gl": return "{0} Dr";
                    case "hr": return "{0} Duguje";
                    case "hu": return "{0} tartozik";
                    case "id": return "{0} Db";
                    case "is": return "{0} Dr";
                    case "it": return "{0} Db";
                    case "lt": return "{0} Db";
                    case "mk": return "{0} Должи";
                    case "mn": return "{0} Дт";
                    case "ms": return "{0} Dr";
                    case "nl": return "{0} Dr";
                    case "no": return "{0} kr (debet)";
                    case "pl": return "{0} Dr";
                    case "pt": return "{0} Db";
                    case "ro": return "{0} D";
                    case "ru": return "Дт {0}";
                    case "sl": return "{0} Br";
                    case "sr": return "{0} zaduženje";
                    case "ta": return "{0} ப";
                    case "th": return "{0} เดบิต";
                    case "tr": return "{0} Borç";
                    case "uk": return "{0} Д-т";
                    case "ur": return "\u200E{0}\u200E ڈابٹ";
                    case "vi": return "{0} Ghi Nợ";
                    case "zh-CN": return "借额{0}";
                    default: return "{0} Dr";
                }
            }
        }

        /// <summary>
        /// Template for a transaction count. Spacing comes from each entry: with 12 the default
        /// gives "12 transactions", but "pt" gives "12Transações" because its template has no space
        /// after the placeholder.
        /// </summary>
        internal static string XXX_Transactions {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "{0} حركات";
                    case "da": return "{0} transaktioner";
                    case "de": return "{0} Transaktionen";
                    case "dv": return "\u200E{0}\u200E ޓްރާންސެކްޝަންތައް";
                    case "el": return "{0} κινήσεις";
                    case "es": return "{0} transacciones";
                    case "et": return "{0} tehingut";
                    case "fi": return "{0} tapahtumaa";
                    case "fr": return "{0} écritures";
                    case "hu": return "{0} tranzakció";
                    case "id": return "{0} Transaksi";
                    case "is": return "{0} færslur";
                    case "lt": return "{0} transakcijų";
                    case "mk": return "{0} трансакции";
                    case "nl": return "{0} transacties";
                    case "no": return "{0} transaksjoner";
                    case "pl": return "{0} transakcji";
                    case "pt": return "{0}Transações";
                    case "ru": return "{0} сделки";
                    case "sr": return "{0} transakcija";
                    case "ta": return "{0} பரிமாற்றங்கள்";
                    case "vi": return "{0} giao dịch";
                    default: return "{0} transactions";
                }
            }
        }

        /// <summary>
        /// Mostly abbreviated units appended to {0}. With 8, the default gives "8h", "de" gives
        /// "8S", "nl" gives "8 h" and "ru" gives "8 ч.". Spacing and punctuation differ per entry,
        /// so output length is not predictable from the number alone.
        /// </summary>
        internal static string XxxHours {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "{0} ساعة";
                    case "da": return "{0} timer";
                    case "de": return "{0}S";
                    case "dv": return "\u200E{0}\u200E ގަޑި";
                    case "el": return "{0}ω";
                    case "es": return "{0}h";
                    case "et": return "{0}tundi";
                    case "fi": return "{0}h";
                    case "fr": return "{0}h";
                    case "id": return "{0} jam";
                    case "is": return "{0} vinnust";
                    case "kk": return "{0} сағ";
                    case "lt": return "{0}h";
                    case "nl": return "{0} h";
                    case "no": return "{0}t";
                    case "pt": return "{0}h";
                    case "ru": return "{0} ч.";
                    case "sr": return "{0} č";
                    case "ta": return "{0} மணி";
                    case "vi": return "{0} giờ";
                    default: return "{0}h";
                }
            }
        }

        /// <summary>
        /// Covers exactly the same codes as XxxHours. An hour value and a minute value formatted
        /// for one Name are therefore both translated or both English. With 45, the default gives
        /// "45m", "fi" gives "45min" and "lt" gives "45min.".
        /// </summary>
        internal static string XxxMinutes {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "{0} دقيقة";
                    case "da": return "{0} min.";
                    case "de": return "{0}M";
                    case "dv": return "\u200E{0}\u200E މިނިޓް";
                    case "el": return "{0}λ";
                    case "es": return "{0}m";
                    case "et": return "{0}minutit";
                    case "fi": return "{0}min";
                    case "fr": return "{0}min";
                    case "id": return "{0} menit";
                    case "is": return "{0} min";
                    case "kk": return "{0} мин";
                    case "lt": return "{0}min.";
                    case "nl": return "{0} min";
                    case "no": return "{0}m";
                    case "pt": return "{0}m";
                    case "ru": return "{0} мин.";
                    case "sr": return "{0} m";
                    case "ta": return "{0} நிமிடம்";
                    case "vi": return "{0} phút";
                    default: return "{0}m";
                }
            }
        }

        /// <summary>
        /// Template for a count of hidden reports; with 2 the default gives "2 reports hidden".
        /// This list has "ar", "hu" and "lt" but not "fr" or "ru". XxxTabsHidden is the other way
        /// round, so a French or Russian page can show one of these messages translated and the
        /// other in English.
        /// </summary>
        internal static string XxxReportsHidden {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "{0} تقرير مخفي";
                    case "da": return "{0} skjulte rapporter";
                    case "de": return "{0} Berichte ausgeblendet";
                    case "dv": return "\u200E{0}\u200E ރިޕޯޓްތައް ފޮރިުވިފައި";
                    case "el": return "{0} κρυφές αναφορές";
                    case "es": return "{0} reportes ocultos";
                    case "et": return "{0} aruannet peidetud";
                    case "fi": return "{0} piilotettu raportti";
                    case "hu": return "{0} rejtett riport";
                    case "id": return "{0} laporan tersembunyi";
                    case "is": return "{0} skilaboð falin";
                    case "lt": return "{0} paslėptų ataskaitų";
                    case "nl": return "{0} verborgen rapporten";
                    case "no": return "{0} skjulte rapporter";
                    case "pt": return "{0} relatórios escondidos";
                    case "ta": return "{0} அறிக்கைகள் மறைக்கப்பட்டுள்ளது";
                    case "tr": return "{0} rapor gizli";
                    case "vi": return "{0} báo cáo ẩn";
                    default: return "{0} reports hidden";
                }
            }
        }

        /// <summary>
        /// Same shape as XxxReportsHidden, but the case list differs as described there. With 4,
        /// the default gives "4 tabs hidden" and "fr" gives "4 onglets cachés".
        /// </summary>
        internal static string XxxTabsHidden {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "da": return "{0} faner skjult";
                    case "de": return "{0} Reiter ausgeblendet";
                    case "dv": return "\u200E{0}\u200E ޓެބް (ފޮރުވިފައި)";
                    case "el": return "{0} καρτέλες κρυφές";
                    case "es": return "{0} pestañas ocultas";
                    case "et": return "{0} nuppu on peidetud";
                    case "fi": return "{0} piilotettua sarakemerkkiä";
                    case "fr": return "{0} onglets cachés";
                    case "id": return "{0} Tab Tersembunyi";
                    case "is": return "{0} flibbar faldir";
                    case "nl": return "{0} menu opties verborgen";
                    case "no": return "{0} skjulte faner";
                    case "pt": return "{0} separadores escondidos";
                    case "ru": return "{0} закладок спрятано";
                    case "ta": return "{0} கீற்றுகள் மறைக்கப்பட்டுள்ளது";
                    case "tr": return "{0} sekme gizli";
                    case "vi": return "{0} tab ẩn";
                    default: return "{0} tabs hidden";
                }
            }
        }

        /// <summary>
        /// Plain label with a fairly wide list that includes "bg", "mk", "pl" and "sl". Those codes
        /// get a translated Year even where neighbouring labels in this part fall back to English.
        /// </summary>
        internal static string Year {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "السنة";
                    case "bg": return "Година";
                    case "da": return "År";
                    case "de": return "Jahr";
                    case "dv": return "އަހަރު";
                    case "el": return "Έτος";
                    case "es": return "Año";
                    case "et": return "Aasta";
                    case "fi": return "Vuosi";
                    case "fr": return "Année";
                    case "hu": return "Év";
                    case "id": return "Tahun";
                    case "is": return "Ár";
                    case "it": return "Anno";
                    case "lt": return "Metai";
                    case "mk": return "Година";
                    case "nl": return "Jaar";
                    case "no": return "År";
                    case "pl": return "Rok";
                    case "pt": return "Ano";
                    case "ru": return "Год";
                    case "sl": return "Leto";
                    case "sr": return "Godina";
                    case "ta": return "வருடம்";
                    case "tr": return "Yıl";
                    case "vi": return "Năm";
                    default: return "Year";
                }
            }
        }

        /// <summary>
        /// The default "Yes" is returned for every code not listed. That includes "bg", "mk" and
        /// "sl", which are translated in Username and Year but not here, so a dialog built from
        /// these properties can mix languages for those codes.
        /// </summary>
        internal static string Yes {
            get {
                switch (LanguageInfo.Current.Name) {
                    case "ar": return "نعم";
                    case "da": return "Ja";
                    case "de": return "Ja";
                    case "dv": return "އާނ";
                    case "el": return "Ναι";
                    case "es": return "Sí";
                    case "et": return "Jah";
                    case "fi": return "Kyllä";
                    case "fr": return "Oui";
                    case "hu": return "Igen";
                    case "id": return "Iya";
                    case "is": return "Já";
                    case "it": return "Si";
                    case "kk": return "Иә";
                    case "lt": return "Taip";
                    case "nl": return "Ja";
                    case "no": return "Ja";
                    case "pl": return "Tak";
                    case "pt": return "Sim";
                    case "ru": return "Да";
                    case "sr": return "Da";
                    case "ta": return "ஆம்";
                    case "tr": return "Evet";
                    case "vi": return "Có";
                    default: return "Yes";
                }
            }
        }
    }
}
