/*
 * Carries one print-server request: an ID, a request type, named input parameters and named output
 * results, both stored as objects and cast back to the caller's type argument. One side adds
 * parameters, another reads them (optionally removing them), adds results, then calls
 * SignalWaitHandle to release any thread blocked on the ManualResetEvent. Disposing closes that
 * event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace BrisaLio.TPS.PrintServer
{
    internal class PrintServerRequest : IDisposable
    {
        private bool _disposed = false;
        /// <summary>
        /// Parameters and results are separate dictionaries, so one name can appear in both without
        /// a clash.
        /// </summary>
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private Dictionary<string, object> _results = new Dictionary<string, object>();

        public int RequestID { get; private set; }

        public PrintServerRequestType RequestType { get; private set; }

        public ManualResetEvent WaitHandle { get; private set; }

        public PrintServerRequest(int requestID, PrintServerRequestType requestType, ManualResetEvent waitHandle)
        {
            this.RequestID = requestID;
            this.RequestType = requestType;
            this.WaitHandle = waitHandle;
        }

        #region Request Parameters

        public void AddParameter(string parameterName, object value)
        {
            // Dictionary.Add throws ArgumentException when the name already exists rather than
            // overwriting it.
            _parameters.Add(parameterName, value);
        }

        public void RemoveParameter(string parameterName)
        {
            _parameters.Remove(parameterName);
        }

        public T GetParameter<T>(string parameterName)
        {
            return GetParameter<T>(parameterName, false);
        }

        public T GetParameter<T>(string parameterName, bool remove)
        {
            // A missing name throws KeyNotFoundException, and a stored value of another type
            // throws InvalidCastException.
            T parameter = (T)_parameters[parameterName];
            // Removal happens only after the cast succeeds, so a failed read leaves the entry in
            // place.
            if (remove)
                RemoveParameter(parameterName);
            return parameter;
        }

        public bool ContainsParameter(string parameterName)
        {
            return _parameters.ContainsKey(parameterName);
        }

        #endregion

        #region Request Results

        public void AddResult(string resultName, object value)
        {
            _results.Add(resultName, value);
        }

        public void RemoveResult(string resultName)
        {
            _results.Remove(resultName);
        }

        public T GetResult<T>(string resultName)
        {
            return GetResult<T>(resultName, false);
        }

        public T GetResult<T>(string resultName, bool remove)
        {
            // Same rules as GetParameter: a missing name or wrong type throws before any removal.
            T result = (T)_results[resultName];
            if (remove)
                RemoveResult(resultName);
            return result;
        }

        public bool HasResults
        {
            get
            {
                return _results.Count > 0;
            }
        }

        public bool ContainsResult(string resultName)
        {
            return _results.ContainsKey(resultName);
        }

        #endregion

        public void SignalWaitHandle()
        {
            // A request built with a null handle is simply not signalled.
            if (WaitHandle != null)
                WaitHandle.Set();
        }
        #region IDisposable Members

        /// <summary>
        /// Only the first call does work. The finalizer passes false so that the handle object is
        /// not touched from the finalizer thread.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (WaitHandle != null)
                        WaitHandle.Close();
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~PrintServerRequest()
        {
            Dispose(false);
        }

        #endregion
    }
}
