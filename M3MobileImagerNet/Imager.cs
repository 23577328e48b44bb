using System;
using System.Text;
using System.Runtime.InteropServices;

namespace M3MobileImagerNet
{
    /// <summary>
    /// Thin managed wrapper over M3MobileImager.dll; every method forwards to one native export and
    /// returns its success flag unchanged, so callers must check the bool themselves.
    /// </summary>
    public class Imager
    {
        /// <summary>
        /// Layout must match the native struct exactly: the ByValTStr sizes fix inline character
        /// buffers, so changing a SizeConst or field order shifts every later field.
        /// </summary>
        public struct IMAGER_VERSION_INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public String tcAPIRev;          // Underlying M3APIMobileImager.dll Revision

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public String tcDecoderRev;      // M3SDKMobile Decoder Revision

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public String tcScanDriverRev;   // PRITANEX Mobile Imager Driver Revision

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1000)]
            public String tcEtcInfo;

            public Int32 dwFirmwareVersion;  // Firmware Major version - for future compatibility (not used at 11/12/07)
            public Int32 dwFirmwareCksum;    // Checksum - for future compatibility (not used at 11/12/07)
            /// <summary>
            /// Only engine id 0 is listed below; the other ids are marked not implemented.
            /// </summary>
            public Int32 dwEngineId;         // 0 : HHSE-1500-X00

            // Engine Id - future compatibility - one of the following will be added:
            // Not implemented	0	HHSE-1500-X00
            // Not implemented	1	N5603-USB	\\ N5603 series covers N5603-USB and N5603-RS232
            // Not implemented	2	N12-USB	3
            // Not implemented	3	N9603-USB
        }

        /// <summary>
        /// Entry points are bound by name; renaming the C# method is fine, but EntryPoint must keep
        /// the exported name.
        /// </summary>
        [DllImport("M3MobileImager.dll", EntryPoint = "Connect")]
        extern static bool _Connect(bool On);

        [DllImport("M3MobileImager.dll", EntryPoint = "GetInfo")]
        extern static bool _GetInfo(ref IMAGER_VERSION_INFO verinfo);

        [DllImport("M3MobileImager.dll", EntryPoint = "AimerOn")]
        extern static bool _AimerOn(Boolean On);

        [DllImport("M3MobileImager.dll", EntryPoint = "LightsOn")]
        extern static bool _LightsOn(Boolean On);

        [DllImport("M3MobileImager.dll", EntryPoint = "SetScanningLightsMode")]
        extern static bool _SetScanningLightsMode(ScanIlluminat nIllumMode);

        [DllImport("M3MobileImager.dll", EntryPoint = "VibrateOn")]
        extern static bool _VibrateOn(Boolean On); 

        /// <summary>
        /// Pass true to open the engine and false to release it; the other calls here act on the
        /// connected engine.
        /// </summary>
        public bool Connect(bool On)
        {
            return _Connect(On);
        }

        public bool GetInfo(ref IMAGER_VERSION_INFO verinfo)
        {
            return _GetInfo(ref verinfo);
        }

        public bool AimerOn(bool On)
        {
            return _AimerOn(On);
        }

        public bool VibrateOn(bool On)
        {
            return _VibrateOn(On);
        }

        public bool LightsOn(bool On)
        {
            return _LightsOn(On);
        }

        /// <summary>
        /// Sets a standing mode, while AimerOn and LightsOn switch a single light directly.
        /// </summary>
        public bool SetScanningLightsMode(ScanIlluminat nIllumMode)
        {
            return _SetScanningLightsMode(nIllumMode);
        }
    }
}
