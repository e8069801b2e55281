namespace QuataVik.Services.Legacy.Protocol;

/// <summary>
/// Поле-тег пакета оплаты (`&lt;ид:значение&gt;` или `&lt;тег&gt;`).
/// </summary>
/// <param name="Raw">Полный фрагмент `&lt;...&gt;`.</param>
/// <param name="Identifier">Идентификатор тега.</param>
/// <param name="Value">Значение тега, если есть.</param>
internal readonly record struct LegacyPaymentPacketField(
    string Raw,
    string Identifier,
    string Value);
