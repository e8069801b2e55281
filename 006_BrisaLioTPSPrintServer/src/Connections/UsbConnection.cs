/*
 * Drives a USB printer through LibUsbDotNet. ProcessParameters stores the settings, then
 * Initialize finds the device by VID/PID plus location or serial, claims it and picks its bulk IN
 * and OUT endpoints. Write sends a buffer in endpoint-sized async chunks, and Read drains the IN
 * endpoint into a caller buffer. Both are serialized by one I/O lock and both fall back to
 * _AttemptReconnect, which tears the device down through DisposeConnection and reopens it. The
 * in-flight transfers sit in shared fields under their own locks so DisposeConnection can cancel
 * them, and a shared reset event lets it wake a Write that is pacing itself between jobs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;
using LibUsbDotNet;
using LibUsbDotNet.Info;
using LibUsbDotNet.LibUsb;
using LibUsbDotNet.Main;

namespace BrisaLio.TPS.PrintServer.Connections
{
    public class UsbConnection : Connection
    {
        /// <summary>
        /// Guards _activeWriteTransfer so that Write's submit and dispose and DisposeConnection's
        /// cancel never touch it at the same time.
        /// </summary>
        private readonly object _activeWriteLock = new();
        /// <summary>
        /// Plays the same role for _activeReadTransfer between Read and DisposeConnection.
        /// </summary>
        private readonly object _activeReadLock = new();
        /// <summary>
        /// Started at the end of a successful Write and checked by the next Write, which keeps at
        /// least 250 ms between jobs.
        /// </summary>
        private readonly Stopwatch _stopwatch = new();

        // Max endpoint write packet size
        private short _maxPacketSizeWrite = -1;

        // Max size in bytes to read from endpoint
        private short _maxPacketSizeRead = -1;

        private int filename;

        private UsbConnectionParameters _parameters;

        private UsbDevice _usbDevice;

        /// <summary>
        /// Hold the transfer currently in flight, or null, so DisposeConnection can cancel it from
        /// outside Read or Write.
        /// </summary>
        private UsbTransfer _activeWriteTransfer;
        private UsbTransfer _activeReadTransfer;

        [DllImport("kernel32.dll")]
        private static extern uint GetLastError();

        /// <summary>
        /// Milliseconds that Write pauses after each timed-out chunk before it retries that chunk.
        /// </summary>
        private const int WAIT_TIME = 250;

        // Endpoints
        private ReadEndpointID readId; //IN
        /// <summary>
        /// Set by _AssignEndpoints to the last bulk OUT endpoint it finds; readId above holds the
        /// last bulk IN one.
        /// </summary>
        private WriteEndpointID writeId; //OUT

        public ushort Vid { get; internal set; }
        public ushort Pid { get; internal set; }
        public byte EndPointIn { get; internal set; }
        public byte EndPointOut { get; internal set; }
        /// <summary>
        /// Timeout that each write chunk's async transfer is submitted with.
        /// </summary>
        public int WriteTimeoutMilliseconds { get; internal set; }

        /// <summary>
        /// Empty string while no device is set, for example before Initialize or after
        /// DisposeConnection.
        /// </summary>
        public string SymbolicName => _usbDevice == null ? String.Empty : _usbDevice.UsbRegistryInfo.SymbolicName;

        public object DriverMode { get; private set; }

        /// <summary>
        /// Must run before Initialize, because _OpenUsbDevice reads _parameters; a parameters
        /// object of another type makes this cast throw InvalidCastException.
        /// </summary>
        public override void ProcessParameters(ConnectionParameters parameters)
        {
            _parameters = (UsbConnectionParameters)parameters;
        }

        public override bool Initialize(ref PrintServerErrors errors)
        {
            return _OpenUsbDevice(ref errors);
        }

        private void UsbDevice_UsbErrorEvent(object sender, UsbError e)
        {
            Console.WriteLine(e);
        }

        /// <summary>
        /// Locates the device, selects configuration 1 and claims interface 0 when the driver
        /// exposes a whole device, assigns endpoints and returns whether the device is open. When
        /// nothing matches, it appends a not-found message to errors and returns false.
        /// </summary>
        private bool _OpenUsbDevice(ref PrintServerErrors errors)
        {
            // Clears the wake signal that DisposeConnection sets, so the pacing and retry waits in
            // later Writes block again instead of returning at once.
            usbWait.Reset();
            // Both this identifier and the values it is compared with are uppercased, so matching
            // ignores case.
            string identifier = _parameters.UseLocation ? _parameters.Location.ToUpper() : _parameters.Serial.ToUpper();
            _usbDevice = UsbConnection.FindUsbDevice(_parameters.UseLocation, Vid, Pid, identifier);

            if (_usbDevice == null)
            {
                PrintServerErrors.Append(ref errors, $"Printer not found! VID={Vid} PID={Pid} {(_parameters.UseLocation ? "Location" : "Serial")}={identifier}");
                return false;
            }

            // If this is a "whole" usb device (libusb-win32, linux libusb), 
            // it will have an IUsbDevice interface. If not (WinUSB) the 
            // variable will be null indicating this is an interface of a 
            // device.
            if (_usbDevice is IUsbDevice wholeUsbDevice)
            {
                // This is a "whole" USB device. Before it can be used, 
                // the desired configuration and interface must be selected.

                // Select config #1
                bool configOk = wholeUsbDevice.SetConfiguration(1);

                // Claim interface #0.
                bool intfOk = wholeUsbDevice.ClaimInterface(0);
            }

            Console.WriteLine("Opened Device: " + _usbDevice.DriverMode.ToString());

            _AssignEndpoints(_usbDevice);

            return _usbDevice.IsOpen;
        }

        /// <summary>
        /// Walks every configuration, interface and endpoint descriptor. The low two attribute bits
        /// equal to binary 10 mark a bulk endpoint, and bit 7 of the address marks direction IN.
        /// Example: address 0x81 with attributes 0x02 becomes readId, address 0x02 with attributes
        /// 0x02 becomes writeId, and an interrupt endpoint with attributes 0x03 is skipped. Later
        /// matches overwrite earlier ones, and if none is found the packet sizes stay -1.
        /// </summary>
        private void _AssignEndpoints(UsbDevice wholeUsbDevice)
        {
            // (read/write, bulk)
            foreach (UsbConfigInfo configInfo in wholeUsbDevice.Configs)
            {
                foreach (UsbInterfaceInfo interfaceInfo in configInfo.InterfaceInfoList)
                {
                    foreach (UsbEndpointInfo endpointInfo in interfaceInfo.EndpointInfoList)
                    {
                        byte attr = endpointInfo.Descriptor.Attributes;
                        bool w = (attr & 0x01) == 0 && (attr & 0x02) != 0;
                        bool r = (endpointInfo.Descriptor.EndpointID & 0x80) != 0;

                        if (w)
                        {
                            if (r)
                            {
                                readId = (ReadEndpointID)endpointInfo.Descriptor.EndpointID;
                                _maxPacketSizeRead = endpointInfo.Descriptor.MaxPacketSize;
                                continue;
                            }

                            writeId = (WriteEndpointID)endpointInfo.Descriptor.EndpointID;
                            _maxPacketSizeWrite = endpointInfo.Descriptor.MaxPacketSize;
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first registry entry with matching VID and PID whose LocationInformation
        /// property equals printerID, ignoring case. An entry without that property compares as an
        /// empty string. The returned Device can be null, and _OpenUsbDevice reports that as not
        /// found.
        /// </summary>
        private static UsbDevice FindUsbDeviceByLocation(ushort vid, ushort pid, string printerID)
        {
            // Find and open the usb device.
            UsbRegDeviceList allDevices = UsbDevice.AllDevices;
            foreach (UsbRegistry regDevice in allDevices)
            {
                // Device exists, compare Vids and Pids
                UsbSymbolicName symbolicName = UsbSymbolicName.Parse(regDevice.SymbolicName);

                if (symbolicName.Vid == vid && symbolicName.Pid == pid)
                {
                    string tempPrinterID = string.Empty;

                    if (regDevice.DeviceProperties.TryGetValue("LocationInformation", out object addressProperty))
                    {
                        tempPrinterID = (string)addressProperty;
                    }

                    if (tempPrinterID.ToUpper().Equals(printerID.ToUpper()))
                    {
                        return regDevice.Device;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Accepts an entry with matching VID and PID when printerID equals one of three serials,
        /// ignoring case: the one in its symbolic name, the one in the open device's descriptor, or
        /// its SerialNumber registry property. If the entry has no device object yet, it tries
        /// opening by the first interface GUID, then through the registry entry itself. If both
        /// fail, the search moves on to the next entry.
        /// </summary>
        private static UsbDevice FindUsbDeviceBySerial(ushort vid, ushort pid, string printerID)
        {
            // Find and open the usb device.
            UsbRegDeviceList allDevices = UsbDevice.AllDevices;
            foreach (UsbRegistry regDevice in allDevices)
            {
                UsbSymbolicName symbolicName = UsbSymbolicName.Parse(regDevice.SymbolicName);
                if (symbolicName.Vid == vid && symbolicName.Pid == pid)
                {
                    // The ?? false makes a null Device or SerialString count as no match.
                    if (!symbolicName.SerialNumber.ToUpper().Equals(printerID.ToUpper()) &&
                        !(regDevice.Device?.Info.SerialString?.ToUpper().Equals(printerID.ToUpper()) ?? false) &&
                        !_GetSerialFromDeviceProperties(regDevice).Equals(printerID.ToUpper()))
                    {
                        continue;
                    }

                    if (regDevice.Device != null)
                    {
                        return regDevice.Device;
                    }

                    // need to open device first
                    // http://sourceforge.net/p/libusbdotnet/discussion/1069098/thread/6598076b/
                    bool good = UsbDevice.OpenUsbDevice(ref regDevice.DeviceInterfaceGuids[0],
                        out UsbDevice usbDevice);
                    if (good)
                    {
                        return usbDevice;
                    }

                    // try to open like winusb device
                    good = regDevice.Open(out usbDevice);
                    if (good)
                    {
                        return usbDevice;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the location search or the serial search from the UseLocation flag.
        /// </summary>
        private static UsbDevice FindUsbDevice(bool useLocation, ushort vid, ushort pid, string printerID)
        {
            return useLocation ? UsbConnection.FindUsbDeviceByLocation(vid, pid, printerID) : UsbConnection.FindUsbDeviceBySerial(vid, pid, printerID);
        }

        /// <summary>
        /// Returns the SerialNumber property uppercased, or an empty string when the property is
        /// missing.
        /// </summary>
        private static string _GetSerialFromDeviceProperties(UsbRegistry regDevice)
        {
            regDevice.DeviceProperties.TryGetValue("SerialNumber", out object property);

            return property == null ? "" : ((string)property).ToUpper();
        }

        /// <summary>
        /// Submits packet-sized reads and copies each result into readBuffer from readBufferIndex
        /// on, adding to totalByteCount, until a short packet arrives or the buffer is full.
        /// Example with a 64-byte IN packet size: reads of 64 then 10 bytes copy 74 bytes and
        /// return Success, because a full packet keeps the loop going. A timeout returns TimeOut
        /// with "Printer not ready" and a cancelled transfer returns Failure. On a submit or read
        /// error it tries a reconnect, and if that works it reopens the reader and loops; otherwise
        /// it returns Failure.
        /// </summary>
        public override Result Read(byte[] readBuffer, int readBufferIndex, int timeoutMilliseconds, out int totalByteCount, out string error)
        {
            totalByteCount = 0;
            error = null;
            lock (_ioLock)
            {
                ErrorCode ec = ErrorCode.None;
                // Each transfer asks for exactly one max-size IN packet, so a shorter reply marks
                // the end of the data.
                var readBufferMaxSize = (int)_maxPacketSizeRead;
                var buf = new byte[readBufferMaxSize];
                UsbEndpointReader reader = null;
                try
                {
                    // Open and read from endpoint (keep reading until no more data)
                    reader = _usbDevice.OpenEndpointReader(readId);
                    do
                    {
                        try
                        {
                            int readByteCount = 0;
                            lock (_activeReadLock)
                            {
                                // Submitted under the read lock, so DisposeConnection sees either
                                // no transfer or the new one.
                                ec = reader.SubmitAsyncTransfer(buf, 0, readBufferMaxSize, timeoutMilliseconds, out _activeReadTransfer);
                            }

                            if (ec != ErrorCode.None)
                            {
                                // Submit Failure, attempt reconnect and restart
                                if (_AttemptReconnect(ref error))
                                {
                                    reader = _usbDevice.OpenEndpointReader(readId);
                                    // A continue inside a do-while jumps to the while test, so ec
                                    // is cleared here to keep looping with the new reader.
                                    ec = ErrorCode.None;
                                    continue;
                                }

                                error = "Failed to submit write to printer: " + ec.ToString();
                                return Result.Failure;
                            }

                            ec = _activeReadTransfer.Wait(out readByteCount);

                            // True after DisposeConnection cancels the transfer; the read then
                            // stops with Failure.
                            if (_activeReadTransfer.IsCancelled)
                            {
                                return Result.Failure;
                            }

                            switch (ec)
                            {
                                case ErrorCode.IoTimedOut:
                                    error = "Printer not ready";
                                    return Result.TimeOut;
                                case ErrorCode.Win32Error:
                                    Console.Write("R");
                                    reader.Reset();
                                    continue;
                                case ErrorCode.None:
                                    {
                                        // Clamps the copy to the space left in readBuffer. A
                                        // result of 0 means the buffer is already full, and the
                                        // bytes just received are dropped.
                                        int count = Math.Min(readByteCount, readBuffer.Length - readBufferIndex);
                                        if (count <= 0)
                                        {
                                            return Result.Success;
                                        }

                                        Array.Copy(buf, 0, readBuffer, readBufferIndex, count);
                                        readBufferIndex += count;
                                        totalByteCount += count;
                                        // If read is critical, user can check his side for byte count
                                        if (readByteCount < readBufferMaxSize)
                                        {
                                            return Result.Success;
                                        }

                                        // Leaves the switch with ec still None, so the while test
                                        // starts another read.
                                        break;
                                    }
                                default:
                                    if (_AttemptReconnect(ref error))
                                    {
                                        reader = _usbDevice.OpenEndpointReader(readId);
                                        ec = ErrorCode.None;
                                        continue;
                                    }

                                    error = "Failed to read from printer: " + ec.ToString();
                                    return Result.Failure;
                            }
                        }
                        finally
                        {
                            // Somewhat frequent exceptions when disposing under rapid requests
                            lock (_activeReadLock)
                            {
                                // Runs after every pass, including returns and continues, and
                                // clears the field so DisposeConnection never cancels a disposed
                                // transfer.
                                if (_activeReadTransfer != null)
                                {
                                    _activeReadTransfer.Dispose();
                                    _activeReadTransfer = null;
                                }
                            }
                        }
                    } while (ec == ErrorCode.None);

                    // The loop only exits with ec not None, so reaching this line gives Failure.
                    return (ec != ErrorCode.None) ? Result.Failure : Result.Success;
                }
                finally
                {
                    // No need for checking isOpen: Dispose no-ops if not
                    reader?.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates or overwrites _FileName with the whole array. Returns false after logging if any
        /// exception is raised.
        /// </summary>
        public bool ByteArrayToFile(string _FileName, byte[] _ByteArray)
        {
            try
            {
                // Open file for writing
                using (var _FileStream = new System.IO.FileStream(_FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // Writes a block of bytes to this stream using data from
                    // a byte array.
                    _FileStream.Write(_ByteArray, 0, _ByteArray.Length);
                }
                return true;
            }
            catch (Exception _Exception)
            {
                // Error
                Console.WriteLine("Exception caught in process: {0}", _Exception.ToString());
            }

            // error occured, return false
            return false;
        }

        /// <summary>
        /// Sends bytes in chunks of the OUT packet size through async transfers on a pinned buffer.
        /// Before sending, it reconnects if no device is open and waits out the rest of the 250 ms
        /// gap since the last successful write. Timeouts retry the same chunk, up to 10 in a row.
        /// Submit failures, cancellations and other errors reopen the device, at most 10 times per
        /// call. Win32 errors reset the endpoint and retry.
        /// </summary>
        public override Result Write(byte[] bytes, out string error)
        {
            lock (_ioLock)
            {
                // Preset message, so returns that set no message of their own, such as a cancelled
                // transfer or cancelled wait, report it.
                error = "Printer not connected";

                if ((_usbDevice == null || !_usbDevice.IsOpen) && !_AttemptReconnect(ref error))
                {
                    return Result.NotConnected;
                }

                // Make sure that the printer has been dormant for 250ms
                if (_stopwatch.IsRunning)
                {
                    _stopwatch.Stop();
                    long elapsed = _stopwatch.ElapsedMilliseconds;

                    // Example: 100 ms since the last write ended leaves a 150 ms wait.
                    // usbWait.Wait returns true only when DisposeConnection sets the event, and
                    // that aborts the write.
                    if (elapsed < 250L)
                    {
                        long remainder = 250L - elapsed;
                        var wasCancelled = usbWait.Wait((int)remainder);
                        if (wasCancelled)
                        {
                            // No need for setting to false since this is being disposed
                            _stopwatch.Reset();
                            return Result.Failure;
                        }
                    }

                    _stopwatch.Reset();
                }
                
                int count;
                int totalByteCount = 0;
                int retryCount = 0;

                Console.Write("PacketSize: " + _maxPacketSizeWrite.ToString() + " [");

                int offset = 0;

                // Pinned so the address handed to the asynchronous transfers stays fixed until the
                // finally block frees it.
                GCHandle pinnedByteArray = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                UsbEndpointWriter writer = null;

                try
                {
                    writer = _usbDevice.OpenEndpointWriter(writeId);

                    IntPtr writeBuffer = pinnedByteArray.AddrOfPinnedObject();
                    int lastTransferredAmount = 0;
                    int numTimeouts = 0;

                    // The <= lets the loop reach offset == length, where a writeSize of 0 decides
                    // how it exits.
                    while (offset <= bytes.Length)
                    {
                        try
                        {
                            var writeSize = Math.Min(_maxPacketSizeWrite, bytes.Length - offset);
                            // Example with a 64-byte packet size: 130 bytes go out as 64, 64 and
                            // 2, and the next pass breaks to the normal exit. For 128 bytes the
                            // last chunk is a full 64, so this branch returns Success directly. An
                            // empty array breaks at once and reports 0 bytes.
                            if (writeSize == 0)
                            {
                                if (lastTransferredAmount != _maxPacketSizeWrite)
                                {
                                    break;
                                }

                                Console.Write("0]");
                                return Result.Success;
                            }

                            ErrorCode ec;
                            lock (_activeWriteLock)
                            {
                                ec = writer.SubmitAsyncTransfer(writeBuffer, offset, writeSize, WriteTimeoutMilliseconds, out _activeWriteTransfer);
                            }

                            // When the submit is cancelled, it logs the Win32 last error, resets a
                            // libusb device, and then falls into the general submit-failure
                            // handling below.
                            if (ec == ErrorCode.IoCancelled)
                            {
                                uint submitErrorCode = UsbConnection.GetLastError();
                                if (_usbDevice is LibUsbDevice libDevice1)
                                {
                                    libDevice1.ResetDevice();
                                }
                                Console.Write("(" + submitErrorCode + ")");
                            }

                            if (ec != ErrorCode.None)
                            {
                                // numTimeouts counts reconnects over the whole call. Every branch
                                // that reconnects shares it, and it is never reset.
                                if (numTimeouts < 10 && _AttemptReconnect(ref error))
                                {
                                    numTimeouts++;
                                    writer = _usbDevice.OpenEndpointWriter(writeId);
                                    continue;
                                }

                                error = "Failed to submit write to printer: " + ec.ToString();
                                return Result.Failure;
                            }

                            // count is the number of bytes the transfer moved, which can be less
                            // than writeSize.
                            ec = _activeWriteTransfer.Wait(out count);

                            if(_activeWriteTransfer.IsCancelled)
                            {
                                return Result.Failure;
                            }

                            // Cancels a transfer that Wait left incomplete before the finally
                            // block disposes it.
                            if (!_activeWriteTransfer.IsCompleted)
                            {
                                _activeWriteTransfer.Cancel();
                            }

                            totalByteCount += count;
                            lastTransferredAmount = count;

                            switch (ec)
                            {
                                case ErrorCode.IoTimedOut:
                                    Console.Write("P");
                                    // retryCount counts consecutive timeouts and is reset on
                                    // success; too many reset the device and end the write.
                                    retryCount++;
                                    if (retryCount > 10)
                                    {
                                        var libDevice2 = (LibUsbDevice)_usbDevice;
                                        libDevice2.ResetDevice();
                                        error = "Printer not ready";
                                        return Result.TimeOut;
                                    }

                                    // Pauses before the same offset is retried; a Set from
                                    // DisposeConnection cuts the pause short.
                                    usbWait.Wait(UsbConnection.WAIT_TIME);
                                    break;
                                case ErrorCode.IoCancelled:
                                    Console.Write("W");
                                    uint errorCode = UsbConnection.GetLastError();
                                    Console.Write("(" + errorCode + ")");

                                    if (_usbDevice is LibUsbDevice libDevice)
                                    {
                                        libDevice.ResetDevice();
                                    }

                                    if (numTimeouts < 10 && _AttemptReconnect(ref error))
                                    {
                                        numTimeouts++;
                                        // Disposes the old writer before opening one on the
                                        // reopened device.
                                        writer.Dispose();
                                        writer = _usbDevice.OpenEndpointWriter(writeId);
                                        continue;
                                    }

                                    error = "Fatal Win32 Error: " + errorCode;
                                    return Result.Failure;
                                case ErrorCode.Win32Error:
                                    Console.Write("R");
                                    // Resets the endpoint, and the next pass retries the same
                                    // offset.
                                    writer.Reset();
                                    break;
                                case ErrorCode.None:
                                    retryCount = 0;
                                    Console.Write("*");
                                    // This is the only place offset advances, by the bytes
                                    // actually sent.
                                    offset += count;
                                    Thread.Sleep(5);
                                    continue;
                                default:
                                    Console.Write("X (" + ec.ToString() + ")");
                                    if (numTimeouts < 10 && _AttemptReconnect(ref error))
                                    {
                                        numTimeouts++;
                                        writer.Dispose();
                                        writer = _usbDevice.OpenEndpointWriter(writeId);
                                        continue;
                                    }

                                    Console.WriteLine("] - FAILURE");
                                    error = "Failed to write to printer: " + ec.ToString();
                                    return Result.Failure;
                            }
                        }
                        finally
                        {
                            // Somewhat frequent exceptions when disposing under rapid requests
                            lock (_activeWriteLock)
                            {
                                // As in Read, the transfer is disposed and cleared after every
                                // pass.
                                if (_activeWriteTransfer != null)
                                {
                                    _activeWriteTransfer.Dispose();
                                    _activeWriteTransfer = null;
                                }
                            }
                        }
                    }

                    // Marks the end of this job for the 250 ms pacing check in the next Write.
                    _stopwatch.Start();

                    Console.WriteLine("] - " + totalByteCount.ToString() + $" bytes written {Thread.CurrentThread.Name}");

                    error = null;

                    return Result.Success;
                }
                finally
                {
                    // No need for checking isOpen: Dispose would no-op if not
                    writer?.Dispose();

                    if (pinnedByteArray != null)
                    {
                        pinnedByteArray.Free();
                    }
                }
            }
        }

        /// <summary>
        /// Closes everything through DisposeConnection and reopens from the stored parameters,
        /// which also resets usbWait and reassigns the endpoints. On failure it puts the first
        /// collected error message, or "Unknown Error", into error. Read and Write call it while
        /// they already hold _ioLock.
        /// </summary>
        private bool _AttemptReconnect(ref string error)
        {
            Console.WriteLine(" --- ATTEMPTING RECONNECT --- ");

            // Dispose of the current IO/Device calls to create a new device cleanly
            DisposeConnection();

            PrintServerErrors newErrors = null;

            if (!_OpenUsbDevice(ref newErrors))
            {
                PrintServerError psError = newErrors?.Errors.FirstOrDefault();

                error = psError == null ? "Unknown Error" : psError.Error;

                return false;
            }

            return true;
        }

        private object disposeConnectionLock = new object();

        /// <summary>
        /// Takes only its own lock, not _ioLock, so a call from another thread can cancel a Read or
        /// Write in progress; that operation then sees IsCancelled and returns Failure. It returns
        /// at once when no device is set, so a second call does nothing.
        /// </summary>
        protected override void DisposeConnection()
        {
            lock (disposeConnectionLock)
            {
                if (_usbDevice == null)
                {
                    return;
                }

                Console.WriteLine("\tDisposeConnection() Called: " + Thread.CurrentThread.Name);

                if (_usbDevice.IsOpen)
                {
                    // Set this before canceling the IO, so that the stopwatch in Write() is cancelled and not busy-waiting
                    usbWait.Set();

                    lock (_activeWriteLock)
                    {
                        if (_activeWriteTransfer != null)
                        {
                            Console.WriteLine("\tBegin Write Cancel");
                            _activeWriteTransfer.Cancel();
                            Console.WriteLine("\tWrite Cancelled");
                        }
                    }

                    lock (_activeReadLock)
                    {
                        if (_activeReadTransfer != null)
                        {
                            Console.WriteLine("\tBegin Read Cancel");
                            _activeReadTransfer.Cancel();
                            Console.WriteLine("\tRead Cancelled");
                        }
                    }

                    // To find out more about libusbDotNet: 
                    // https://github.com/LibUsbDotNet
                    // If it exists, release interface #0 back to the OS.
                    if (_usbDevice is IUsbDevice wholeUsbDevice)
                    {
                        // Released before Close, matching the ClaimInterface(0) in _OpenUsbDevice.
                        wholeUsbDevice.ReleaseInterface(0);
                    }

                    // Close device.
                    _usbDevice.Close();
                }

                // Release the USB device.
                _usbDevice = null;
            }
        }

        /// <summary>
        /// Starts unset. DisposeConnection sets it to wake the pacing and retry waits in Write, and
        /// _OpenUsbDevice resets it.
        /// </summary>
        private readonly ManualResetEventSlim usbWait = new(false);
        
        /// <summary>
        /// Serializes Read and Write on this connection, including any reconnect they trigger.
        /// </summary>
        private readonly object _ioLock = new();
    }
}
