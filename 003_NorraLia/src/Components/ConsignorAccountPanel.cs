using System;
using System.Collections.ObjectModel;
using System.Linq;
using Eto.Forms;
using NorraLia.Components.ConsignorAccountPanelComponents;
using NorraLia.Domain;
using NorraLia.Store;

namespace NorraLia.Components
{
    /// <summary>
    /// The list of signed-in consignor accounts (kept in the account store) with an entry to add
    /// one; selecting an entry raises ConsignorSelected.
    /// </summary>
    public class ConsignorAccountPanel : Panel
    {
        private readonly ConsignorAccountStore _store = ConsignorAccountStore.Load();
        private readonly ObservableCollection<ConsignorAccountTreeItem> _items = new ObservableCollection<ConsignorAccountTreeItem>();
        private readonly GridView _grid;

        public ConsignorAccountPanel()
        {
            _grid = new GridView
            {
                ShowHeader = false,
                DataStore = _items,
                Columns = { new GridColumn { DataCell = new ConsignorAccountCell(), Expand = true } }
            };
            _grid.SelectionChanged += (sender, e) => OnConsignorSelected(_grid.SelectedItem as ConsignorAccountTreeItem);
            Content = _grid;
            Refresh(null);
        }

        public event EventHandler<ConsignorAccountEventArgs> ConsignorSelected;

        public ReadOnlyCollection<ConsignorAccountTreeItem> Items => new ReadOnlyCollection<ConsignorAccountTreeItem>(_items);

        /// <summary>Selects the entry (null clears the selection) as a click on it would.</summary>
        public void Select(ConsignorAccountTreeItem item)
        {
            _grid.SelectedRow = item == null ? -1 : _items.IndexOf(item);
            OnConsignorSelected(item);
        }

        /// <summary>Keeps the account (replacing an older sign-in of the same consignor) and selects it.</summary>
        public void SignIn(ConsignorAccount account)
        {
            _store.ConsignorAccounts.RemoveAll(a => SameConsignor(a, account));
            _store.ConsignorAccounts.Add(account);
            _store.Save();
            Refresh(account);
        }

        public void SignOut(ConsignorAccount account)
        {
            _store.ConsignorAccounts.RemoveAll(a => SameConsignor(a, account));
            _store.Save();
            Refresh(null);
        }

        private static bool SameConsignor(ConsignorAccount a, ConsignorAccount b) => a.Store == b.Store && a.AssignedId == b.AssignedId;

        private void Refresh(ConsignorAccount selected)
        {
            _items.Clear();
            foreach (var account in _store.ConsignorAccounts)
                _items.Add(new ConsignorAccountTreeItem(account));
            _items.Add(new ConsignorAccountTreeItem(new ConsignorAccount { Store = "", AssignedId = "" }) { CreateNewConsignor = true });
            Select(_items.FirstOrDefault(i => !i.CreateNewConsignor && selected != null && SameConsignor(i.ConsignorAccount, selected))
                ?? (selected == null ? _items.LastOrDefault() : null));
        }

        protected virtual void OnConsignorSelected(ConsignorAccountTreeItem item)
        {
            ConsignorSelected?.Invoke(this, new ConsignorAccountEventArgs(item));
        }

        public class ConsignorAccountTreeItem
        {
            public ConsignorAccountTreeItem(ConsignorAccount account)
            {
                ConsignorAccount = account;
            }

            public ConsignorAccount ConsignorAccount { get; }
            public bool CreateNewConsignor { get; set; }
            public string Text => CreateNewConsignor ? "Add consignor" : ConsignorAccount.AssignedId;
        }

        public class ConsignorAccountEventArgs : EventArgs
        {
            public ConsignorAccountEventArgs(ConsignorAccountTreeItem item)
            {
                ConsignorAccountItem = item;
            }

            public ConsignorAccountTreeItem ConsignorAccountItem { get; }
        }
    }
}
