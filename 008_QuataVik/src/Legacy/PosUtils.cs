/*
 * Holds the request and response state of payment-terminal and POS exchanges and splits a received
 * byte buffer into separate messages. PaymentProcessInfo and PosProcessInfo each keep connection
 * and amount data plus an ordered list of key/value parameters and request/response field lists.
 * Neither has a constructor, so Init must be called before their string properties are non-null.
 * ResponseData takes a raw buffer and cuts it at each ETX byte (0x03) into a list of decoded
 * strings and a matching list of byte arrays. Callers read it through GetLength and the indexed
 * getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy
{
    /// <summary>
    /// The constructor calls Init, so ResponseCode starts at -1 and HasResponse at false until a
    /// reply is filled in.
    /// </summary>
    internal class PaymentPacketInfo
    {
        internal PaymentPacketInfo()
        {
            Init();
        }

        internal void Init()
        {
            try
            {
                PacketType = PacketType.None;
                Data = new List<PaymentMsgData>();
                Accepted = false;
                ResponseCode = -1;
                ResponseMessage = string.Empty;
                TransactionId = string.Empty;
                HasResponse = false;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        internal PacketType PacketType { get; set; }
        internal List<PaymentMsgData> Data { get; set; }
        internal bool Accepted { get; set; }
        internal short ResponseCode { get; set; }
        internal string ResponseMessage { get; set; }
        internal string TransactionId { get; set; }
        internal bool HasResponse { get; set; }

        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    }

    internal class PaymentMsgData
    {
        internal PaymentMsgData(string data, string identifier, string value)
        {
            Data = data;
            Identifier = identifier;
            Value = value;
        }

        internal string Data { get; set; }
        internal string Identifier { get; set; }
        internal string Value { get; set; }
    }

    /// <summary>
    /// Both lists are created once and only ever cleared in place by ClearParameters, so references
    /// held elsewhere stay valid across resets.
    /// </summary>
    internal class DataFields
    {
        internal List<char> Required = new List<char>();
        internal List<char> Optional = new List<char>();
    }

    internal class PaymentProcessInfo
    {
        /// <summary>
        /// Without a constructor call, the string properties stay null until this runs. The call to
        /// ClearParameters at the end empties the field lists and Param without replacing them.
        /// </summary>
        internal void Init()
        {
            try
            {
                AuthToken = string.Empty;
                AuthTokenType = string.Empty;
                IdRequest = null;
                IdConnection = null;
                PaymentTypeStr = string.Empty;
                PaymentType = PaymentType.None;
                ProfileName = string.Empty;
                IpAddress = string.Empty;
                Port = null;
                Amount = 0.0m;
                InvoiceNum = string.Empty;
                TerminalTypeStr = string.Empty;
                TerminalType = TerminalType.Unknown;
                ClearParameters();
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        /// <summary>
        /// Each pair is written as key, a quote, the value and a quote, followed by a space, and
        /// Trim drops the final space. For example [("A","1"),("B","2")] gives A"1" B"2". An empty
        /// Param gives an empty string.
        /// </summary>
        internal string GetParametersList()
        {
            try
            {
                string result = string.Empty;
                foreach (KeyValuePair<string, string> param in Param)
                {
                    result = result + param.Key + "\"" + param.Value + "\" ";
                }

                result = result.Trim();
                return result;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return string.Empty;
            }
        }

        /// <summary>
        /// A null or empty key gives an empty string. A key that matches nothing gives null,
        /// because FirstOrDefault returns a default pair whose Value is null. With duplicate keys,
        /// the first one added wins.
        /// </summary>
        internal string GetParameter(string pAttr)
        {
            try
            {
                if (string.IsNullOrEmpty(pAttr))
                {
                    return string.Empty;
                }

                return Param.FirstOrDefault(x => x.Key == pAttr).Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Keys are not checked for duplicates, so adding the same key twice keeps both pairs in
        /// order.
        /// </summary>
        internal bool AddParameter(string pAttr, string pValue)
        {
            try
            {
                Param.Add(new KeyValuePair<string, string>(pAttr, pValue));
                return true;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        internal void ClearParameters()
        {
            try
            {
                DataFieldsRequest.Required.Clear();
                DataFieldsRequest.Optional.Clear();
                DataFieldsResponse.Required.Clear();
                DataFieldsResponse.Optional.Clear();
                Param.Clear();
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        internal string AuthToken { get; set; }
        internal string AuthTokenType { get; set; }
        internal Guid? IdRequest { get; set; }
        internal Guid? IdConnection { get; set; }
        internal string PaymentTypeStr { get; set; }
        internal PaymentType PaymentType { get; set; }
        internal string ProfileName { get; set; }
        internal string IpAddress { get; set; }
        internal int? Port { get; set; }
        internal decimal Amount { get; set; }
        internal string InvoiceNum { get; set; }
        internal string TerminalTypeStr { get; set; }
        internal TerminalType TerminalType { get; set; }
        /// <summary>
        /// These initializers make ClearParameters safe to call even before Init.
        /// </summary>
        internal DataFields DataFieldsRequest { get; set; } = new DataFields();
        internal DataFields DataFieldsResponse { get; set; } = new DataFields();
        internal List<KeyValuePair<string, string>> Param { get; set; } = new List<KeyValuePair<string, string>>();

        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    }

    /// <summary>
    /// Same flow as PaymentProcessInfo, except that IdConnection is a string and IdInvoice is reset
    /// to Guid.Empty rather than null.
    /// </summary>
    internal class PosProcessInfo
    {
        internal void Init()
        {
            try
            {
                IdInvoice = Guid.Empty;
                AuthToken = string.Empty;
                AuthTokenType = string.Empty;
                IdRequest = null;
                IdConnection = null;
                ProcessTypeStr = string.Empty;
                ProcessType = PosProcessType.None;
                ProfileName = string.Empty;
                IpAddress = string.Empty;
                Port = null;
                Amount = 0.0m;
                InvoiceNum = string.Empty;
                TerminalTypeStr = string.Empty;
                TerminalType = TerminalType.Unknown;
                ClearParameters();
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        internal string GetParametersList()
        {
            try
            {
                string result = string.Empty;
                foreach (KeyValuePair<string, string> param in Param)
                {
                    result = result + param.Key + "\"" + param.Value + "\" ";
                }

                result = result.Trim();
                return result;
            }
            catch (Exception)
            {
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

                return Param.FirstOrDefault(x => x.Key == pAttr).Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        internal bool AddParameter(string pAttr, string pValue)
        {
            try
            {
                Param.Add(new KeyValuePair<string, string>(pAttr, pValue));
                return true;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        internal void ClearParameters()
        {
            try
            {
                DataFieldsRequest.Required.Clear();
                DataFieldsRequest.Optional.Clear();
                DataFieldsResponse.Required.Clear();
                DataFieldsResponse.Optional.Clear();
                Param.Clear();
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        internal string AuthToken { get; set; }
        internal string AuthTokenType { get; set; }
        internal Guid? IdRequest { get; set; }
        internal string IdConnection { get; set; }
        internal string ProcessTypeStr { get; set; }
        internal PosProcessType ProcessType { get; set; }
        internal string ProfileName { get; set; }
        internal Guid? IdInvoice { get; set; }
        internal string IpAddress { get; set; }
        internal int? Port { get; set; }
        internal decimal Amount { get; set; }
        internal string InvoiceNum { get; set; }
        internal string TerminalTypeStr { get; set; }
        internal TerminalType TerminalType { get; set; }
        internal DataFields DataFieldsRequest { get; set; } = new DataFields();
        internal DataFields DataFieldsResponse { get; set; } = new DataFields();
        internal List<KeyValuePair<string, string>> Param { get; set; } = new List<KeyValuePair<string, string>>();

        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    }

    /// <summary>
    /// Keeps one received buffer in two index-aligned forms: ETX-terminated decoded strings and
    /// ETX-terminated byte arrays. Message i in one list corresponds to message i in the other.
    /// </summary>
    internal class ResponseData
    {
        private byte[] _buffer;
        private int _length;
        private string _string;
        private List<string> _listString;
        private List<byte[]> _listByte;

        /// <summary>
        /// Creator
        /// </summary>
        internal ResponseData()
        {
            _buffer = null;
            _length = 0;
            _string = string.Empty;
            _listString = [];
            _listByte = [];
        }

        /// <summary>
        /// Metoda vstupu
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="length">Skutečná délka bufferu.</param>
        internal void SetBuffer(byte[] buffer, int length)
        {
            // Zeroes the previous buffer before replacing it, unless the caller passes the same
            // array again.
            if (_buffer != null && !ReferenceEquals(_buffer, buffer))
            {
                // Only the first _length bytes of the old array are zeroed, which is the part the
                // previous call declared valid.
                Array.Clear(_buffer, 0, _length);
            }

            _buffer = buffer;
            _length = length;
            // Only the first length bytes are decoded with code page 28592. Bytes past length in
            // the array are ignored here and in the byte split.
            _string = Encoding.GetEncoding(28592).GetString(buffer, 0, length);
            // Empty pieces are dropped and ETX is appended back to each piece; text left after
            // the last ETX is no message yet and is left out, as the byte split leaves it out.
            _listString = [.. _string[..(_string.LastIndexOf((char) 3) + 1)].Split(new[] { (char) 3 }, StringSplitOptions.RemoveEmptyEntries).Select(x => x + (char) 3)];
            // The byte split reads only length bytes and drops a trailing piece without an ETX,
            // so both lists hold the same messages.
            _listByte = Split(_buffer?.Take(length).ToArray(), 3);
        }

        /// <summary>
        /// Metoda vrací buffer.
        /// </summary>
        /// <returns>Pokud buffer == NULL, pak připraví prázdné pole byte a vrací.</returns>
        internal byte[] GetBuffer()
        {
            // Returns the whole array as passed to SetBuffer, including any bytes past the
            // declared length.
            return _buffer ?? [];
        }

        /// <summary>
        /// Metoda vrací buffer.
        /// </summary>
        internal byte[] GetBuffer(int i)
        {
            // Indexes the split messages; an index outside 0..GetLength()-1 throws from the List
            // indexer.
            return _listByte[i];
        }

        /// <summary>
        /// Metoda vyrací dekodovaný string.
        /// </summary>
        /// <returns>Pokud buffer == NULL, pak připraví prázdný string a vrací.</returns>
        internal string GetString()
        {
            return _string;
        }

        /// <summary>
        /// Metoda vyrací dekodovaný string.
        /// </summary>
        internal string GetString(int i)
        {
            return _listString[i];
        }

        /// <summary>
        /// Metoda vrací length.
        /// </summary>
        internal int GetLength()
        {
            // Returns the message count only when both lists agree. For example, the bytes 41 03
            // 42 03 give 2, and a buffer with no ETX gives 0.
            if (_listString.Count != _listByte.Count)
            {
                return 0;
            }

            return _listByte.Count;
        }

        #region Private Methods

        /// <summary>
        /// Metoda pro rozsekání pole na jednotlivé zprávy.
        /// </summary>
        /// <param name="source">Pole zpráv.</param>
        /// <param name="separator">Znak, který určuje oddělovač jednotlivých zpráv v poli.</param>
        /// <returns>Vrací List s byte[] (zprávy).</returns>
        private List<byte[]> Split(byte[] source, byte separator)
        {
            // For example, 41 03 03 42 03 43 gives [41 03] and [42 03]. The doubled separator adds
            // no empty message, and the trailing 43 has no ETX, so it is dropped.
            try
            {
                List<byte[]> result = new();
                byte[] line = [];

                // A null source gives an empty list, so GetLength then reports 0 if the string
                // list is also empty.
                if (source == null)
                {
                    return result;
                }

                foreach (byte item in source)
                {
                    if (item == separator)
                    {
                        // kontrola, pokud jsou za sebou dva separatory
                        if (line.Length > 0)
                        {
                            // The separator is kept at the end of each message, matching the ETX
                            // appended to each decoded string.
                            line = AddByteToArray(line, item); // zapisovani koncoveho znaku ETX (0x03)
                            result.Add(line);
                        }

                        line = [];
                    }
                    else
                    {
                        line = AddByteToArray(line, item);
                    }
                }

                return result;
            }
            catch (Exception)
            {
                return [];
            }
        }

        /// <summary>
        /// Metoda pro přidání byte do pole.
        /// </summary>
        /// <param name="bArray">Stávající pole.</param>
        /// <param name="newByte">Přidávaný byte.</param>
        /// <returns>Vrací upravené pole o jeden prvek.</returns>
        private byte[] AddByteToArray(byte[] bArray, byte newByte)
        {
            // Copies the array into a new one that is one element longer and puts newByte last; a
            // null bArray is caught and yields an empty array.
            try
            {
                int size = bArray.Length;
                byte[] newArray = new byte[size + 1];
                bArray.CopyTo(newArray, 0);
                newArray[size] = newByte;
                return newArray;
            }
            catch (Exception)
            {
                return [];
            }
        }

        #endregion Private Methods
    }
}
