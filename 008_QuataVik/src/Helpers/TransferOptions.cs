/*
 * Bundles a file path and object key on top of Options settings.
 */
namespace QuataVik.Helpers;

public record TransferOptions : Options
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public string FilePath { get; init; }


    /// <summary>
    /// Init-only, so set it at construction or with a with-expression.
    /// </summary>
    public string ObjectKey { get; init; }
}
