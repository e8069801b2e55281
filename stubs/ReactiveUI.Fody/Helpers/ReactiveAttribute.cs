// Stands in for ReactiveUI.Fody.Helpers (ReactiveUI.Fody, not served): the attribute that the
// weaver in ../Weaver turns into RaiseAndSetIfChanged setters.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
