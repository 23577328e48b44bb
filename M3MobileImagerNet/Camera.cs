/*
 * Exposes the imager's still-camera functions to managed code by forwarding each public method to
 * an export of M3MobileImager.dll through P/Invoke and returning that export's bool unchanged.
 * Camera inherits connection, aimer and light control from Imager. Capture settings travel in
 * CAM_OPTION, read back with GetOption and sent with SetOption. The wrapper holds no state of its
 * own and checks no call order, so sequencing Init, preview, Capture and Uninit is left to the
 * caller.
 */
using System;
using System.Runtime.InteropServices;

namespace M3MobileImagerNet
{
    public class Camera : Imager
    {
        /// <summary>
        /// Declared without a StructLayout attribute, so C# lays the fields out sequentially; their
        /// order and widths, including the 16-bit nSaveFormat between 32-bit fields, must match the
        /// native structure.
        /// </summary>
        public struct CAM_OPTION
        {
            public Int32 nTop;         // Cropping region in pixels
            public Int32 nLeft;
            public Int32 nRight;
            public Int32 nBottom;
            public Int16 nSaveFormat;
            public Int32 nJpegQuality;  // Jpeg save quality setting
            public Int32 nWhiteValue;    // Applying Whiting for Image data when save, 0 means no applying
            public Int32 nResolution;   // 0(1500 X 1125) or 1(HHSE-1500-X11 640 X 480)
            /// <summary>
            /// A bool field in a marshalled struct becomes a 4-byte Win32 BOOL by default.
            /// </summary>
            public bool  bInvert;        // If TRUE(Not 0) Inverts the Raw Image Data,
        }

        public CAM_OPTION option;

        [DllImport("M3MobileImager.dll", EntryPoint = "CamInit")]
        static extern bool _CamInit(IntPtr hMainWnd, IntPtr hPictureWnd);

        [DllImport("M3MobileImager.dll", EntryPoint = "CamUninit")]
        static extern bool _CamUninit();

        [DllImport("M3MobileImager.dll", EntryPoint = "PreviewStart")]
        static extern bool _PreviewStart();

        [DllImport("M3MobileImager.dll", EntryPoint = "PreviewStop")]
        static extern bool _PreviewStop();

        [DllImport("M3MobileImager.dll", EntryPoint = "Capture")]
        static extern bool _Capture(String FileFullName);

        [DllImport("M3MobileImager.dll", EntryPoint = "CamGetOption")]
        extern static bool _CamGetOption(ref CAM_OPTION option);

        [DllImport("M3MobileImager.dll", EntryPoint = "CamSetOption")]
        extern static bool _CamSetOption(CAM_OPTION option);

        public bool Init(IntPtr hMainWnd, IntPtr hPictureWnd)
        {
            return _CamInit(hMainWnd, hPictureWnd);
        }

        public bool Uninit()
        {
            return _CamUninit();
        }

        public bool PreviewStart()
        {
            return _PreviewStart();
        }

        public bool PreviewStop()
        {
            return _PreviewStop();
        }

        public bool Capture(String FileFullName)
        {
            return _Capture(FileFullName);
        }

        public bool GetOption(ref CAM_OPTION option)
        {
            // Passed by ref so the native side writes the current settings into the caller's
            // struct.
            return _CamGetOption(ref option);
        }

        public bool SetOption(CAM_OPTION option)
        {
            return _CamSetOption(option);
        }
    }
}
