/*
 * Wraps a native USB X-ray sensor library through P/Invoke and exposes it through IXrayWrapper.
 * Initialize registers a plug/unplug callback, EnumerateDevices fills the shared Devices array
 * with sensor names, and ArmDevice opens one sensor, sends its capture parameters, can load a
 * correction file named after its serial, arms it and starts a 250 ms Windows Forms timer. Each
 * timer tick polls the devices and raises ImageReady for the first one that has an image;
 * TransferImage then reads that image, runs auto exposure with a corner mask and returns an
 * inverted, vertically flipped 8-bit grayscale bitmap. DisarmDevices and Free undo the arming and
 * the callback registration, and VerifyLicense compares an MD5 of serial-based strings with a
 * 16-byte EEPROM field. Every native call goes through CheckXrayReturn, which treats a zero return
 * as failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using BitFactory.Logging;

namespace NorviTo.Wrappers
{
    /// <summary>
    /// Device ids used across this class are indexes into Devices, so an id can point to a
    /// different sensor after EnumerateDevices rebuilds the array.
    /// </summary>
    public class e2vWrapper : IXrayWrapper
    {
        /// <summary>
        /// Raised from CallBack when the library reports the plugged state.
        /// </summary>
        public event EventHandler PlugIn;
        public event EventHandler UnPlug;

        /// <summary>
        /// This event and the other events with empty add and remove accessors discard every
        /// handler, so their subscribers are never called.
        /// </summary>
        public event EventHandler TimingFileLoadFailure
        {
            add { }
            remove { }
        }

        public event EventHandler CorrectionFileLoadFailure
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Raised once at the end of each successful ArmDevice call, so ArmDevices raises it once
        /// per device.
        /// </summary>
        public event EventHandler XrayReady;
        /// <summary>
        /// Raised once for each device that DisarmDevices actually closes. Devices that were never
        /// opened do not raise it.
        /// </summary>
        public event EventHandler Disarmed;
        public event EventHandler XrayDetected;
        /// <summary>
        /// Raised by the polling timer. DeviceId is the index of the device to pass to
        /// TransferImage.
        /// </summary>
        public event EventHandler<DeviceEventArgs> ImageReady;
        /// <summary>
        /// Raised by TransferImage after the raw image has been read from the device and before it
        /// is processed.
        /// </summary>
        public event EventHandler ImageTransfer;

        public event EventHandler ImageReadout
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Raised by the polling timer when waiting for an image fails for any reason other than a
        /// timeout.
        /// </summary>
        public event EventHandler HardwareError;

        public event EventHandler DeviceSuspended
        {
            add { }
            remove { }
        }

        public event EventHandler DeviceOverCurrent
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Raised after Devices has been replaced with the newly found sensors.
        /// </summary>
        public event EventHandler EnumerationComplete;

        public event EventHandler NonUsb20
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Must be set before any native call is checked, because CheckXrayReturn and
        /// EnumerateDevices log through it without a null check. Initialize already reaches
        /// CheckXrayReturn.
        /// </summary>
        public CompositeLogger Logger { private get; set; }

        /// <summary>
        /// Returns the positions 0..n-1 of Devices as bytes. These are the ids that ArmDevice,
        /// TransferImage and the license methods index with.
        /// </summary>
        public byte[] DeviceIds
        {
            get
            {
                var ids = new byte[Devices.Length];
                for (var i = 0; i < Devices.Length; i++)
                {
                    ids[i] = (byte)i;
                }

                return ids;
            }
        }

        /// <summary>
        /// Does nothing. Plug events arrive through the registered callback, and images are found
        /// by polling on the timer.
        /// </summary>
        public void WndProc(uint wParam, uint lParam)
        {
        }

        /// <summary>
        /// Hooks the polling timer and registers the plug callback. The delegate is kept in a field
        /// so it stays reachable while native code may call it.
        /// </summary>
        public void Initialize(IntPtr handle, uint message)
        {
            _armedTimer.Tick += _armedTimer_Tick;
            _callBackDelegate = CallBack;
            var returnCode = XRay_RegisterCallBackPlugDevice(_callBackDelegate);
            CheckXrayReturn(returnCode, nameof(XRay_RegisterCallBackPlugDevice));
        }

        /// <summary>
        /// Reverses Initialize. An unregister failure is only logged, so the delegate is cleared
        /// either way.
        /// </summary>
        public void Free()
        {
            _armedTimer.Tick -= _armedTimer_Tick;
            var returnCode = XRay_UnregisterCallBack(_callBackDelegate);
            CheckXrayReturn(returnCode, nameof(XRay_UnregisterCallBack), false);
            _callBackDelegate = null;
        }

        public void EnumerateDevices()
        {
            // Each device name occupies a fixed 260-byte ANSI slot, and the buffer holds two such
            // slots (520 bytes).
            const int DEVICE_NAME_SIZE = 260;
            var buffer = Marshal.AllocHGlobal(2 * DEVICE_NAME_SIZE);
            try
            {
                // count is passed by reference: it goes in as 2, matching the two slots allocated
                // above, and the value read back sets how many names are copied out.
                var count = 2;
                // The OR of the three flags is 0xF00 | 0x1 | 0x4 = 0xF05. This selects every
                // device state but only the 900 and 600 sensor kinds, since the 750 bit (0x2) is
                // not set.
                const uint SEARCH_FLAGS = XRAY_FLAGS_ALL_DEVICES | XRAY_FLAGS_SENSOR_IO_900 | XRAY_FLAGS_SENSOR_IO_600;
                var result = XRay_SearchDevices(buffer, ref count, SEARCH_FLAGS);
                CheckXrayReturn(result, nameof(XRay_SearchDevices));

                Logger.LogInfo($"Enumerated {count} sensors.");

                var deviceNames = new string[count];
                for (var i = 0; i < count; i++)
                {
                    // Name i starts i * 260 bytes into the buffer; for example, the second name
                    // starts at offset 260.
                    var ptr = new IntPtr(buffer.ToInt64() + i * DEVICE_NAME_SIZE);
                    deviceNames[i] = Marshal.PtrToStringAnsi(ptr);
                }

                // A Device found under the same name is carried over with its handle, info and
                // callback, so re-enumerating does not lose the state of an armed sensor. New
                // names get a fresh, unopened Device, and names no longer found are dropped from
                // the array.
                var existing = Devices;
                Devices = new Device[deviceNames.Length];
                for (var i = 0; i < deviceNames.Length; i++)
                {
                    var match = existing.FirstOrDefault(d => d.Name == deviceNames[i]);
                    Devices[i] = match ?? new Device { Name = deviceNames[i] };
                }

                EnumerationComplete?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                // Runs even when the search call throws, so the unmanaged buffer is always
                // released.
                Marshal.FreeHGlobal(buffer);
            }
        }

        public void ArmDevice(byte deviceId)
        {
            // deviceId is an index into Devices; a value past the end throws
            // IndexOutOfRangeException.
            var device = Devices[deviceId];
            Logger.LogInfo($"Arming {device.Name}");

            // Device is a class, so passing the field by ref stores the new handle straight into
            // the shared object. If a later step throws, the handle is still nonzero and
            // DisarmDevices will close it.
            var result = XRay_OpenDevice(device.Name, ref device.Handle);
            CheckXrayReturn(result, nameof(XRay_OpenDevice));
            // Storing the delegate on the Device keeps it reachable for as long as the native side
            // holds it. DisarmDevices later passes the same instance to unregister it.
            device.CallBack = DeviceCallBack;
            result = XRay_RegisterDeviceCallback(device.Handle, device.CallBack);
            CheckXrayReturn(result, nameof(XRay_RegisterDeviceCallback));

            var info = new XRay_DEVICE_INFO();
            // Device info is looked up by name rather than by handle. Its eSensorType decides
            // which parameter layout is sent below and which mask TransferImage builds.
            result = XRay_GetDeviceInfo(device.Name, ref info);
            CheckXrayReturn(result, nameof(XRay_GetDeviceInfo));
            device.Info = info;

            var paramsPointer = IntPtr.Zero;
            try
            {
                // Only the 600 type gets the 600 parameter layout; the 900 and 750 types both use
                // the 900 layout. Both layouts receive the same values.
                if (info.eSensorType == tSensorType.eDemoniac600)
                {
                    var param = new XRay_PARAM_DEMONIAC_600
                    {
                        nAutoRearm = XRAY_USB_NORMAL,
                        nBiningMode = CaptureSettings.BinnedCapture ? 1 : 0,
                        nChainOffsetSelection = 0,
                        nGain = CaptureSettings.SensorGain,
                        nIntegerMode = 0,
                        nIntegrationTime = (int)CaptureSettings.IntegrationTime,
                        nManualChainOffset = 0,
                        nTriggeringLevel = CaptureSettings.TriggeringLevel,
                        nTriggerMode = 0
                    };
                    // SetParameters takes an untyped pointer, so the structure is copied into
                    // unmanaged memory sized with Marshal.SizeOf.
                    paramsPointer = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                    Marshal.StructureToPtr(param, paramsPointer, false);
                }
                else
                {
                    var param = new XRay_PARAM_DEMONIAC_900
                    {
                        nAutoRearm = XRAY_USB_NORMAL,
                        nBiningMode = CaptureSettings.BinnedCapture ? 1 : 0,
                        nChainOffsetSelection = 0,
                        nGain = CaptureSettings.SensorGain,
                        nIntegerMode = 0,
                        nIntegrationTime = (int)CaptureSettings.IntegrationTime,
                        nManualChainOffset = 0,
                        nTriggeringLevel = CaptureSettings.TriggeringLevel,
                        nTriggerMode = 0
                    };
                    paramsPointer = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                    Marshal.StructureToPtr(param, paramsPointer, false);
                }

                // The sensor type is passed along so the library reads the pointed-to block with
                // the matching layout.
                result = XRay_SetParameters(device.Handle, paramsPointer, info.eSensorType);
                CheckXrayReturn(result, nameof(XRay_SetParameters));
            }
            finally
            {
                // The same sensor type test picks the structure type to destroy, so it always
                // matches the type that was marshaled above.
                Marshal.DestroyStructure(
                    paramsPointer, 
                    info.eSensorType == tSensorType.eDemoniac600 
                        ? typeof(XRay_PARAM_DEMONIAC_600) 
                        : typeof(XRay_PARAM_DEMONIAC_900));

                Marshal.FreeHGlobal(paramsPointer);
            }

            // The stored sensor info supplies the width and height used later by TransferImage,
            // and the serial used for the correction file here.
            var sensorInfo = new XRay_SENSOR_INFO();
            result = XRay_GetSensorInfo(device.Handle, ref sensorInfo);
            CheckXrayReturn(result, nameof(XRay_GetSensorInfo));
            device.SensorInfo = sensorInfo;

            // The serial is formatted as plain decimal with no padding. For example, bytes 00 01
            // E2 40 give 123456.
            var serialNumber = GetE2VSerial(sensorInfo.pcSerialNumber).ToString(CultureInfo.InvariantCulture);

            if (CaptureSettings.UseCorrectionFiles)
            {
                // With the example serial the path becomes <CorrectionFilesFolder>\123456.raw;
                // ChangeExtension appends .raw because the combined name has no extension.
                var path = Path.Combine(CaptureSettings.CorrectionFilesFolder, serialNumber);
                path = Path.ChangeExtension(path, ".raw");
                if (!File.Exists(path))
                {
                    Logger.LogError($"Couldn't find correction file (.raw) for serial: {serialNumber} in path: {CaptureSettings.CorrectionFilesFolder}");
                    throw new CorrectionFileException();
                }

                result = XRay_LoadCorrectionImageFile(device.Handle, path);
                // The check is not allowed to throw, so a zero return is reported as a
                // CorrectionFileException below instead of a generic Exception.
                CheckXrayReturn(result, nameof(XRay_LoadCorrectionImageFile), false);

                if (result == 0)
                {
                    throw new CorrectionFileException();
                }
            }

            // XRAY_USB_NORMAL is the same mode value that was set as nAutoRearm above.
            result = XRay_ArmDevice(device.Handle, XRAY_USB_NORMAL);
            CheckXrayReturn(result, nameof(XRay_ArmDevice));

            XrayReady?.Invoke(this, EventArgs.Empty);

            // A single timer serves all devices, so it is started only if an earlier ArmDevice or
            // tick has not already left it running.
            if (!_armedTimer.Enabled)
            {
                _armedTimer.Start();
            }
        }

        /// <summary>
        /// Arms every enumerated device in index order. An exception from one device stops the
        /// loop, and the remaining devices stay unarmed.
        /// </summary>
        public void ArmDevices()
        {
            // Disarming first closes any open handles, so each device is opened again from a
            // closed state.
            DisarmDevices();
            for (byte i = 0; i < Devices.Length; i++)
            {
                ArmDevice(i);
            }
        }

        public void DisarmDevices()
        {
            // The timer is stopped first so a tick cannot poll handles while they are being
            // closed.
            _armedTimer.Stop();

            foreach (var device in Devices)
            {
                // A zero handle marks a device that was never opened or is already closed.
                if (device.Handle == IntPtr.Zero) continue;

                var result = XRay_DisarmDevice(device.Handle);
                // Failures during teardown are only logged, so the later steps and the other
                // devices are still processed.
                CheckXrayReturn(result, nameof(XRay_DisarmDevice), false);

                result = XRay_UnregisterDeviceCallback(device.Handle, device.CallBack);
                CheckXrayReturn(result, nameof(XRay_UnregisterDeviceCallback), false);

                result = XRay_CloseDevice(device.Handle);
                CheckXrayReturn(result, nameof(XRay_CloseDevice), false);
                // Resetting the handle, info and callback returns the Device to its unopened
                // state. ArmDevice and GetSensorInfo rely on a zero handle to mean this.
                device.Handle = IntPtr.Zero;
                device.Info = new XRay_DEVICE_INFO();
                device.SensorInfo = new XRay_SENSOR_INFO();
                device.CallBack = null;
                Disarmed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the displayed image for a device that the timer has reported through ImageReady.
        /// </summary>
        public Bitmap TransferImage(byte deviceId)
        {
            // The dimensions and sensor type come from the cached info that ArmDevice filled in.
            // After DisarmDevices they are reset to defaults, so width and height read as zero.
            var sensorType = Devices[deviceId].Info.eSensorType;
            var width = Devices[deviceId].SensorInfo.usWidth;
            var height = Devices[deviceId].SensorInfo.usHeight;

            var fileSize = 0;
            var result = XRay_GetImageFileSize(Devices[deviceId].Handle, ref fileSize);
            CheckXrayReturn(result, nameof(XRay_GetImageFileSize));

            // The buffer is sized from the file size the library reports for the pending image.
            var bufferPointer = Marshal.AllocHGlobal(fileSize);
            // The mask has the image's width and height, and its shape depends on the sensor type
            // and the binning setting. Both unmanaged blocks are freed in the finally below.
            var maskPointer = CreateSensorMask(sensorType, width, height);

            try
            {
                // No contextual data is requested: IntPtr.Zero and a size of 0 are passed for it.
                result = XRay_GetImageFile(Devices[deviceId].Handle, bufferPointer, fileSize, IntPtr.Zero, 0);
                CheckXrayReturn(result, nameof(XRay_GetImageFile));
                
                ImageTransfer?.Invoke(this, EventArgs.Empty);

                AutoExposure.Apply(bufferPointer, maskPointer, width, height, true);

                // The 8-bit grayscale bitmap is built from the processed buffer and then inverted.
                // Rotate180FlipX is the same as a vertical flip, so the top and bottom rows swap.
                var image = BitmapUtility.Create8BppIndexedGrayBitmap(width, height, bufferPointer);
                BitmapUtility.Invert(image);
                image.RotateFlip(RotateFlipType.Rotate180FlipX);

                return image;
            }
            finally
            {
                Marshal.FreeHGlobal(bufferPointer);
                Marshal.FreeHGlobal(maskPointer);
            }
        }

        /// <summary>
        /// Returns true when the 16-byte pcSpare1 EEPROM field equals the MD5 of any candidate
        /// string for the license type.
        /// </summary>
        public bool VerifyLicense(byte deviceId, string licenseType)
        {
            var sensorInfo = GetSensorInfo(deviceId);
            // The serial is zero-padded to ten digits, so 123456 becomes 0000123456.
            var serial = GetE2VSerial(sensorInfo.pcSerialNumber).ToString("D10", CultureInfo.InvariantCulture);

            var strings = new List<string>();

            // The match is exact and case-sensitive. TWAIN accepts either of two suffixes, and
            // AUTOMATION accepts only the first of them.
            switch (licenseType)
            {
                case "AUTOMATION":
                    strings.Add($"{serial}_RCI_Dental");
                    break;

                case "TWAIN":
                    strings.Add($"{serial}_RCI_Dental");
                    strings.Add($"{serial}_BAE_Dental");
                    break;

                // Any other license type, including null, returns false without touching the
                // digest.
                default:
                    return false;
            }

            foreach (var s in strings)
            {
                // The candidate is plain ASCII, so its UTF-8 bytes are its characters;
                // 0000123456_RCI_Dental gives 21 bytes.
                var bytes = new UTF8Encoding().GetBytes(s);

                byte[] hash;
                using (var md5Hash = new MD5CryptoServiceProvider())
                {
                    try
                    {
                        hash = md5Hash.ComputeHash(bytes);
                    }
                    finally
                    {
                        md5Hash.Clear();
                    }
                }

                // MD5 produces 16 bytes, the same length as pcSpare1, so a full match requires
                // every byte to be equal.
                if (sensorInfo.EepromInfo.pcSpare1.SequenceEqual(hash))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the pcSpare1 EEPROM field with userData. The marshaled field is declared as 16
        /// bytes, the same size as the digest that VerifyLicense compares against.
        /// </summary>
        public void WriteLicense(byte deviceId, byte[] userData)
        {
            var handle = IntPtr.Zero;
            // Opens a handle of its own for the write and closes it afterward, separate from any
            // handle held in Devices.
            var result = XRay_OpenDevice(Devices[deviceId].Name, ref handle);
            CheckXrayReturn(result, nameof(XRay_OpenDevice));

            var sensorInfo = new XRay_SENSOR_INFO();
            result = XRay_GetSensorInfo(handle, ref sensorInfo);
            CheckXrayReturn(result, nameof(XRay_GetSensorInfo));

            // The rest of the EEPROM block keeps the values just read, so only pcSpare1 changes
            // when the block is written back.
            sensorInfo.EepromInfo.pcSpare1 = userData;

            result = XRay_SetSensorInfo(handle, sensorInfo.EepromInfo);
            CheckXrayReturn(result, nameof(XRay_SetSensorInfo));

            result = XRay_CloseDevice(handle);
            CheckXrayReturn(result, nameof(XRay_CloseDevice));
        }

        /// <summary>
        /// Uses the same ten-digit zero-padded form as VerifyLicense.
        /// </summary>
        public string GetSerialNumber(byte deviceId)
        {
            var sensorInfo = GetSensorInfo(deviceId);
            return GetE2VSerial(sensorInfo.pcSerialNumber).ToString("D10", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Plug callback from the library. Only the plugged and unplugged states raise events; any
        /// other state is ignored.
        /// </summary>
        private void CallBack(ref XRay_CALLBACK pCallBackInfo, int nCallBackCount)
        {
            if (pCallBackInfo.nState == XRAY_USB_PLUGGED_DEVICE)
            {
                PlugIn?.Invoke(this, EventArgs.Empty);
            }
            else if (pCallBackInfo.nState == XRAY_USB_UNPLUGGED_DEVICE)
            {
                UnPlug?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Per-device callback. Only the X-ray-detected event id is forwarded, and the callback
        /// data is not read.
        /// </summary>
        private void DeviceCallBack(int nEventId, byte[] pCallbackData, uint unSize)
        {
            if (nEventId == EVENT_XRAY_DETECTED)
            {
                XrayDetected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Polls devices in index order, and at most one image or error is reported per tick. The
        /// timer restarts only when every device timed out; after ImageReady or HardwareError it
        /// stays stopped until ArmDevice starts it again.
        /// </summary>
        private void _armedTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped before the blocking waits, so a slow poll cannot overlap the
            // next tick.
            _armedTimer.Stop();
            var allImageQueuesAreEmpty = true;

            for (var i = 0; i < Devices.Length; i++)
            {
                // Each device waits for at most the given timeout of 50 before the loop moves on.
                var result = XRay_WaitForImage(Devices[i].Handle, 50);

                // A zero return means no image. The last error tells a plain timeout apart from a
                // real failure.
                if (result == XRAY_ERR_NONE)
                {
                    var lastError = XRay_GetLastError();
                    if (lastError == XRAY_ERR_TIMED_OUT)
                    {
                        continue;
                    }

                    allImageQueuesAreEmpty = false;
                    Logger.LogError($"X-ray XRay_WaitForImage returned: {result} Last error: {lastError}");
                    HardwareError?.Invoke(this, EventArgs.Empty);
                    // A hardware failure stops polling for this tick and leaves the timer stopped.
                    break;
                }

                allImageQueuesAreEmpty = false;
                ImageReady?.Invoke(this, new DeviceEventArgs { DeviceId = (byte)i });
                // The loop stops at the first device with an image, so devices later in the array
                // are polled only on a later tick.
                break;
            }

            // This flag also stays true when Devices is empty, so the timer keeps ticking with
            // nothing to poll.
            if (allImageQueuesAreEmpty)
            {
                _armedTimer.Start();
            }
        }

        /// <summary>
        /// Returns the cached sensor info while the device is armed. Otherwise it briefly opens the
        /// device just to read the info.
        /// </summary>
        private XRay_SENSOR_INFO GetSensorInfo(byte deviceId)
        {
            var sensorInfo = new XRay_SENSOR_INFO();
            if (Devices[deviceId].Handle != IntPtr.Zero)
            {
                sensorInfo = Devices[deviceId].SensorInfo;
            }
            else
            {
                var handle = IntPtr.Zero;
                var result = XRay_OpenDevice(Devices[deviceId].Name, ref handle);
                CheckXrayReturn(result, nameof(XRay_OpenDevice));

                // The temporary handle is closed even if reading the info throws.
                try
                {
                    result = XRay_GetSensorInfo(handle, ref sensorInfo);
                    CheckXrayReturn(result, nameof(XRay_GetSensorInfo));
                }
                finally
                {
                    result = XRay_CloseDevice(handle);
                    CheckXrayReturn(result, nameof(XRay_CloseDevice));
                }
            }

            return sensorInfo;
        }

        /// <summary>
        /// Joins each byte as two uppercase hex digits in array order and parses the result as a
        /// hex number. For example, 00 01 E2 40 gives "0001E240", which is 123456. Four bytes give
        /// at most eight digits, which fits a uint.
        /// </summary>
        private uint GetE2VSerial(IEnumerable<byte> bytes)
        {
            return uint.Parse(bytes.Aggregate(string.Empty, (current, t) => current + $"{t:X2}"), NumberStyles.HexNumber);
        }

        /// <summary>
        /// Logs every native result. A nonzero return counts as success and is logged only at debug
        /// level; a zero return is logged as an error together with XRay_GetLastError and throws
        /// unless throwException is false.
        /// </summary>
        private void CheckXrayReturn(int returnCode, string function, bool throwException = true)
        {
            if (returnCode != XRAY_ERR_NONE)
            {
                Logger.LogDebug($"X-ray {function} returned: {returnCode}");
                return;
            }

            var lastError = XRay_GetLastError();
            var msg = $"X-ray {function} returned: {returnCode} Last error: {lastError}";
            Logger.LogError(msg);

            if (throwException)
            {
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Draws white triangles on a black 24-bit bitmap the size of the image and returns the
        /// pixels in unmanaged memory. The 600 type gets two triangles and the 900 type gets four;
        /// any other type gets an all-black mask.
        /// </summary>
        private IntPtr CreateSensorMask(tSensorType sensorType, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    if (sensorType == tSensorType.eDemoniac600)
                    {
                        var upperLeftMask = new[]
                        {
                            new Point(0, 1458),
                            new Point(121, 1579),
                            new Point(0, 1579)
                        };

                        var upperRightMask = new[]
                        {
                            new Point(1049, 1458),
                            new Point(928, 1579),
                            new Point(1049, 1579)
                        };

                        // With binning the image has half the size, so every vertex is halved with
                        // integer division; for example, (1049, 1458) becomes (524, 729).
                        if (CaptureSettings.BinnedCapture)
                        {
                            for (var i = 0; i < upperLeftMask.Length; i++)
                            {
                                upperLeftMask[i] = new Point(upperLeftMask[i].X / 2, upperLeftMask[i].Y / 2);
                            }
                            for (var i = 0; i < upperRightMask.Length; i++)
                            {
                                upperRightMask[i] = new Point(upperRightMask[i].X / 2, upperRightMask[i].Y / 2);
                            }
                        }

                        // The outline is drawn as well as filled, so the edge pixels of each
                        // triangle are white too.
                        graphics.DrawPolygon(Pens.White, upperLeftMask);
                        graphics.DrawPolygon(Pens.White, upperRightMask);
                        graphics.FillPolygon(Brushes.White, upperLeftMask);
                        graphics.FillPolygon(Brushes.White, upperRightMask);
                    }
                    else if (sensorType == tSensorType.eDemoniac900)
                    {
                        // Triangles along the four corners: the two at the top have 120-pixel legs
                        // and the two at the bottom have 226-pixel legs, all measured in unbinned
                        // coordinates.
                        var upperLeftMask = new[]
                        {
                            new Point(120, 0),
                            new Point(0, 120),
                            new Point(0, 0)
                        };

                        var upperRightMask = new[]
                        {
                            new Point(1247, 0),
                            new Point(1367, 120),
                            new Point(1367, 0)
                        };

                        var lowerLeftMask = new[]
                        {
                            new Point(0, 1669),
                            new Point(226, 1895),
                            new Point(0, 1895)
                        };

                        var lowerRightMask = new[]
                        {
                            new Point(1367, 1669),
                            new Point(1141, 1895),
                            new Point(1367, 1895)
                        };
                        
                        if (CaptureSettings.BinnedCapture)
                        {
                            for (var i = 0; i < upperLeftMask.Length; i++)
                            {
                                upperLeftMask[i] = new Point(upperLeftMask[i].X / 2, upperLeftMask[i].Y / 2);
                            }
                            for (var i = 0; i < upperRightMask.Length; i++)
                            {
                                upperRightMask[i] = new Point(upperRightMask[i].X / 2, upperRightMask[i].Y / 2);
                            }
                            for (var i = 0; i < lowerLeftMask.Length; i++)
                            {
                                lowerLeftMask[i] = new Point(lowerLeftMask[i].X / 2, lowerLeftMask[i].Y / 2);
                            }
                            for (var i = 0; i < lowerRightMask.Length; i++)
                            {
                                lowerRightMask[i] = new Point(lowerRightMask[i].X / 2, lowerRightMask[i].Y / 2);
                            }
                        }

                        graphics.DrawPolygon(Pens.White, upperLeftMask);
                        graphics.DrawPolygon(Pens.White, upperRightMask);
                        graphics.DrawPolygon(Pens.White, lowerLeftMask);
                        graphics.DrawPolygon(Pens.White, lowerRightMask);
                        graphics.FillPolygon(Brushes.White, upperLeftMask);
                        graphics.FillPolygon(Brushes.White, upperRightMask);
                        graphics.FillPolygon(Brushes.White, lowerLeftMask);
                        graphics.FillPolygon(Brushes.White, lowerRightMask);
                    }
                }

                // The bitmap is disposed when this block exits, so the returned pointer must own
                // its own copy. TransferImage releases it with FreeHGlobal.
                return BitmapUtility.CopyMaskToPtr(bitmap);
            }
        }

        #region P/Invoke

        private const string _IO_XRAYUSB_H = "";

        private const string EXPORT_IMPORT_IO_XRAYUSB = "__declspec(dllimport)";

        //------------------------------------------------------------------------------
        //                               CODE RETOUR                                   //
        //------------------------------------------------------------------------------

        #region CODE RETOUR
        private const int XRAY_ERR_NONE                         = 0x00000000;
        /// <summary>
        /// Negative codes as reported by XRay_GetLastError. The polling timer tells
        /// XRAY_ERR_TIMED_OUT apart from all the others.
        /// </summary>
        private const int XRAY_ERR_INVALID_HANDLE               = -1;
        private const int XRAY_ERR_INVALID_PARAM                = -2;
        private const int XRAY_WARNING_MORE_DEVICE_FOUND        = -3;
        private const int XRAY_ERR_DEVICE_REMOVED               = -4;
        private const int XRAY_ERR_DEVICE_USED_BY_ANOTHER_PROCESS = -5;
        private const int XRAY_ERR_DEVICE_USED_BY_SAME_PROCESS  = -6;
        private const int XRAY_ERR_ACCESS_DENIED                = -7;
        private const int XRAY_ERR_FILE_ACCESS                  = -8;
        private const int XRAY_ERR_USB_TRANSFER_FAILED          = -9;
        private const int XRAY_ERR_USB_EEPROM_NOT_ENABLED       = -10;
        private const int XRAY_ERR_USB_DEVICE_NOT_CONNECTED     = -11;
        private const int XRAY_ERR_INVALID_FIRMWARE_FILE        = -12;
        private const int XRAY_ERR_TIMED_OUT                    = -13;
        private const int XRAY_ERR_INVALID_MODE                 = -14;
        #endregion

        //------------------------------------------------------------------------------
        //                               MODE DE TEST                                  //
        //------------------------------------------------------------------------------

        #region MODE TEST
        private const int XRAY_AUTO_TEST_1 = 1;

        #endregion

        //------------------------------------------------------------------------------
        //                               TYPE CALL BACK                                //
        //------------------------------------------------------------------------------

        #region TYPE CALL BACK
        private const int XRAY_USB_PLUGGED_DEVICE   = 0;
        /// <summary>
        /// Values of XRay_CALLBACK.nState that CallBack compares against.
        /// </summary>
        private const int XRAY_USB_UNPLUGGED_DEVICE = 1;
        #endregion

        //------------------------------------------------------------------------------
        //                               TYPE PARAMETRES                               //
        //------------------------------------------------------------------------------

        #region TYPE PARAMETRES
        
        private const int CHIP_ID               = 1;
        private const int LREADOUT              = 2;
        private const int TREADOUT              = 3;
        private const int FB_FRAME_ROI_0C       = 4;
        private const int FB_FRAME_ROI_0L       = 5;
        private const int FRAME_CFG             = 6;
        private const int GAIN_OFFSET           = 7;
        private const int FB_REAL_TINT          = 8;
        private const int FB_TWAIT              = 9;
		private const int AMC_THRESHOLD			= 10;
        #endregion

        //------------------------------------------------------------------------------
        //                               TYPE FILTRE LISTE                             //
        //------------------------------------------------------------------------------

        #region TYPE FILTRE LISTE
        private const int XRAY_FLAGS_SENSOR_IO_900 = 0x00000001;
        private const int XRAY_FLAGS_SENSOR_IO_750 = 0x00000002;
        private const int XRAY_FLAGS_SENSOR_IO_600 = 0x00000004;
        private const int XRAY_FLAGS_ALL_SENSORS   = 0x000000FF;

        private const int XRAY_FLAGS_FREE_DEVICES  = 0x00000100;
        private const int XRAY_FLAGS_USED_DEVICES  = 0x00000200;
        private const int XRAY_FLAGS_ALL_DEVICES   = 0x00000F00;
        #endregion

        //------------------------------------------------------------------------------
        //                               TYPES MODE IMAGES                             //
        //------------------------------------------------------------------------------

        private	const int XRAY_USB_NORMAL          = 0;
        private	const int XRAY_USB_LIGHT_IMAGE_ONLY= 1;
        private	const int XRAY_USB_DARK_IMAGE_ONLY = 2;
        private	const int XRAY_USB_TEST_IMAGE      = 3;

        //------------------------------------------------------------------------------
        //                               MODE DE TEST USB/XRAY                         //
        //------------------------------------------------------------------------------

        private	const int XRAY_USB_TEST_FAILED = 0; 
        private	const int XRAY_USB_TEST_SUCCESS = 1;

        //------------------------------------------------------------------------------
        //                               ETAT INTERNE                                  //
        //------------------------------------------------------------------------------

        private	const int XRAY_USB_STDBY 	     = 0;
        private	const int XRAY_USB_WAITING       = 1;
        private	const int XRAY_USB_IMG_ACQ       = 2;
        private	const int XRAY_USB_CHAIN_OFFST   = 3;


        //------------------------------------------------------------------------------
        //                               SENSOR TYPE                            //
        //------------------------------------------------------------------------------

        public enum tSensorType { eDemoniac900 = 0, eDemoniac750 = 1, eDemoniac600 = 2 }

        //------------------------------------------------------------------------------
        //                               LINK SPEED			                         //
        //------------------------------------------------------------------------------

        private	const int FULL_SPEED  = 0;
        private	const int HIGH_SPEED  = 1;
        
        //------------------------------------------------------------------------------
        //                                 SYSTEM EVENT				                 //
        //------------------------------------------------------------------------------

        private const int EVENT_XRAY_DETECTED = 1;  

        #region Structures

        /// <summary>
        /// Sequential ANSI layout received by CallBack: an inline 260-character name followed by
        /// the plug state.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct XRay_CALLBACK
        {
            /// <summary>
            /// This is the same 260-byte size that EnumerateDevices uses as the stride between
            /// names.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]//MAX_PATH = 260
            public string pcDeviceName;
            public int nState;
        }

        /// <summary>
        /// Filled by XRay_GetDeviceInfo. Its eSensorType marshals as the enum's underlying int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct XRay_DEVICE_INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string pcDeviceName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string pcModelName;

            public byte LinkSpeedUsb;
            public byte cInUse;
            public tSensorType eSensorType;
        }

        /// <summary>
        /// Client block of the EEPROM, written back whole by XRay_SetSensorInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct XRay_EEPROM_INFO
        {
            // EEPROM Generic fields
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] pcUserName;           //[16]  = Client information
            /// <summary>
            /// Sixteen bytes that hold the license digest; VerifyLicense reads it and WriteLicense
            /// replaces it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] pcSpare1;             //[16] = Client information

            // EEPROM Specific Demoniac fields
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] pcSpare2;
        }


        /// <summary>
        /// Native parameter block sent through a pointer by ArmDevice. Field order and the eight
        /// reserved ints fix its size and layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct XRay_PARAM_DEMONIAC_600
        {
            public int nIntegerMode;            //0 -> TTreadout, 1 -> Lreadout + integer fsxsync fsx
            public int nIntegrationTime;        // in ms ...
            public int nBiningMode;             //0 -> no bining, 1 -> bining 2x2
            public int nTriggerMode;            //0 -> Standard, 1 -> Minimal 
            public int nTriggeringLevel;        //2.5V->50 R/s, see table above

            public int nChainOffsetSelection;   // 0 -> chip default value, 1 -> define by user 
            public int nManualChainOffset;      // in °C

            public int nAutoRearm;              //0 -> NORMAL mode, 1 -> IMAGE mode LIGHT ONLY, 2 -> IMAGE mode DARK ONLY

            public int nGain;                   // 0->gain, 1->MAB_LA_MON, 2->MAB_RA_MON,
            // 3->MBL_LA_MON, 4->MBL_RA_MON, 5->MBR_LA_MON,
            // 6->MBR_RA_MON,

            public int nReserved1;              //for futur implementation
            public int nReserved2;
            public int nReserved3;
            public int nReserved4;
            public int nReserved5;
            public int nReserved6;
            public int nReserved7;
            public int nReserved8;
        }

        /// <summary>
        /// Same field list as the 600 block, so ArmDevice fills both identically; this layout is
        /// also used for the 750 type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct XRay_PARAM_DEMONIAC_900
        {
            public int nIntegerMode;            //0 -> TTreadout, 1 -> Lreadout + integer fsxsync fsx
            public int nIntegrationTime;        // in ms ...
            public int nBiningMode;             //0 -> no bining, 1 -> bining 2x2
            public int nTriggerMode;            //0 -> Standard, 1 -> Minimal 
            public int nTriggeringLevel;        //2.5V->50 R/s, see table above

            public int nChainOffsetSelection;   // 0 -> chip default value, 1 -> define by user 
            public int nManualChainOffset;      // in °C

            public int nAutoRearm;              //not implemented for Demoniac 900 (see AMC_THRESHOLD for same functionnality )

            public int nGain;                   // 0->gain, 1->MAB_LA_MON, 2->MAB_RA_MON,
            // 3->MBL_LA_MON, 4->MBL_RA_MON, 5->MBR_LA_MON,
            // 6->MBR_RA_MON,

            public int nReserved1;              //for futur implementation
            public int nReserved2;
            public int nReserved3;
            public int nReserved4;
            public int nReserved5;
            public int nReserved6;
            public int nReserved7;
            public int nReserved8;
        }

        /// <summary>
        /// Filled by XRay_GetSensorInfo. Fixed-size byte arrays sit inline, and EepromInfo follows
        /// them in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct XRay_SENSOR_INFO
        {
            // Chip specific fields
            ////---------------------
            public ushort usWidth;				//[2]
            public ushort usHeight;            //[2]

            // EEPROM Generic fields
            //--------------------------
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] pcChipNumber;         //[3] = Product Serial number
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] pcChipVersion;        //[1] = Product Revision  ex : F

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] pcClientCode;         //[2] = Main client code
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] pcClientVar;          //[2] = Subject of maintenance

            /// <summary>
            /// GetE2VSerial turns these four bytes into the numeric serial, with the first byte as
            /// the most significant.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] pcSerialNumber;       //[4] = Serial number, found in device name

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] pcID;                 //[4] Memory marking  ex:"D600" or "D750" etc...        

            // EEPROM Demoniac specific fields
            //--------------------------------
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] pcLaserUnicID;        //[8] = "DTC00" puis 4 digits de 32 à 127

            /// <summary>
            /// XRay_SetSensorInfo takes only this nested block, so WriteLicense edits it in place
            /// and sends it back.
            /// </summary>
            public XRay_EEPROM_INFO EepromInfo;		// Client specific EEPROM 
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct XRay_STATUS
        {
            /*if ulStatus = 0  =======> Acquisition is stopped..i have received an image & he'll wait for my ArmDevice
               if ulStatus = 1  =======> Acquisition is armed..still waiting for an image.....
               if ulStatus = 2  =======> Acquisition is running by receiving an image..	
               if ulStatus = 3  =======> Acquisition chain offset is running.
             */
            public uint ulStatus;
        }
        #endregion

        #region P/Invokes

        /// <summary>
        /// Every import uses the Cdecl convention. The returned int is what CheckXrayReturn
        /// inspects, with zero treated as failure.
        /// </summary>
        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_SearchDevices(IntPtr pDeviceList, ref int pDeviceCount, uint ulFlags);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetDeviceInfo([In, MarshalAs(UnmanagedType.LPStr)] string pcDeviceName, ref XRay_DEVICE_INFO pDeviceInfo);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_OpenDevice([In, MarshalAs(UnmanagedType.LPStr)] string pcDeviceName, ref IntPtr hDevice);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_CloseDevice(IntPtr hDevice);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetSensorInfo(IntPtr hDevice, ref XRay_SENSOR_INFO pSensorInfo);

        /// <summary>
        /// The EEPROM block is passed by value, so the native side receives a marshaled copy of the
        /// struct.
        /// </summary>
        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_SetSensorInfo(IntPtr hDevice, XRay_EEPROM_INFO EepromInfo);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetStatus(IntPtr hDevice, ref XRay_STATUS pStatus);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetParameters(IntPtr hDevice, IntPtr pParams, tSensorType eSensorType);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_SetParameters(IntPtr hDevice, IntPtr pParams, tSensorType eSensorType);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_ArmDevice(IntPtr hDevice, int nMode);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_DisarmDevice(IntPtr hDevice);

        /// <summary>
        /// Used by the polling timer with a short timeout on each device handle.
        /// </summary>
        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_WaitForImage(IntPtr hDevice, int nTimeout);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetImageFileSize(IntPtr hDevice, ref int pFileSize);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetContextualDatasSize(IntPtr hDevice, ref int pFileSize);

        /// <summary>
        /// TransferImage passes a buffer of the reported image size and no contextual-data buffer.
        /// </summary>
        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetImageFile(IntPtr hDevice, IntPtr pImageFile,
            int nBufferImageSize, IntPtr pContextualDatas, int nContextualDatasSize);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetLastError();

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_GetLastErrorText(IntPtr pcBuffer, int nBufferSize);

        /// <summary>
        /// Registered in Initialize and unregistered in Free with the same delegate instance.
        /// </summary>
        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_RegisterCallBackPlugDevice(pfnCallBack pCallBack);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_UnregisterCallBack(pfnCallBack pCallBack);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_RegisterDeviceCallback(IntPtr hDevice, MulticastDelegate pCallBack);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_UnregisterDeviceCallback(IntPtr hDevice, pfnDeviceCallBack pCallBack);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_LoadCorrectionImageFile(
            IntPtr hDevice,
            [In, MarshalAs(UnmanagedType.LPStr)] string pcCorrectionImageFile);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_ApplyCorrectionToImage(
            IntPtr hDevice,
            [In, MarshalAs(UnmanagedType.LPStr)] string pcImageFile,
            int nBinning);

        [DllImport("IO_XRayUSB_MD_VC80.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int XRay_AutoTest(IntPtr hDevice, int nAutoTestMode, ref int pnTestResult);
        #endregion

        #endregion


        /// <summary>
        /// Signature that the library uses to call CallBack with plug events.
        /// </summary>
        private delegate void pfnCallBack(ref XRay_CALLBACK pCallBackInfo, int nCallBackCount);
        /// <summary>
        /// SizeParamIndex = 2 tells the marshaler that the third argument, unSize, gives the length
        /// of the callback data array.
        /// </summary>
        private delegate void pfnDeviceCallBack(int nEventId, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pCallbackData, uint unSize);

        /// <summary>
        /// Per-sensor state kept across calls. Name comes from enumeration; Handle is nonzero only
        /// between a successful open in ArmDevice and DisarmDevices; Info, SensorInfo and CallBack
        /// are set while the device is armed and reset on disarm.
        /// </summary>
        private class Device
        {
            public string Name;
            public IntPtr Handle;
            public XRay_DEVICE_INFO Info;
            public XRay_SENSOR_INFO SensorInfo;
            public pfnDeviceCallBack CallBack;
        }

        /// <summary>
        /// Holds the plug callback passed to the library so it stays reachable from Initialize
        /// until Free unregisters it.
        /// </summary>
        private pfnCallBack _callBackDelegate;

        /// <summary>
        /// Starts as an empty array so DeviceIds, DisarmDevices and the name lookup in
        /// EnumerateDevices work before the first enumeration.
        /// </summary>
        private Device[] Devices { get; set; } = new Device[0];

        /// <summary>
        /// A Windows Forms timer, so its ticks run on the UI thread through the message loop, every
        /// 250 ms.
        /// </summary>
        private readonly Timer _armedTimer = new Timer { Interval = 250 };
    }
}
