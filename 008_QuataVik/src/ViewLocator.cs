/*
 * Avalonia data template that turns a view model into a view by name, first asking
 * App.CreateViewFor, then creating the type directly, else showing a "Not Found" text block.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using QuataVik.ViewModels;

namespace QuataVik;

public class ViewLocator : IDataTemplate
{
    public Control? Build(object? data)
    {
        if (data is null)
        {
            return null;
        }

        // Every occurrence is replaced, ordinal and case-sensitive:
        // QuataVik.ViewModels.MainViewModel becomes QuataVik.Views.MainView.
        var name = data.GetType().FullName!.Replace("ViewModel", "View", StringComparison.Ordinal);
        // Without an assembly-qualified name, Type.GetType looks only in the calling assembly and
        // the core library.
        var type = Type.GetType(name);

        if (type != null)
        {
            try
            {
                if (Application.Current is App app)
                {
                    var resolved = app.CreateViewFor(data);
                    if (resolved is not null)
                    {
                        return resolved;
                    }
                }
            }
            catch
            {
                // Fall back to creating the view type directly.
            }

            // Needs a public parameterless constructor, and the cast fails if the type is not a
            // Control.
            return (Control)Activator.CreateInstance(type)!;
        }

        return new TextBlock { Text = "Not Found: " + name };
    }

    public bool Match(object? data)
    {
        return data is ViewModelBase;
    }
}
