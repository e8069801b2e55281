#pragma warning disable 1591
namespace ManagerServer.Globalization
{
	using System.Resources;

	internal static partial class Strings
	{
		/// <summary>
		/// Label text for a delivery address, chosen by the current language code with English as
		/// the fallback.
		/// </summary>
		internal static string DeliveryAddress
		{
			// The lookup runs again on every read, so callers that hold the returned string keep
			// the old language's text after LanguageInfo.Current changes.
			get
			{
				// A C# string switch compares the whole Name by ordinal, case-sensitive equality.
				// So "fr" matches, but "FR" or "fr-CA" does not and falls to default. A null Name
				// also reaches default, because no case tests for null. Example: with Name "fr"
				// this getter returns "Adresse de livraison". With Name "it" it returns "Delivery
				// Address", because this list has no "it" entry.
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "عنوان التسليم";
					case "bg":
						return "Адрес на доставка";
					case "bs":
						return "Adresa isporuke";
					case "da":
						return "Leveringsadresse";
					case "de":
						return "Lieferadresse";
					case "dv":
						return "ޑެލިވަރީ އެޑްރެސް";
					case "el":
						return "Διεύθυνση Παράδοσης";
					case "es":
						return "Dirección de Entrega";
					case "et":
						return "Tarneaadress";
					case "fi":
						return "Toimitusosoite";
					case "fr":
						return "Adresse de livraison";
					case "hr":
						return "Adresa dostave";
					case "hu":
						return "Szállítási cím";
					case "id":
						return "Alamat Pengiriman";
					case "is":
						return "Heimili viðtakanda";
					case "lt":
						return "Pristatymo adresas";
					case "mk":
						return "Адреса за Достава";
					case "ms":
						return "Alamat Penghantaran";
					case "nl":
						return "Afleveradres";
					case "no":
						return "Leveringsadresse";
					case "pl":
						return "Adres dostawy";
					case "pt":
						return "Morada de Entrega";
					case "ru":
						return "Адрес доставки";
					case "sk":
						return "Dodacia adresa";
					case "sl":
						return "Naslov za dostavo";
					case "sr":
						return "Adresa isporuke";
					case "ta":
						return "விநியோக முகவரி";
					case "tr":
						return "Sevk Adresi";
					case "vi":
						return "Địa chỉ giao hàng";
					// The English fallback for every code not listed above. No "en" case exists,
					// so English readers also land here.
					default:
						return "Delivery Address";
				}
			}
		}
		
		/// <summary>
		/// Label for a delivery date. Unlike DeliveryAddress, this list has an "it" entry. An
		/// Italian reader therefore sees a translated date label next to an English address label.
		/// </summary>
		internal static string DeliveryDate
		{
			get
			{
				// Same exact-match rule as DeliveryAddress: only the listed codes get a
				// translation, and any other Name, including null, gets "Delivery Date".
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "تاريخ التسليم";
					case "bg":
						return "Дата на доставка";
					case "bs":
						return "Datum isporuke";
					case "da":
						return "Leveringsdato";
					case "de":
						return "Liefertermin";
					case "dv":
						return "ޑެލިވަރީ ތާރީޙް";
					case "el":
						return "Ημερομηνία Παράδοσης";
					case "es":
						return "Fecha de Entrega";
					case "et":
						return "Tarnekuupäev";
					case "fi":
						return "Toimituspäivä";
					case "fr":
						return "Date de livraison";
					case "hr":
						return "Datum dostave";
					case "hu":
						return "Szállítási határidő";
					case "id":
						return "Tanggal Kirim";
					case "is":
						return "Afhending dags";
					case "it":
						return "Data di Consegna";
					case "lt":
						return "Pristatymo data";
					case "mk":
						return "Датум на Достава";
					case "ms":
						return "Tarikh Penghantaran";
					case "nl":
						return "Aflever Datum";
					case "no":
						return "Leveringsdato";
					case "pl":
						return "Data dostawy";
					case "pt":
						return "Data da Entrega";
					case "ru":
						return "Дата доставки";
					case "sk":
						return "Dátum doručenia";
					case "sl":
						return "Datum dostave";
					case "sr":
						return "Datum isporuke";
					case "ta":
						return "விநியோக திகதி";
					case "tr":
						return "Sevk Tarihi";
					case "vi":
						return "Ngày giao hàng";
					default:
						return "Delivery Date";
				}
			}
		}
		
		/// <summary>
		/// Label for delivery instructions. This list has no "sk" or "tr" entry, although
		/// DeliveryAddress and DeliveryDate have both. With Name "tr" this getter returns "Delivery
		/// Instructions" while those two return translations.
		/// </summary>
		internal static string DeliveryInstructions
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "تعليمات التسليم";
					case "bg":
						return "Инструкции за доставка";
					case "bs":
						return "Upute isporuke";
					case "da":
						return "Leveringsoplysninger";
					case "de":
						return "Lieferanweisungen";
					case "dv":
						return "ޑެލިވަރީ އިންސްޓްރަކްޝަންސް";
					case "el":
						return "Οδηγίες Παράδοσης";
					case "es":
						return "Instrucciones de Entrega";
					case "et":
						return "Tarnejuhised";
					case "fi":
						return "Toimitusohjeet";
					case "fr":
						return "Instructions de livraison";
					case "hr":
						return "Upute o dostavi";
					case "hu":
						return "Szállítási utasítások";
					case "id":
						return "Instruksi Pengiriman";
					case "is":
						return "Afhendingarskilmálar";
					case "lt":
						return "Pristatymo sąlygos";
					case "mk":
						return "Инструкции за Достава";
					case "ms":
						return "Arahan Penghantaran";
					case "nl":
						return "Afleverinstructies";
					case "no":
						return "Transportbeskrivelse";
					case "pl":
						return "Instrukcje do dostawy";
					case "pt":
						return "Instruções de Entrega";
					case "ru":
						return "Инструкция по доставке";
					case "sl":
						return "Navodila dostave";
					case "sr":
						return "Instrukcije za isporuku";
					case "ta":
						return "விநியோக அறிவுறுத்தல்கள்";
					case "vi":
						return "Hướng dẫn giao hàng";
					// Reached for any code missing from the list above, including "it", "sk" and
					// "tr".
					default:
						return "Delivery Instructions";
				}
			}
		}
		
		/// <summary>
		/// Singular label for a delivery note. For "id", "ms", "no", "sr" and "vi" it returns the
		/// same text as DeliveryNotes, so in those languages the singular and plural labels read
		/// the same.
		/// </summary>
		internal static string DeliveryNote
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "سند تسليم";
					case "bg":
						return "Приемно-предавателен протокол";
					case "bs":
						return "Bilješka isporuke";
					case "da":
						return "Leveringsbemærkning";
					case "de":
						return "Lieferschein";
					case "dv":
						return "ޑެލިވަރީ ނޯޓް";
					case "el":
						return "Δελτίο Αποστολής";
					case "es":
						return "Nota de Entrega";
					case "et":
						return "Saateleht";
					case "fi":
						return "Lähetysluettelo";
					case "fr":
						return "Bon de livraison";
					case "hr":
						return "Dostavnica";
					case "hu":
						return "Szállítólevél";
					case "id":
						return "Surat Jalan";
					case "is":
						return "Skýring";
					case "mk":
						return "Испратница";
					case "ms":
						return "Nota Penghantaran";
					case "nl":
						return "Leveringsnota";
					case "no":
						return "Ordrebekreftelse";
					case "pl":
						return "List przewozowy";
					case "pt":
						return "Nota de Entrega";
					case "ru":
						return "Расходная накладная";
					case "sl":
						return "Obvestilo dostave";
					case "sr":
						return "Beleška o isporuci";
					case "ta":
						return "பட்டுவாடா குறிப்பு";
					case "tr":
						return "Sevk İrsaliyesi";
					case "vi":
						return "Phiếu giao hàng";
					default:
						return "Delivery Note";
				}
			}
		}
		
		/// <summary>
		/// A full instruction sentence rather than a short label. Its list is shorter than
		/// DeliveryNote's: codes such as "bg", "dv", "et", "hu", "ms" and "tr" have no entry. For
		/// those codes the sentence comes out in English even when the surrounding note labels are
		/// translated.
		/// </summary>
		internal static string DeliveryNoteInstructions
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "فضلاً التحقق من تفاصيل التسليم حسب أمر الشراء ومن ثم التوقيع في المكان المخصص. شكراً.";
					case "da":
						return "Check venligst detaljerne i denne levering i forhold til din ordre og giv besked hvis der er afvigelser. Mange tak!";
					case "de":
						return "Bitte überprüfe die Angaben der Lieferung mit deiner Bestellung und unterschreibe wo angegeben. Vielen Dank.";
					case "el":
						return "Παρακαλούμε ελέγξτε τα στοιχεία αυτής της παράδοσης σε σχέση με την παραγγελία σας και υπογράψτε όπου ενδείκνυται. Σας ευχαριστώ.";
					case "es":
						return "Por favor verifique los detalles de entrega con su orden y firme donde se indica. Gracias.";
					case "fi":
						return "Tarkista toimituksen sisältö ja allekirjoita toimitus.";
					case "fr":
						return "Merci de contrôler la livraison par rapport au bon de commande et de signer dans l’emplacement prévu.";
					case "id":
						return "Harap periksa rincian pengiriman pesanan Anda ini dan tandatangani dimana ditunjukkan. Terima kasih.";
					case "is":
						return "Vinsamlegast berðu saman vörupöntun og innihald á pakka við afhendingu. Staðfestu ef eitthvað hefur farið úrskeiðis. - Takk fyrir.";
					case "mk":
						return "Ве молиме проверете ги деталите на оваа испратница во однос на нарачката и потпишете каде што е одбележено.";
					case "nl":
						return "Controleer of de details van deze levering kloppen met uw bestelling en teken op de aangegeven plek. Vriendelijke dank.";
					case "no":
						return "Vennligst se igjennom detaljene for denne leveransen mot bestillingen og signere der det er angitt. Takk.";
					case "pl":
						return "Prosimy o sprawdzenie szczegółów dostawy i podpis we wskazanym miejcu gdy wszystko jest jak ustalono. Dziękujemy.";
					case "pt":
						return "Por favor verifique os detalhes desta entrega pelo seu pedido e assine no local indicado. Obrigado.";
					case "ru":
						return "Пожалуйста, проверьте данную расходную накладную по вашему заказу и подпишите там, где нужно. Спасибо.";
					case "sr":
						return "Molimo, uporedite detalje ove dostavnice sa svojom pordžbinom i potpišite u naznačeno polje. Hvala Vam.";
					case "ta":
						return "விநியோகிக்கப்பட்ட பொருட்களை, தயவுசெய்து உங்கள் கொள்வனவு கட்டளையுடன் ஒப்பு நோக்கி, குறிப்பிட்ட இடத்தில் கையொப்பம் இடவும். நன்றி.";
					case "vi":
						return "Xin vui lòng kiểm tra chi tiết đơn đặt hàng này lần nữa và ký vào nơi chỉ định. Cảm ơn.";
					// The English sentence returned for every code not matched above.
					default:
						return "Please check details of this delivery against your order and sign where indicated. Thank you.";
				}
			}
		}
		
		/// <summary>
		/// Label for a delivery note's number. "bs", "hr", "ms" and "sl" have entries in
		/// DeliveryNote but not here. For those codes a translated note heading can sit beside the
		/// English "Delivery Note No.".
		/// </summary>
		internal static string DeliveryNoteReference
		{
			get
			{
				// As in the other getters, a regional code such as "pt-BR" does not match "pt" and
				// gets the English text.
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "رقم سند التسليم";
					case "bg":
						return "Номер на протокол";
					case "da":
						return "Leveringsinformation nr.";
					case "de":
						return "Lieferschein Nr.";
					case "dv":
						return "ޑެލިވަރީ ނޯޓް ނަމްބަރ";
					case "el":
						return "Δελτίο Αποστολής Νο.";
					case "es":
						return "Remito No.";
					case "et":
						return "Saatelehe nr";
					case "fi":
						return "Lähetysluettelon numero";
					case "fr":
						return "Bon de livraison N°";
					case "hu":
						return "Visszatérítés sorszáma";
					case "id":
						return "No. Catatan Pengiriman";
					case "is":
						return "Afhendingar nóta Nr.";
					case "mk":
						return "Испратница Бр.";
					case "nl":
						return "Leveringsnota nummer";
					case "no":
						return "Bekreftelses Nr.";
					case "pl":
						return "Numer listu przewozowego";
					case "pt":
						return "Guia de remessa Nr.";
					case "ru":
						return "Номер расходной накладной";
					case "sr":
						return "Br. Dostavnice";
					case "ta":
						return "விநியோக குறிப்பு எண்.";
					case "tr":
						return "Sevk İrsaliye No.";
					case "vi":
						return "Số phiếu giao hàng";
					default:
						return "Delivery Note No.";
				}
			}
		}
		
		/// <summary>
		/// Plural label for delivery notes. It is chosen by the same exact code match as the
		/// singular DeliveryNote.
		/// </summary>
		internal static string DeliveryNotes
		{
			get
			{
				// For "id", "ms", "no", "sr" and "vi" the value returned here equals the one
				// DeliveryNote returns for the same code.
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "سندات التسليم";
					case "bg":
						return "Приемно-предавателни протоколи";
					case "bs":
						return "Bilješke isporuke";
					case "da":
						return "Leveringsbemærkninger";
					case "de":
						return "Lieferscheine";
					case "dv":
						return "ޑެލިވަރީ ނޯޓްތައް";
					case "el":
						return "Δελτία Αποστολής";
					case "es":
						return "Notas sobre la Entrega";
					case "et":
						return "Saatelehed";
					case "fi":
						return "Lähetysluettelot";
					case "fr":
						return "Bons de livraison";
					case "hr":
						return "Bilješke o dostavi";
					case "hu":
						return "Szállítólevelek";
					case "id":
						return "Surat Jalan";
					case "is":
						return "Skýringar";
					case "mk":
						return "Доставници";
					case "ms":
						return "Nota Penghantaran";
					case "nl":
						return "Leveringsnotas";
					case "no":
						return "Ordrebekreftelse";
					case "pl":
						return "Listy przewozowe";
					case "pt":
						return "Notas de Entrega";
					case "ru":
						return "Расходные накладные";
					case "sl":
						return "Obvestila dostave";
					case "sr":
						return "Beleška o isporuci";
					case "ta":
						return "விநியோக குறிப்புகள்";
					case "tr":
						return "Sevk İrsaliyeleri";
					case "vi":
						return "Phiếu giao hàng";
					default:
						return "Delivery Notes";
				}
			}
		}
		
		/// <summary>
		/// Label for a delivery note summary. Its case list holds exactly the same codes as
		/// DeliveryNoteReference, so for any Name the two either both translate or both fall back
		/// to English.
		/// </summary>
		internal static string DeliveryNoteSummary
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "ملخص سند التسليم";
					case "bg":
						return "Обобщение на приемно-предавателен протокол";
					case "da":
						return "Leveringsinformation sammendrag";
					case "de":
						return "Lieferschein Übersicht";
					case "dv":
						return "ޑެލިވަރީ ނޯޓް ސަމަރީ";
					case "el":
						return "Σύνοψη Δελτίου Αποστολής";
					case "es":
						return "Resumen de Nota de Entrega";
					case "et":
						return "Saatelehe kokkuvõte";
					case "fi":
						return "Lähetteen esittelyrivit";
					case "fr":
						return "Résumé de bon de livraison";
					case "hu":
						return "Szállítólevél kimutatás";
					case "id":
						return "Jumlah Catatan Pengiriman";
					case "is":
						return "Afhendingar nóta. Samantekt";
					case "mk":
						return "Опис на Испратница";
					case "nl":
						return "Leveringsnota samenvatting";
					case "no":
						return "Ordre oppsummering";
					case "pl":
						return "Podsumowanie listu przewozowego";
					case "pt":
						return "Resumo Guia Remessa";
					case "ru":
						return "Сводка расходной накладной";
					case "sr":
						return "Kratak pregled dostavnice";
					case "ta":
						return "விநியோக குறிப்பு சுருக்கம்";
					case "tr":
						return "Sevk İrsaliye Özeti";
					case "vi":
						return "Tổng kết phiếu giao hàng";
					default:
						return "Delivery Note Summary";
				}
			}
		}
		
		/// <summary>
		/// Label for depreciation. For "da" and "fi" it returns the same word that Disposals
		/// returns, so in those languages the two headings are identical.
		/// </summary>
		internal static string Depreciation
		{
			get
			{
				// Codes such as "bg", "hu" or "pl" have no entry here and yield "Depreciation".
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "الوصف";
					case "da":
						return "Afskrivninger";
					case "de":
						return "Abschreibung";
					case "dv":
						return "ޑިޕްރިސިއޭޝަން";
					case "el":
						return "Απόσβεση";
					case "es":
						return "Depreciación";
					case "et":
						return "Kulum";
					case "fi":
						return "Poistot";
					case "fr":
						return "Amortissement";
					case "id":
						return "Penyusutan";
					case "is":
						return "Afskriftir";
					case "nl":
						return "Afschrijving";
					case "no":
						return "Avskriving";
					case "pt":
						return "Depreciação";
					case "ru":
						return "Аммортизация";
					case "ta":
						return "தேய்மானம்";
					case "tr":
						return "Amortisman";
					case "vi":
						return "Khấu hao";
					default:
						return "Depreciation";
				}
			}
		}
		
		/// <summary>
		/// Label for a description, with the widest language list among these properties apart from
		/// Draft. It is the only one here besides Draft that matches region-qualified codes.
		/// </summary>
		internal static string Description
		{
			get
			{
				// Chinese is matched only as "zh-CN" or "zh-TW", while every other language is
				// matched as a bare code. A Name of plain "zh" therefore falls to default and
				// returns "Description".
				switch (LanguageInfo.Current.Name)
				{
					case "af":
						return "Beskrywing";
					case "ar":
						return "البيان";
					case "az":
						return "Təsvir";
					case "bg":
						return "Описание";
					case "bn":
						return "বর্ণনা";
					case "bs":
						return "Opis";
					case "cs":
						return "Popis";
					case "da":
						return "Beskrivelse";
					case "de":
						return "Beschreibung";
					case "dv":
						return "ތަފްޞީލް";
					case "el":
						return "Περιγραφή";
					case "es":
						return "Descripción";
					case "et":
						return "Kirjeldus";
					case "fa":
						return "شرح";
					case "fi":
						return "Kuvaus";
					case "fr":
						return "Description";
					case "fy":
						return "Beskriuwing";
					case "gl":
						return "Descrición";
					case "gu":
						return "વર્ણન";
					case "he":
						return "תאור";
					case "hi":
						return "विवरण";
					case "hr":
						return "Opis";
					case "hu":
						return "Leírás";
					case "hy":
						return "Նկարագրություն";
					case "id":
						return "Deskripsi";
					case "is":
						return "Lýsing";
					case "it":
						return "Descrizione";
					case "ja":
						return "説明";
					case "ka":
						return "აღწერილობა";
					case "kk":
						return "Сипаттама";
					case "kn":
						return "ವಿವರಣೆ";
					case "ko":
						return "설명";
					case "ku":
						return "وەسف";
					case "lt":
						return "Aprašymas";
					case "lv":
						return "Apraksts";
					case "mk":
						return "Опис";
					case "ml":
						return "വിവരണം";
					case "mn":
						return "Тайлбар";
					case "ms":
						return "Penerangan";
					case "mt":
						return "Deskrizzjoni";
					case "ne":
						return "विवरण";
					case "nl":
						return "Beschrijving";
					case "no":
						return "Beskrivelse";
					case "pl":
						return "Opis";
					case "pt":
						return "Descrição";
					case "ro":
						return "Descriere";
					case "ru":
						return "Описание";
					case "sk":
						return "Popis";
					case "sl":
						return "Opis";
					case "sq":
						return "Përshkrim";
					case "sr":
						return "Opis";
					case "sv":
						return "Beskrivning";
					// The "sw" entry returns the same text as the default branch, so "sw" and an
					// unlisted code give the same result.
					case "sw":
						return "Description";
					case "ta":
						return "விளக்கம்";
					case "te":
						return "వివరం";
					case "th":
						return "คำอธิบาย";
					case "tr":
						return "Açıklama";
					case "uk":
						return "Опис";
					case "ur":
						return "تفصیل";
					case "vi":
						return "Mô tả";
					case "zh-CN":
						return "说明";
					case "zh-TW":
						return "說明";
					default:
						return "Description";
				}
			}
		}
		
		/// <summary>
		/// A sentence reporting a missing directory rather than a field label. It is chosen by the
		/// current language like the labels.
		/// </summary>
		internal static string DirectoryDoesNotExist
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "المجلد غير موجود";
					case "bs":
						return "Direktorij ne postoji";
					case "da":
						return "Sti findes ikke";
					case "de":
						return "Ordner existiert nicht";
					case "dv":
						return "ޑައިރެކްޓަރީ ނެތް";
					case "el":
						return "Ο κατάλογος δεν υπάρχει";
					case "es":
						return "El directorio no existe";
					case "et":
						return "Kataloogi ei eksisteeri";
					case "fi":
						return "Hakemistopolkua ei ole";
					// The string holds the character reference "&#39;" as those literal
					// characters. A C# literal does not interpret it, so what the reader sees
					// depends on whether the output the caller writes to decodes such references.
					case "fr":
						return "Ce répertoire n&#39;existe pas";
					case "hr":
						return "datoteka ne postoji";
					case "hu":
						return "A könyvtár nem létezik";
					case "id":
						return "Direktori tidak ada";
					case "is":
						return "Skráin finnst ekki";
					case "it":
						return "La directory non esiste";
					case "lt":
						return "Tokio katalogo nėra";
					case "mk":
						return "Датотеката не постои";
					case "nl":
						return "De map bestaat niet";
					case "no":
						return "Mappen finnes ikke";
					case "pl":
						return "Katalog nie istnieje";
					case "pt":
						return "Pasta não existe";
					case "ru":
						return "Каталог не существует";
					case "sl":
						return "Direktorij ne obstaja";
					case "sr":
						return "Imenik ne postoji";
					case "ta":
						return "கோப்பகம் காணப்படவில்லை";
					case "vi":
						return "Thư mục không tồn tại";
					default:
						return "Directory does not exist";
				}
			}
		}
		
		/// <summary>
		/// Label for a discount. Only codes in the list get a translation; "bg" and "sk" are
		/// present here, while Depreciation has neither.
		/// </summary>
		internal static string Discount
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "خصم";
					case "bg":
						return "Отстъпка";
					case "bs":
						return "Popust";
					case "da":
						return "Rabat";
					case "de":
						return "Rabatt";
					case "dv":
						return "ޑިސްކައުންޓް";
					case "el":
						return "Έκπτωση";
					case "es":
						return "Descuento";
					case "et":
						return "Allahindlus";
					case "fi":
						return "Alennus";
					case "fr":
						return "Remise";
					case "hr":
						return "popust";
					case "hu":
						return "Kedvezmény";
					case "id":
						return "Diskon";
					case "is":
						return "Afsláttur";
					case "it":
						return "Sconto";
					case "lt":
						return "Nuolaida";
					case "mk":
						return "Попуст";
					case "ms":
						return "Diskaun";
					case "nl":
						return "Korting";
					case "no":
						return "Avslag";
					case "pl":
						return "Rabat";
					case "pt":
						return "Desconto";
					case "ru":
						return "Скидка";
					case "sk":
						return "Zľava";
					case "sl":
						return "Popust";
					case "sr":
						return "Popust";
					case "ta":
						return "கழிவு";
					case "tr":
						return "İskonto";
					case "vi":
						return "Chiết khấu";
					default:
						return "Discount";
				}
			}
		}
		
		/// <summary>
		/// Label for disposals. There is no "ar" entry here, while DisposedFixedAsset has one, so
		/// an Arabic reader gets this heading in English.
		/// </summary>
		internal static string Disposals
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "da":
						return "Afskrivninger";
					case "de":
						return "Abgänge";
					case "dv":
						return "ޑިސްޕޯސަލްސް";
					case "el":
						return "Διαθέσεις";
					case "es":
						return "Desincorporaciones";
					case "et":
						return "Müügid";
					case "fi":
						return "Poistot";
					case "fr":
						return "Mise au rebut";
					case "id":
						return "Penghapusan";
					case "is":
						return "Niðurlagt";
					case "nl":
						return "Desinvesteringen";
					case "pt":
						return "Vendas";
					case "ru":
						return "Списания";
					case "sr":
						return "Otpis";
					case "ta":
						return "விற்பனை";
					case "vi":
						return "Thanh lý";
					default:
						return "Disposals";
				}
			}
		}
		
		/// <summary>
		/// Label for a disposed fixed asset. Its codes match those of Disposals plus "ar", but
		/// without "sr", so "sr" sees a translated Disposals heading and an English one here.
		/// </summary>
		internal static string DisposedFixedAsset
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{					
					case "ar":
						return "الأصول الثابتة المتخلص منها";
					case "da":
						return "Bortskaffet anlægsaktiv";
					case "de":
						return "veräußertes Anlagevermögen";
					case "dv":
						return "ޑިސްޕޯސްޑް ފިކްސްޑް އެސެޓް";
					case "el":
						return "Διατεθειμένο πάγιο";
					case "es":
						return "Activo Fijo Desincorporado";
					case "et":
						return "Põhivara võõrandamine";
					case "fi":
						return "Käyttöomaisuuden hävittäminen";
					case "fr":
						return "Immobilisation corporelle mise au rebut";
					case "id":
						return "Aktiva Tetap Terjual";
					case "is":
						return "Ráðstafað - föst eign";
					case "nl":
						return "Vervreemde vaste activa";
					case "pt":
						return "Ativos fixos alienado";
					case "ru":
						return "Списанное имущество";
					case "sr":
						return "Otpisana osnovna sredstva";
					case "ta":
						return "அப்புறப்படுத்தப்பட்ட நிரந்தர சொத்து";
					case "vi":
						return "Thanh lý tài sản cố định";
					default:
						return "Disposed fixed asset";
				}
			}
		}
		
		/// <summary>
		/// A composite format string with one placeholder, {0}, meant to be filled through
		/// string.Format. Calling string.Format with no argument for it throws FormatException.
		/// Example: string.Format(Strings.DisposedOnXxx, "X") gives "Disposed on X" by default and
		/// "Vervreemd op X" for "nl". For "ta" the placeholder comes first, so callers must format
		/// rather than append the value to the end.
		/// </summary>
		internal static string DisposedOnXxx
		{
			get
			{
				// There is no "sr" entry here, although Disposals and DisposedFixedAsset have one,
				// so "sr" gets the English format string.
				switch (LanguageInfo.Current.Name)
				{
					case "da":
						return "Bortskaffes den {0}";
					case "de":
						return "angeordnet am {0}";
					// The placeholder is wrapped in U+200E left-to-right marks. A value inserted
					// into this right-to-left Thaana text then keeps its own left-to-right order.
					case "dv":
						return "ޑިސްޕޯސްކުރެވުނީ \u200E{0}\u200E";
					case "el":
						return "Διατέθηκε στις {0}";
					case "es":
						return "Dispuesto en {0}";
					case "et":
						return "Müüdud {0}";
					case "fi":
						return "Hävitetty {0}";
					case "fr":
						return "Mise au rebut le {0}";
					case "id":
						return "Terjual pada tanggal {0}";
					case "is":
						return "Framkvæmt {0}";
					case "nl":
						return "Vervreemd op {0}";
					case "pt":
						return "Eliminados em {0}";
					case "ru":
						return "Списано {0}";
					case "ta":
						return "{0} அன்று அப்புறப்படுத்தப்பட்டது";
					case "vi":
						return "Thanh lý vào {0}";
					default:
						return "Disposed on {0}";
				}
			}
		}
		
		/// <summary>
		/// Label for donations. Besides Description and Draft, this is one of the few properties
		/// here with entries for codes such as "fa", "ro", "sv", "th" and "uk".
		/// </summary>
		internal static string Donations
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "ar":
						return "التبرعات";
					case "az":
						return "İanələr";
					case "bg":
						return "Дарения";
					case "bn":
						return "দান";
					case "bs":
						return "Donacije";
					case "da":
						return "Donationer";
					case "de":
						return "Spenden";
					case "dv":
						return "ޑޮނޭޝަންތައް";
					case "el":
						return "Δωρεές";
					case "es":
						return "Donaciones";
					case "et":
						return "Annetused";
					case "fa":
						return "اوقاف";
					case "fi":
						return "Lahjoitukset";
					case "fr":
						return "Dons";
					case "fy":
						return "Donaasjes";
					case "gl":
						return "Donacións";
					case "hr":
						return "Donacije";
					case "hu":
						return "Adományok";
					case "id":
						return "Donasi/Sumbangan";
					case "is":
						return "Styrkir";
					case "it":
						return "Donazioni";
					case "kk":
						return "Құрмалдықтар";
					case "lt":
						return "Aukos";
					case "mk":
						return "Донации";
					case "ms":
						return "Sumbangan derma";
					case "nl":
						return "Donaties/Giften";
					case "no":
						return "Doneringer";
					case "pl":
						return "Darowizny";
					case "pt":
						return "Donativos";
					case "ro":
						return "Donații";
					case "ru":
						return "Пожертвования";
					case "sl":
						return "Donacije";
					case "sr":
						return "Donacije";
					case "sv":
						return "Donationer";
					case "ta":
						return "நன்கொடை";
					case "th":
						return "เงินบริจาค";
					case "tr":
						return "Bağışlar";
					case "uk":
						return "Пожертви";
					case "vi":
						return "Quyên góp";
					default:
						return "Donations";
				}
			}
		}
		
		/// <summary>
		/// Label for a draft, with the widest language list in this block. Like Description, it
		/// matches Chinese only as "zh-CN" or "zh-TW".
		/// </summary>
		internal static string Draft
		{
			get
			{
				switch (LanguageInfo.Current.Name)
				{
					case "af":
						return "Konsep";
					case "ar":
						return "مسودة";
					case "az":
						return "Layihə";
					case "bg":
						return "Проект";
					case "bn":
						return "খসড়া";
					case "bs":
						return "Nacrt";
					case "cs":
						return "Návrh";
					case "da":
						return "Kladde";
					case "de":
						return "Entwurf";
					case "dv":
						return "ޑްރާފްޓް";
					case "el":
						return "Σχέδιο";
					case "es":
						return "Borrador";
					case "et":
						return "Mustand";
					case "fa":
						return "پیش نویس";
					case "fi":
						return "Luonnos";
					case "fr":
						return "Brouillon";
					case "fy":
						return "Konsept";
					case "gl":
						return "Borrador";
					case "gu":
						return "ડ્રાફ્ટ";
					case "he":
						return "טיוטה";
					case "hi":
						return "मसौदा";
					case "hr":
						return "Nacrt";
					case "hu":
						return "Tervezet";
					case "hy":
						return "Նախագիծ";
					case "id":
						return "Sementara";
					case "is":
						return "Drög";
					case "it":
						return "Bozza";
					case "ja":
						return "ドラフト";
					case "ka":
						return "პროექტი";
					case "kn":
						return "ಡ್ರಾಫ್ಟ್";
					case "ko":
						return "징병";
					case "lt":
						return "Projektas";
					case "lv":
						return "Projekts";
					case "mk":
						return "Нацрт";
					case "ml":
						return "ആദ്യരൂപരേഖ";
					case "mn":
						return "Ноорог";
					case "ms":
						return "Draf";
					// This value contains "&#x27;" as literal characters. As with the "fr" text of
					// DirectoryDoesNotExist, no decoding happens in C#, so the result depends on
					// the caller's output.
					case "mt":
						return "Abbozz ta &#x27;";
					case "ne":
						return "मस्यौदा";
					case "nl":
						return "Ontwerp";
					case "no":
						return "Kladd";
					case "pl":
						return "Projekt";
					case "pt":
						return "Rascunho";
					case "ro":
						return "Proiect";
					case "ru":
						return "Черновик";
					case "sk":
						return "Návrh";
					case "sl":
						return "Osnutek";
					// The "sq" entry returns the same text as default.
					case "sq":
						return "Draft";
					case "sr":
						return "Nacrt";
					case "sv":
						return "Utkast";
					case "sw":
						return "Rasimu ya";
					case "ta":
						return "வரைவு";
					case "te":
						return "డ్రాఫ్ట్";
					case "th":
						return "ร่าง";
					case "tr":
						return "Taslak";
					case "uk":
						return "Чернетка";
					case "ur":
						return "کا خاکہ";
					case "vi":
						return "Hối phiếu";
					case "zh-CN":
						return "草稿";
					case "zh-TW":
						return "草案";
					default:
						return "Draft";
				}
			}
		}
		
		/// <summary>
		/// Label for drawings, with the shortest language list in this block. It includes "kk",
		/// which most of the other properties here lack, but not "fr" or "pt", which fall to
		/// "Drawings".
		/// </summary>
		internal static string Drawings
		{
			get
			{
				// Any code missing from the fourteen cases below, or a null Name, reaches the
				// English default.
				switch (LanguageInfo.Current.Name)
				{
					case "da":
						return "Mellemregninger";
					case "de":
						return "Zeichnungen";
					case "dv":
						return "ޑްރޮވިންގްސް";
					case "el":
						return "Αναλήψεις Εταίρων";
					case "es":
						return "Giros";
					case "fi":
						return "Yksityisotot";
					case "id":
						return "Penarikan";
					case "is":
						return "Teikningar";
					case "kk":
						return "Суреттер";
					case "nl":
						return "Opnames";
					case "ru":
						return "Выплаты";
					case "sr":
						return "Žiro računi";
					case "ta":
						return "எடுப்புகள்";
					case "vi":
						return "Vẽ tài khoản";
					default:
						return "Drawings";
				}
			}
		}
	}
}
#pragma warning restore 1591
