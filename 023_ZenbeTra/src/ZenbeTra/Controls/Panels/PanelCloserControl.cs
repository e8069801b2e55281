/*
 * Registers every child added to any PanelCloserControl in one static service that all such panels
 * share, and when the pointer enters a panel, closes the drop-down of each registered ComboBox
 * other than that panel's first child. A panel's current children are taken out of the shared list
 * when the panel leaves the logical tree.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.LogicalTree;

namespace ZenbeTra.Controls.Panels
{
    public class PanelCloserControl : Panel
    {
        private static PanelCloserService Instance { get; } = new PanelCloserService();

        protected override void ChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.ChildrenChanged(sender, e);

            // Resets and removals carry no new items, so only added children are registered here.
            if (e.NewItems == null) return;

            foreach (Control control in e.NewItems)
                Instance.Add(control);
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);

            if (Children == null || !Children.Any()) return;

            foreach (var control in Children)
                Instance.Remove(control);
        }

        protected override void OnPointerEntered(PointerEventArgs e)
        {
            if (Children == null || !Children.Any()) return;
            // Only this panel's first child is spared; a registered ComboBox at any other index,
            // in this panel or in another, is closed.
            Instance.OnPointerEntered(Children[0]);
        }
    }

    internal sealed class PanelCloserService
    {
        private IList<Control> Controls = new List<Control>();

        internal void Add(Control control)
        {
            if (control == null) return;
            Controls.Add(control);
        }

        internal void OnPointerEntered(Control control)
        {
            foreach (var item in Controls)
            {
                if (item != control)
                    if (item is ComboBox comboBox)
                        comboBox.IsDropDownOpen = false;
            }
        }

        internal void Remove(Control control)
        {
            if (control == null) return;
            Controls.Remove(control);
        }
    }
}
