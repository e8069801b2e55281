using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Common.Interfaces;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.PrintServer.Connections;

namespace BrisaLio.TPS.PrintServer.ReceiptPrinters
{
    /// <summary>
    /// Base of the receipt printers (ESC/POS, Star Line): the derived class turns a receipt
    /// configuration and a job's values into printer-language bytes; this class owns the
    /// connection and sends them, once per copy.
    /// </summary>
    public abstract class ReceiptPrinter : IReceiptPrinter
    {
        protected ReceiptPrinterConfigurationItem _printerConfigurationItem;
        protected ReceiptPrinterModelConfigurationItem _printerModelConfigurationItem;
        private Connection _connection;

        public abstract byte[] PingCommand { get; }
        protected abstract bool BuildReceiptPrintCommandSet(ReceiptPrintJob printJob, ReceiptConfigurationItem receiptConfigurationItem, MemoryStream printCommandSet, out string error);
        protected abstract bool GetStatus(out string error);

        protected Connection Connection
        {
            get { return _connection; }
        }

        public string Name
        {
            get { return _printerConfigurationItem.Name; }
        }

        public PrinterConfigurationItem ConfigurationItem
        {
            get { return _printerConfigurationItem; }
        }

        public int ReceiptCopies
        {
            get { return _printerConfigurationItem.ReceiptCopies; }
        }

        public bool Connected
        {
            get { return _connection != null; }
        }

        public void Prepare(ReceiptPrinterConfigurationItem printerConfigurationItem, ReceiptPrinterModelConfigurationItem printerModelConfigurationItem)
        {
            _printerConfigurationItem = printerConfigurationItem;
            _printerModelConfigurationItem = printerModelConfigurationItem;
        }

        public PrintResult Initialize(ref PrintServerErrors errors)
        {
            try
            {
                if (!Connection.Create(_printerModelConfigurationItem, _printerConfigurationItem, _printerConfigurationItem.ConnectionParameters, out _connection, ref errors)
                    || !_connection.Initialize(ref errors))
                {
                    _DisposeDeadConnection();
                    return PrintResult.Failure;
                }
                return PrintResult.Success;
            }
            catch (Exception e)
            {
                _DisposeDeadConnection();
                PrintServerErrors.Append(ref errors, e.Message);
                return PrintResult.Exception;
            }
        }

        public PrintResult Ping(out string error)
        {
            return Write(PingCommand, out error);
        }

        public PrintResult Print(ReceiptPrintJob printJob, out string error)
        {
            ReceiptConfigurationItem receiptConfigurationItem = Config.Receipts.SingleOrDefault(r => r.Name == printJob.ReceiptName);
            if (receiptConfigurationItem == null)
            {
                error = $"Receipt '{printJob.ReceiptName}' is not configured";
                return PrintResult.Failure;
            }
            var printCommandSet = new MemoryStream();
            if (!BuildReceiptPrintCommandSet(printJob, receiptConfigurationItem, printCommandSet, out error))
                return PrintResult.Failure;
            byte[] bytes = printCommandSet.ToArray();
            do
            {
                PrintResult result = Write(bytes, out error);
                if (result != PrintResult.Success)
                    return result;
            } while (printJob.DecrementCopies());
            return GetStatus(out error) ? PrintResult.Success : PrintResult.Failure;
        }

        protected PrintResult Write(byte[] bytes, out string error)
        {
            if (_connection == null)
            {
                error = "Receipt Printer \"" + Name + "\" is not connected";
                return PrintResult.Failure;
            }
            Connection.Result result = _connection.Write(bytes, out error);
            if (result == Connection.Result.Failure)
                _DisposeDeadConnection();
            switch (result)
            {
                case Connection.Result.Success:
                    return PrintResult.Success;
                case Connection.Result.TimeOut:
                    return PrintResult.TimedOut;
                case Connection.Result.NotConnected:
                    return PrintResult.Failure;
                default:
                    return PrintResult.Exception;
            }
        }

        /// <summary>
        /// Splits a value into pieces of at most fieldWidth characters, breaking after a space
        /// where one falls inside the piece; a width of zero or less keeps the value whole.
        /// </summary>
        internal static List<string> _CreateValueFragments(string value, int fieldWidth)
        {
            var fragments = new List<string>();
            value = value ?? string.Empty;
            if (fieldWidth <= 0 || value.Length <= fieldWidth)
            {
                fragments.Add(value);
                return fragments;
            }
            int start = 0;
            while (start < value.Length)
            {
                int length = Math.Min(fieldWidth, value.Length - start);
                if (start + length < value.Length)
                {
                    int space = value.LastIndexOf(' ', start + length - 1, length);
                    if (space > start)
                        length = space - start + 1;
                }
                fragments.Add(value.Substring(start, length).TrimEnd());
                start += length;
                while (start < value.Length && value[start] == ' ')
                    start++;
            }
            return fragments;
        }

        private void _DisposeDeadConnection()
        {
            _connection?.Dispose();
            _connection = null;
        }

        public void Cancel()
        {
            _DisposeDeadConnection();
        }

        public void Dispose()
        {
            _DisposeDeadConnection();
        }
    }
}
