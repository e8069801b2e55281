using System;

namespace ManagerServer.Extensions
{
    /// <summary>
    /// IsNullableEnum of TypeExtensions.cs, which stays out until the forms its GetForm names build
    /// (README); when it comes in, this file goes.
    /// </summary>
    public static partial class TypeExtensions
    {
        public static bool IsNullableEnum(this Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>) && t.GetGenericArguments()[0].IsEnum;
        }
    }
}
