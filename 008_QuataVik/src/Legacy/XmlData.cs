/*
 * Holds an XML file name and its parsed document. Init clears the name and strips the root's
 * children and attributes but keeps the root element itself, so the same document object is
 * reused.
 */
using System.Xml.Linq;

namespace QuataVik.Legacy
{
    internal class XmlData
    {
        internal string XmlFile;     // RVG XML FILE

        internal XDocument XmlDoc;   // RVG XML DOCUMENT



        internal XmlData()
        {
            XmlFile = string.Empty;
            XmlDoc = new XDocument();
        }


        internal void Init()
        {
            XmlFile = string.Empty;

            if (XmlDoc.Root != null)
            {
                XmlDoc.Root.RemoveAll();
            }
        }
    }
}
