/*
 * Returns user-interface captions in the current language: each static property reads
 * LanguageInfo.Current.Name on every get, matches it against fixed language-code labels in a
 * switch, and returns the matching literal, or an English default when no label matches. The
 * properties share no state besides that one read and keep no cache, so they need no call order,
 * and a change to the current language shows on the very next read. Matching is exact and
 * case-sensitive, so a name such as "pt-BR" or "DE" gets the English text unless that exact label
 * is listed. Each property carries its own set of languages, so one name can yield translated and
 * English captions side by side.
 */
using System.Resources;
namespace ManagerServer.Globalization
{
    internal static partial class Strings
    {
        /// <summary>
        /// Caption for starting a new purchase invoice. It is a get-only static property, so
        /// callers cannot replace the text at run time; changing a translation means editing the
        /// matching literal below and rebuilding.
        /// </summary>
        internal static string NewPurchaseInvoice
        {
            get
            {
                // The lookup key is read fresh on every access, and nothing is cached in this
                // class. A string switch compares by ordinal, case-sensitive equality: "de"
                // returns "Neue Eingangsrechnung", while "DE" or "de-AT" matches no label and
                // falls to the default. A null Name also matches no label, since none is null, and
                // gets the English text.
                switch (LanguageInfo.Current.Name)
                {
                    // Labels are listed alphabetically by code. Their order does not affect the
                    // result, because each label is a distinct constant. The compiler rejects a
                    // second case with the same label, so each code can map to only one text per
                    // property.
                    case @"ar":
                        // The Arabic, Dhivehi and Persian entries in this switch are right-to-left
                        // scripts stored as plain characters. The getter adds no direction marks,
                        // so their layout depends on whatever renders the returned string.
                        return @"فاتورة مشتريات جديدة";
                    case @"bg":
                        // bg has a case here but none in several later properties, such as
                        // NewPurchaseInvoiceItem and NewReport, so the same Name can yield
                        // Bulgarian here and English there.
                        return @"Въвеждане на получена фактура";
                    case @"bs":
                        return @"Nova faktura kupovine";
                    case @"da":
                        return @"Ny købsfaktura";
                    case @"de":
                        return @"Neue Eingangsrechnung";
                    case @"dv":
                        return @"އައު ޕަރޗޭސް އިންވޮއިސް";
                    case @"el":
                        return @"Νέο Τιμολόγιο Αγορών";
                    case @"es":
                        return @"Nueva Factura de compras";
                    case @"et":
                        return @"Uus ostuarve";
                    case @"fa":
                        return @"ایجاد فاکتور خرید جدید";
                    case @"fi":
                        return @"Uusi ostolasku";
                    // The French and Italian texts carry the apostrophe as the HTML entity &#39;.
                    // These captions are therefore already HTML-encoded. Inserting them into
                    // markup without further encoding shows an apostrophe; encoding them again
                    // would show the literal "&#39;".
                    case @"fr":
                        return @"Nouvelle facture d&#39;achat";
                    case @"hr":
                        return @"Novi ulazni račun";
                    case @"hu":
                        return @"Új szállítói számla";
                    case @"id":
                        return @"Buat Faktur Pembelian";
                    case @"is":
                        return @"Nýr innkaupareikningur";
                    case @"it":
                        return @"Nuova fattura d&#39;acquisto";
                    case @"lt":
                        return @"Nauja Pirkimų sąskaita";
                    case @"mk":
                        return @"Нова Влезна Фактура";
                    case @"ms":
                        return @"Invois Belian Baru";
                    case @"nl":
                        return @"Nieuwe inkoopfactuur";
                    case @"no":
                        // Norwegian is keyed by the two-letter label "no"; a name such as "nb" or
                        // "nn" matches nothing here and gets the English default.
                        return @"Ny leverandørfaktura";
                    case @"pl":
                        return @"Nowa faktura zakupowa";
                    case @"pt":
                        return @"Nova Fatura de Compras";
                    case @"ru":
                        return @"Новый счет от поставщика";
                    case @"sl":
                        return @"Nov prejeti račun";
                    case @"sr":
                        return @"Novi kupovni račun";
                    case @"ta":
                        // The Tamil entries in this class are verbatim literals like the rest,
                        // except the one in NoAccounts, which needs an escape sequence.
                        return @"புதிய கொள்முதல் விவரப்பட்டியல்";
                    case @"tr":
                        return @"Yeni Alış Faturası";
                    case @"uk":
                        return @"Новий рахунок-фактура (закупівля)";
                    case @"vi":
                        return @"Hóa đơn mua hàng mới";
                    // Every code without a case here ends up at this English text, including codes
                    // that other properties translate. For example, "ro" returns "New Purchase
                    // Invoice" here but "Ofertă nouă" from NewSalesQuote.
                    default: 
                        return @"New Purchase Invoice";
                }
            }
        }
        /// <summary>
        /// Caption for a new line item on a purchase invoice. Its switch lacks bg, bs, fa, hr, lt,
        /// mk, ms, sl and uk, which NewPurchaseInvoice translates. For those codes one screen can
        /// therefore mix a translated invoice caption with this English item caption.
        /// </summary>
        internal static string NewPurchaseInvoiceItem
        {
            get
            {
                // This uses the same keyed lookup as the other properties: an exact match on the
                // current language name and one return per case. There is no fall-through between
                // cases, since each section ends in its own return.
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"بند جديد لفاتورة الشراء";
                    case @"da":
                        return @"Ny købsfaktura emne";
                    case @"de":
                        return @"Neuer Eingangsrechnungs-Posten";
                    case @"dv":
                        return @"އައު ޕަރޗޭސް އިންވޮއިސް އައިޓަމް";
                    case @"el":
                        return @"Νέο Είδος Τιμολογίου Αγοράς";
                    case @"es":
                        return @"Nuevo Artículo de Factura de Compra";
                    case @"et":
                        return @"Uus ostuartikkel";
                    case @"fi":
                        return @"Uusi ostonimike";
                    // Here fr and it carry the same &#39; entity as in NewPurchaseInvoice, so for
                    // those two codes this result is already HTML-encoded. Every other code in
                    // this switch returns text with no entity.
                    case @"fr":
                        return @"Nouvel article d&#39;achat";
                    case @"hu":
                        return @"Új szállítói számla tétel";
                    case @"id":
                        return @"Faktur Tagihan Pembayaran Baru";
                    case @"is":
                        return @"Ný kaup - vörur á reikningi";
                    case @"it":
                        return @"Nuovo Articolo Fattura D&#39;Acquisto";
                    case @"nl":
                        return @"Nieuwe inkoopfactuur regel";
                    case @"no":
                        return @"Ny Innkjøps Vare";
                    case @"pl":
                        return @"Nowa pozycja faktury zakupowej";
                    case @"pt":
                        return @"Nova fatura de compra de bens";
                    case @"ru":
                        return @"Новый товар в документах закупок";
                    case @"sr":
                        return @"Nova stavka ulazne fakture";
                    case @"ta":
                        return @"புதிய கொள்வனவு விலைப்பட்டியல் பொருள்";
                    case @"tr":
                        return @"Yeni Alış Faturası Ürünü";
                    case @"vi":
                        return @"Mục hóa đơn mua hàng mới";
                    // Name "bg", which NewPurchaseInvoice translates, reaches this line and gets
                    // "New Purchase Invoice Item", as does any unlisted code or casing.
                    default: 
                        return @"New Purchase Invoice Item";
                }
            }
        }
        /// <summary>
        /// Caption for starting a new purchase order. Its code list matches NewPurchaseInvoice's
        /// except for fa, so Name "fa" gets a Persian invoice caption but "New Purchase Order"
        /// here.
        /// </summary>
        internal static string NewPurchaseOrder
        {
            get
            {
                // Trace: "mk" returns "Нова Нарачка"; "MK" differs only in case, so it matches no
                // label and returns "New Purchase Order".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"أمر شراء جديد";
                    case @"bg":
                        return @"Нов ордер за покупка";
                    // bs and hr both return "Nova narudžbenica" from separate literals. Editing
                    // one case leaves the other unchanged; stacking the two labels over a single
                    // return would make them share one text.
                    case @"bs":
                        return @"Nova narudžbenica";
                    case @"da":
                        return @"Ny købsfaktura";
                    case @"de":
                        return @"Neuer Auftrag";
                    case @"dv":
                        return @"އައު ޕަރޗޭސް އޯޑަރ";
                    case @"el":
                        return @"Νέα εντολή Αγοράς";
                    case @"es":
                        return @"Nueva Orden de Compra";
                    case @"et":
                        return @"Uus ostutellimus";
                    case @"fi":
                        return @"Uusi ostotilaus";
                    // The French caption has no apostrophe, so unlike the invoice captions it
                    // holds no &#39; entity. It reads the same whether or not it is HTML-encoded,
                    // as none of its characters needs escaping.
                    case @"fr":
                        return @"Nouveau bon de commande";
                    case @"hr":
                        return @"Nova narudžbenica";
                    case @"hu":
                        return @"Új szállítói rendelés";
                    case @"id":
                        return @"Buat Order Pembelian";
                    case @"is":
                        return @"Ný innkaupapöntun";
                    case @"it":
                        return @"Nuovo Ordine di Acquisto";
                    case @"lt":
                        return @"Naujas Pirkimų užsakymas";
                    case @"mk":
                        return @"Нова Нарачка";
                    case @"ms":
                        return @"Pesanan Belian Baru";
                    case @"nl":
                        return @"Nieuwe Inkooporder";
                    case @"no":
                        return @"Ny Innkjøpsordre";
                    case @"pl":
                        return @"Nowe zamówienie";
                    case @"pt":
                        return @"Novo Orçamento de Compra";
                    case @"ru":
                        return @"Новый заказ на покупку";
                    case @"sl":
                        return @"Novo naročilo";
                    case @"sr":
                        return @"Nova porudžbina";
                    case @"ta":
                        return @"புதிய கொள்வனவு கட்டளை";
                    case @"tr":
                        return @"Yeni Sipariş Ver";
                    case @"uk":
                        return @"Нове замовлення на закупівлю";
                    case @"vi":
                        return @"Đơn đặt hàng mới";
                    // Reached for fa, which NewPurchaseInvoice translates, and for any code or
                    // casing not listed above.
                    default: 
                        return @"New Purchase Order";
                }
            }
        }
        /// <summary>
        /// Caption for creating a report. Its list omits bg, bs, fa, hr, mk, ms, sl and uk, so
        /// those codes see "New Report" even where the invoice captions before it are translated.
        /// </summary>
        internal static string NewReport
        {
            get
            {
                // Trace: Name "lt" matches the lt case and returns "Nauja ataskaita"; Name "LT"
                // matches nothing and returns "New Report".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"تقرير جديد";
                    case @"da":
                        return @"Ny report";
                    case @"de":
                        return @"Neuer Bericht";
                    case @"dv":
                        return @"އައު ރިޕޯޓް";
                    case @"el":
                        return @"Νέα Αναφορά";
                    case @"es":
                        return @"Nuevo Informe";
                    case @"et":
                        return @"Uus raport";
                    case @"fi":
                        return @"Uusi raportti";
                    case @"fr":
                        return @"Nouveau rapport";
                    case @"hu":
                        return @"Új riport";
                    case @"id":
                        return @"Laporan Baru";
                    case @"is":
                        return @"Ný skilaboð";
                    case @"it":
                        return @"Nuovo Report";
                    case @"lt":
                        return @"Nauja ataskaita";
                    case @"nl":
                        return @"Nieuw Rapport";
                    case @"no":
                        return @"Ny Rapport";
                    case @"pl":
                        return @"Nowy raport";
                    case @"pt":
                        return @"Novo Relatório";
                    case @"ru":
                        return @"Новый отчет";
                    case @"sr":
                        return @"Novi izveštaj";
                    case @"ta":
                        return @"புதிய அறிக்கை";
                    case @"tr":
                        return @"Yeni Rapor";
                    case @"vi":
                        return @"Báo cáo mới";
                    // Also reached for codes that first get cases in later properties, such as cs,
                    // sk and th.
                    default: 
                        return @"New Report";
                }
            }
        }
        /// <summary>
        /// Caption for starting a sales invoice. Its code list equals NewPurchaseInvoice's, fa
        /// included, so for any code the two invoice captions are either both translated or both
        /// English.
        /// </summary>
        internal static string NewSalesInvoice
        {
            get
            {
                // Trace: "hu" returns "Új vevői számla"; a null Name matches no label and returns
                // "New Sales Invoice".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"فاتورة مبيعات جديدة";
                    case @"bg":
                        return @"Издаване на нова фактура";
                    case @"bs":
                        return @"Nova faktura prodaje";
                    case @"da":
                        return @"Ny faktura";
                    case @"de":
                        return @"Neue Ausgangsrechnung";
                    case @"dv":
                        return @"އައު ސޭލްސް އިންވޮއިސް";
                    case @"el":
                        return @"Νέο Τιμολόγιο Πωλήσεων";
                    case @"es":
                        return @"Nueva Factura de Ventas";
                    case @"et":
                        return @"Uus müügiarve";
                    case @"fa":
                        return @"ایجاد فاکتور فروش جدید";
                    case @"fi":
                        return @"Uusi myyntilasku";
                    // HTML-encoding this string leaves it unchanged, since it has no character
                    // that needs escaping. The fr text of the purchase invoice caption differs
                    // here, because it already holds &#39;.
                    case @"fr":
                        return @"Nouvelle facture de ventes";
                    case @"hr":
                        return @"Novi izlazni račun";
                    case @"hu":
                        return @"Új vevői számla";
                    case @"id":
                        return @"Buat Faktur Penjualan";
                    case @"is":
                        return @"Nýr sölureikningur";
                    case @"it":
                        return @"Nuova Fattura";
                    case @"lt":
                        return @"Nauja Pardavimų sąskaita";
                    case @"mk":
                        return @"Нова Фактура";
                    case @"ms":
                        return @"Invois Jualan Baru";
                    case @"nl":
                        return @"Nieuwe Verkoopfactuur";
                    case @"no":
                        return @"Ny faktura";
                    case @"pl":
                        return @"Nowa faktura sprzedaży";
                    case @"pt":
                        return @"Nova Fatura de Vendas";
                    case @"ru":
                        return @"Новый счет-фактура";
                    case @"sl":
                        return @"Nov izstavljeni račun";
                    case @"sr":
                        return @"Novi prodajni račun";
                    case @"ta":
                        return @"புதிய விற்பனை விவரப்பட்டியல்";
                    case @"tr":
                        return @"Yeni Satış Faturası";
                    case @"uk":
                        return @"Новий рахунок-фактура (продаж)";
                    case @"vi":
                        return @"Hóa đơn bán hàng mới";
                    // Default for codes without a case above and for any case mismatch, such as
                    // "Fr" instead of "fr".
                    default: 
                        return @"New Sales Invoice";
                }
            }
        }
        /// <summary>
        /// Caption for a new line item on a sales invoice. Its code list matches
        /// NewPurchaseInvoiceItem's except for it, so Name "it" gets an Italian purchase item
        /// caption but "New Sales Invoice Item" from here.
        /// </summary>
        internal static string NewSalesInvoiceItem
        {
            get
            {
                // No branch returns null or an empty string. Each case, default included, returns
                // a non-empty literal, so callers get displayable text whatever value Name holds.
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"بند جديد لفاتورة البيع";
                    case @"da":
                        return @"Nyt salgsfaktura emne";
                    case @"de":
                        return @"Neue Ausgangsrechnuns-Posten";
                    case @"dv":
                        return @"އައު ސޭލްސް އިންވޮއިސް އައިޓަމް";
                    case @"el":
                        return @"Νέο Είδος Τιμολογίου Πώλησης";
                    case @"es":
                        return @"Nuevo Artículo de Factura de Ventas";
                    case @"et":
                        return @"Uus müügiartikkel";
                    case @"fi":
                        return @"Uusi myyntinimike";
                    // This French text holds no entity, unlike the fr case of
                    // NewPurchaseInvoiceItem.
                    case @"fr":
                        return @"Nouvel article de vente";
                    case @"hu":
                        return @"Új vevői számla tétel";
                    case @"id":
                        return @"Faktur Penjualan Baru";
                    case @"is":
                        return @"Nýar sölur, Reikningseiningar";
                    case @"nl":
                        return @"Nieuwe verkoopfactuur regel";
                    case @"no":
                        return @"Ny Salgs Vare";
                    case @"pl":
                        return @"Nowa pozycja faktury sprzedażowej";
                    case @"pt":
                        return @"Nova fatura de venda de bens";
                    case @"ru":
                        return @"Новый товар в документах продаж";
                    case @"sr":
                        return @"Nova stavka izlazne fakture";
                    case @"ta":
                        return @"புதிய விற்பனை விலைப்பட்டியல் பொருள்";
                    case @"tr":
                        return @"Yeni Satış Faturası Ürünü";
                    case @"vi":
                        return @"Mục hóa đơn bán hàng mới";
                    // Returned for bg, bs, it and every other code not listed in this switch.
                    default: 
                        return @"New Sales Invoice Item";
                }
            }
        }
        /// <summary>
        /// Caption for a new sales order. This switch has no ar, fr, it, pl or pt case, although
        /// the invoice captions translate those codes, so those languages see "New Sales Order".
        /// </summary>
        internal static string NewSalesOrder
        {
            get
            {
                // Trace: Name "ar" matches no label, since the list starts at da, and returns the
                // default. NewSalesInvoice returns its Arabic text for the same name.
                switch (LanguageInfo.Current.Name)
                {
                    case @"da":
                        return @"Ny ordre";
                    case @"de":
                        return @"Neuer Verkaufsauftrag";
                    case @"dv":
                        return @"އައު ސޭލްސް އޯޑަރ";
                    case @"el":
                        return @"Νέα Παραγγελία Πώλησης";
                    case @"es":
                        return @"Nueva Orden de Venta";
                    case @"et":
                        return @"Uus müügitellimus";
                    case @"fi":
                        return @"Uusi myyntitilaus";
                    case @"hu":
                        return @"Új vevői rendelés";
                    case @"id":
                        return @"Input Order Penjualan baru";
                    case @"is":
                        return @"Ný pöntun";
                    case @"lt":
                        return @"Nauja Pardavimų sąskaita";
                    case @"nl":
                        return @"Nieuwe verkoop order";
                    case @"no":
                        return @"Ny Ordre";
                    case @"ru":
                        return @"Новый заказ покупателя";
                    case @"sr":
                        return @"Novi nalog za prodaju";
                    case @"ta":
                        return @"புதிய விற்பனை ஆணை";
                    case @"tr":
                        return @"Yeni Alınan Sipariş";
                    case @"vi":
                        return @"Đơn đặt hàng mới";
                    default: 
                        return @"New Sales Order";
                }
            }
        }
        /// <summary>
        /// Caption for a new sales quote. ro has its first case in this class here; for ro every
        /// property above returns its English default.
        /// </summary>
        internal static string NewSalesQuote
        {
            get
            {
                // Trace: "es" returns "Nuevo presupuesto de venta"; "es-MX" matches no label and
                // returns "New Sales Quote".
                switch (LanguageInfo.Current.Name)
                {
                    // Each entry is an independent literal. Texts for the same code in different
                    // properties are not linked, so a wording change must be made in each property
                    // that should follow it.
                    case @"ar":
                        return @"عرض أسعار جديد";
                    case @"bg":
                        return @"Нова котировка";
                    case @"bs":
                        return @"Nova prodajna kvota";
                    case @"da":
                        return @"Nye salgsresultater";
                    case @"de":
                        return @"Neue Verkaufszahl";
                    case @"dv":
                        return @"އައު ސޭލްސް ކޯޓޭޝަން";
                    case @"el":
                        return @"Νέα Πρόταση Πωλήσεων";
                    case @"es":
                        return @"Nuevo presupuesto de venta";
                    case @"et":
                        return @"Uus müügikalkulatsioon";
                    case @"fi":
                        return @"Uusi tarjous";
                    case @"fr":
                        return @"Nouveau devis";
                    case @"hr":
                        return @"Nove prodajne količine";
                    case @"hu":
                        return @"Új ajánlat";
                    case @"id":
                        return @"Buat Order Penjualan";
                    case @"is":
                        return @"Nýtt sölutilboð";
                    case @"lt":
                        return @"Naujas Pardavimų užsakymas";
                    case @"mk":
                        return @"Нова Понуда";
                    case @"ms":
                        return @"Kuota Jualan Baru";
                    case @"nl":
                        return @"Nieuwe offerte";
                    case @"no":
                        return @"Nytt Pristilbud";
                    case @"pl":
                        return @"Nowa oferta";
                    case @"pt":
                        return @"Novo Orçamento de Venda";
                    // Romanian entry. It matches only the exact code "ro", so a regional name such
                    // as "ro-MD" still returns "New Sales Quote".
                    case @"ro":
                        return @"Ofertă nouă";
                    case @"ru":
                        return @"Новое коммерческое предложение";
                    case @"sl":
                        return @"Nova prodajna ponudba";
                    case @"sr":
                        return @"Nova ponuda klijentu";
                    case @"ta":
                        return @"புதிய விற்பனை மேற்கோள்";
                    case @"tr":
                        return @"Yeni Satış Teklifi";
                    case @"uk":
                        return @"Нова комерційна пропозиція";
                    case @"vi":
                        return @"Định giá bán mới";
                    default: 
                        return @"New Sales Quote";
                }
            }
        }
        /// <summary>
        /// Caption for a new sub account. It has no it or pl case, so for those codes this returns
        /// "New Sub Account", while NewSupplier, just below, returns a translation.
        /// </summary>
        internal static string NewSubAccount
        {
            get
            {
                // Trace: "nl" returns "Nieuwe Sub Account"; "nl-BE" matches nothing and returns
                // the default.
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"حساب فرعي جديد";
                    case @"da":
                        return @"Ny underkonto";
                    case @"de":
                        return @"Neues Unterkonto";
                    case @"dv":
                        return @"އައު ސަބް އެކައުންޓް";
                    case @"el":
                        return @"Νέος Υπολογαριασμός";
                    case @"es":
                        return @"Nueva Subcuenta";
                    case @"et":
                        return @"Uus alamkonto";
                    case @"fi":
                        return @"Uusi alatili";
                    case @"fr":
                        return @"Nouveau sous-compte";
                    case @"hu":
                        return @"Új alszámla";
                    case @"id":
                        return @"Input baru Sub Akun";
                    case @"is":
                        return @"Nýr aukareikningur";
                    case @"lt":
                        return @"nauja Sub-sąskaita";
                    case @"nl":
                        return @"Nieuwe Sub Account";
                    case @"no":
                        return @"Ny Under Konto";
                    case @"pt":
                        return @"Nova Subconta";
                    case @"ru":
                        return @"Новый субсчет";
                    case @"sr":
                        return @"Novi pod račun";
                    case @"ta":
                        return @"புதிய உப கணக்கு";
                    case @"tr":
                        return @"Yeni Alt Hesap";
                    case @"vi":
                        return @"Tài khoản phụ mới";
                    default: 
                        return @"New Sub Account";
                }
            }
        }
        /// <summary>
        /// Caption for a new supplier. cs, sk and th have their first cases in this class here; for
        /// those codes every property above falls to English.
        /// </summary>
        internal static string NewSupplier
        {
            get
            {
                // bs, hr and sr all return "Novi dobavljač", and da and no both return "Ny
                // leverandør". Each is kept as its own case, so their texts can be changed one at
                // a time.
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"مورد جديد";
                    case @"bg":
                        return @"Нов доставчик";
                    case @"bs":
                        return @"Novi dobavljač";
                    case @"cs":
                        return @"Nový dodavatel";
                    case @"da":
                        return @"Ny leverandør";
                    case @"de":
                        return @"Neuer Lieferant";
                    case @"dv":
                        return @"އައު ސަޕްލަޔަރުން";
                    case @"el":
                        return @"Νέος Προμηθευτής";
                    case @"es":
                        return @"Nuevo Proveedor";
                    case @"et":
                        return @"Uus tarnija";
                    case @"fa":
                        return @"فروشنده جدید";
                    case @"fi":
                        return @"Uusi toimittaja";
                    case @"fr":
                        return @"Nouveau fournisseur";
                    case @"hr":
                        return @"Novi dobavljač";
                    case @"hu":
                        return @"Új szállító";
                    case @"id":
                        return @"Pemasok Baru";
                    case @"is":
                        return @"Nýr birgir";
                    case @"it":
                        return @"Nuovo Fornitore";
                    case @"lt":
                        return @"Naujas Tiekėjas";
                    case @"mk":
                        return @"Нов Добавувач";
                    case @"ms":
                        return @"pembekal baru";
                    case @"nl":
                        return @"Nieuwe leverancier";
                    case @"no":
                        return @"Ny leverandør";
                    case @"pl":
                        return @"Nowy dostawca";
                    case @"pt":
                        return @"Novo Fornecedor";
                    case @"ru":
                        return @"Новый поставщик";
                    case @"sk":
                        return @"Nový dodávateľ";
                    case @"sl":
                        return @"Nov dobavitelj";
                    case @"sr":
                        return @"Novi dobavljač";
                    case @"ta":
                        return @"புதிய வழங்குனர்";
                    case @"th":
                        // The Thai text has no spaces between words, so any line breaking inside
                        // it is left to the renderer.
                        return @"เพิ่มผู้จำหน่ายวัตถุดิบใหม่";
                    case @"tr":
                        return @"Yeni Satıcı";
                    case @"uk":
                        return @"Новий постачальний";
                    case @"vi":
                        return @"Nhà cung cấp mới";
                    default: 
                        return @"New Supplier";
                }
            }
        }
        /// <summary>
        /// Caption for a new tax code. Like NewSubAccount, this switch has no it case, so Name "it"
        /// gets "New Tax Code".
        /// </summary>
        internal static string NewTaxCode
        {
            get
            {
                // Trace: "nl" returns "Nieuw BTW Tarief"; "lt" finds no label and returns "New Tax
                // Code".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"رمز ضريبي جديد";
                    case @"da":
                        return @"Ny momskode";
                    case @"de":
                        return @"Neues Steuerkennzeichen";
                    case @"dv":
                        return @"އައު ޓެކްސް ކޯޑު";
                    case @"el":
                        return @"Νέα Κατηγορία Φ.Π.Α.";
                    case @"es":
                        return @"Nuevo Código de Impuesto";
                    case @"et":
                        return @"Uus maksukood";
                    case @"fi":
                        return @"Uusi Alv -koodi";
                    case @"fr":
                        return @"Nouveau code de taxation";
                    case @"hu":
                        return @"Új adó azonosító";
                    case @"id":
                        return @"Kode Pajak Baru";
                    case @"is":
                        return @"Ný VSK prósenta";
                    case @"nl":
                        return @"Nieuw BTW Tarief";
                    case @"no":
                        return @"Ny Skatteklasse";
                    case @"pl":
                        return @"Nowy kod podatkowy";
                    case @"pt":
                        return @"Novo código do Imposto";
                    case @"ru":
                        return @"Новый код налога";
                    case @"sr":
                        return @"Nova poreska šiifra";
                    case @"ta":
                        return @"புதிய வரிக் குறியீடு";
                    case @"tr":
                        return @"Yeni Vergi Kodu";
                    case @"vi":
                        return @"Mã số thuế mới";
                    // Reached for lt, which has a case in NewSubAccount above, and for any code
                    // not listed here.
                    default: 
                        return @"New Tax Code";
                }
            }
        }
        /// <summary>
        /// Caption for a new tracking code. This switch has no ar, fr, it, pl or sr case, so those
        /// codes get the English default below.
        /// </summary>
        internal static string NewTrackingCode
        {
            get
            {
                // Trace: Name "pt" returns "Novo Código de Rastreio"; Name "sr" finds no label and
                // returns "New Tracking Code".
                switch (LanguageInfo.Current.Name)
                {
                    case @"da":
                        return @"Ny sporingskode";
                    case @"de":
                        return @"Neuer Tracking-Code";
                    case @"dv":
                        return @"އައު ޓްރެކިންގ ކޯޑް";
                    case @"el":
                        return @"Νέα Παρακολούθηση Κωδικού";
                    case @"es":
                        return @"Nuevo Código de Seguimiento";
                    case @"et":
                        return @"Uus jälgimiskood";
                    case @"fi":
                        return @"Uusi seurantakoodi";
                    case @"hu":
                        return @"Új követési kód";
                    case @"id":
                        return @"Input baru Kode Pelacakan";
                    case @"is":
                        return @"Nýr leitar kóði";
                    case @"nl":
                        return @"Nieuwe Traceercode";
                    case @"no":
                        return @"Ny Sporingkode";
                    case @"pt":
                        return @"Novo Código de Rastreio";
                    case @"ru":
                        return @"Новый трекинг-код";
                    case @"ta":
                        return @"புதிய பின் தொடர் குறியீடு";
                    case @"tr":
                        return @"Yeni Takip Kodu";
                    case @"vi":
                        return @"Mã theo dõi mới";
                    default: 
                        return @"New Tracking Code";
                }
            }
        }
        /// <summary>
        /// Caption for a new user. Its switch includes bg, hr, it, lt and mk, which neither the tax
        /// caption nor the tracking caption just above translates.
        /// </summary>
        internal static string NewUser
        {
            get
            {
                // Trace: "bg" returns "Нов потребител"; "cs" returns "New User", because cs has no
                // case here.
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"مستخدم جديد";
                    case @"bg":
                        return @"Нов потребител";
                    case @"da":
                        return @"Ny bruger";
                    case @"de":
                        return @"Neuer Benutzer";
                    case @"dv":
                        return @"އައު ޔުސަރ";
                    case @"el":
                        return @"Νέος Χρήστης";
                    case @"es":
                        return @"Nuevo Usuario";
                    case @"et":
                        return @"Uus kasutaja";
                    case @"fi":
                        return @"Uusi käyttäjä";
                    case @"fr":
                        return @"Nouvel utilisateur";
                    case @"hr":
                        return @"novi korisnik";
                    case @"hu":
                        return @"Új felhasználó";
                    case @"id":
                        return @"Pengguna Baru";
                    case @"is":
                        return @"Nýr notandi";
                    case @"it":
                        return @"Nuovo Utente";
                    case @"lt":
                        return @"Naujas vartotojas";
                    case @"mk":
                        return @"Нов Корисник";
                    case @"nl":
                        return @"Nieuwe gebruiker";
                    case @"no":
                        return @"Ny Bruker";
                    case @"pl":
                        return @"Nowy użytkownik";
                    case @"pt":
                        return @"Novo Usuário";
                    case @"ru":
                        return @"Новый пользователь";
                    case @"sr":
                        return @"Novi korisnik";
                    case @"ta":
                        return @"புதிய பயனர்";
                    case @"tr":
                        return @"Yeni Kullanıcı";
                    case @"vi":
                        return @"Người dùng mới";
                    default: 
                        return @"New User";
                }
            }
        }
        /// <summary>
        /// Navigation caption. Its switch adds az, fy, gl, kk and sv, none of which appears in the
        /// properties above, so for those codes this is the first translated result in this class.
        /// </summary>
        internal static string Next
        {
            get
            {
                // The comparison is the same ordinal one: Name "sv" returns "Nästa", while "sv-SE"
                // or "SV" returns "Next".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"التالي";
                    case @"az":
                        return @"Sonrakı";
                    case @"bg":
                        return @"Следващ";
                    case @"bs":
                        return @"Sledeća";
                    case @"cs":
                        return @"Další";
                    case @"da":
                        return @"Næste";
                    case @"de":
                        return @"Weiter";
                    case @"dv":
                        return @"ކުރިޔަށް";
                    case @"el":
                        return @"Επόμενο";
                    case @"es":
                        return @"Siguiente";
                    case @"et":
                        return @"Edasi";
                    case @"fa":
                        return @"بعدی";
                    case @"fi":
                        return @"Seuraava";
                    case @"fr":
                        return @"suivant";
                    case @"fy":
                        return @"Foarút";
                    case @"gl":
                        return @"Seguinte";
                    case @"hr":
                        return @"Slijedeće";
                    case @"hu":
                        return @"Következő";
                    case @"id":
                        return @"Berikutnya";
                    case @"is":
                        return @"Næsta";
                    case @"it":
                        return @"Avanti";
                    case @"kk":
                        return @"Келесі";
                    case @"lt":
                        return @"Kitas";
                    case @"mk":
                        return @"Следно";
                    case @"ms":
                        return @"Seterusnya";
                    case @"nl":
                        return @"Volgende";
                    case @"no":
                        return @"Neste";
                    case @"pl":
                        return @"Dalej";
                    case @"pt":
                        return @"Seguinte";
                    case @"ro":
                        return @"Next";
                    case @"ru":
                        return @"Далее";
                    case @"sk":
                        return @"Ďalej";
                    case @"sl":
                        return @"Naslednji";
                    case @"sr":
                        return @"Sledeće";
                    case @"sv":
                        return @"Nästa";
                    case @"ta":
                        return @"அடுத்து";
                    case @"th":
                        return @"ถัดไป";
                    case @"tr":
                        return @"İleri";
                    case @"uk":
                        return @"Далі";
                    case @"vi":
                        return @"Tiếp theo";
                    default: 
                        return @"Next";
                }
            }
        }
        /// <summary>
        /// Short caption. Several codes return identical literals, for example et and fi both
        /// return "Ei", and es returns the same text as the default; each stays a separate case.
        /// </summary>
        internal static string No
        {
            get
            {
                // kk has a case here as in Next, but in none of the properties before Next.
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"لا";
                    case @"da":
                        return @"Nej";
                    case @"de":
                        return @"Nein";
                    case @"dv":
                        return @"ނޫން";
                    case @"el":
                        return @"Όχι";
                    case @"es":
                        return @"No";
                    case @"et":
                        return @"Ei";
                    case @"fi":
                        return @"Ei";
                    case @"fr":
                        return @"Non";
                    case @"hu":
                        return @"Nem";
                    case @"id":
                        return @"Tidak";
                    case @"is":
                        return @"Nr.";
                    case @"kk":
                        return @"Жоқ";
                    case @"lt":
                        return @"Nr.";
                    case @"nl":
                        return @"Nee";
                    case @"no":
                        return @"Nei";
                    case @"pl":
                        return @"Nie";
                    case @"pt":
                        return @"Não";
                    case @"ru":
                        return @"Нет";
                    case @"sr":
                        return @"Ne";
                    case @"ta":
                        return @"இல்லை";
                    case @"tr":
                        return @"Hayır";
                    case @"vi":
                        return @"Không";
                    default: 
                        return @"No";
                }
            }
        }
        /// <summary>
        /// Caption for an item without a due date. This is the only switch here with a
        /// region-qualified label, "zh-CN", and the only one with cases for bn, mn or ur.
        /// </summary>
        internal static string No_due_date
        {
            get
            {
                // Matching stays exact: "zh-CN" returns "无到期日", but "zh", "zh-TW" or "zh-cn" match
                // no label and return "No due date". Likewise, "pt-BR" does not match "pt".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"بدون تاريخ استحقاق";
                    case @"az":
                        return @"Son tarix yoxdur";
                    case @"bg":
                        return @"Няма краен срок";
                    case @"bn":
                        return @"মেয়াদ উত্তীর্ণ তারিখ নেই";
                    case @"bs":
                        return @"Nema datuma dospijeća";
                    case @"da":
                        return @"Ingen forfaldsdato";
                    case @"de":
                        return @"Kein Fälligkeitsdatum";
                    case @"dv":
                        return @"މުއްދަތެއް ނެތް";
                    case @"el":
                        return @"Δεν έχει ημ/νια λήξης";
                    case @"es":
                        return @"Sin fecha de vencimiento";
                    case @"et":
                        return @"Maksetähtajata";
                    case @"fa":
                        return @"بدون سررسید";
                    case @"fi":
                        return @"Ilman eräpäivää";
                    case @"fr":
                        // The French text again holds the &#39; entity, so for fr this result is
                        // already HTML-encoded, as in the purchase invoice captions.
                        return @"Pas de date d&#39;échéance";
                    case @"fy":
                        return @"Gjin ferfaldatum";
                    case @"gl":
                        return @"Sen data de expiración";
                    case @"hr":
                        return @"Bez datuma dospjeća";
                    case @"hu":
                        return @"Határidő nélkül";
                    case @"id":
                        return @"Tanpa Jatuh Tempo";
                    case @"is":
                        return @"Enginn gjalddagi";
                    case @"it":
                        return @"Nessuna data di scadenza";
                    case @"mk":
                        return @"Нема рок";
                    case @"mn":
                        return @"Дуусах хугацаа байхгүй";
                    case @"ms":
                        return @"Tiada tarikh akhir";
                    case @"nl":
                        return @"Geen vervaldatum";
                    case @"no":
                        return @"Ingen forfallsdato";
                    case @"pl":
                        return @"Brak terminu";
                    case @"pt":
                        return @"Sem Data de Vencimento";
                    case @"ro":
                        return @"Fără dată scadentă";
                    case @"ru":
                        return @"без даты оплаты";
                    case @"sl":
                        return @"Brez datuma zapadlosti";
                    case @"sr":
                        return @"Bez datuma dospeća";
                    case @"sv":
                        return @"Ingen förfallodag";
                    case @"ta":
                        return @"செலுத்துதற்குரிய நாள் இல்லை";
                    case @"th":
                        return @"ไม่มีกำหนด";
                    case @"tr":
                        return @"Bitiş tarihi yok";
                    case @"uk":
                        return @"Немає строку сплати";
                    case @"ur":
                        return @"تاریخ ادائیگی مقرر نہیں";
                    case @"vi":
                        return @"Không kỳ hạn";
                    // The only label with a hyphen and a region part. Because comparison is
                    // case-sensitive, its casing must match the Name value exactly.
                    case @"zh-CN":
                        return @"无到期日";
                    default: 
                        return @"No due date";
                }
            }
        }
        /// <summary>
        /// Caption for missing access. It has no fr, it or ru case, although NoAccounts just below
        /// translates those codes, so those languages see "No access" here.
        /// </summary>
        internal static string NoAccess
        {
            get
            {
                // Trace: Name "sr" returns "Bez pristupa"; Name "ru" matches no label and returns
                // "No access".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"لا توجد صلاحية";
                    case @"da":
                        return @"Ingen adgang";
                    case @"de":
                        return @"Kein Zugriff";
                    case @"dv":
                        return @"އެކްސެސް ދެވިފައިނެތް";
                    case @"el":
                        return @"Απαγορεύεται η πρόσβαση";
                    case @"es":
                        return @"Sin acceso";
                    case @"et":
                        return @"Puudub juurdepääs";
                    case @"fi":
                        return @"Ei oikeutta";
                    case @"hu":
                        return @"Nincs hozzáférés";
                    case @"id":
                        return @"Tidak dapat diakses";
                    case @"is":
                        return @"Enginn aðgangur";
                    case @"lt":
                        return @"Nėra prieigos";
                    case @"nl":
                        return @"Geen toegang";
                    case @"no":
                        return @"Ingen tilgang";
                    case @"pt":
                        return @"Sem acesso";
                    case @"sr":
                        return @"Bez pristupa";
                    case @"ta":
                        return @"அனுமதி இல்லை";
                    case @"vi":
                        return @"Không truy cập";
                    default: 
                        return @"No access";
                }
            }
        }
        /// <summary>
        /// Caption stating that there are no accounts. One case here uses a regular string literal
        /// rather than a verbatim one, which changes how its backslash is read.
        /// </summary>
        internal static string NoAccounts
        {
            get
            {
                // Trace: "uk" returns "Немає рахунків"; "tr" returns "No accounts", as this switch
                // has no tr case.
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"لايوجد حسابات";
                    case @"bg":
                        return @"Няма сметки";
                    case @"bs":
                        return @"Nema računa";
                    case @"da":
                        return @"Ingen konti";
                    case @"de":
                        return @"Keine Konten";
                    case @"dv":
                        return @"އެކައުންޓެއް ނެތް";
                    case @"el":
                        return @"Κανένας Λογαριασμός";
                    case @"es":
                        return @"No existen cuentas";
                    case @"et":
                        return @"Kontod puuduvad";
                    case @"fi":
                        return @"Ei tilejä";
                    case @"fr":
                        return @"Aucun compte";
                    case @"hr":
                        return @"Bez računa";
                    case @"hu":
                        return @"Nincs számla";
                    case @"id":
                        return @"Tanpa Akun";
                    case @"is":
                        return @"Engir reikningar";
                    case @"it":
                        return @"Numero Conto";
                    case @"mk":
                        return @"Нема сметки";
                    case @"ms":
                        return @"No Akaun";
                    case @"nl":
                        return @"Geen rekeningen";
                    case @"no":
                        return @"Nye kontoer";
                    case @"pl":
                        return @"Brak kont";
                    case @"pt":
                        return @"Sem contas";
                    case @"ru":
                        return @"Нет счетов";
                    case @"sl":
                        return @"Ni računov";
                    case @"sr":
                        return @"Nema računa";
                    case @"ta":
                        return "கணக்குகள்\u00A0இல்லை";
                    case @"uk":
                        return @"Немає рахунків";
                    case @"vi":
                        return @"Chưa có tài khoản";
                    // Reached for tr, which NoMatchesFound below translates, and for any code not
                    // listed here.
                    default: 
                        return @"No accounts";
                }
            }
        }
        /// <summary>
        /// Caption stating that no matches were found. Its list has it and pl but no bg, bs, hr,
        /// mk, sl or uk, although NoAccounts translates those codes.
        /// </summary>
        internal static string NoMatchesFound
        {
            get
            {
                // Trace: "it" returns "Nessuna corrispondenza trovata"; "mk" finds no label and
                // returns "No matches found".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"لا يوجد بيانات مطابقة";
                    case @"da":
                        return @"Intet match fundet";
                    case @"de":
                        return @"Keine Übereinstimmungen gefunden";
                    case @"dv":
                        return @"ނުފެނުނު!";
                    case @"el":
                        return @"Δεν βρέθηκαν εγγραφές";
                    case @"es":
                        return @"No se han encontrado coincidencias";
                    case @"et":
                        return @"Ei leidnud tulemusi";
                    case @"fi":
                        return @"Tietoa ei löydy";
                    case @"fr":
                        return @"Aucun résultat trouvé";
                    case @"hu":
                        return @"Nincs találat";
                    case @"id":
                        return @"Tidak ada hasil ditemukan";
                    case @"is":
                        return @"Ekkert fannst";
                    case @"it":
                        return @"Nessuna corrispondenza trovata";
                    case @"lt":
                        return @"Nerasta įrašų";
                    case @"nl":
                        return @"Geen overeenkomsten gevonden";
                    case @"no":
                        return @"Ingen Treff";
                    case @"pl":
                        return @"Brak wyników";
                    case @"pt":
                        return @"Nenhum resultado encontrado";
                    case @"ru":
                        return @"Совпадений не найдено";
                    case @"sr":
                        return @"Nije pronadjeno";
                    case @"ta":
                        return @"பொருத்தங்கள் கண்டறியப்படவில்லை";
                    case @"tr":
                        return @"Herhangi bir eşleşme bulunamadı";
                    case @"vi":
                        return @"Không tìm thấy";
                    default: 
                        return @"No matches found";
                }
            }
        }
        /// <summary>
        /// Caption stating that no reports are hidden. It has no fr, it, pl, ru or sr case, so
        /// those codes return the English default.
        /// </summary>
        internal static string NoReportsHidden
        {
            get
            {
                // Trace: "no" and "da" both return "Ingen skjulte rapporter" from separate cases;
                // "ru" returns "No reports hidden".
                switch (LanguageInfo.Current.Name)
                {
                    case @"ar":
                        return @"لا يوجد تقرير مخفي";
                    case @"da":
                        return @"Ingen skjulte rapporter";
                    case @"de":
                        return @"Keine Berichte ausgeblendet";
                    case @"dv":
                        return @"ހުރިހައި ރިޕޯޓް";
                    case @"el":
                        return @"Δεν υπάρχουν κρυφές αναφορές";
                    case @"es":
                        return @"No hay reportes ocultos";
                    case @"et":
                        return @"Aruanded on kõik nähtaval";
                    case @"fi":
                        return @"Ei piilotettuja raportteja";
                    case @"hu":
                        return @"Nincs rejtett riport";
                    case @"id":
                        return @"Tidak ada laporan tersembunyi";
                    case @"is":
                        return @"Engin falin skilaboð";
                    case @"lt":
                        return @"Nėra paslėptų ataskaitų";
                    case @"nl":
                        return @"Geen verborgen rapporten";
                    case @"no":
                        return @"Ingen skjulte rapporter";
                    case @"pt":
                        return @"Sem relatórios escondidos";
                    case @"ta":
                        return @"எந்த அறிக்கைகளும் மறைக்கப்படவில்லை";
                    case @"tr":
                        return @"Gizli rapor yok";
                    case @"vi":
                        return @"Không có báo cáo ẩn";
                    default: 
                        return @"No reports hidden";
                }
            }
        }
    }
}
