/*
 * Declares an empty marker attribute that carries no data of its own.
 */
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business;

internal sealed class NamespaceEntryAttribute : Attribute
{
}
