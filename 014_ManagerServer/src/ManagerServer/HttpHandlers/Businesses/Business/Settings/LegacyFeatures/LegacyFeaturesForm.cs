/*
 * Empty NakedVueForm over Manager.Model.LegacyFeatures, carrying the NamespaceEntry attribute.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.LegacyFeatures {
   [NamespaceEntry]
   internal sealed class LegacyFeaturesForm : NakedVueForm<Manager.Model.LegacyFeatures> {
   }
}
