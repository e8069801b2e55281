/*
 * Backs a modal dialog that shows a title, markdown message, optional help link and button labels,
 * and runs two callbacks supplied by the caller. Submit awaits the submit callback and closes the
 * dialog only when it returns true, so the caller can keep it open. Cancel runs the cancel
 * callback and then closes. Back closes without calling either callback. Every close goes through
 * the dialog navigation manager with a NavArg that tells which way the dialog was left.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Navigation;
using Egor92.MvvmNavigation.Abstractions;

namespace obveLin.ViewModels;

public partial class MessageModalViewModel : ViewModelBase
{
    [ObservableProperty]
    private string _title;
    
    [ObservableProperty]
    private string _messageMarkdown;
    
    [ObservableProperty]
    private string? _helpLink;
    
    [ObservableProperty]
    private string? _cancelButtonText;
    
    [ObservableProperty]
    private string? _submitButtonText;
    
    [ObservableProperty]
    private bool _hasBack;
    
    /// <summary>
    /// Its result decides whether Submit closes the dialog: true closes it, false leaves it open.
    /// </summary>
    private readonly Func<Task<bool>> _onSubmit;
    private readonly Action _onCancel;

    public MessageModalViewModel(
        string navKey,
        INavigationManagerContainer navigationManagerContainer,
        string title,
        string messageMarkdown,
        string? helpLink,
        string? cancelButtonText,
        string? submitButtonText,
        bool hasBack,
        Func<Task<bool>> onSubmit,
        Action onCancel
    ) : base(navKey, navigationManagerContainer)
    {
        _onSubmit = onSubmit;
        _onCancel = onCancel;
        _title = title;
        _messageMarkdown = messageMarkdown;
        _helpLink = helpLink;
        _cancelButtonText = cancelButtonText;
        _submitButtonText = submitButtonText;
        _hasBack = hasBack;
    }

    /// <summary>
    /// Shared by all three commands, so closing always goes through the dialog navigation manager.
    /// </summary>
    private void ClearModal(NavArg navArg)
    {
        NavigationManagerContainer.DialogNavigationManager.ClearView(navArg);
    }
    
    [RelayCommand]
    public async Task Submit()
    {
        // Awaited before any closing, so the dialog stays visible while the callback runs.
        var shouldClose = await _onSubmit();
        if (shouldClose)
        {
            ClearModal(NavArg.Submit);
        }
    }

    [RelayCommand]
    public void Cancel()
    {
        _onCancel();
        ClearModal(NavArg.Cancel);
    }

    [RelayCommand]
    public void Back()
    {
        // Unlike Cancel, this does not call the cancel callback.
        ClearModal(NavArg.Back);
    }
}
