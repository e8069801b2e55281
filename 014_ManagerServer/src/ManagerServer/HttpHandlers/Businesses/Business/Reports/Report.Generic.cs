/*
 * Finds the single stored T whose Key matches, then builds its typed view model. No match returns
 * null, and duplicate keys make SingleOrDefault throw.
 */
using System;
using System.Linq;
namespace ManagerServer.HttpHandlers.Businesses.Business.Reports
{
    public abstract class Report<T> : Report where T : Manager.Model.Object
    {
        public Guid Key;

        public abstract Report.ViewModel GetViewModel(T report);
        public override Report.ViewModel GetViewModel()
        {
            T report = Objects.Get(FileID.Value).OfType<T>().SingleOrDefault(x => x.Key == Key);
            if (report == null)
                return null;

            return GetViewModel(report);
        }
    }
}
