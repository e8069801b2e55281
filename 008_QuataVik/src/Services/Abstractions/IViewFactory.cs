/*
 * Creates Avalonia controls by generic type or by a runtime Type.
 */
using Avalonia.Controls;

namespace QuataVik.Services.Abstractions;

public interface IViewFactory
{
    T Create<T>() where T : Control;
    Control Create(Type viewType);
}
