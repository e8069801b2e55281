/*
 * Obsolete placeholder whose Provider always returns null.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace QuataVik;

[Obsolete("Use App.CreateViewFor(...) through ViewLocator.")]
public static class ViewLocatorServices
{
    public static object? Provider => null;
}
