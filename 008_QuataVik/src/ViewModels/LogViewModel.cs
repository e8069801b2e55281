/*
 * Holds the log items, the selected item and a visibility flag for binding, and raises change
 * notifications through ReactiveUI whenever a setter gets a different value.
 */
using System.Collections.ObjectModel;
using ReactiveUI;
using QuataVik.Models;
using QuataVik.Services.Utilities;

namespace QuataVik.ViewModels;

public class LogViewModel : ViewModelBase
{
    private ObservableCollection<LogItem> _items = [];
    bool _itemsNeedSorting = true;
    public ObservableCollection<LogItem> Items
    {
        get
        {
            // While the flag is set, each read re-sorts the collection in place by TimeStamp
            // before returning it.
            if (_itemsNeedSorting)
            {
                _items.SortBy(certificate => certificate.TimeStamp);
            }

            return _items;
        }
        set => this.RaiseAndSetIfChanged(ref _items, value);
    }

    private LogItem? _selectedItem;

    public LogItem? SelectedItem
    {
        get => _selectedItem;
        set => this.RaiseAndSetIfChanged(ref _selectedItem, value);
    }

    private bool _isVisible = true;
    public LogViewModel()
    {

    }

    public bool IsVisible
    {
        get => _isVisible;
        set => this.RaiseAndSetIfChanged(ref _isVisible, value);
    }
}
