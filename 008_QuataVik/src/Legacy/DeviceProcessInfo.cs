/*
 * Keeps the state of one device profile run: status and flag bit masks read from XML attributes,
 * paths, collected data, and an ordered parameter list. The parameters are held as two parallel
 * lists of names and values. AddParameter appends to both lists and ClearParameters empties both,
 * so index i of one stays paired with index i of the other; every lookup and GetParametersList
 * depend on that pairing. No constructor sets the properties, so Init must run before use or the
 * string and list properties stay null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NLog;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy
{
    internal class DeviceProcessInfo
    {
        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());

        /// <summary>
        /// Parameter names; the value for _paramAttr[i] is _paramValue[i], and duplicate names are
        /// allowed.
        /// </summary>
        private readonly List<string> _paramAttr = new();

        private readonly List<string> _paramValue = new();


        internal void Init()
        {
            try
            {
                // Both bit masks start at 0, so CheckStatus and CheckFlag return false for any
                // nonzero mask until attributes are read.
                ProcessStatus = 0;
                FlagStatus = 0;
                DeviceType = string.Empty;
                ProfileName = string.Empty;
                ExePath = string.Empty;
                ExePathList = new List<string>();
                DataPath = string.Empty;
                DataFolderList = new List<string>();
                FileName = string.Empty;
                FileData = null;
                ClipboardData = string.Empty;
                SearchData = string.Empty;
                WebServiceData = string.Empty;

                ClearParameters();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }


        internal string GetParametersList()
        {
            try
            {
                string paramListStr = string.Empty;

                // Within this class the lists are changed only together; on a count mismatch the
                // method returns empty text instead of reading past the shorter list.
                if (_paramAttr.Count != _paramValue.Count)
                {
                    return string.Empty;
                }

                for (int i = 0; i < _paramAttr.Count; i++)
                {
                    // With DeviceFlagRawData set, each name is joined to its value unquoted;
                    // otherwise the value is wrapped in double quotes. For example, name -P and
                    // value C:\data give -PC:\data or -P"C:\data". Each is followed by a space,
                    // and the final Trim removes the last one.
                    if (CheckFlag(Define.DeviceFlagRawData))
                    {
                        paramListStr += _paramAttr[i] + _paramValue[i] + @" ";
                    }
                    else
                    {
                        paramListStr += _paramAttr[i] + "\"" + _paramValue[i] + "\" ";
                    }
                }

                paramListStr = paramListStr.Trim();

                return paramListStr;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return string.Empty;
            }
        }


        internal string GetParameter(string pAttr)
        {
            try
            {
                if (string.IsNullOrEmpty(pAttr))
                {
                    return string.Empty;
                }

                for (int i = 0; i < _paramAttr.Count; i++)
                {
                    // An exact, case-sensitive comparison. With duplicate names the first match
                    // wins, so a later AddParameter under the same name is never returned here.
                    if (pAttr == _paramAttr[i])
                    {
                        return _paramValue[i];
                    }
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return string.Empty;
            }
        }


        private int GetParameterIndex(string pAttr)
        {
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
                logger.Error(ex);
                return -1;
            }
        }


        internal bool AddParameter(string pAttr, string pValue)
        {
            try
            {
                // Appends without checking for an existing name; UpdateParameter changes a value
                // in place instead.
                _paramAttr.Add(pAttr);
                _paramValue.Add(pValue);

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }


        internal bool UpdateParameter(string pAttr, string pValue)
        {
            try
            {
                // Only the first entry with this name changes. When the name is absent, null or
                // empty, the method returns false and leaves the lists as they were.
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
                logger.Error(ex);
                return false;
            }
        }


        internal void ClearParameters()
        {
            try
            {
                _paramAttr.Clear();
                _paramValue.Clear();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }


        /// <summary>
        /// Sets the sOper bits when the lowercased attribute value equals strCompare and clears
        /// them otherwise, so strCompare must be lowercase to ever match. Example: with sOper
        /// DeviceStatusSearchTop (8) and strCompare "top", value "TOP" sets bit 8 and value "all"
        /// clears it. A null attribute leaves ProcessStatus untouched and returns false.
        /// </summary>
        internal bool UpdateStatus(int sOper, XAttribute attr, string strCompare)
        {
            try
            {
                if (attr == null)
                {
                    return false;
                }

                else if (attr.Value.ToLower() == strCompare)
                {
                    AddStatus(sOper);
                }

                else
                {
                    RemoveStatus(sOper);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }


        private bool AddStatus(int sOper)
        {

            try
            {
                ProcessStatus = ProcessStatus | sOper;
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }


        private bool RemoveStatus(int sOper)
        {
            try
            {
                // ~sOper keeps every bit except those in sOper; for example, ProcessStatus 13 with
                // mask 4 becomes 9.
                ProcessStatus &= ~sOper;
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }


        internal bool CheckStatus(int sOper)
        {
            try
            {
                // True only when every bit of sOper is set: a combined mask such as 13 needs bits
                // 1, 4 and 8 together. A mask of 0 always returns true.
                return (ProcessStatus & (sOper)) == sOper;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }


        internal int ProcessStatus { get; set; }


        internal bool UpdateFlag(XAttribute attr)
        {
            try
            {
                if (attr == null)
                {
                    return false;
                }

                int flag;

                // A non-numeric value leaves FlagStatus as it was; a number replaces the whole
                // mask rather than adding bits to it.
                if (!Int32.TryParse(attr.Value, out flag))
                {
                    return false;
                }

                FlagStatus = flag;

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }


        internal bool CheckFlag(int sFlag)
        {
            try
            {
                return (FlagStatus & (sFlag)) == sFlag;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }


        internal int FlagStatus { get; set; }


        internal string DeviceType { get; set; }


        internal string ProfileName { get; set; }


        internal string ExePath { get; set; }


        internal List<string> ExePathList { get; set; }


        internal string DataPath { get; set; }


        internal List<string> DataFolderList { get; set; }


        internal string FileName { get; set; }


        internal byte[] FileData { get; set; }


        internal string ClipboardData { get; set; }


        internal string SearchData { get; set; }


        internal string WebServiceData { get; set; }


        internal string AllAttrs
        {
            get
            {
                List<string> AttrsList = new();

                for (int i = 0; i < _paramAttr.Count; i++)
                {
                    // Each name is joined to its value with no separator or quotes, and entries
                    // are separated by ';', for example -PC:\data;-N123.
                    AttrsList.Add(_paramAttr[i] + _paramValue[i]);
                }

                return string.Join(";", AttrsList);
            }
        }
    }
}
