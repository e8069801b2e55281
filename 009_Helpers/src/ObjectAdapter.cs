using System.Reflection;
using System.Text;

namespace Helpers
{
    public static class ObjectAdapter
    {
        /// <summary>
        /// Lists the public instance properties as "Name: value" lines, for logs. Null gives an
        /// empty text.
        /// </summary>
        public static string PropertyList(this object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo info in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (info.GetIndexParameters().Length != 0)
                {
                    continue;
                }
                sb.AppendLine(info.Name + ": " + info.GetValue(obj, null));
            }
            return sb.ToString();
        }
    }
}
