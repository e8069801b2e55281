/*
 * Supplies interface text in several languages. Each static property below holds one phrase. On
 * every read it switches on the name of the current language from LanguageInfo.Current and returns
 * the matching translation. A name with no case of its own, including null, reaches the default
 * branch, which returns the English text also shown in that property's summary. Nothing is cached
 * or shared between the properties, and no call order is needed. Each property has its own list of
 * language codes, so one language can get translated text for one phrase and English for another.
 */
namespace ManagerServer.Globalization
{
	static internal partial class Strings
	{
		/// <summary>Internal information</summary>
		static internal string Internal_information
		{
			// The language is looked up on each read rather than stored, so a change of current
			// language shows up on the next read. Each branch returns a string literal, so
			// repeated reads for one language give the same interned string instance.
			get
			{
				// A C# string switch uses exact, case-sensitive equality. Only a name spelled
				// exactly like a label matches: 'fr' returns the French text, but 'FR' or 'fr-FR'
				// match nothing and get the English default.
				switch (LanguageInfo.Current.Name)
				{
					// The labels are in alphabetical order only to make them easier to read,
					// because a string switch picks the equal label wherever it sits. C# rejects a
					// duplicate case label at compile time, so adding a language means adding one
					// new, unique case.
					case "ar": return "معلومات داخلية";
					case "az": return "Daxili məlumat";
					case "bg": return "Вътрешна информация";
					case "bn": return "অভ্যন্তরীণ তথ্য";
					case "bs": return "Interne informacije";
					case "cs": return "Vnitřní informace";
					case "da": return "Intern information";
					case "de": return "Interne Information";
					case "dv": return "އިންޓާނަލް އިންފޯރމޭޝަން";
					case "el": return "Εσωτερικές πληροφορίες";
					case "es": return "Información Interna";
					case "et": return "Siseinfo";
					case "fa": return "اطلاعات داخلی سازمان";
					case "fi": return "Sisäinen tiedotus";
					case "fr": return "Information interne";
					case "fy": return "Ynterne ynformaasje";
					case "gl": return "Información interna";
					case "hr": return "Interna informacija";
					case "hu": return "Belső megjegyzés";
					case "id": return "Informasi Internal";
					case "is": return "Athugasemdir fyrirtækis";
					case "it": return "Informazioni Interne";
					case "ka": return "შიდა ინფორმაცია";
					case "lt": return "Vidinė informacija";
					case "mk": return "Интерна информација";
					case "ms": return "Maklumat dalaman";
					case "ne": return "भित्रि जानकारी";
					case "nl": return "Interne informatie";
					case "no": return "Internt notat";
					case "pl": return "Informacje wewnętrzne";
					case "pt": return "Informação Interna";
					case "ro": return "Informații interne";
					case "ru": return "Внутренняя информация";
					case "sl": return "Interne informacije";
					case "sr": return "Interne informacije";
					case "sv": return "Intern information";
					case "ta": return "உள்ளக தகவல்";
					case "th": return "ข้อมูลภายใน";
					case "tr": return "Açıklama";
					case "uk": return "Внутрішня інформація";
					case "vi": return "Thông tin nội bộ";

					// Reached by any name without a label above, and also by a null name, because
					// null equals no constant label. Keeping this text the same as the summary
					// keeps the doc comment true for the fallback.
					default: return "Internal information";
				}
			}
		}
		/// <summary>Invalid username or password. Please try again.</summary>
		static internal string InvalidUsernameOrPassword
		{
			// Only the 'fr' value in this getter contains an HTML character reference. The other
			// values contain no markup characters, so they read the same whether or not a caller
			// escapes them for HTML.
			get
			{
				// This phrase covers fewer languages than Internal_information. Codes such as
				// 'az', 'bg' and 'it' have no label here, so with a current name of 'it' the label
				// above is Italian but this message is English.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "خطأ في إسم المستخدم أو في كلمة السر. فضلاً حاول مرة أخرى.";
					case "da": return "Forkert brugernavn eller password. Prøv venligst igen.";
					case "de": return "Ungültiger Benutzername oder Password. Bitte erneut versuchen.";
					case "dv": return "ޔޫސާނަން ނުވަތަ ޕާސްވޯޑް ރަގަޅެއްނޫން. އަލުން ލިޔޭ";
					case "el": return "Λανθασμένο όνομα ή κωδικός χρήστη. Παρακαλώ προσπαθήστε ξανά.";
					case "es": return "Nombre de usuario o contraseña incorrecto. Intente nuevamente.";
					case "et": return "Vale kasutajanimi või salasõna! Proovi uuesti!";
					case "fi": return "Virheellinen käyttäjänimi tai salasana. Yritä uudelleen.";
					// The apostrophe is stored as the HTML character reference &#39;. It shows as
					// an apostrophe only when the text goes into HTML without further escaping. If
					// the text is escaped again, or used outside HTML, the reference characters
					// appear literally.
					case "fr": return "Nom d&#39;utilisateur ou mot de passe incorrect. Veuillez réessayer.";
					// Values are returned exactly as written, with their own capitalisation and
					// punctuation. Nothing here trims text, changes its case or adds a full stop,
					// so a caller that needs uniform formatting must apply it.
					case "hr": return "pogrešno korisničko ime ili lozinka. molim pokušajte ponovo";
					case "hu": return "Érvénytelen felhasználó név, vagy jelszó... Próbálja újra!";
					case "id": return "Username atau password tidak valid . Silakan coba lagi.";
					case "is": return "Rangt valið notendanafn eða leyniorð. Vinsamlegast reynið aftur";
					case "lt": return "Neteisingas Naudotojo vardas arba slaptažodis. Bandykite dar kartą.";
					case "mk": return "Невалидно корисничко име или лозинка. Обидете се повторно.";
					case "nl": return "Ongeldige gebruikersnaam of wachtwoord. Probeer het nog eens.";
					case "no": return "Feil brukernavn eller passord. Vennligst prøv igjen";
					case "pl": return "Nieprawidłowa nazwa użytkownika lub hasło. Spróbuj ponownie.";
					case "pt": return "Nome de usuário ou senha inválida. Por favor, tente novamente.";
					case "ru": return "Неверный логин или пароль. Пожалуйста, попробуйте еще раз";
					case "sl": return "Neveljavno Uporabniško ime ali Geslo. Poiskusite ponovno.";
					case "sr": return "Netačno korisničko ime ili šifra. Molimo vas probajte ponovo.";
					case "ta": return "தவறான கடவுச்சொல் அல்லது பயனாளர் பெயர். மீண்டும் முயற்சிக்கவும்.";
					case "tr": return "Geçersiz kullanıcı adı veya şifre. Lütfen tekrar deneyin";
					case "vi": return "Tên truy nhập hoặc mật khẩu không hợp lệ. Xin vui lòng thử lại.";

					// English fallback for every name not listed in this switch, including null.
					default: return "Invalid username or password. Please try again.";
				}
			}
		}
		/// <summary>Inventory on hand</summary>
		static internal string Inventory_on_hand
		{
			// Follows the same pattern as the other getters: one switch per read, one literal per
			// language, and English when no label matches.
			get
			{
				// Several languages share a word here: 'es', 'gl' and 'it' each return the same
				// text through their own labels. A C# case label holds one constant, so shared
				// text still needs one label per code.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "المخزون الحالي";
					case "az": return "Balansda olan inventar";
					case "bg": return "Материални запаси";
					case "bn": return "সমাপনি মজুদ পণ্য";
					case "bs": return "Lager";
					case "da": return "Nuværende beholdning";
					case "de": return "Lagerbestand";
					case "dv": return "އިންވެންޓްރީ އޮން ހޭންޑް";
					case "el": return "Απόθεμα";
					case "es": return "Inventario";
					case "et": return "Vaba kaubavaru";
					case "fa": return "موجودی کالائی";
					case "fi": return "Varastosaldo";
					case "fr": return "Inventaire en main";
					case "fy": return "Ynventaris yn foarried";
					case "gl": return "Inventario";
					case "hr": return "Raspoložive zalihe";
					case "hu": return "Eszközök";
					case "id": return "Persediaan Barang";
					case "is": return "Birgðir á lager";
					case "it": return "Inventario";
					case "mk": return "Залиха";
					case "ms": return "Inventori di tangan";
					case "nl": return "Inventaris op voorraad";
					case "no": return "Eiendeler";
					case "pl": return "Zapasy";
					case "pt": return "Inventário Actual";
					case "ru": return "Товар на складе";
					case "sl": return "Na zalogi";
					case "sr": return "Inventar";
					case "ta": return "சரக்கு கையிருப்பு";
					case "th": return "สินค้าคงคลัง";
					case "tr": return "Stok";
					case "uk": return "Матеріальні запаси";
					case "vi": return "Hàng tồn kho hiện có";

					// Reached by names absent from this list, such as 'cs' or 'lt'. Both of those
					// do have labels in Internal_information, so they get translated text there
					// and English here.
					default: return "Inventory on hand";
				}
			}
		}
		/// <summary>Inventory Item</summary>
		static internal string InventoryItem
		{
			// The singular and plural item properties are separate getters with separate literals.
			// Editing one translation does not change the other, so a change of term needs both
			// edited.
			get
			{
				// This getter has nineteen explicit labels. A current name of 'fr' has no label
				// here, so it falls through to the English default below.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "صنف المخزون";
					case "da": return "Lagervare";
					case "de": return "Inventarposten";
					case "dv": return "އިންވެންޓްރީ އައިޓަމް";
					case "el": return "Είδος Αποθήκης";
					case "es": return "Artículo de Inventario";
					case "et": return "Laoartikkel";
					case "fi": return "Varastonimike";
					case "hu": return "Eszköz";
					case "id": return "Jenis Persediaan Barang";
					case "is": return "Skrá lið";
					case "nl": return "Voorraad Item";
					case "no": return "Lager Vare";
					case "pt": return "Inventário de bens";
					case "ru": return "Товар";
					case "sr": return "Stavka inventara";
					case "ta": return "சரக்கு பொருள்";
					case "tr": return "Stok Ürünü";
					case "vi": return "Mục hàng tồn kho";

					// Returned for every name outside the nineteen labels above, including null.
					default: return "Inventory Item";
				}
			}
		}
		/// <summary>Inventory Items</summary>
		static internal string InventoryItems
		{
			// The plural phrase has its own switch and its own language list, independent of
			// InventoryItem.
			get
			{
				// 'pl' has a label here but none in InventoryItem. A current name of 'pl'
				// therefore gives a translated plural beside an English singular.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "بنود المخزون";
					case "da": return "Lagervare";
					case "de": return "Inventargegenstände";
					case "dv": return "އިންވެންޓްރީ އައިޓަމްތައް";
					case "el": return "Αποθήκη";
					case "es": return "Artículos de Inventario";
					case "et": return "Laoartiklid";
					case "fi": return "Varastonimikkeet";
					case "hu": return "Leltár tétel";
					case "id": return "Persediaan Barang";
					case "is": return "Birgðir";
					case "nl": return "Voorraad";
					case "no": return "Lager Varer";
					case "pl": return "Asortyment";
					case "pt": return "Inventário de bens";
					case "ru": return "Товары";
					case "sr": return "Stavke inventara";
					case "ta": return "சரக்கு பொருட்கள்";
					case "tr": return "Stok Ürünleri";
					case "vi": return "Mục hàng tồn kho";

					// English fallback, used when the current name matches none of the labels
					// above.
					default: return "Inventory Items";
				}
			}
		}
		/// <summary>Inventory Movement</summary>
		static internal string InventoryMovement
		{
			// The language check happens on each read, so a heading fetched before a language
			// change keeps the old text until it is read again.
			get
			{
				// 'fr' has a label here but none in InventoryItem or InventoryItems. Which phrases
				// appear in French depends on each getter's own labels, not on any shared table.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "حركة دوران المخزون";
					case "da": return "Lager ændringer";
					case "de": return "Bestandsbewegung";
					case "dv": return "އިންވެންޓްރީ މޫވްމަންޓް";
					case "el": return "Κίνηση Αποθεμάτων";
					case "es": return "Movimiento de Inventario";
					case "et": return "Laoartiklite liikumine";
					case "fi": return "Varaston muutokset";
					case "fr": return "Variation des stocks";
					case "hu": return "Eszköz változások";
					case "id": return "Mutasi Persediaan Barang";
					case "is": return "Breytingar á stöðu, lager, flutningar";
					case "nl": return "Wijzigingen in Voorraad";
					case "no": return "Lager Bevegelse";
					case "pt": return "Movimento de Inventário";
					case "ru": return "Движения товаров";
					case "sr": return "Kretanje inventara";
					case "ta": return "சரக்கு அசைவுகள்";
					case "vi": return "Hoạt động hàng tồn kho";

					// English fallback, reached also by 'pl', which has a label in InventoryItems
					// but not here.
					default: return "Inventory Movement";
				}
			}
		}
		/// <summary>Inventory Profit Margin</summary>
		static internal string InventoryProfitMargin
		{
			// Same lookup as the other getters, with a list of sixteen languages.
			get
			{
				// 'hu' and 'sr' have labels in InventoryMovement but not here, so those names
				// reach the English default for this phrase.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "هامش الربع لأصناف المخزون";
					case "da": return "Lager dækningsbidrag";
					case "de": return "Bestands-Gewinn-Spanne";
					case "dv": return "އިންވެންޓްރީ ޕްރޮފިޓް މާޖިން";
					case "el": return "Περιθώριο Κέρδους Απογραφής";
					case "es": return "Margen de Ganancia de Inventario";
					case "et": return "Laoartiklite kasumimarginaal";
					case "fi": return "Varaston katetuotto";
					case "id": return "Margin Laba Persediaan Barang";
					case "is": return "Breyting - Hagnaður Framlegð";
					case "nl": return "Winst Marge op Voorraad";
					case "no": return "Lager Resultat Margin";
					case "pt": return "Margem de Lucro do Inventário";
					case "ru": return "Прибыльность товаров";
					case "ta": return "சரக்கு லாப விகிதம்";
					case "vi": return "Tỷ suất lợi nhuận hàng tồn kho";

					// Default for unlisted or null names.
					default: return "Inventory Profit Margin";
				}
			}
		}
		/// <summary>Inventory Quantity Movement</summary>
		static internal string InventoryQuantityMovement
		{
			// Shares its language list with InventoryValueMovement below: the same thirteen codes
			// in both.
			get
			{
				// Because the two lists are identical, the quantity and value headings always come
				// out in the same language. Neither lists 'ar' or 'pt', so with 'ar' both return
				// English, for example 'Inventory Quantity Movement' here.
				switch (LanguageInfo.Current.Name)
				{
					case "da": return "Lagerbevægelser - antal";
					case "de": return "Bestandsmengenbewegung";
					case "dv": return "އިންވެންޓަރީގެ އަދަދަށް އަންނަ ބަދަލު";
					case "el": return "Κινήσεις Απογραφής - Ποσότητα";
					case "es": return "Movimiento de Inventario en Cantidades";
					case "et": return "Laoartiklite koguste muutus";
					case "fi": return "Varastonmuutos";
					case "is": return "Birgðir fjöldi hreyfinga";
					case "nl": return "Voorraadaantal verplaatsen";
					case "no": return "Inventar Antall bevegelse";
					case "ru": return "Движения товара по количеству";
					case "ta": return "அளவுகளின்படி சரக்கு அசைவுகள்";
					case "vi": return "Hoạt động số lượng hàng tồn kho";

					// English text, reached by every name outside the thirteen labels.
					default: return "Inventory Quantity Movement";
				}
			}
		}
		/// <summary>Inventory Value Movement</summary>
		static internal string InventoryValueMovement
		{
			// Pairs with InventoryQuantityMovement. Adding a language to one without the other
			// would let the two headings come out in different languages.
			get
			{
				// Same thirteen labels as InventoryQuantityMovement, checked label by label.
				switch (LanguageInfo.Current.Name)
				{
					case "da": return "Laver bevægelser - værdi";
					case "de": return "Bestandswertebewegung";
					case "dv": return "އިންވެންޓްރީގެ އަގުމަގަށް އަންނަ ބަދަލު";
					case "el": return "Κινήσεις Απογραφής - Αξία";
					case "es": return "Movimiento de Inventario en Valores";
					case "et": return "Laoartiklite väärtuse muutus";
					case "fi": return "Varastoarvon muutos";
					case "is": return "Birgðir verðmæti hreyfinga";
					case "nl": return "Inventaris waarde verplaatsen";
					case "no": return "Inventar Verdi bevegelse";
					case "ru": return "Движения товара по стоимости";
					case "ta": return "மதிப்பின்படி சரக்கு அசைவுகள்";
					case "vi": return "Hoạt động giá trị hàng tồn kho";

					// Default for any other name, including 'ar' and 'pt'.
					default: return "Inventory Value Movement";
				}
			}
		}
		/// <summary>Invoice</summary>
		static internal string Invoice
		{
			// One of the wider lists in this group of getters, but still not complete: names such
			// as 'az', 'ka' or 'ms' return English here.
			get
			{
				// Many codes map to the same word. 'bs', 'cs', 'da', 'hr', 'no', 'pl' and 'sv'
				// each return 'Faktura' through their own label, and changing one leaves the
				// others as they are.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "فاتورة";
					case "bg": return "Фактура";
					case "bs": return "Faktura";
					case "cs": return "Faktura";
					case "da": return "Faktura";
					case "de": return "Rechnung";
					case "dv": return "އިންވޮއިސް";
					case "el": return "Τιμολόγιο";
					case "es": return "Factura";
					case "et": return "Arve";
					case "fa": return "فاکتور";
					case "fi": return "Lasku";
					case "fr": return "Facture";
					case "hr": return "Faktura";
					case "hu": return "Számla";
					case "id": return "Faktur";
					case "is": return "Reikningur";
					case "it": return "Fattura";
					case "lt": return "Sąskaita";
					case "mk": return "Фактура";
					case "ms": return "Invois";
					case "nl": return "Factuur";
					case "no": return "Faktura";
					case "pl": return "Faktura";
					case "pt": return "Fatura";
					case "ro": return "Factură";
					case "ru": return "Счет-фактура";
					case "sk": return "Faktúra";
					case "sl": return "Račun";
					case "sr": return "Račun";
					case "sv": return "Faktura";
					case "ta": return "பொருள் விவரப்பட்டியல்";
					case "th": return "ใบแจ้งหนี้";
					case "tr": return "Fatura";
					case "uk": return "Рахунок-фактура";
					case "vi": return "Hóa Đơn";

					// English fallback for names without a label.
					default: return "Invoice";
				}
			}
		}
		/// <summary>Invoice Date</summary>
		static internal string InvoiceDate
		{
			// Returns a caption only and formats no date value, so how the date itself is printed
			// is not decided here.
			get
			{
				// Twenty-one labels. Names such as 'bg' or 'it' fall through to the English
				// caption.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "تاريخ الفاتورة";
					case "da": return "Fakturadato";
					case "de": return "Rechnungsdatum";
					case "dv": return "އިންވޮއިސް ޑޭޓް";
					case "el": return "Ημερομηνία Τιμολογίου";
					case "es": return "Fecha Factura";
					case "et": return "Arve kuupäev";
					case "fi": return "Laskun päivämäärä";
					case "fr": return "Date de facturation";
					case "hu": return "Számla kelte";
					case "id": return "Tanggal Faktur";
					case "is": return "Dags. reiknings";
					case "lt": return "Sąskaitos data";
					case "nl": return "Factuurdatum";
					case "no": return "Faktura Dato";
					case "pt": return "Data fatura";
					case "ru": return "Дата счета-фактуры";
					case "sr": return "Datum računa";
					case "ta": return "விவரப்பட்டியல் நாள்";
					case "tr": return "Fatura Tarihi";
					case "vi": return "Ngày hóa đơn";

					// Default caption when the current name matches no label.
					default: return "Invoice Date";
				}
			}
		}
		/// <summary>Invoice Number</summary>
		static internal string InvoiceNumber
		{
			// The number caption has its own list, independent of InvoiceDate.
			get
			{
				// 'sk' and 'uk' have labels here but not in InvoiceDate. With either name, a
				// translated number caption can appear beside an English date caption.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "رقم الفاتورة";
					case "bg": return "Номер на фактура";
					case "bs": return "Broj fakture";
					case "da": return "Faktura nummer";
					case "de": return "Rechnungsnummer";
					case "dv": return "އިންވޮއިސް ނަމްބަރ";
					case "el": return "Νο Τιμολογίου";
					case "es": return "Numero de Factura";
					case "et": return "Arve number";
					case "fi": return "Laskunumero";
					case "fr": return "Numéro de facture";
					case "hr": return "Broj računa";
					case "hu": return "Számlaszám";
					case "id": return "Nomor Faktur";
					case "is": return "Reikn. nr.";
					case "it": return "Numero fattura";
					case "lt": return "Sąskaitos numeris";
					case "mk": return "Фактура Бр.";
					case "ms": return "Nombor Invois";
					case "nl": return "Factuurnummer";
					case "no": return "Fakturanummer";
					case "pl": return "Numer faktury";
					case "pt": return "Número da Fatura";
					case "ru": return "Номер счета-фактуры";
					case "sk": return "Číslo faktúry";
					case "sl": return "Številka računa";
					case "sr": return "Broj računa";
					case "ta": return "விவரப்பட்டியல் எண்";
					case "tr": return "Fatura Numarası";
					case "uk": return "Номер рахунку-фактури";
					case "vi": return "Số hóa đơn";

					// Fallback English caption.
					default: return "Invoice Number";
				}
			}
		}
		/// <summary>Invoice number prefix</summary>
		static internal string InvoiceNumberPrefix
		{
			// Returns the caption text only, with no separator or colon after it.
			get
			{
				// Twenty labels. A name such as 'it' or 'bg' matches none of them and gets the
				// English caption.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "رمز الفاتورة";
					case "da": return "Fakturanummer præfix";
					case "de": return "Rechnunsnummern-Präfix";
					case "dv": return "އިންވޮއިސް ނަމްބަރ ޕްރެފިކްސް";
					case "el": return "Πρόθεμα αριθμού Τιμολογίου";
					case "es": return "Prefijo del número de factura";
					case "et": return "Müügiarve numbri eesliide";
					case "fi": return "Laskunumeron etuliite";
					case "fr": return "suffixe de facture";
					case "hu": return "Számlaszám előtag";
					case "id": return "Nomor Awalan Faktur";
					case "is": return "Reikningsnúmer forskeyti";
					case "nl": return "Factuurnummer voorvoegsel";
					case "no": return "Faktura nummer prefix";
					case "pl": return "Prefix numerów faktur";
					case "pt": return "Prefixo do número de fatura";
					case "ru": return "Префикс номера счета-фактуры";
					case "sr": return "Prefiks broja računa";
					case "ta": return "விலைப்பட்டியல் எண் முன்னொட்டு";
					case "vi": return "Tiền tố số hóa đơn";

					// English fallback, also used for a null name.
					default: return "Invoice number prefix";
				}
			}
		}
		/// <summary>Invoice Summary</summary>
		static internal string InvoiceSummary
		{
			// Independent of the other invoice captions. Its language list is its own.
			get
			{
				// C# case sections cannot fall through. With 'pl', the switch reaches the 'pl'
				// label, returns its literal at once, and never reaches the default.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "ملخص الفاتورة";
					case "bg": return "Обобщение на фактура";
					case "da": return "Faktura sammendrag";
					case "de": return "Rechnungs-Zusammenfassung";
					case "dv": return "އިންވޮއިސް ސަމަރީ";
					case "el": return "Σύνοψη Τιμολογίου";
					case "es": return "Resumen de Factura";
					case "et": return "Arve kokkuvõte";
					case "fi": return "Laskun esittely";
					case "fr": return "Sommaire de facturation";
					case "hu": return "Számlák áttekintése";
					case "id": return "Jumlah Invoice";
					case "is": return "Reikningur samtals";
					case "mk": return "Опис на Фактура";
					case "nl": return "Factuur Samenvatting";
					case "no": return "Faktura Oppsummering";
					case "pl": return "Podsumowanie faktury";
					case "pt": return "Resumo da factura";
					case "ru": return "Сводка";
					case "sl": return "Povzetek računa";
					case "sr": return "Kratak pregled računa";
					case "ta": return "விவரப்பட்டியல் சுருக்கம்";
					case "tr": return "Fatura Özeti";
					case "vi": return "Tổng kết hóa đơn";

					// Reached only when no label above equals the current name.
					default: return "Invoice Summary";
				}
			}
		}
		/// <summary>Invoice Template</summary>
		static internal string InvoiceTemplate
		{
			// Same lookup pattern: the current name is read and compared once per access.
			get
			{
				// This getter has thirty-one labels, yet 'ka', 'ms' and 'ro' still have none here
				// and get the English text.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "نموذج الفاتورة";
					case "bg": return "Фактура (шаблон)";
					case "bs": return "Predložak fakture";
					case "cs": return "Šablona faktury";
					case "da": return "Faktura skabelon";
					case "de": return "Rechnungsvorlage";
					case "dv": return "އިންވޮއިސް ޓެމްޕްލޭޓް";
					case "el": return "Πρότυπο Τιμολογίου";
					case "es": return "Plantilla de Factura";
					case "et": return "Müügiarve mall";
					case "fa": return "قالب فاکتور فروش";
					case "fi": return "Laskupohja";
					case "fr": return "Modèle de facture";
					case "hr": return "Predložak računa";
					case "hu": return "Számla sablon";
					case "id": return "Template Faktur";
					case "is": return "Sniðmáti reiknings";
					case "it": return "Modello Fattura";
					case "lt": return "Sąskaitos šablonas";
					case "mk": return "Нацрт за Фактура";
					case "nl": return "Factuur sjabloon";
					case "no": return "Faktura mal";
					case "pl": return "Wzór faktury";
					case "pt": return "Modelo de Fatura";
					case "ru": return "Шаблон счета-фактуры";
					case "sl": return "Predloga računa";
					case "sr": return "Šablon računa";
					case "ta": return "விலைப்பட்டியல் முன் வடிவு";
					case "tr": return "Fatura Şablonu";
					case "uk": return "Шаблон рахунка-фактури";
					case "vi": return "Bản mẫu hóa đơn";

					// English fallback for unlisted names.
					default: return "Invoice Template";
				}
			}
		}
		/// <summary>Invoice title</summary>
		static internal string InvoiceTitle
		{
			// Each getter holds its own literals rather than reading another property, so texts
			// repeated across getters must be kept in step by hand.
			get
			{
				// For example, the 'is' label here returns the same text as the 'is' label of
				// Invoice. Editing one of them leaves the other unchanged.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "عنوان الفاتورة";
					case "da": return "Faktura titel";
					case "de": return "Rechnungstitel";
					case "dv": return "އިންވޮއިސް ޓައިޓްލް";
					case "el": return "Τίτλος Τιμολογίου";
					case "es": return "Título de factura";
					case "et": return "Arve pealkiri";
					case "fi": return "Laskun otsikko";
					case "fr": return "Titre de la facture";
					case "hu": return "Számla elnevezés";
					case "id": return "Judul Faktur";
					case "is": return "Reikningur";
					case "nl": return "Factuur titel";
					case "no": return "Faktura tittel";
					case "pl": return "Nazwa faktury";
					case "pt": return "Título fatura";
					case "ru": return "Заголовок счета-фактуры";
					case "sr": return "Naziv računa";
					case "ta": return "விலைப்பட்டியல் தலைப்பு";
					case "tr": return "Fatura başlığı";
					case "vi": return "Tiêu đề hóa đơn";

					// Default English title.
					default: return "Invoice title";
				}
			}
		}
		/// <summary>Invoice Total</summary>
		static internal string InvoiceTotal
		{
			// Lookup is repeated on each read, with no caching between calls.
			get
			{
				// Neither 'ar' nor 'fr' has a label in this getter. Both names return the English
				// default 'Invoice Total', even though both are translated in Invoice.
				switch (LanguageInfo.Current.Name)
				{
					case "da": return "Faktura";
					case "de": return "Rechnungsbetrag";
					case "dv": return "އިންވޮއިސް ޖުމްލަ";
					case "el": return "Σύνολο Τιμολογίου";
					case "es": return "Total Factura";
					case "et": return "Arve kokku";
					case "fi": return "Lasku yhteensä";
					case "hu": return "Számla összérték";
					case "id": return "Total Faktur";
					case "is": return "Reikn. samtals";
					case "nl": return "Factuurbedrag";
					case "no": return "Fakturaens Totale";
					case "pt": return "Total da Fatura";
					case "ru": return "Сумма итого";
					case "sr": return "Ukupan račun";
					case "ta": return "விவரப்பட்டியல் மொத்தம்";
					case "tr": return "Fatura Toplamı";
					case "vi": return "Tổng số hóa đơn";

					// English fallback, reached for example by 'ar' and 'fr'.
					default: return "Invoice Total";
				}
			}
		}
		/// <summary>Issue date</summary>
		static internal string Issue_date
		{
			// Follows the same one-switch-per-read pattern as the other getters.
			get
			{
				// 'ur' has a label only in this getter among those here. A current name of 'ur'
				// gets translated text for this caption and English for the rest.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "تاريخ الإصدار";
					case "az": return "Yaradılma tarixi";
					case "bg": return "Дата на издаване";
					case "bn": return "ইস্যু তারিখ";
					case "bs": return "Datum izdavanja";
					case "da": return "Dato";
					case "de": return "Ausgabedatum";
					case "dv": return "އިޝޫކުރި ތާރީޙް";
					case "el": return "Ημ/νια έκδοσης";
					case "es": return "Fecha de emisión";
					case "et": return "Väljastamise kuupäev";
					case "fa": return "تاریخ صدور";
					case "fi": return "Julkaisupäivä";
					// Like the French sign-in message, this stores the apostrophe as an HTML
					// character reference, here in hexadecimal form (&#x27;). Both forms decode to
					// the same character in HTML.
					case "fr": return "Date d&#x27;émission";
					case "fy": return "Utjeftedatum";
					case "gl": return "Data de emisión";
					case "hr": return "Datum izdavanja";
					case "hu": return "Kiállítás dátuma";
					case "id": return "Tanggal Buat";
					case "is": return "Útgáfudagur";
					case "it": return "Data di Emissione";
					case "ka": return "გაცემის თარიღი";
					case "lt": return "Išrašymo data";
					case "mk": return "Датум на издавање";
					case "ms": return "Tarikh dikeluarkan";
					case "nl": return "Uitgiftedatum";
					case "no": return "Bilagsført";
					case "pl": return "Wystawione dnia";
					case "pt": return "Data de Emissão";
					case "ro": return "Data emiterii";
					case "ru": return "Дата создания";
					case "sk": return "Dátum vydania";
					case "sl": return "Datum izdaje";
					case "sr": return "Datum izdavanja";
					case "sv": return "Utgivningsdatum";
					case "ta": return "வெளியீட்டு திகதி";
					case "tr": return "Kesim tarihi";
					case "uk": return "Дата";
					case "ur": return "اِجراکی تاریخ";
					case "vi": return "Ngày mua hàng";

					// English fallback for names outside the list.
					default: return "Issue date";
				}
			}
		}
		/// <summary>Item</summary>
		static internal string Item
		{
			// A short, general label, looked up on each read like the others.
			get
			{
				// The 'az', 'ms' and 'pt' labels return text identical to the default, so each of
				// those names gets the same string it would get by falling through. The 'ru' and
				// 'uk' labels also return identical text to each other.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "البند";
					case "az": return "Item";
					case "bg": return "Артикул";
					case "bs": return "Stavka";
					case "cs": return "Položka";
					case "da": return "Emne";
					case "de": return "Posten";
					case "dv": return "އައިޓަމް";
					case "el": return "Είδος";
					case "es": return "Artículo";
					case "et": return "Artikkel";
					case "fa": return "نام کلا/خدمات";
					case "fi": return "Nimike";
					case "fr": return "Elément";
					case "gl": return "Obxeto";
					case "hr": return "Predmet";
					case "hu": return "Tétel";
					case "id": return "Barang/Produk";
					case "is": return "Vara";
					case "it": return "Articolo";
					case "mk": return "Ставка";
					case "ms": return "Item";
					case "nl": return "Regel";
					case "no": return "Artikkel";
					case "pl": return "Pozycja";
					case "pt": return "Item";
					case "ro": return "Articol";
					case "ru": return "Код";
					case "sk": return "Položka";
					case "sl": return "Element";
					case "sr": return "Artikal/Usluga";
					case "sv": return "Artikel";
					case "ta": return "பொருள்";
					case "th": return "รายการ";
					case "uk": return "Код";
					case "vi": return "Mục";

					// Default text, identical to what the 'az', 'ms' and 'pt' labels return.
					default: return "Item";
				}
			}
		}
		/// <summary>January</summary>
		static internal string January
		{
			// Each month name is its own property. This getter maps the current name to one fixed
			// string and does no date or calendar work.
			get
			{
				// Values keep each language's own capitalisation: 'fi', 'hr' and 'no' return
				// lowercase names, while 'de' returns a capitalised one. Nothing here changes
				// case. 'kk' has a label only in this getter among those here.
				switch (LanguageInfo.Current.Name)
				{
					case "ar": return "يناير (كانون الثاني)";
					case "bg": return "Януари";
					case "da": return "Januar";
					case "de": return "Januar";
					case "dv": return "ޖެނުއަރީ";
					case "el": return "Ιανουάριος";
					case "es": return "Enero";
					case "et": return "Jaanuar";
					case "fi": return "tammikuu";
					case "fr": return "Janvier";
					case "hr": return "siječanj";
					case "hu": return "Január";
					case "id": return "Januari";
					case "is": return "Janúar";
					case "it": return "Gennaio";
					case "kk": return "Қаңтар";
					case "lt": return "Sausis";
					case "mk": return "Јануари";
					case "nl": return "Januari";
					case "no": return "januar";
					case "pl": return "Styczeń";
					case "pt": return "Janeiro";
					case "ru": return "Январь";
					case "sk": return "Január";
					case "sl": return "Januar";
					case "sr": return "Januar";
					case "ta": return "ஜனவரி";
					case "tr": return "Ocak";
					case "vi": return "Tháng 1";

					// English fallback, used for any name without a label, including null.
					default: return "January";
				}
			}
		}
	}
}
