/*
 * Builds one immutable display node of the pairing file tree, with a file row for a leaf or a list
 * of finished child nodes for a folder. The constructor takes leaf figures straight from the row
 * and sums folder figures from the children's totals, so children must be built before their
 * parent. It formats every display string once at construction. After that, only IsExpanded and
 * IsVisible change, and expanding or collapsing also raises a change notice for Glyph.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Media;
using ReactiveUI;

namespace QuataVik.ViewModels
{
    /// <summary>
    /// One node of the pairing phase's foldered file tree. A folder carries its rolled-up
    /// totals; a leaf carries the file row, whose outcome the cells display.
    /// </summary>
    public sealed class PairingFileTreeNode : ViewModelBase
    {
        /// <summary>
        /// Folders start open, so the whole tree shows until the user collapses something.
        /// </summary>
        private bool _isExpanded = true;

        public string Name { get; }
        public string RelativePath { get; }
        public int Depth { get; }

        /// <summary>Null for a folder node.</summary>
        public PairingFileRow Row { get; }

        public IReadOnlyList<PairingFileTreeNode> Children { get; }

        /// <summary>
        /// Only code in the same assembly can set this, and no other member here reads it.
        /// </summary>
        public bool IsVisible { get; internal set; } = true;

        /// <summary>Per-level indentation driven by the node's own depth.</summary>
        public Thickness Indent { get; }

        public int FileCount { get; }
        public long TotalBytes { get; }
        public int NotPairedCount { get; }

        // Value lines, pre-formatted for display.
        public string SizeText { get; }
        public string Badge { get; }
        public IBrush BadgeBrush { get; }
        public string OutcomeSummary { get; }
        public string EvidenceText { get; }
        public IReadOnlyList<PairingTextSegment> EvidenceSegments { get; }
        public string EvidenceSummary { get; }

        internal PairingFileTreeNode(string name, string relativePath, int depth, PairingFileRow row, IReadOnlyList<PairingFileTreeNode> children)
        {
            Name = name;
            RelativePath = relativePath;
            Depth = depth;
            Row = row;
            Children = children;
            // Each level adds 12 to the left margin, so depth 3 gives an indent of 36.
            Indent = new Thickness(depth * 12d, 0d, 0d, 0d);
            // A folder with no children ends up with zero files, zero bytes and no unpaired files.
            FileCount = row == null ? children.Sum(child => child.FileCount) : 1;
            // A leaf of unknown size adds 0 bytes to its folder's total, while its own SizeText
            // shows "-".
            TotalBytes = row == null ? children.Sum(child => child.TotalBytes) : row.SizeBytes ?? 0L;
            // Any status other than exactly "PAIRED", compared case-sensitively, counts as not
            // paired.
            NotPairedCount = row == null ? children.Sum(child => child.NotPairedCount) : (row.Status == "PAIRED" ? 0 : 1);
            // For a folder holding 3 files of 2048 bytes in all, this gives "3 · 2 KB".
            SizeText = row == null ? FileCount.ToString(CultureInfo.InvariantCulture) + " · " + FormatSize(TotalBytes) : FormatSize(row.SizeBytes);
            Badge = row == null ? (NotPairedCount == 0 ? "all paired" : NotPairedCount.ToString(CultureInfo.InvariantCulture) + " not paired") : row.Status;
            // A folder is green only when none of its files, at any depth, is unpaired.
            BadgeBrush = row != null ? row.StatusBrush : (NotPairedCount == 0 ? Brushes.LightGreen : Brushes.Orange);
            OutcomeSummary = row == null ? RowSummary(children) : row.Status + " · " + FormatSize(row.SizeBytes);
            EvidenceText = row == null ? string.Empty
                : (row.HasMatchedClient ? row.IdentifierText + " → " + row.MatchedClientShort : row.IdentifierText);
            EvidenceSegments = EvidenceSegmentsFor(row);
            EvidenceSummary = row == null ? string.Empty
                : (row.HasMatchedClient ? "matched client " + row.MatchedClient + System.Environment.NewLine : string.Empty)
                  + row.ExtractedText;
        }

        // Structured identifier with the matched client appended, each segment carrying its
        // own kind; the arrow stays plain.
        private static IReadOnlyList<PairingTextSegment> EvidenceSegmentsFor(PairingFileRow row)
        {
            if (row == null)
            {
                return System.Array.Empty<PairingTextSegment>();
            }
            // The row's segments are copied into a new list, so appending the arrow and the client
            // leaves the row's own list unchanged.
            var segments = new List<PairingTextSegment>(row.IdentifierSegments);
            if (row.HasMatchedClient)
            {
                segments.Add(new PairingTextSegment(" → ", PairingValueKind.Plain));
                segments.Add(new PairingTextSegment(row.MatchedClientShort, PairingValueKind.Matched));
            }
            return segments;
        }

        /// <summary>10777 bytes into "10.5 KB"; null or negative into "-".</summary>
        internal static string FormatSize(long? bytes)
        {
            if (bytes is null or < 0)
            {
                return "-";
            }
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            var value = (double)bytes.Value;
            var unitIndex = 0;
            // Divides by 1024 until the value drops below 1024 or the unit reaches TB, so 1536000
            // bytes gives 1500 and then about 1.46, shown as "1.5 MB".
            while (value >= 1024d && unitIndex < units.Length - 1)
            {
                value /= 1024d;
                unitIndex++;
            }
            // Values under 1024 print as whole bytes, and "0.#" drops a trailing ".0", so 2048
            // gives "2 KB".
            return unitIndex == 0
                ? bytes.Value.ToString(CultureInfo.InvariantCulture) + " B"
                : value.ToString("0.#", CultureInfo.InvariantCulture) + " " + units[unitIndex];
        }

        /// <summary>Count per status over a folder's leaves, paired first.</summary>
        private static string RowSummary(System.Collections.Generic.IEnumerable<PairingFileTreeNode> children)
        {
            var leaves = new List<PairingFileTreeNode>();
            CollectLeaves(children, leaves);
            // Sorting on the test for "PAIRED" in descending order puts that group first, and the
            // rest follow in ordinal order, as in "PAIRED 2 · MISSING 1 · UNMATCHED 3".
            var groups = leaves.GroupBy(leaf => leaf.Row.Status, System.StringComparer.Ordinal)
                .OrderByDescending(group => group.Key == "PAIRED")
                .ThenBy(group => group.Key, System.StringComparer.Ordinal)
                .Select(group => group.Key + " " + group.Count().ToString(CultureInfo.InvariantCulture));
            return string.Join(" · ", groups);
        }

        private static void CollectLeaves(System.Collections.Generic.IEnumerable<PairingFileTreeNode> nodes, List<PairingFileTreeNode> leaves)
        {
            foreach (var node in nodes)
            {
                // A node without a row is a folder, so the search goes down into it, and nested
                // files count toward the outer folder's summary.
                if (node.Row == null)
                {
                    CollectLeaves(node.Children, leaves);
                }
                else
                {
                    leaves.Add(node);
                }
            }
        }

        public bool IsFolder => Row == null;

        /// <summary>
        /// A file always shows a bullet, while a folder's triangle follows IsExpanded.
        /// </summary>
        public string Glyph => IsFolder ? (IsExpanded ? "▾" : "▸") : "•";

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // This check means Glyph is announced only when the value really changes.
                if (_isExpanded != value)
                {
                    this.RaiseAndSetIfChanged(ref _isExpanded, value);
                    this.RaisePropertyChanged(nameof(Glyph));
                }
            }
        }
    }
}
