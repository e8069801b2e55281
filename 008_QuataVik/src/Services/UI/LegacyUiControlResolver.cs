/*
 * Looks up a named control of type T under a root and throws InvalidOperationException naming it
 * when the lookup yields null.
 */
using Avalonia;
using Avalonia.Controls;
using System;

namespace QuataVik.Services.UI;

internal static class LegacyUiControlResolver
{
    public static T Required<T>(Control root, string name) where T : Control
    {
        T? control = root.FindControl<T>(name);
        if (control is not null)
        {
            return control;
        }

        throw new InvalidOperationException($"Missing required control '{name}'.");
    }
}
