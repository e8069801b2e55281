/*
 * Holds credential and pairing collections plus captured errors as observable, validatable state,
 * with the toolkit generating a change-notifying property for each underscored field.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ExceptionServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.Models;

public partial class CredentialsListing :
        ObservableValidator {
    /// <summary>
    /// Required only rejects null on a collection, so an empty list still passes validation.
    /// </summary>
    [Required]
    [ObservableProperty]
    private ObservableCollection<QuaronexCredential> _credentials = new();

    [Required]
    [ObservableProperty]
    private ObservableCollection<QuaronexPairing> _pairings = new();

    [ObservableProperty]
    private ObservableCollection<ExceptionDispatchInfo> _dataErrors = new();
}
