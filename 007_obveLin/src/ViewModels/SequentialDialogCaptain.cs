/*
 * Shows a queue of items one dialog at a time. It builds each item's view model with
 * createVMForItem and calls onOpenedForItem once navigation lands. When the shown view is cleared,
 * its NavArg picks the step: Forward or Backward opens the next queued item, and Clear reopens the
 * previous one. SkipItem results are passed over unshown, and onLastCleared runs when the queue is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Egor92.MvvmNavigation;
using Egor92.MvvmNavigation.Abstractions;

namespace obveLin.ViewModels;

public class SequentialDialogCaptain<T>(NavigationManagerBase dialogNavigator, IEnumerable<T> toOpen, Func<T, NavArg, ViewModelBase> createVMForItem, Action<ViewModelBase, T> onOpenedForItem, Action onLastCleared, bool canClickAwayToClear)
{
    private T? _currentItem;

    private readonly Stack<T> _previousItems = new();

    private string _currentNavKey = string.Empty;

    /// <summary>
    /// Reversed so the first enumerated item sits on top: [a, b, c] pops as a, then b, then c.
    /// </summary>
    private readonly Stack<T> _toOpen = new Stack<T>(toOpen.Reverse());

    private void DoOpen(ViewModelBase? newModal, T item)
    {
        if (newModal is null)
            return;

        // Declared before being assigned so the lambda can unsubscribe itself, which limits the
        // callback to the first Navigated event.
        EventHandler<NavigationEventArgs>? onNavigated = null;
        onNavigated = (sender, args) =>
        {
            if (sender is not NavigationManagerBase)
                return;

            onOpenedForItem.Invoke(newModal, item);

            dialogNavigator.Navigated -= onNavigated;
        };
        dialogNavigator.Navigated += onNavigated;

        // Recorded so the clear handler ignores clears of any other view.
        _currentNavKey = newModal.NavKey;

        dialogNavigator.NavigateEphemeral(newModal.NavKey, arg: newModal, isRefresh: null);
        dialogNavigator.ViewCleared += DialogNavigationManagerOnNavigated;
    }

    public void OpenNext(NavArg navArg)
    {
        if (_toOpen.Count == 0)
        {
            // Click-away is re-enabled once the sequence ends, whatever canClickAwayToClear was.
            dialogNavigator.CanClickAwayToClear = true;

            onLastCleared.Invoke();

            return;   
        }

        dialogNavigator.CanClickAwayToClear = canClickAwayToClear;

        if (_currentItem != null)
            _previousItems.Push(_currentItem);

        _currentItem = _toOpen.Pop();

        var newVM = createVMForItem.Invoke(_currentItem, navArg);
        // A SkipItem is never shown; its SkipNext picks the NavArg passed on to the following
        // item.
        if (newVM is SkipItem skipItem)
        {
            OpenNext(skipItem.SkipNext ? NavArg.Forward : NavArg.Backward);
            
            return;
        }
        
        DoOpen(newVM, _currentItem);
    }

    public void OpenPrevious()
    {
        if (_previousItems.Count == 0)
            return;

        dialogNavigator.CanClickAwayToClear = canClickAwayToClear;

        // The current item goes back onto the queue, so the next OpenNext shows it again.
        if (_currentItem != null)
            _toOpen.Push(_currentItem);

        _currentItem = _previousItems.Pop();

        var newVM = createVMForItem.Invoke(_currentItem, NavArg.Clear);
        if (newVM is SkipItem)
        {
            OpenPrevious();
            
            return;
        }
        
        DoOpen(newVM, _currentItem);
    }

    private void DialogNavigationManagerOnNavigated(object? sender, NavigationEventArgs e)
    {
        if (sender is not INavigationManager navigationManager)
            return;

        // Clears of other views are ignored and keep the subscription in place.
        if (navigationManager.Current != _currentNavKey)
            return;
        
        dialogNavigator.ViewCleared -= DialogNavigationManagerOnNavigated;

        if (e.NavigationArg is not NavArg navArg)
            return;
        
        switch (navArg)
        {
            case NavArg.Forward:
            case NavArg.Backward:
                OpenNext(navArg);  
                
                break; 
            case NavArg.Clear:
                OpenPrevious();
                
                break;
            default:
                return;
        }
    }
}
