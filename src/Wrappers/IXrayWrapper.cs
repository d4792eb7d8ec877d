/*
 * Declares the sensor system as events for plug, arming, X-ray detection, image readiness and
 * hardware faults, plus calls to set up, enumerate, arm, disarm, fetch images and handle licenses.
 * LicensingDialog shows the call order: EnumerateDevices, then DeviceIds, then per-device calls
 * with index 0.
 */
using System;
using System.Drawing;
using BitFactory.Logging;

namespace NorviTo.Wrappers
{
    /// <summary>
    /// The sensor system that MainForm, SettingsDialog and LicensingDialog drive. Device ids are
    /// indices into the last enumeration.
    /// </summary>
    public interface IXrayWrapper
    {
        event EventHandler PlugIn;
        event EventHandler UnPlug;
        event EventHandler TimingFileLoadFailure;
        event EventHandler CorrectionFileLoadFailure;
        event EventHandler XrayReady;
        event EventHandler Disarmed;
        event EventHandler XrayDetected;
        /// <summary>
        /// ImageReady is the only event carrying DeviceEventArgs; the others pass plain EventArgs.
        /// </summary>
        event EventHandler<DeviceEventArgs> ImageReady;
        event EventHandler ImageTransfer;
        event EventHandler ImageReadout;
        event EventHandler HardwareError;
        event EventHandler DeviceSuspended;
        event EventHandler DeviceOverCurrent;
        event EventHandler EnumerationComplete;
        event EventHandler NonUsb20;

        /// <summary>
        /// Write-only, and it takes a CompositeLogger, which drops entries below its
        /// SeverityThreshold.
        /// </summary>
        CompositeLogger Logger { set; }
        /// <summary>
        /// Read after EnumerateDevices; LicensingDialog enables key entry only when its Length is
        /// exactly one.
        /// </summary>
        byte[] DeviceIds { get; }

        void WndProc(uint wParam, uint lParam);
        void Initialize(IntPtr handle, uint message);
        void Free();
        void EnumerateDevices();
        void ArmDevices();
        void DisarmDevices();
        Bitmap TransferImage(byte deviceId);
        bool VerifyLicense(byte deviceId, string licenseType);
        /// <summary>
        /// LicensingDialog passes the 16 bytes parsed from 32 hex digits, then calls VerifyLicense
        /// to learn whether the key took.
        /// </summary>
        void WriteLicense(byte deviceId, byte[] userData);
        string GetSerialNumber(byte deviceId);
    }
}
