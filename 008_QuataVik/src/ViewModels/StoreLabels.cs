using QuataVik.Services.Discovery;

namespace QuataVik.ViewModels;

/// <summary>The display name of a data store whose folder shape the content probe recognised.</summary>
internal static class StoreLabels
{
    /// <summary>The label of the most specific recognised shape; null when none is known.</summary>
    internal static string? Resolve(IReadOnlyList<string>? shapeHints)
    {
        foreach (var hint in shapeHints ?? [])
        {
            switch (hint)
            {
                case StoreShapeClassifier.SidexisShape:
                    return "Sidexis store";
                case StoreShapeClassifier.RomexisShape:
                    return "Romexis store";
            }
        }

        return null;
    }
}
