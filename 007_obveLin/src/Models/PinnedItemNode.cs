/*
 * Models one node in a tree of pinned mounts, directories and files shown with checkboxes.
 * ComputeAggregates walks the tree bottom-up so each node's size and status summarise its subtree,
 * and it must run after the tree is built or changed before AggregateSize, AggregateStatus or
 * SizeDisplay are read. Checking a node pushes that state down to all its descendants, and
 * unchecking also clears checked ancestors. A per-node flag stops the change handlers from
 * re-entering. GetCheckedUris collects the selection, and expanded state can be saved and restored
 * by URI across rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.Models;

public partial class PinnedItemNode : ObservableObject
{
    public string Name { get; }
    public string FullUri { get; }
    public PinnedNodeType NodeType { get; }
    public long SizeBytes { get; set; }
    public PinnedFileStatus Status { get; set; }
    public bool IsPinnedEntry { get; set; }

    public ObservableCollection<PinnedItemNode> Children { get; } = new();
    public PinnedItemNode? Parent { get; set; }

    /// <summary>
    /// Any node type other than File, Mount included, counts as a directory.
    /// </summary>
    public bool IsDirectory => NodeType != PinnedNodeType.File;
    public bool IsFile => NodeType == PinnedNodeType.File;

    public string SizeDisplay => FormatSize(AggregateSize);

    /// <summary>
    /// These stay at their defaults until ComputeAggregates runs, and later edits to SizeBytes,
    /// Status or Children don't update them or raise change notification.
    /// </summary>
    public long AggregateSize { get; private set; }
    public PinnedFileStatus AggregateStatus { get; private set; }

    public bool IsStatusComplete => AggregateStatus == PinnedFileStatus.Complete;
    public bool IsStatusPartial => AggregateStatus == PinnedFileStatus.Partial;

    public void ComputeAggregates()
    {
        // Children go first because the sum and status below read their aggregates.
        foreach (var child in Children)
        {
            child.ComputeAggregates();
        }

        // A negative own size counts as zero, e.g. SizeBytes -1 with children of 10 and 20 gives
        // 30.
        AggregateSize = Math.Max(0, SizeBytes) + Children.Sum(c => c.AggregateSize);

        // A leaf takes its own Status, while a node with children ignores its own Status entirely.
        if (Children.Count == 0)
        {
            AggregateStatus = Status;
            return;
        }

        bool hasPartial = false;
        bool hasPending = false;
        bool hasComplete = false;

        foreach (var child in Children)
        {
            switch (child.AggregateStatus)
            {
                case PinnedFileStatus.Pending:
                    hasPending = true;
                    break;
                case PinnedFileStatus.Partial:
                    hasPartial = true;
                    break;
                // Any status other than Pending or Partial counts as complete.
                default:
                    hasComplete = true;
                    break;
            }
        }

        // For example, children Pending and Complete give Partial, all Pending gives Pending, and
        // all Complete gives Complete.
        if (hasPartial || (hasPending && hasComplete))
        {
            AggregateStatus = PinnedFileStatus.Partial;
        }
        else
        {
            AggregateStatus = hasPending ? PinnedFileStatus.Pending : PinnedFileStatus.Complete;
        }
    }

    public PinnedItemNode(string name, string fullUri, PinnedNodeType nodeType, long sizeBytes = 0, PinnedFileStatus status = PinnedFileStatus.Complete)
    {
        Name = name;
        FullUri = fullUri;
        NodeType = nodeType;
        SizeBytes = sizeBytes;
        Status = status;
    }

    [ObservableProperty]
    private bool _isChecked;

    [ObservableProperty]
    private bool _isExpanded;

    private bool _propagating;

    partial void OnIsCheckedChanged(bool value)
    {
        // The flag is raised on every node this walk touches, so their own handlers return at once
        // instead of starting another walk.
        if (_propagating) return;
        _propagating = true;

        SetSubtreeChecked(value);

        // Only unchecking climbs: a parent can't stay checked with an unchecked child, but
        // checking every child doesn't check the parent.
        if (!value)
        {
            var ancestor = Parent;
            // The climb stops at the first ancestor that is already unchecked.
            while (ancestor != null && ancestor.IsChecked)
            {
                ancestor._propagating = true;
                ancestor.IsChecked = false;
                ancestor._propagating = false;
                ancestor = ancestor.Parent;
            }
        }

        _propagating = false;
    }

    private void SetSubtreeChecked(bool value)
    {
        foreach (var child in Children)
        {
            child._propagating = true;
            // The assignment still notifies the view, but the child's handler returns early, so
            // the explicit recursion covers deeper levels.
            child.IsChecked = value;
            child.SetSubtreeChecked(value);
            child._propagating = false;
        }
    }

    public IEnumerable<string> GetCheckedUris()
    {
        if (IsChecked)
        {
            // A checked pinned entry yields only its own URI, not its descendants, while a checked
            // node that isn't a pinned entry defers to its children.
            if (IsPinnedEntry)
            {
                yield return FullUri;
            }
            else
            {
                foreach (var child in Children)
                {
                    foreach (var uri in child.GetCheckedUris())
                        yield return uri;
                }
            }
        }
        else
        {
            foreach (var child in Children)
            {
                foreach (var uri in child.GetCheckedUris())
                    yield return uri;
            }
        }
    }

    private IEnumerable<string> GetAllDescendantUris()
    {
        // Mount nodes are skipped, and the walk is depth first.
        if (NodeType != PinnedNodeType.Mount) yield return FullUri;
        foreach (var child in Children)
        {
            foreach (var uri in child.GetAllDescendantUris())
                yield return uri;
        }
    }

    /// <summary>
    /// Keying by FullUri lets the state carry over to a rebuilt tree whose nodes share those URIs.
    /// </summary>
    public void CollectExpandedUris(HashSet<string> expandedUris)
    {
        if (IsExpanded)
            expandedUris.Add(FullUri);
        foreach (var child in Children)
            child.CollectExpandedUris(expandedUris);
    }

    public void RestoreExpandedState(HashSet<string> expandedUris)
    {
        // This only ever expands nodes, so nodes missing from the set keep their current state.
        if (expandedUris.Contains(FullUri))
            IsExpanded = true;
        foreach (var child in Children)
            child.RestoreExpandedState(expandedUris);
    }

    public static string FormatSize(long bytes)
    {
        // Zero and negative sizes both show as "0 B".
        if (bytes <= 0) return "0 B";
        if (bytes < 1024) return $"{bytes} B";
        // Units step by 1024, e.g. 1536 bytes gives "1.5 KB", and gigabytes show two decimals.
        if (bytes < 1024 * 1024) return $"{bytes / 1024.0:F1} KB";
        if (bytes < 1024L * 1024 * 1024) return $"{bytes / (1024.0 * 1024):F1} MB";
        return $"{bytes / (1024.0 * 1024 * 1024):F2} GB";
    }
}
