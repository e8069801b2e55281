/*
 * View model for a certificate picker that exposes loaded certificates, the selected one, a
 * remember-selection flag, a localized label and two icons. Any change to the collection marks it
 * unsorted, and the next read of Items reorders it in place.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Media;
using ReactiveUI;
using QuataVik.Models;
using QuataVik.Properties;

namespace QuataVik.ViewModels;

public class CertificateSelectViewModel : ViewModelBase
{
    public ObservableCollection<LoadedCertificate> Items
    {
        get
        {
            if (_itemsNeedSorting)
            {
                // Descending on booleans puts true first, so qualified certificates lead, then
                // usable ones among equals, then alphabetical by display name.
                var sorted = _items
                    .OrderByDescending(certificate => certificate.Qualified)
                    .ThenByDescending(certificate => certificate.Usable)
                    .ThenBy(certificate => certificate.DisplayName)
                    .ToList();
                // Clearing and re-adding raises CollectionChanged, which sets the flag again, so
                // it is reset once the items are back in order.
                _items.Clear();
                foreach (var certificate in sorted)
                {
                    _items.Add(certificate);
                }
                _itemsNeedSorting = false;
            }

            return _items;
        }
        set => this.RaiseAndSetIfChanged(ref _items, value);
    }
    private ObservableCollection<LoadedCertificate> _items = new();
    /// <summary>
    /// Starts true so the first read of Items sorts whatever was added before it.
    /// </summary>
    private bool _itemsNeedSorting = true;

    private LoadedCertificate? _selectedItem;
    private bool _rememberSelection = true;

    public CertificateSelectViewModel()
    {
        // Only the collection created with the instance is hooked here.
        _items.CollectionChanged += (sender, args) => _itemsNeedSorting = true;
    }

    public LoadedCertificate? SelectedItem
    {
        get => _selectedItem;
        set => this.RaiseAndSetIfChanged(ref _selectedItem, value);
    }

    public bool RememberSelection
    {
        get => _rememberSelection;
        set => this.RaiseAndSetIfChanged(ref _rememberSelection, value);
    }

    /// <summary>
    /// Looks up the label for the current UI culture and uses the English text when no resource is
    /// found.
    /// </summary>
    public string RememberSelectionLabel => Resources.ResourceManager
            .GetString("CERTIFICATE_REMEMBER_SELECTION", System.Globalization.CultureInfo.CurrentUICulture)
        ?? "Use this certificate always";

    public IImage NoKeyIcon => LoadedImage.NO_KEY_ICON;
    public IImage Expired => LoadedImage.EXPIRED;
}
