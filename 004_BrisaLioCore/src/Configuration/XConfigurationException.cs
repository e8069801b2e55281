using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections.ObjectModel;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// The Configuration API will throw an XConfigurationException when an error is determined about
    /// the configuration data (in a configuration file or data source) such as:
    /// <ul>
    /// <li>Malformed SAF configuration file</li>
    /// <li>Missing required element or attribute in SAF configuration file</li>
    /// <li>Value of configuration element or attribute is invalid or out-of-range</li>
    /// </ul>
    /// <para>This exception class inherits from System.Exception and provides no additional information
    /// relative to its base class.</para>
    /// <para>
    /// Although a message is passed to the base constructor for this exception class, there may exist multiple configuration
    /// errors that caused the exception and each can be retrieved through the available API.</para>
    /// <para>
    /// If a message was passed to the constructor then it will be returned from Message property see also Message property.</para>
    /// <para>
    /// Errors: Deriving from the second constructor overload, this overload takes a collection of errors (strings) to initialize the error content.</para>
    /// <para>
    /// ErrorText: Concatenates all the individual error messages into a single string.</para>
    /// <seealso cref="XConfiguration.LoadConfiguation"/>
    /// </summary>
    [Serializable]
    public class XConfigurationException : Exception, ISerializable
    {
        /// <summary>
        /// Errors accumulate here so one exception can report every configuration problem found in
        /// a pass.
        /// </summary>
        private List<string> _errors = new List<string>();

        /// <summary>
        /// Gets a list of individual error messages related to the XConfigurationException.
        /// </summary>
        public ReadOnlyCollection<string> Errors
        {
            // Each call returns a new read-only wrapper over the live list, so later appends show
            // through earlier wrappers.
            get { return new ReadOnlyCollection<string>(_errors); }
        }

        /// <summary>
        /// Initializes a new instance of the XConfigurationException class.
        /// </summary>
        /// <param name="message">A message describing the meta error.</param>
        /// <param name="error">A message describing an inner error.</param>
        /// <param name="innerException">An inner exception that occurred when processing configuration.</param>
        public XConfigurationException(string message, string error, Exception innerException)
            : base(message, innerException)
        {
            XArgumentChecker.ThrowIfNullOrWhitespace(error, "error");
            _errors.Add(error);
        }

        /// <summary>
        /// Initializes a new instance of the XConfigurationException class.
        /// </summary>
        /// <param name="message">A message describing the meta error.</param>
        /// <param name="errors">A collection of messages describing inner errors. </param>
        /// <param name="innerException">An inner exception that occurred when processing configuration.</param>
        public XConfigurationException(string message, IEnumerable<string> errors, Exception innerException)
            : base(message, innerException)
        {
            XArgumentChecker.ThrowIfNull(errors, "errors");
            _errors.AddRange(errors);
        }

        /// <summary>
        /// Initializes a new instance of the XConfigurationException class.
        /// </summary>
        /// <param name="message">A message describing the meta error.</param>
        /// <param name="innerException">An inner exception that occurred when processing configuration.</param>
        public XConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the XConfigurationException class.
        /// </summary>
        /// <param name="message">A message describing the meta error.</param>
        /// <param name="error">A message describing an inner error.</param>
        public XConfigurationException(string message, string error)
            : base(message)
        {
            // Unlike the constructor with an inner exception, this one does not check the error,
            // so a null or blank error can be stored.
            _errors.Add(error);
        }

        /// <summary>
        /// Initializes a new instance of the XConfigurationException class.
        /// </summary>
        /// <param name="message">A message describing the meta error.</param>
        /// <param name="errors">A collection of messages describing inner errors.</param>
        public XConfigurationException(string message, IEnumerable<string> errors)
            : base(message)
        {
            _errors.AddRange(errors);
        }

        /// <summary>
        /// Initializes a new instance of the XConfigurationException class.
        /// </summary>
        /// <param name="message">A message describing the errors.</param>
        public XConfigurationException(string message)
            : base(message)
        {}

        /// <summary>
        /// Appends the specified error to this instance's list of errors.
        /// </summary>
        /// <param name="error">The error message to be appended.</param>
        public void AppendError(string error)
        {
            _errors.Add(error);
        }

        /// <summary>
        /// Appends the specified collection of error messages to this instance's list of errors.
        /// </summary>
        /// <param name="errors"></param>
        public void AppendErrors(IEnumerable<string> errors)
        {
            _errors.AddRange(errors);
        }

        /// <summary>
        /// Appends the content of the specified exception to this instance's list of errors.
        /// </summary>
        /// <param name="xce">The exception to append the Errors context from.</param>
        public void AppendErrors(XConfigurationException xce)
        {
            // Copies the other exception's errors in order; a null argument throws.
            if (xce.Errors.Count == 0)
                return;

            _errors.AddRange(xce.Errors);
        }

        /// <summary>
        /// <para>Returns a complete text representation of all the errors in this exception
        /// instance along with contextual information about each error; suitable for logging to a file or output.</para>
        /// </summary>
        public string ErrorText
        {
            get
            {
                // An empty string, not a header, when nothing was recorded.
                if(Errors.Count == 0)
                    return "";

                StringBuilder sb = new StringBuilder();
                if(Errors.Count > 1)
                    sb.AppendFormat("{0} Configuration Errors have been detected.{1}", Errors.Count, Environment.NewLine);
                else
                    sb.AppendFormat("One Configuration Error has been detected.{0}", Environment.NewLine);

                foreach (string error in Errors)
                    sb.AppendFormat("{1}{0}{1}", error, Environment.NewLine);

                return sb.ToString();
            }
        }

        /// <summary>
        /// <para>
        /// This private constructor is provided to allow serialization of XConfigurationException
        /// across Application Domains and securable boundaries.
        /// </para>
        /// </summary>
        /// <param name="info">A SerializationInfo object that holds serialized data about the exception being thrown.</param>
        /// <param name="context">A StreamingContext object that contains information about the source
        /// or destination of the exception.</param>
        private XConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The error list is stored under "_errors", so the serializing and deserializing sides
            // must use the same key.
            _errors = (List<string>)info.GetValue("_errors", typeof(List<string>));
        }

        /// <summary>
        /// <para>
        /// Serializes this XConfigurationException so that it can be sent across Application Domains and securable boundaries.
        /// </para>
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains the contextual information about the source or destination of the exception.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("_errors", _errors, typeof(List<string>));
        }
    }
}
