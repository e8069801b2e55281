namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Forecasts
{
    /// <summary>The settings' forecasts, built from its model.</summary>
    [NamespaceEntry]
    sealed class Forecasts : NakedTable<Manager.Model.Forecast>
    {
    }

    sealed class ForecastForm : NakedVueForm<Manager.Model.Forecast>
    {
    }
}
