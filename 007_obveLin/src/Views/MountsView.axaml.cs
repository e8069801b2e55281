/*
 * Refreshes the items control's layout whenever the view model's Mounts collection changes. If the
 * data context arrives before initialization, it waits to subscribe until the control is
 * initialized.
 */
using Avalonia.Controls;
using obveLin.ViewModels;
using System;

namespace obveLin.Views
{
    public partial class MountsView : UserControl
    {
        public MountsView()
        {
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        void OnDataContextChanged(object? sender, EventArgs e)
        {
            if (IsInitialized)
            {
                if (DataContext is MountsViewModel vm)
                {
                    vm.Mounts.CollectionChanged += (sender, e) =>
                    {
                        MountsItemsControl.UpdateLayout();
                    };
                }
            }
            else
            {
                // Runs this handler again with the original arguments after initialization, so
                // MountsItemsControl exists when the collection handler uses it.
                Initialized += (a, b) => OnDataContextChanged(sender, e);
            }
        }
    }
}
