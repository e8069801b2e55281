using System;

namespace Helpers.Checkers
{
    public static class GuidForEmptyChecker
    {
        public static bool IsEmpty(Guid? guid)
        {
            return guid == null || guid.Value == Guid.Empty;
        }
    }
}
