/*
 * Reads a custom attribute placed on an enum member and uses it to tell whether a
 * PrintServerRequestType needs initialization.
 */
using System;
using System.Linq;

namespace BrisaLio.TPS.PrintServer
{
  public static class EnumExtensions
  {
    public static TAttribute GetAttribute<TAttribute>(this Enum value)
      where TAttribute : Attribute
    {
      var type = value.GetType();
      // A value that matches no single named member gives a null name, and GetField then throws.
      var name = Enum.GetName(type, value);
      return type.GetField(name)
        .GetCustomAttributes(false)
        .OfType<TAttribute>()
        .SingleOrDefault();
    }
  }

  internal class PrintServerRequestTypeAttribute : Attribute
  {
    public bool NeedsInitialization { get; private set; }

    internal PrintServerRequestTypeAttribute(bool NeedsInitialization = false)
    {
      this.NeedsInitialization = NeedsInitialization;
    }
  }

  public static class PrintServerRequestTypeExtensions
  {
    public static bool NeedsInitialization(this PrintServerRequestType printServerRequestType)
    {
      // A member without the attribute yields null here, so the property access throws.
      return printServerRequestType.GetAttribute<PrintServerRequestTypeAttribute>().NeedsInitialization;
    }
  }
}
