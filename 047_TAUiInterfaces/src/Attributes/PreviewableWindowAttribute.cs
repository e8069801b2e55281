/*
 * Class-only attribute holding an array of types in ViewModels; the parameterless constructor
 * leaves it null.
 */
using System;

namespace TA.Ui.Interfaces.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class PreviewableWindowAttribute : Attribute
{
    public System.Type[] ViewModels { get; set; }
    
    
    public PreviewableWindowAttribute() { }

    public PreviewableWindowAttribute(params System.Type[] viewModels)
    {
        ViewModels = viewModels;
    }
}
