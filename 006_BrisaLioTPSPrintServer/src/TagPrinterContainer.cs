/*
 * Adapts a generic printer container to tag printers. Each public command wraps its request in a
 * specific TagPrintJob subtype and passes it to Enqueue, returning Enqueue's int. When a queued
 * job is processed, _HandlePrintJob picks a handler by the job's runtime type. That handler calls
 * the matching TagPrinter method and turns its PrintResult and error text into
 * PrintServerResultEventArgs. CreatePrinter builds the printer by reflection from the model
 * configuration. The status, ping, initialize and connected members all act on the inherited
 * _printer field.
 */
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.PrintServer.TagPrinters;
using System;
using System.Threading;
using BrisaLio.TPS.Common.Configuration;

namespace BrisaLio.TPS.PrintServer
{
    internal class TagPrinterContainer : PrinterContainer<TagPrinter, TagPrintJob>
    {
        public TagPrinterContainer(PrinterConfigurationItem tagPrinterConfigurationItem, TagPrinterModelConfigurationItem tagPrinterModelConfigurationItem) : base(tagPrinterConfigurationItem, tagPrinterModelConfigurationItem)
        {
        }

        /// <summary>
        /// The printer is not contacted here. A ping job carrying internalPing and eventType is
        /// queued, so the outcome comes back through the queue like any other job.
        /// </summary>
        public override int Ping(bool internalPing, UsbDeviceConnectionEventType eventType)
        {
            return Enqueue(new TagPrinterPingPrintJob(_printerConfigurationItem.Name, internalPing, eventType));
        }

        public int FactoryReset()
        {
            return Enqueue(new TagPrinterFactoryResetPrintJob(_printerConfigurationItem.Name));
        }

        public int Reset()
        {
            return Enqueue(new TagPrinterResetPrintJob(_printerConfigurationItem.Name));
        }

        public int AutoSense()
        {
            return Enqueue(new TagPrinterAutoSensePrintJob(_printerConfigurationItem.Name));
        }

        /// <summary>
        /// The speed is not range-checked here. It is stored on the job and handed unchanged to
        /// SelectSpeed when the job runs.
        /// </summary>
        public int SpeedSelect(int speed)
        {
            return Enqueue(new TagPrinterSpeedSelectPrintJob(_printerConfigurationItem.Name, speed));
        }

        /// <summary>
        /// As with SpeedSelect, the density value is only carried on the job and passed to
        /// SelectDensity unchanged.
        /// </summary>
        public int DensitySelect(int density)
        {
            return Enqueue(new TagPrinterDensitySelectPrintJob(_printerConfigurationItem.Name, density));
        }

        /// <summary>
        /// Success yields a result with no error. Timeout yields PrintServerResult.Timeout with the
        /// error text wrapped. Every other value, including Failure, is reported as
        /// PrintServerResult.Failure. The trailing false marks a non-ping result, whereas
        /// _HandlePrintJobPing passes true.
        /// </summary>
        private PrintServerResultEventArgs _HandlePrintResult(TagPrintJob job, PrintResult result, string error)
        {
            switch (result)
            {
                case PrintResult.Success:
                    {
                        return new PrintServerResultEventArgs(job.JobID, false);
                    }
                case PrintResult.Timeout:
                    {
                        return new PrintServerResultEventArgs(job.JobID, PrintServerResult.Timeout, new PrintServerErrors(error), false);
                    }
                default:
                    {
                        return new PrintServerResultEventArgs(job.JobID, PrintServerResult.Failure, new PrintServerErrors(error), false);
                    }
            }
        }

        /// <summary>
        /// Status is split into a write step, which returns a PrintResult, and a separate read step
        /// that collects the reported status.
        /// </summary>
        protected override PrintResult _HandlePrinterStatusWrite()
        {
            return _printer.GetStatusWrite();
        }

        protected override InternalPrinterStatus _HandlePrinterStatusRead()
        {
            // The status comes back only through the out parameter, and the method's own return
            // value is not used.
            _printer.GetStatusResult(out InternalPrinterStatus internalPrinterStatus);
            return internalPrinterStatus;
        }

        protected override TagPrintJob CreateStatusPrintJob()
        {
            return new TagPrinterStatusPrintJob();
        }

        private PrintServerResultEventArgs _HandleAutoSense(TagPrintJob job)
        {
            var result = _printer.AutoSense(out string error);

            return _HandlePrintResult(job, result, error);
        }

        private PrintServerResultEventArgs _HandleResetPrinter(TagPrintJob job)
        {
            var result = _printer.Reset(out string error);

            return _HandlePrintResult(job, result, error);
        }

        private PrintServerResultEventArgs _HandleFactoryResetPrinter(TagPrintJob job)
        {
            var result = _printer.FactoryReset(out string error);

            return _HandlePrintResult(job, result, error);
        }

        private PrintServerResultEventArgs _HandleDensitySelect(TagPrinterDensitySelectPrintJob job)
        {
            var result = _printer.SelectDensity(job.Density, out string error);

            return _HandlePrintResult(job, result, error);
        }

        private PrintServerResultEventArgs _HandleSpeedSelect(TagPrinterSpeedSelectPrintJob job)
        {
            var result = _printer.SelectSpeed(job.Speed, out string error);

            return _HandlePrintResult(job, result, error);
        }

        private PrintServerResultEventArgs _HandleTagPrintJob(TagPrintJob job)
        {
            var result = _printer.Print(job, out string error);

            return _HandlePrintResult(job, result, error);
        }

        protected override InternalPingResultEventArgs _HandleInternalPing(TagPrintJob job)
        {
            _printer.Ping(out string error);

            // The result object starts without an error. WithTimeout or WithError attach one
            // depending on how the ping below turns out.
            var result = new InternalPingResults(PrinterType.Tag, job.JobID, job.EventType, _printerConfigurationItem, _printerModelConfigurationItem);

            // Only this call's result and error text decide which event args are returned.
            switch (_printer.Ping(out error))
            {
                case PrintResult.Timeout:
                    return new InternalPingResultEventArgs(result.WithTimeout(new PrintServerErrors(error)));
                case PrintResult.Success:
                    return new InternalPingResultEventArgs(result);
                case PrintResult.Failure:
                default:
                    return new InternalPingResultEventArgs(result.WithError(new PrintServerErrors(error)));
            }
        }

        /// <summary>
        /// Mirrors _HandlePrintResult's mapping but passes true as the last argument, marking these
        /// results as coming from a queued ping.
        /// </summary>
        protected override PrintServerResultEventArgs _HandlePrintJobPing(TagPrintJob job)
        {
            switch (_printer.Ping(out string error))
            {
                case PrintResult.Success:
                    return new PrintServerResultEventArgs(job.JobID, true);
                case PrintResult.Timeout:
                    return new PrintServerResultEventArgs(job.JobID, PrintServerResult.Timeout, new PrintServerErrors(error), true);
                case PrintResult.Failure:
                default:
                    return new PrintServerResultEventArgs(job.JobID, PrintServerResult.Failure, new PrintServerErrors(error), true);
            }
        }

        /// <summary>
        /// Six command job types are checked in turn. Any other TagPrintJob falls through to
        /// _HandleTagPrintJob and is sent to the printer's Print method.
        /// </summary>
        protected override PrintServerResultEventArgs _HandlePrintJob(TagPrintJob job)
        {
            if (job is TagPrinterPingPrintJob)
            {
                return _HandlePrintJobPing(job);
            }
            if (job is TagPrinterAutoSensePrintJob)
            {
                return _HandleAutoSense(job);
            }
            if (job is TagPrinterResetPrintJob)
            {
                return _HandleResetPrinter(job);
            }
            if (job is TagPrinterDensitySelectPrintJob)
            {
                // The cast is needed because the density handler reads the Density property, which
                // only the derived job type has; speed below works the same way.
                return _HandleDensitySelect((TagPrinterDensitySelectPrintJob)job);
            }
            if (job is TagPrinterSpeedSelectPrintJob)
            {
                return _HandleSpeedSelect((TagPrinterSpeedSelectPrintJob)job);
            }
            if (job is TagPrinterFactoryResetPrintJob)
            {
                return _HandleFactoryResetPrinter(job);
            }
            return _HandleTagPrintJob(job);
        }

        protected override TagPrinter CreatePrinter(ref PrintServerErrors errors)
        {
            TagPrinter printer;

            // Activator.CreateInstance needs a public parameterless constructor on the configured
            // class type. The cast throws InvalidCastException if that type is not a TagPrinter.
            printer = (TagPrinter)Activator.CreateInstance(_printerModelConfigurationItem.PrinterClassType);
            // The casts throw InvalidCastException if the configured items are not the tag-specific
            // types. Prepare adds any problems to errors rather than throwing for them.
            printer.Prepare((TagPrinterConfigurationItem)_printerConfigurationItem, (TagPrinterModelConfigurationItem)_printerModelConfigurationItem, ref errors);

            return printer;
        }

        protected override PrintResult InitializePrinter(ref PrintServerErrors errors)
        {
            return _printer.Initialize(ref errors);
        }

        /// <summary>
        /// Reads the printer's Connected property directly, without queueing a job.
        /// </summary>
        public override bool Connected()
        {
            return _printer.Connected;
        }

        /// <summary>
        /// Finalizer half of the dispose pattern. Dispose(false) signals that the call comes from
        /// finalization rather than an explicit Dispose.
        /// </summary>
        ~TagPrinterContainer()
        {
            Dispose(false);
        }
    }
}
