/*
 * Supplies localized display text for labels about purchasing, quotes, receipts and
 * reconciliation, with one read-only static property per label. Every getter reads
 * LanguageInfo.Current.Name at the moment it is called and compares it with a fixed set of
 * language codes in a string switch. A match returns that language's literal text, and any other
 * name returns the English text in the default branch. Nothing is stored or cached, so a property
 * can return different text after the current language changes, and the calls need no particular
 * order. Each property keeps its own list of codes, so a language that one property translates may
 * fall back to English in another.
 */
namespace ManagerServer.Globalization {
	/// <summary>
	///  Provides strongly-typed language string resources for all languages.
	/// </summary>
	internal static partial class Strings {
		
		/// <summary>
		///  Looks up a localized string similar to Purchase Invoices
		/// </summary>
		internal static string PurchaseInvoices {
			// The lookup compares the whole name against each case label with an ordinal,
			// case-sensitive test, which is how C# matches a string switch. For example, a name of
			// "de" returns "Eingangsrechnungen", while "DE" or "de-DE" matches no label and
			// returns "Purchase Invoices". The order of the case labels does not change the
			// result, because the compiler rejects duplicate labels, so each code appears at most
			// once in a switch and at most one label can equal the name.
			get {
				// Current is dereferenced on every read, so a null Current throws a
				// NullReferenceException here instead of falling back. A null or empty Name
				// matches no case label and reaches the default branch.
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "فواتير الشراء";
					case "az":
						return "Alış fakturaları";
					case "bg":
						return "Получени фактури";
					case "bn":
						return "ক্রয় চালান";
					case "bs":
						return "Račun nabavke";
					case "cs":
						return "Faktury nákupu";
					case "da":
						return "Købsfakturaer";
					case "de":
						return "Eingangsrechnungen";
					case "dv":
						return "ޕަރޗޭސް އިންވޮއިސް";
					case "el":
						return "Τιμολόγια Αγορών";
					case "es":
						return "Facturas de Compras";
					case "et":
						return "Ostuarved";
					case "fa":
						return "فاکتورهای خرید";
					case "fi":
						return "Ostolaskut";
					case "fr":
						return "Factures des achats";
					case "fy":
						return "Ynkeapfaktueren";
					case "gl":
						return "Facturas de compra";
					case "hr":
						return "Ulazni računi";
					case "hu":
						return "Szállító számlák";
					case "id":
						return "Bukti Pembelian";
					case "is":
						return "Innkaup Reikningar";
					case "it":
						return "Fatture Acquisti";
					case "lt":
						return "Sąskaitos";
					case "mk":
						return "Влезни Фактури";
					case "ms":
						return "Invois belian";
					case "nl":
						return "Aankoopfacturen";
					case "no":
						return "Leverandør fakturaer";
					case "pl":
						return "Faktury zakupowe";
					case "pt":
						return "Faturas de Compra";
					case "ro":
						return "Facturi achiziții";
					case "ru":
						return "Счета от поставщиков";
					case "sk":
						return "Faktúry-Nákup";
					case "sl":
						return "Prejeti računi";
					case "sr":
						return "Ulazne fakture";
					case "sv":
						return "Inköpsfakturor";
					case "ta":
						return "கொள்முதல் விவரப்பட்டியல்கள்";
					case "th":
						return "บิล";
					case "tr":
						return "Satın Alım Faturaları";
					case "uk":
						return "Рахунки-фактури (Закупівля)";
					case "ur":
						return "خرید کے چالان بل";
					case "vi":
						return "Hoá đơn mua hàng";
					// The default branch catches every code not listed above. Adding a language
					// needs only a new case, and a code that is left out gets this English text
					// rather than an error. Each return is a string literal, so repeated reads
					// return the same interned instance and allocate nothing.
					default:
						return "Purchase Invoices";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Purchase Order
		/// </summary>
		internal static string PurchaseOrder {
			// This switch lists fewer codes than PurchaseInvoices: "az", "bn", "cs", "fa", "fy",
			// "gl", "lt", "ro", "sk", "sv", "th", "uk" and "ur" have no case here. With the name
			// "az", PurchaseInvoices returns "Alış fakturaları" but this property returns
			// "Purchase Order", so one screen can show labels in two languages.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "أمر شراء";
					case "bg":
						return "Ордер за покупка";
					case "bs":
						return "Broj narudžbe";
					case "da":
						return "Købsordre";
					case "de":
						return "Auftrag";
					case "dv":
						return "ޕަރޗޭސް އޯޑަރ";
					case "el":
						return "Εντολή Αγοράς";
					case "es":
						return "Orden de Compra";
					case "et":
						return "Ostutellimus";
					case "fi":
						return "Ostotilaus";
					case "fr":
						return "Bon de commande";
					case "hr":
						return "Narudžbenica";
					case "hu":
						return "Szállítói rendelés";
					case "id":
						return "Order Pembelian";
					case "is":
						return "Pöntun";
					case "it":
						return "Ordine di Acquisto";
					case "mk":
						return "Нарачка";
					case "ms":
						return "Pesanan Belian";
					case "nl":
						return "Inkooporder";
					case "no":
						return "Innkjøpsordre";
					case "pl":
						return "Zamówienie";
					case "pt":
						return "Ordem de Compra";
					case "ru":
						return "Приходная накладная";
					case "sl":
						return "Nakup / naročilo";
					case "sr":
						return "Porudžbenica";
					case "ta":
						return "கொள்வனவு கட்டளை";
					case "tr":
						return "Verilen Sipariş";
					case "vi":
						return "Đơn đặt hàng";
					default:
						return "Purchase Order";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to PO Number
		/// </summary>
		internal static string PurchaseOrderNumber {
			// For "bs" this returns "Broj narudžbe", the same literal that PurchaseOrder returns
			// for "bs". In that language the two labels cannot be told apart by their text, so any
			// code that maps displayed text back to a property would find two matches there.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "رقم أمر الشراء";
					case "bg":
						return "Номер на ордер за покупка";
					case "bs":
						return "Broj narudžbe";
					case "da":
						return "Købsordrenummer";
					case "de":
						return "Postfachnummer";
					case "dv":
						return "ޕީއޯ ނަމްބަރ";
					case "el":
						return "Αριθμός εντολής αγοράς";
					case "es":
						return "Compra No.";
					case "et":
						return "MT number";
					case "fi":
						return "Ostotilausnumero";
					case "fr":
						return "Numéro du bon de commande";
					case "hr":
						return "Broj narudžbenica";
					case "hu":
						return "Szállítói rendelés száma";
					case "id":
						return "No. Order Pembelian";
					case "is":
						return "Pantananúmer";
					case "it":
						// The apostrophe is stored as the HTML entity &#39;, so this text is meant
						// to be written into HTML as it stands. If it is HTML-encoded again, the
						// page shows the literal entity. If it is used outside HTML, such as in
						// plain text or a PDF field, the entity appears as typed.
						return "Nr. Ordine d&#39;Acquisto";
					case "lt":
						return "Pirkimų sąskaitos numeris";
					case "mk":
						return "Нарачка Бр.";
					case "ms":
						return "Nombor PO";
					case "nl":
						return "Inkoop Order Nummer";
					case "no":
						return "Ordrenummer";
					case "pl":
						return "Numer zamówienia";
					case "pt":
						return "Número da O.C.";
					case "ru":
						return "Номер заказа на покупку";
					case "sl":
						return "Št. naročila";
					case "sr":
						return "KP broj";
					case "ta":
						return "கொள்வனவு கட்டளை எண்";
					case "uk":
						return "Номер замовлення на закупівлю";
					case "vi":
						return "Số đơn đặt hàng";
					default:
						return "PO Number";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Purchase Orders
		/// </summary>
		internal static string PurchaseOrders {
			// Unlike PurchaseOrder, this switch has "fa", "lt" and "uk" cases. A Persian,
			// Lithuanian or Ukrainian name therefore gets translated text for this plural label
			// but the English "Purchase Order" for the singular one.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "أوامر الشراء";
					case "bg":
						return "Поръчки";
					case "bs":
						return "Narudžbenice";
					case "da":
						return "Købsfakturaer";
					case "de":
						return "Aufträge";
					case "dv":
						return "ޕަރޗޭސް އޯޑަރުތައް";
					case "el":
						return "Εντολές Αγοράς";
					case "es":
						return "Ordenes de Compra";
					case "et":
						return "Ostutellimused";
					case "fa":
						return "دستور خرید";
					case "fi":
						return "Ostotilaukset";
					case "fr":
						return "Bons de commande";
					case "hr":
						return "Narudžbenica";
					case "hu":
						return "Szállítói rendelések";
					case "id":
						return "Order Pembelian";
					case "is":
						return "Innkaupa pantanir";
					case "it":
						// Like the Italian PurchaseOrderNumber text, this value stores the
						// apostrophe as the HTML entity &#39;, so the same rules about where it
						// may be written apply here.
						return "Ordini d&#39;acquisto";
					case "lt":
						return "Pirkimo sąskaitos";
					case "mk":
						return "Нарачка";
					case "ms":
						return "Pesanan Belian";
					case "nl":
						return "Inkooporders";
					case "no":
						return "Innkjøpsordre";
					case "pl":
						return "Zamówienia";
					case "pt":
						return "Ordens de Compra";
					case "ru":
						return "Заказы на поставку";
					case "sl":
						return "Nakupna naročila";
					case "sr":
						return "Račun nabavke";
					case "ta":
						return "கொள்முதல் ஆணைகள்";
					case "tr":
						return "Verilen Siparişler";
					case "uk":
						return "Замовлення на закупівлю";
					case "vi":
						return "Đơn đặt hàng";
					default:
						return "Purchase Orders";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Purchase Order Template
		/// </summary>
		internal static string PurchaseOrderTemplate {
			// This switch covers fewer codes than PurchaseOrder. The codes "bg", "bs", "hr", "it",
			// "ms", "sl" and "tr" have a PurchaseOrder case but none here, so for those names the
			// template label is returned in English while the order label is translated.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "نموذج أمر الشراء";
					case "da":
						return "Købs ordre skabelon";
					case "de":
						return "Auftragsbestätigungs-Vorlage";
					case "dv":
						return "ޕަރޗޭސް އޯޑަރ ޓެމްޕްލޭޓް";
					case "el":
						return "Πρότυπο Παραγγελίας Αγοράς";
					case "es":
						return "Plantilla de Orden de Compra";
					case "et":
						return "Ostutellimuse mall";
					case "fi":
						return "Ostotilauspohja";
					case "fr":
						return "Modèle de bon de commande";
					case "hu":
						return "Szállítói rendelés sablon";
					case "id":
						return "Template Pembayaran";
					case "is":
						return "Sniðmáti fyrir pantanir";
					case "mk":
						return "Изглед на Нарачка";
					case "nl":
						return "Aankooporder Sjabloon";
					case "no":
						return "Kjøps Mal";
					case "pl":
						return "Wzór zamówienia";
					case "pt":
						return "Modelo Ordem de Compra";
					case "ru":
						return "Шаблон заказа на закупку";
					case "sr":
						return "Obrazac porudžbenice";
					case "ta":
						return "கொள்வனவு ஆணை முன் வடிவு";
					case "vi":
						return "Bản mẫu đơn đặt hàng";
					default:
						return "Purchase Order Template";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Purchase Price
		/// </summary>
		internal static string PurchasePrice {
			// For the name "fr" this returns "Prix d&#39;achat", which carries the same HTML
			// entity as the Italian purchase-order strings, and for "tr" it returns "Alış Tutarı".
			// There is no "it" or "pl" case, so Italian and Polish names get "Purchase Price".
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "سعر الشراء";
					case "da":
						return "Købspris";
					case "de":
						return "Einkaufspreis";
					case "dv":
						return "ޕަރޗޭސް ޕްރައިސް";
					case "el":
						return "Τιμή Αγοράς";
					case "es":
						return "Precio de Compra";
					case "et":
						return "Ostu hind";
					case "fi":
						return "Ostohinta";
					case "fr":
						return "Prix d&#39;achat";
					case "hu":
						return "Vételár";
					case "id":
						return "Harga Pembelian";
					case "is":
						return "Innkaupsverð";
					case "lt":
						return "Pirkimo kaina";
					case "nl":
						return "Aankoopprijs";
					case "no":
						return "Kjøps Pris";
					case "pt":
						return "Preço de Compra";
					case "ru":
						return "Закупочная цена";
					case "sr":
						return "Kupovna cena";
					case "ta":
						return "கொள்முதல் விலை";
					case "tr":
						return "Alış Tutarı";
					case "vi":
						return "Giá mua";
					default:
						return "Purchase Price";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Purchases
		/// </summary>
		internal static string Purchases {
			// This switch has no "ar" case, although every other purchase property here has one,
			// so an Arabic name gets the English "Purchases" here. The "id" value is the same
			// literal that PurchasesOfInventoryItems returns for "id".
			get {
				switch (LanguageInfo.Current.Name) {
					case "da":
						return "Køb";
					case "de":
						return "Käufe";
					case "dv":
						return "ޕަރޗޭސަސް";
					case "el":
						return "Αγορές";
					case "es":
						return "Compras";
					case "et":
						return "Ostud";
					case "fi":
						return "Varastoon osto";
					case "fr":
						return "Achats";
					case "hu":
						return "Beszerzések";
					case "id":
						return "Pembelian Persediaan Barang";
					case "is":
						return "Innkaup";
					case "lt":
						return "Pirkimai";
					case "nl":
						return "Aankopen";
					case "no":
						return "Innkjøp";
					case "pt":
						return "Compras";
					case "ru":
						return "Закупки";
					case "sr":
						return "Kupovine";
					case "ta":
						return "கொள்முதல்கள்";
					case "tr":
						return "Alışlar";
					case "vi":
						return "Mua hàng tồn kho";
					default:
						return "Purchases";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Purchases of inventory items
		/// </summary>
		internal static string PurchasesOfInventoryItems {
			// For "id" this returns "Pembelian Persediaan Barang", identical to the Purchases text
			// for "id", so in that language the general label and the inventory label show the
			// same words. Names outside the listed codes, including regional forms such as
			// "pt-BR", fall through to the English default.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "المشتريات من أصناف المخزون";
					case "da":
						return "Indkøb til lager";
					case "de":
						return "Einkäufe von Vorratsvermögen";
					case "dv":
						return "އިންވެންޓްރީ އައިޓަމްތަކުގެ ޕަރޗޭސްތައް";
					case "el":
						return "Αγορές ειδών απογραφής";
					case "es":
						return "Compras de artículos de inventario";
					case "et":
						return "Laoartiklite ost";
					case "fi":
						return "Varastotuotteiden osto";
					case "hu":
						return "Eszköz beszerzése";
					case "id":
						return "Pembelian Persediaan Barang";
					case "is":
						return "Innkaup á lager";
					case "nl":
						return "Aankoop van voorraad";
					case "no":
						return "Kjøp av lager varer";
					case "pt":
						return "Compra de bens para stock";
					case "ru":
						return "Закупки товаров";
					case "sr":
						return "Kupovina stavki za inventar";
					case "ta":
						return "கொள்முதல் செய்யப்பட்ட சரக்குகள்";
					case "tr":
						return "Satılan Malların Maliyeti";
					case "vi":
						return "Mua hàng của mục hàng tồn kho";
					default:
						return "Purchases of inventory items";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Qty
		/// </summary>
		internal static string Qty {
			// The "az" and "dv" cases return "Qty", the same text as the default branch, so
			// removing either case would not change what those names receive. The values range
			// from short abbreviations such as "Stk" for "de" to full words such as "Количина" for
			// "mk", so a column sized for one language may not fit another.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "الكمية";
					case "az":
						return "Qty";
					case "bg":
						return "К-во";
					case "bs":
						return "Kol";
					case "cs":
						return "Množství";
					case "da":
						return "Antal";
					case "de":
						return "Stk";
					case "dv":
						return "Qty";
					case "el":
						return "Ποσότητα";
					case "es":
						return "Cant";
					case "et":
						return "Kogus";
					case "fa":
						return "تعداد";
					case "fi":
						return "Määrä";
					case "fr":
						return "Qté";
					case "fy":
						return "Kwt";
					case "gl":
						return "Cantidade";
					case "hr":
						return "Kol.";
					case "hu":
						return "Menny.";
					case "id":
						return "Kuantitas";
					case "is":
						return "Magn";
					case "it":
						return "Qnt";
					case "lt":
						return "Kiekis";
					case "mk":
						return "Количина";
					case "ms":
						return "Kuantiti";
					case "nl":
						return "Aantal";
					case "no":
						return "Ant.";
					case "pl":
						return "Ilość";
					case "pt":
						return "Qt.";
					case "ro":
						return "Buc";
					case "ru":
						return "Кол-во";
					case "sk":
						return "Množstvo";
					case "sl":
						return "Kol.";
					case "sr":
						return "Količina";
					case "sv":
						return "Kvantitet";
					case "ta":
						return "அளவு";
					case "th":
						return "จำนวน";
					case "tr":
						return "Miktar";
					case "uk":
						return "Кількість";
					case "vi":
						return "Số lượng";
					default:
						return "Qty";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Quote
		/// </summary>
		internal static string Quote {
			// Each read fetches the current language again, so if LanguageInfo.Current changes
			// between two reads, one rendered quote can hold labels from two languages. There is
			// no "it", "hr" or "mk" case here, so those names get "Quote".
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "عرض أسعار";
					case "da":
						return "Budget";
					case "de":
						return "Angebot";
					case "dv":
						return "ކޯޓޭޝަން";
					case "el":
						return "Προσφορά";
					case "es":
						return "Cotización";
					case "et":
						return "Kalkulatsioon";
					case "fi":
						return "Tarjous";
					case "fr":
						return "Devis";
					case "hu":
						return "Ajánlat";
					case "id":
						return "Ringkasan";
					case "is":
						return "Skilaboð";
					case "nl":
						return "Offerte";
					case "no":
						return "Tilbud";
					case "pl":
						return "Oferta";
					case "pt":
						return "Orçamento";
					case "ru":
						return "Коммерческое предложение";
					case "sr":
						return "Ponuda";
					case "ta":
						return "விலைப்புள்ளி";
					case "vi":
						return "Báo giá";
					default:
						return "Quote";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Terms as they should appear at the bottom of all quotes you print or send
		/// </summary>
		internal static string QuoteFooterDescription {
			// The values are whole sentences of very different lengths. Some end with a full stop
			// and others, including the English default, do not, so a caller that adds or strips
			// punctuation cannot assume one style. The getter returns only this fixed sentence and
			// reads nothing but the language name.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "الشروط كما يجب أن تظهر في أسفل عروض الأسعار التي تقوم بطباعتها أو إرسالها بالبريد الإلكتروني.";
					case "da":
						return "Vilkår, som vil fremgå på alle tilbud du printer eller sender.";
					case "de":
						return "Bedingungen, wie diese unten auf allen Angeboten erscheinen sollen, die du druckst oder sendest";
					case "el":
						return "Οι όροι όπως θα πρέπει να εμφανίζονται στην κάτω πλευρά όλων των προσφορών που εκτυπώνετε ή στέλνετε";
					case "es":
						return "Términos como deben aparecer en la parte inferior de todas las cotizaciones que imprima o envíe";
					case "et":
						return "Saada";
					case "fi":
						return "Tarjouksen ehdot niin kuin ne näkyvät tajouksen alaosassa.";
					case "fr":
						return "Conditions comme vous voulez les faire afficher en pied de page de votre devis à imprimer ou à envoyer par email";
					case "id":
						return "Peraturan yang akan muncul di bagian bawah semua kutipan yang Anda cetak atau kirim.";
					case "is":
						return "Skilmálar sem birtast neðanmáls á öllum sendingum frá þér.";
					case "nl":
						return "Voorwaarden zoals ze onderaan alle uitgeprinte over verstuurde offertes worden getoond.";
					case "no":
						return "Vilkår som de skal vises på bunnen av alle sitater du skriver ut eller sender";
					case "pl":
						return "Warunki które pojawią się na wszystkich drukowanych bądź wysłanych ofertach.";
					case "pt":
						return "Os termos como eles devem aparecer no fundo de todos os orçamentos que imprimir ou enviar";
					case "ta":
						return "நீங்கள் அச்சிடும் அல்லது அனுப்பும் அனைத்து விலைப்புள்ளிகளின் அடிப்பக்கம் தோன்ற வேண்டிய கட்டுப்பாடுகள்";
					case "vi":
						return "Các điều khoản nên được ghi ở cuối tất cả bảng báo giá mà bạn in ra hoặc gửi đi";
					default:
						return "Terms as they should appear at the bottom of all quotes you print or send";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Quote number prefix
		/// </summary>
		internal static string QuoteNumberPrefix {
			// Like every property here, this returns fixed label text chosen by language and reads
			// no stored prefix value. The "fr" value "Devis N°" contains the ° sign, so any output
			// encoding must carry Unicode, as it must for the Cyrillic, Arabic, Thaana and Tamil
			// entries.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "رمز عرض الأسعار";
					case "da":
						return "Budget/tilbud nummer præfix";
					case "de":
						return "Angebotsnummern-Präfix";
					case "dv":
						return "ކޯޓޭޝަން ނަމްބަރ ޕްރެފިކްސް";
					case "el":
						return "Πρόθεμα αριθμού προσφοράς";
					case "es":
						return "Prefijo del número de cotización";
					case "et":
						return "Kalkulatsiooni numbri eesliide";
					case "fi":
						return "Tarjousnumeron etuliite";
					case "fr":
						return "Devis N°";
					case "hu":
						return "Ajánlat sorszám előtag";
					case "id":
						return "Awalan nomor ringkasan";
					case "is":
						return "Skilaboð - númer forskeyti";
					case "nl":
						return "Offerte nummer voorvoegsel";
					case "no":
						return "Tilbuds prefix nummer";
					case "pl":
						return "Prefix numerów ofert";
					case "pt":
						return "Número prefixo do orçamento";
					case "ru":
						return "Префикс номера коммерческого предложения";
					case "sr":
						return "Prefiks broja ponude";
					case "ta":
						return "விலைப்புள்ளி எண் முன்னொட்டு";
					case "vi":
						return "Trích dẫn số tiền tố";
					default:
						return "Quote number prefix";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Quote Summary
		/// </summary>
		internal static string QuoteSummary {
			// Compared with QuoteTitle, this switch adds "mk", "sl" and "tr". For those names the
			// summary label is translated while the title label returns "Quote title".
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "ملخص عرض السعر";
					case "da":
						return "Overslag sammendrag";
					case "de":
						return "Angebots-Übersicht";
					case "dv":
						return "ކުއޯޓް ސަމަރީ";
					case "el":
						return "Σύνοψη Προσφοράς";
					case "es":
						return "Resumen de Cotización";
					case "et":
						return "Kalkulatsiooni kokkuvõte";
					case "fi":
						return "Tarjouksen esittely";
					case "fr":
						return "Sommaire de devis";
					case "hu":
						return "Ajánlatok áttekintése";
					case "id":
						return "Kutipan Ringkasan";
					case "is":
						return "Samantekt";
					case "mk":
						return "Опис на Понуда";
					case "nl":
						return "Offerte samenvatting";
					case "no":
						return "Tilbuds Oppsummering";
					case "pl":
						return "Podsumowanie oferty";
					case "pt":
						return "Resumo de Orçamento";
					case "ru":
						return "Описание коммерческого предложения";
					case "sl":
						return "Povzetek ponudbe";
					case "sr":
						return "Kratak pregled ponude";
					case "ta":
						return "மேற்கோள் சுருக்கம்";
					case "tr":
						return "Teklif Özeti";
					case "vi":
						return "Tổng bảng báo giá";
					default:
						return "Quote Summary";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Quote title
		/// </summary>
		internal static string QuoteTitle {
			// QuoteTitle, QuoteNumberPrefix and Quote list exactly the same language codes. On one
			// form these three labels are therefore either all translated or all English for a
			// given name.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "عنوان عرض الأسعار";
					case "da":
						return "Budget titel";
					case "de":
						return "Angebots-Titel";
					case "dv":
						return "ކޯޓޭޝަން ޓައިޓްލް";
					case "el":
						return "Τίτλος προσφοράς";
					case "es":
						return "Título de Cotización";
					case "et":
						return "Kalkulatsiooni pealkiri";
					case "fi":
						return "Tarjouksen otsikko";
					case "fr":
						return "Titre du devis";
					case "hu":
						return "Ajánlat elnevezés";
					case "id":
						return "Judul ringkasan";
					case "is":
						return "Titill skilaboða";
					case "nl":
						return "Offerte titel";
					case "no":
						return "Tilbuds tittel";
					case "pl":
						return "Tytuł oferty";
					case "pt":
						return "Título Orçamento";
					case "ru":
						return "Заголовок коммерческого предложения";
					case "sr":
						return "Naziv ponude";
					case "ta":
						return "விலைப்புள்ளி தலைப்பு";
					case "vi":
						return "Trích dẫn tiêu đề";
					default:
						return "Quote title";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Receipt
		/// </summary>
		internal static string Receipt {
			// This is the only switch in this group with an "mn" case, so a Mongolian name gets
			// translated text for this label and English for every other property here. The
			// Arabic, Persian, Urdu and Thaana entries use right-to-left scripts, and the getter
			// returns only the characters, so text direction is left to whatever renders the
			// string.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "مقبوض";
					case "az":
						return "Qaimə";
					case "bg":
						return "Разписка";
					case "bn":
						return "প্রাপ্তি";
					case "bs":
						return "Priznanica";
					case "da":
						return "Kvittering";
					case "de":
						return "Beleg";
					case "dv":
						return "ރިސިޕްޓް";
					case "el":
						return "Είσπραξη";
					case "es":
						return "Recibo";
					case "et":
						return "Laekumine";
					case "fa":
						return "رسید";
					case "fi":
						return "Kuitti";
					case "fr":
						return "Reçu";
					case "fy":
						return "Kwitânsje";
					case "gl":
						return "Recibo";
					case "hr":
						return "Primitak";
					case "hu":
						return "Nyugta";
					case "id":
						return "Penerimaan";
					case "is":
						return "Kvittun";
					case "it":
						return "Ricevuta";
					case "lt":
						return "Čekis";
					case "mk":
						return "Потврда";
					case "mn":
						return "Төлбөрийн баримт";
					case "ms":
						return "Resit";
					case "nl":
						return "Ontvangst";
					case "no":
						return "Kvittering";
					case "pl":
						return "Paragon";
					case "pt":
						return "Recibo";
					case "ro":
						return "Chitanţă";
					case "ru":
						return "Чек";
					case "sk":
						return "Príjem";
					case "sl":
						return "Prevzemnica";
					case "sr":
						return "Priznanica";
					case "sv":
						return "Kvitto";
					case "ta":
						return "பற்றுச்சீட்டு";
					case "th":
						return "ใบเสร็จรับเงิน";
					case "tr":
						return "Makbuz";
					case "uk":
						return "Отримання";
					case "ur":
						return "رسید";
					case "vi":
						return "Biên nhận";
					default:
						return "Receipt";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Received in
		/// </summary>
		internal static string ReceivedIn {
			// The names "ms", "ro" and "th" have a ReceiveMoney case but none here. Those users
			// see a translated action label next to an English "Received in".
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "الى حساب";
					case "bg":
						return "Получено в";
					case "bs":
						return "Primljeno u";
					case "da":
						return "Modtaget beløb";
					case "de":
						return "Erhalten in";
					case "dv":
						return "ލާރި ވަންނަންވީ";
					case "el":
						return "Ληφθέντα";
					case "es":
						return "Recibido en";
					case "et":
						return "Laekunud";
					case "fa":
						return "واریز شده به";
					case "fi":
						return "Vastaanotettu";
					case "fr":
						return "Reçu dans";
					case "hr":
						return "Uplaćeno na";
					case "hu":
						return "Bevétel formája";
					case "id":
						return "Penerimaan pada";
					case "is":
						return "Greitt inn á";
					case "it":
						return "Ricevuto In";
					case "mk":
						return "Примени во";
					case "nl":
						return "Ontvangen in";
					case "no":
						return "Mottatt i";
					case "pl":
						return "Otrzymano w";
					case "pt":
						return "Recebido em";
					case "ru":
						return "Приход на счет";
					case "sl":
						return "Prejeto v";
					case "sr":
						return "Primljeno";
					case "ta":
						return "உள் பெறப்பட்டது";
					case "tr":
						return "Hesaba Al";
					case "uk":
						return "Отримано на:";
					case "vi":
						return "Đã nhận được";
					default:
						return "Received in";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Receive money
		/// </summary>
		internal static string ReceiveMoney {
			// For "el" this returns "Είσπραξη" and for "et" "Laekumine", the same literals that
			// Receipt returns for those names. In those two languages the receipt label and the
			// receive-money label read alike.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "إيداع";
					case "bg":
						return "Получи пари";
					case "bs":
						return "Primi novac";
					case "da":
						return "Modtage beløb";
					case "de":
						return "Geld erhalten";
					case "dv":
						return "ލިބޭ ލާރި";
					case "el":
						return "Είσπραξη";
					case "es":
						return "Recibir pago";
					case "et":
						return "Laekumine";
					case "fa":
						return "دریافت وجه";
					case "fi":
						return "Pano";
					case "fr":
						// This value is stored with the &#39; entity, like the Italian
						// PurchaseOrderNumber text, so the same output rules apply.
						return "Recevoir de l&#39;argent";
					case "hr":
						return "Uplate";
					case "hu":
						return "Bevétel";
					case "id":
						return "Penerimaan Uang";
					case "is":
						return "Tekið við greiðslum";
					case "it":
						return "Ricevi denaro";
					case "lt":
						return "Gauti pinigai";
					case "mk":
						return "Прием на пари";
					case "ms":
						return "Terima wang";
					case "nl":
						return "Ontvang geld";
					case "no":
						return "Motta penger";
					case "pl":
						return "Otrzymaj pieniądze";
					case "pt":
						return "Dinheiro a receber";
					case "ro":
						return "Primește bani";
					case "ru":
						return "Получить деньги";
					case "sl":
						return "Prejeti denar";
					case "sr":
						return "Primite novac";
					case "ta":
						return "பணம் பெற";
					case "th":
						return "รับเงิน";
					case "tr":
						return "Tahsilat";
					case "uk":
						return "Отримата гроші";
					case "vi":
						return "Nhận tiền";
					default:
						return "Receive money";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Reconcile
		/// </summary>
		internal static string Reconcile {
			// Reconciled has cases for "az", "bn", "fy", "gl", "hu", "it", "lt", "ms", "ro", "sv",
			// "tr" and "zh-CN", and this switch has none of them. For those names the action label
			// comes back in English while the status label is translated.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "تسوية";
					case "bg":
						return "Разнеси по сметки";
					case "bs":
						return "Izmiri";
					case "da":
						return "Afstemme";
					case "de":
						return "Abgleichen";
					case "dv":
						return "ރީކޮންސައިލް";
					case "el":
						return "Συμφωνία";
					case "es":
						return "Conciliar";
					case "et":
						return "Vii vastavusse";
					case "fa":
						return "تسویه کردن";
					case "fi":
						return "Täsmätään";
					case "fr":
						return "Rapprocher";
					case "hr":
						return "Uskladi";
					case "id":
						return "Rekonsiliasi";
					case "is":
						return "Afstemming";
					case "mk":
						return "Усогласува";
					case "nl":
						return "Afstemmen";
					case "no":
						return "Avstemning";
					case "pl":
						return "Uzgodnij";
					case "pt":
						return "Reconciliar";
					case "ru":
						return "Обработать";
					case "sl":
						return "Uskladitev";
					case "sr":
						return "Usaglasiti";
					case "ta":
						return "சரிபார்";
					case "uk":
						return "Обробити";
					case "vi":
						return "Đối chiếu";
					default:
						return "Reconcile";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Reconciled
		/// </summary>
		internal static string Reconciled {
			// This is the only switch in this group with a region-qualified label, "zh-CN".
			// Matching is exact, so "zh" or "zh-TW" falls to the default while "zh-CN" gets "核对".
			// Every other property here returns English for "zh-CN".
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "تمت التسوية";
					case "az":
						return "Uzlaşdırılmış";
					case "bg":
						return "Изравнени сметки";
					case "bn":
						return "সমন্বয়";
					case "bs":
						return "Izmireno";
					case "da":
						return "Afstemt";
					case "de":
						return "Vereinbart";
					case "dv":
						return "ރީކޮންސައިލްޑް";
					case "el":
						return "Συμφωνημένος";
					case "es":
						return "Reconciliado";
					case "et":
						return "Saldo kontrollitud";
					case "fa":
						return "تسویه شده";
					case "fi":
						return "Täsmäytys";
					case "fr":
						return "Rapprochés";
					case "fy":
						return "Fermoedsoend";
					case "gl":
						return "Reconciliada";
					case "hr":
						return "Usklađeno";
					case "hu":
						return "Egyeztetett";
					case "id":
						return "Rekonsiliasi";
					case "is":
						return "Afstemmt";
					case "it":
						return "Riconciliata";
					case "lt":
						return "Patikrinta";
					case "mk":
						return "Усогласено";
					case "ms":
						return "Pelarasan";
					case "nl":
						return "Afgestemd";
					case "no":
						return "Avstemt";
					case "pl":
						return "Uzgodnione";
					case "pt":
						return "Reconciliado";
					case "ro":
						return "Reglat";
					case "ru":
						return "Обработано";
					case "sl":
						return "Usklajeno";
					case "sr":
						return "Poravnanje";
					case "sv":
						return "Avstämd";
					case "ta":
						return "சரிபார்க்கப்பட்டது";
					case "tr":
						return "Uzlaşma";
					case "uk":
						return "Оброблено";
					case "vi":
						return "Đối chiếu";
					case "zh-CN":
						return "核对";
					default:
						return "Reconciled";
				}
			}
		}
		
		/// <summary>
		///  Looks up a localized string similar to Reconciliation
		/// </summary>
		internal static string Reconciliation {
			// For "vi" this returns "Đối chiếu", and for "id" "Rekonsiliasi", the same literals
			// that Reconcile and Reconciled return for those names. In those languages the noun,
			// verb and status labels are identical text. The "fi" value "Täsmäytys" is likewise
			// shared with Reconciled.
			get {
				switch (LanguageInfo.Current.Name) {
					case "ar":
						return "تسوية";
					case "bg":
						return "Разнасяне";
					case "da":
						return "Afstemning";
					case "de":
						return "Kontoabstimmung";
					case "dv":
						return "ރީކޮންސިލިއޭޝަން";
					case "el":
						return "Επαλήθευση";
					case "es":
						return "Conciliación";
					case "et":
						return "Vastavusse viimine";
					case "fi":
						return "Täsmäytys";
					case "fr":
						return "Rapprochement";
					case "hu":
						return "Banki számlaegyeztetés";
					case "id":
						return "Rekonsiliasi";
					case "is":
						return "Afstemming";
					case "lt":
						return "Patikra";
					case "mk":
						return "Усогласување";
					case "nl":
						return "Afstemming";
					case "no":
						return "Avstemming";
					case "pl":
						return "Uzgodnienia";
					case "pt":
						return "Reconciliação";
					case "ru":
						return "Согласование";
					case "sr":
						return "Usaglašavanje";
					case "ta":
						return "நல்லிணக்கம்";
					case "vi":
						return "Đối chiếu";
					default:
						return "Reconciliation";
				}
			}
		}
	}
}
