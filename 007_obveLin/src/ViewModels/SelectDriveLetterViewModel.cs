/*
 * Backs a dialog shown when a mount's drive letter is already in use. It tells the user which
 * letter is taken and lists every unused letter formatted like "E:\". It then closes the dialog
 * through the dialog navigation manager with a Cancel or Positive result.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.Util;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using obveLin.Models;

namespace obveLin.ViewModels;

public partial class SelectDriveLetterViewModel : ViewModelBase
{
    [ObservableProperty] private string message;
    [ObservableProperty] private List<string> availableDriveLetters = [];
    [ObservableProperty] private string selectedDriveLetter = string.Empty;

    public SelectDriveLetterViewModel(
       char takenDriveLetter,
        INavigationManagerContainer? navigationManagerContainer = null)
        : base(
            "SelectDriveLetter",
            navigationManagerContainer
        )
    {
        Message = $"The drive letter '{takenDriveLetter}' is taken. Please select a new drive letter and try mounting again.";
        AvailableDriveLetters = WindowsHelper.UnusedDriveLetters().Select(letter => $"{letter}:\\").ToList();
    }

    [RelayCommand]
    private void cancel()
    {
        NavigationManagerContainer.DialogNavigationManager.ClearView(DialogResult.Cancel);

    }

    [RelayCommand]
    private void select()
    {
        // Choosing Select with nothing chosen leaves the dialog open; only a non-empty
        // SelectedDriveLetter lets it close with a Positive result.
        if (string.IsNullOrEmpty(SelectedDriveLetter))
        {
            return;

        }

        NavigationManagerContainer.DialogNavigationManager.ClearView(DialogResult.Positive);


    }
}
