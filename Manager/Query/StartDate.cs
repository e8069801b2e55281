using System;
using System.Linq;

namespace Manager.Query
{
    public static class StartDate
    {
        /// <summary>The start date of the business's books, or null when none is set.</summary>
        public static DateTime? GetStartDate(ObjectStore objects, Guid fileId) =>
            objects.Get(fileId).OfType<Model.StartDate>().SingleOrDefault(x => x.Key == Serialization.StartDate)?.Date;
    }
}
