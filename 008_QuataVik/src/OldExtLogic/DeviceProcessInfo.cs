using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace QuataVik.OldExtLogic
{
    /// <summary>
    /// Holds launch settings for one external device program. Command-line parameters are kept as
    /// two parallel lists, attribute names and values, matched by index. Every method that reads
    /// them relies on both lists having the same length.
    /// </summary>
    class DeviceProcessInfo
    {
        /// <summary>
        /// Resets every setting so the object can be reused for another profile. The two path lists
        /// are replaced with new instances, so lists obtained earlier keep their old contents.
        /// FileData becomes null, while the string properties become empty.
        /// </summary>
        internal void Init()
        {
            try
            {
                this.ProcessStatus = 0;

                this.FlagStatus = 0;

                this.DeviceType = string.Empty;

                this.ProfileName = string.Empty;

                this.ExePath = string.Empty;

                this.ExePathList = new List<string>();

                this.DataPath = string.Empty;

                this.DataFolderList = new List<string>();

                this.FileName = string.Empty;

                this.FileData = null;

                this.ClipboardData = string.Empty;

                this.SearchData = string.Empty;

                this.WebServiceData = string.Empty;

                // The parameter lists are readonly, so they are only emptied and never replaced.
                this.ClearParameters();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Ziskanie zoznamu parametrov
        /// </summary>
        /// <returns>zoznam parametrov v p1="v1" p2="v2"</returns>
        internal string GetParametersList()
        {
            try
            {
                string strList = string.Empty;

                // A length mismatch yields an empty string rather than a partial list.
                if (_paramAttr.Count != _paramValue.Count)
                {
                    //Pocet atributov nesedi s poctom hodnot atributov
                    return string.Empty;
                }

                // Flag bit 1 drops the quotes for all parameters at once, not per parameter.
                // Example: attribute "/path=" with value "C:\img" gives /path="C:\img", or
                // /path=C:\img with bit 1 set. Values are inserted as they are.
                for (int i = 0; i < _paramAttr.Count; i++)
                {
                    //Ak je flag, tak nepouzivame uvodzovky
                    if (CheckFlag(1))
                    {
                        strList += _paramAttr[i] + _paramValue[i] + " ";
                    }
                    else
                    {
                        strList += _paramAttr[i] + "\"" + _paramValue[i] + "\" ";
                    }
                }

                //Odstranime koncove nepotrebne medzery
                strList = strList.Trim();

                return strList;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Ziskanie hodnoty atributu xml
        /// </summary>
        /// <param name="pAttr">atribut xml</param>
        /// <returns>hodnota atributu xml</returns>
        internal string GetParameter(string pAttr)
        {
            // Matching is exact and case-sensitive, and with duplicate attributes the first one
            // wins. A missing attribute and an empty value both return an empty string.
            try
            {
                if (string.IsNullOrEmpty(pAttr))
                {
                    return string.Empty;
                }

                for (int i = 0; i < _paramAttr.Count; i++)
                {
                    if (pAttr == _paramAttr[i])
                    {
                        return _paramValue[i];
                    }
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Ziskanie indexu hodnoty atributu xml
        /// </summary>
        /// <param name="pAttr">atribut xml</param>
        /// <returns>-1 - nenasiel sa; 0 az n index atributu xml</returns>
        private int GetParameterIndex(string pAttr)
        {
            // Returns the position of the first exact match, or -1 for a null, empty or unknown
            // attribute.
            try
            {
                if (string.IsNullOrEmpty(pAttr))
                {
                    return -1;
                }

                for (int i = 0; i < _paramAttr.Count; i++)
                {
                    if (pAttr == _paramAttr[i])
                    {
                        return i;
                    }
                }

                return -1;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return -1;
            }
        }

        /// <summary>
        /// Pridanie atributu xml
        /// </summary>
        /// <param name="pAttr">atribut xml</param>
        /// <param name="pValue">hodnota atributu xml</param>
        /// <returns></returns>
        internal bool AddParameter(string pAttr, string pValue)
        {
            // Duplicates and null values are accepted. Each call appends to both lists together,
            // which keeps their indexes aligned.
            try
            {
                _paramAttr.Add(pAttr);
                _paramValue.Add(pValue);
                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Uprava hodnoty atributu xml
        /// </summary>
        /// <param name="pAttr">atribut xml</param>
        /// <param name="pValue">nova hodnota atributu xml</param>
        /// <returns></returns>
        internal bool UpdateParameter(string pAttr, string pValue)
        {
            try
            {
                // Only the first matching attribute is changed. An unknown attribute is not added,
                // and the caller gets false instead.
                int index = GetParameterIndex(pAttr);
                if (index >= 0)
                {
                    _paramValue[index] = pValue;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Vycisti vsetky atributy a hodnoty atributu xml
        /// </summary>
        internal void ClearParameters()
        {
            try
            {
                this._paramAttr.Clear();
                this._paramValue.Clear();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Uprava spracovavaneho stavu
        /// </summary>
        /// <param name="sOper">poziadavka na uskutocnenie</param>
        /// <param name="attr">atribut xml hodnota</param>
        /// <param name="strCompare">porovnavacia hodnota</param>
        /// <returns>true - proces na Add / Remove sOper hodnoty; false - nebol vykonany xml element add / remove</returns>
        internal bool UpdateStatus(int sOper, XAttribute attr, string strCompare)
        {
            try
            {
                // A missing attribute leaves ProcessStatus untouched.
                if (attr == null)
                {
                    return false;
                }

                // The attribute value is lowercased before comparing, so strCompare must be
                // lowercase to ever match. A match sets the sOper bits, and any other value clears
                // them.
                switch ((StatusOperType)((attr.Value.ToLower() == strCompare) ? (int)StatusOperType.Add : (int)StatusOperType.Remove))
                {
                    case StatusOperType.Add:
                        AddStatus(sOper);
                        break;

                    case StatusOperType.Remove:
                        RemoveStatus(sOper);
                        break;

                    default:
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Prida spracovavany stava
        /// </summary>
        /// <param name="sOper">poziadavka na uskutocnenie</param>
        /// <returns>true - spracovavany stav pridany; false - spracovavany stav nebol pridany</returns>
        private bool AddStatus(int sOper)
        {
            try
            {
                // Example: status 5 (0101) with sOper 2 (0010) becomes 7 (0111).
                ProcessStatus |= sOper;
                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Odstrani spracovavany stava
        /// </summary>
        /// <param name="sOper">poziadavka na uskutocnenie</param>
        /// <returns>true - spracovavany stav odstraneny; false - spracovavany stav nebol odstraneny</returns>
        private bool RemoveStatus(int sOper)
        {
            try
            {
                // Only the sOper bits are cleared. Status 7 (0111) with sOper 4 (0100) becomes 3
                // (0011).
                ProcessStatus &= ~sOper;
                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Kontrola spracovavaneho stavu
        /// </summary>
        /// <param name="sOper">poziadavka na uskutocnenie</param>
        /// <returns>true - spracovavany stav existuje; false - spracovavany stav neexistuje</returns>
        internal bool CheckStatus(int sOper)
        {
            try
            {
                // True only if every bit of sOper is set. Status 6 (110) passes for 2 but not for
                // 3, and an sOper of 0 always passes.
                return (ProcessStatus & sOper) == sOper;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Priznak procesu
        /// </summary>
        internal int ProcessStatus { get; set; }

        /// <summary>
        /// Nastavenie priznakov procesu
        /// </summary>
        /// <param name="attr">atribut xml hodnota</param>
        /// <returns>true - flag platny; false - flag neplatny</returns>
        internal bool UpdateFlag(XAttribute attr)
        {
            try
            {
                if (attr == null)
                {
                    return false;
                }

                int value;
                // An unparsable value keeps the previous FlagStatus and returns false.
                if (!int.TryParse(attr.Value, out value))
                {
                    return false;
                }

                // The whole value is replaced, not combined with earlier flags.
                this.FlagStatus = value;

                return true;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Kontrola priznaku procesu
        /// </summary>
        /// <param name="sFlag">poziadavka na uskutocnenie</param>
        /// <returns>true - priznak existuje; false - priznak neexistuje</returns>
        internal bool CheckFlag(int sFlag)
        {
            try
            {
                // Same all-bits rule as CheckStatus, so a sFlag of 0 always passes.
                return (FlagStatus & sFlag) == sFlag;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
        }

        /// <summary>
        /// Priznak procesu
        /// </summary>
        internal int FlagStatus { get; set; }

        /// <summary>
        /// Typ zariadenia
        /// </summary>
        internal string DeviceType { get; set; }

        /// <summary>
        /// Nazov profilu
        /// </summary>
        internal string ProfileName { get; set; }

        /// <summary>
        /// Relativna cesta zo XML
        /// </summary>
        internal string ExePath { get; set; }

        /// <summary>
        /// Cesta v zozname na spustenie aplikacii
        /// </summary>
        internal List<string> ExePathList { get; set; }

        /// <summary>
        /// Relativna cesta zo XML
        /// </summary>
        internal string DataPath { get; set; }

        /// <summary>
        /// Zoznam datovych priecinkov
        /// </summary>
        internal List<string> DataFolderList { get; set; }

        /// <summary>
        /// Nazov suboru zo Zip externeho suboru
        /// </summary>
        internal string FileName { get; set; }

        /// <summary>
        /// Obasah nacitaneho suboru
        /// </summary>
        internal byte[] FileData { get; set; }

        /// <summary>
        /// Data pre schranku
        /// </summary>
        internal string ClipboardData { get; set; }

        /// <summary>
        /// Data pre vyhladavanie
        /// </summary>
        internal string SearchData { get; set; }

        /// <summary>
        /// Data pre webovu sluzbu
        /// </summary>
        internal string WebServiceData { get; set; }
        /// <summary>
        /// Vsetky atributy s hodnotami oddelene znakom ;
        /// </summary>
        internal string AllAttrs
        {
            // Each attribute is joined directly to its value with no separator, and the pairs are
            // joined by ";". Example: "/a=" with "1" and "/b=" with "2" gives "/a=1;/b=2".
            get
            {
                List<string> temp = new List<string>();

                for (int i = 0; i < _paramAttr.Count; i++)
                {
                    temp.Add(_paramAttr[i] + _paramValue[i]);
                }

                return string.Join(";", temp);
            }
        }

        #region Variables
        /// <summary>
        /// List atributov pre spustany proces
        /// </summary>
        private readonly List<string> _paramAttr = new List<string>();

        /// <summary>
        /// List hodnot atributov pre spustany proces
        /// </summary>
        private readonly List<string> _paramValue = new List<string>();

        /// <summary>
        /// Zabezpecenie loggovania do suboru NLog
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion Variables
    }
}
