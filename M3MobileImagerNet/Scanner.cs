/*
 * Wraps the barcode scanner functions of M3MobileImager.dll for managed callers. Scanner inherits
 * Imager's connection and lighting calls and adds decoding, per-symbology enabling and
 * configuration, a decode centering window and multi-decode mode; each public method forwards its
 * arguments to one native export and returns that export's bool. Structures passed by ref are
 * filled in by the native side, while those passed by value are copied out to it. BarCodeName and
 * num pair a display name with a SYMID at the same index, so a list position turns into the id the
 * configuration calls take.
 */
using System;
using System.Runtime.InteropServices;

namespace M3MobileImagerNet
{
    public class Scanner : Imager
    {
        // Global flag for enable/disable symbology. These flags are used by
        // SetEnableDisableSymbology() and SymFlagsOnly structure to enable/disable 
        // sybology bardcode.
        public const int SYM_ENABLE                         = 0x00000001;
        /// <summary>
        /// Each flag is a single bit, so settings combine with bitwise OR: SYM_ENABLE |
        /// SYM_CHECK_ENABLE | SYM_CHECK_TRANSMIT gives 0x7, and one flag is tested with (nFlags
        /// &amp; flag) != 0.
        /// </summary>
        public const int SYM_CHECK_ENABLE                   = 0x00000002;
        public const int SYM_CHECK_TRANSMIT                 = 0x00000004;
        public const int SYM_START_STOP_XMIT                = 0x00000008;
        public const int SYM_ENABLE_APPEND_MODE             = 0x00000010;
        public const int SYM_ENABLE_FULLASCII               = 0x00000020;
        public const int SYM_NUM_SYS_TRANSMIT               = 0x00000040;
        public const int SYM_2_DIGIT_ADDENDA                = 0x00000080;
        public const int SYM_5_DIGIT_ADDENDA                = 0x00000100;
        public const int SYM_ADDENDA_REQUIRED               = 0x00000200;
        public const int SYM_ADDENDA_SEPARATOR              = 0x00000400;
        public const int SYM_EXPANDED_UPCE                  = 0x00000800;
        public const int SYM_UPCE1_ENABLE                   = 0x00001000;
        public const int SYM_ENABLE_MESA_IMS                = 0x00020000;
        public const int SYM_ENABLE_MESA_1MS                = 0x00040000;
        public const int SYM_ENABLE_MESA_3MS                = 0x00080000;
        public const int SYM_ENABLE_MESA_9MS                = 0x00100000;
        public const int SYM_ENABLE_MESA_UMS                = 0x00200000;
        public const int SYM_ENABLE_MESA_EMS                = 0x00400000;
        public const int SYM_TELEPEN_OLD_STYLE              = 0x04000000;
        /// <summary>
        /// Listed out of numeric order; its bit 0x2000 lies between SYM_UPCE1_ENABLE and
        /// SYM_ENABLE_MESA_IMS and overlaps no other flag.
        /// </summary>
        public const int SYM_COMPOSITE_UPC                  = 0x00002000;
        public const int SYM_POSICODE_LIMITED_1             = 0x08000000;
        public const int SYM_POSICODE_LIMITED_2             = 0x10000000;
        /// <summary>
        /// Bit 30 is the highest bit used, so any OR of these flags stays a non-negative Int32 in
        /// nFlags.
        /// </summary>
        public const int SYM_MAXICODE_CARRIERMSGONLY        = 0x40000000;

        // barcode indices <===================> i
        // these indeces are applied into the below "SYMID num.."
        // note that the indeces are subject to be changed.
        public String[] BarCodeName = 
        {
            "Austria POST",             //    0
            "Aztec Code",               //    1
            "Aztec Mesa",               //    2
            "British POST",             //    3
            "Canada POST",              //    4
            "China POST",               //    5
            "Codabar",                  //    6
            "Codablock F",              //    7
            "Code 11",                  //    8
            "Code 16K",                 //    9
            "Code 128",                 //    10
            "Code 32",                  //    11
            "Code 39",                  //    12
            "Code 49",                  //    13
            "Code 4CB",                 //    14
            "Code 93",                  //    15
            "DATA Matrix",              //    16
            "EAN-8",                    //    17
            "EAN-13",                   //    18
            "EAN/UCC Composite",        //    19
            "Interleaved 2of5",         //    20
            "ISBT 128",                 //    21
            "Japan POST",               //    22
            "KIX POST",                 //    23
            "Korea POST",               //    24
            "MATRIX 2of5",              //    25
            "MaxiCode",                 //    26
            "Micor PDF417",             //    27
            "MSI",                      //    28
            "OCR",                      //    29
            "PDF417",                   //    30
            "Planet Code",              //    31
            "Plessey Code",             //    32
            "PosiCode",                 //    33
            "Postnet",                  //    34
            "QR Code",                  //    35
            "Reduced Space Symbology",  //    36
            "Straight 2of5 Industria",  //    37
            "Straight 2of5 IATA",       //    38
            "TCIF Linked Code39",       //    39
            "Telepen",                  //    40
            "Trioptic Code",            //    41
            "UPC-A",                    //    42
            "UPC-A with COUPON",        //    43
            "UPC-E",                    //    44
            "UPU ID-Tag"                //    45
        };
        
        // this is used to read or write the config for each of the barcode.
        // the below should have the same order w.r.t. BarCodeName[]
        public SYMID[] num =
        {
            SYMID.ID_AUSPOST,   //    0
            SYMID.ID_AZTEC,     //    1
            SYMID.ID_MESA,      //    2
            SYMID.ID_BPO,       //    3
            SYMID.ID_CANPOST,   //    4
            SYMID.ID_CHINAPOST, //    5
            SYMID.ID_CODABAR,   //    6
            SYMID.ID_CODABLOCK, //    7
            SYMID.ID_CODE11,    //    8
            SYMID.ID_CODE16K,   //    9
            SYMID.ID_CODE128,   //    10
            SYMID.ID_CODE32,    //    11
            SYMID.ID_CODE39,    //    12
            SYMID.ID_CODE49,    //    13
            SYMID.ID_USPS4CB,   //    14
            SYMID.ID_CODE93,    //    15
            SYMID.ID_DATAMATRIX,//    16
            SYMID.ID_EAN8,      //    17
            SYMID.ID_EAN13,     //    18
            SYMID.ID_COMPOSITE, //    19
            SYMID.ID_INT25,     //    20
            SYMID.ID_ISBT,      //    21
            SYMID.ID_JAPOST,    //    22
            SYMID.ID_DUTCHPOST, //    23
            SYMID.ID_KOREAPOST, //    24
            SYMID.ID_MATRIX25,  //    25
            SYMID.ID_MAXICODE,  //    26
            SYMID.ID_MICROPDF,  //    27
            SYMID.ID_MSI,       //    28 
            SYMID.ID_OCR,
            SYMID.ID_PDF417,    //    30
            SYMID.ID_PLANET,    //    31
            SYMID.ID_PLESSEY,   //    32
            SYMID.ID_POSICODE,  //    33
            SYMID.ID_POSTNET,   //    34
            SYMID.ID_QR,        //    35
            SYMID.ID_RSS,       //    36
            SYMID.ID_STRT25,    //    37
            SYMID.ID_IATA25,    //    38
            SYMID.ID_TLCODE39,  //    39
            SYMID.ID_TELEPEN,   //    40
            SYMID.ID_TRIOPTIC,  //    41
            SYMID.ID_UPCA,      //    42
            SYMID.ID_COUPONCODE,//    43
            SYMID.ID_UPCE0,     //    44 
            SYMID.ID_IDTAG      //    45
        };

        /// <summary>
        /// Filled by ScanRead and GetScanResult; pchMessage is an inline buffer of 4096 characters
        /// rather than a pointer, so it holds at most 4095 characters plus the terminator, and the
        /// field order must match the native layout.
        /// </summary>
        public struct DECODE_MSG
        {
            public Int32    dwStructSize;           // sizeof struc
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
            public String   pchMessage;             // Decoded Symbology Message 
            public UInt16   chCodeID;               // Symbology Identifier
            public UInt16   chSymLetter;            // SymbologyLetter
            public UInt16   chSymModifier;          // Symbology Modifier
            public Int32    nLength;                // Lenght of the message  
            // Symbology Identifiers and Modifiers can be found in
            // "AIMSymbologyIdentifier.rtf" file.
        }

        /// <summary>
        /// Values run 0 to 5 in declaration order; GetScanResult reports which kind of result
        /// arrived through this integer.
        /// </summary>
        public enum EVENT_TYPE
        {
            BARCODE_EVENT,
            IMAGE_EVENT,
            TEXT_MSG_EVENT,
            INTELIMG_BARCODE_EVENT,
            INTELIMG_IMAGE_EVENT,
            TRIGGER_EVENT
        }

        public DECODE_MSG m_msg;
        public EVENT_TYPE m_event;

        // still capture + decode functions
        [DllImport("M3MobileImager.dll", EntryPoint = "GetScanResultNet")]
        extern static bool _GetScanResultNet(ref EVENT_TYPE pEventType, ref DECODE_MSG msg);  

        /// <summary>
        /// dwTimeout goes through unconverted; the decoded result comes back in pmsg through the
        /// pointer that ref produces.
        /// </summary>
        [DllImport("M3MobileImager.dll", EntryPoint = "ScanRead")]
        extern static bool _ScanRead(Int32 dwTimeout, ref DECODE_MSG pmsg);
        
        [DllImport("M3MobileImager.dll", EntryPoint = "DefaultSymbology")]
        extern static bool _DefaultSymbology(SYMID nSymId);

        /// <summary>
        /// Boolean parameters marshal as 4-byte BOOL values by default.
        /// </summary>
        [DllImport("M3MobileImager.dll", EntryPoint = "SetEnableDisableSymbology")]
        extern static bool _SetEnableDisableSymbology(SYMID nSymId, Boolean bEnable);

        /// <summary>
        /// st picks whether the native side reports the default or the current setting; the answer
        /// arrives in Enable through ref.
        /// </summary>
        [DllImport("M3MobileImager.dll", EntryPoint = "GetEnableDisableSymbology")]
        extern static bool _GetEnableDisableSymbology(SetupType st,
                                                      SYMID nSymId,
                                                      ref Boolean Enable);

        [DllImport("M3MobileImager.dll", EntryPoint = "ScanLed")]
        extern static bool _ScanLed(Boolean on);
        
        /// <summary>
        /// Three read exports, one per configuration shape; the ReadSymbologyConfig overloads
        /// choose among them by the type of config.
        /// </summary>
        [DllImport("M3MobileImager.dll", EntryPoint = "ReadSymbologyFlagsOnlyConfig")]
        extern static bool _ReadSymbologyFlagsOnlyConfig(SetupType st,
                                                         SYMID nSymbol,
                                                         ref SymFlagsOnly config);

        [DllImport("M3MobileImager.dll", EntryPoint = "ReadSymbologyFlagsRangeConfig")]
        extern static bool _ReadSymbologyFlagsRangeConfig(SetupType st,
                                                         SYMID nSymbol,
                                                         ref SymFlagsRange config);

        [DllImport("M3MobileImager.dll", EntryPoint = "ReadSymbologyOCRConfig")]
        extern static bool _ReadSymbologyOCRConfig(SetupType st,
                                                   ref SymCodeOCR config);

        /// <summary>
        /// Write exports take the structure by value, so the native side gets a copy and the
        /// caller's struct is left as it was.
        /// </summary>
        [DllImport("M3MobileImager.dll", EntryPoint = "WriteSymbologyFlagsOnlyConfig")]
        extern static bool _WriteSymbologyFlagsOnlyConfig(SYMID nSymbol,
                                                          SymFlagsOnly config);

        [DllImport("M3MobileImager.dll", EntryPoint = "WriteSymbologyFlagsRangeConfig")]
        extern static bool _WriteSymbologyFlagsRangeConfig(SYMID nSymbol,
                                                          SymFlagsRange config);

        [DllImport("M3MobileImager.dll", EntryPoint = "WriteSymbologyOCRConfig")]
        extern static bool _WriteSymbologyOCRConfig(SymCodeOCR config);

        [DllImport("M3MobileImager.dll", EntryPoint = "CancelIO")]
        extern static bool _CancelIO();

        /// <summary>
        /// Four Int32 fields in left, top, right, bottom order, the layout of a Win32 RECT.
        /// </summary>
        public struct RECT
        {
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;
        }

        /// <summary>
        /// The rectangle goes by ref even for setting, so the native side receives a pointer to the
        /// caller's RECT.
        /// </summary>
        [DllImport("M3MobileImager.dll", EntryPoint = "SetDecodeCenteringWindow")]
        extern static bool _SetDecodeCenteringWindow(bool bEnable,
                                                     ref RECT IntersectRect);

        [DllImport("M3MobileImager.dll", EntryPoint = "GetDecodeCenteringWindow")]
        extern static bool _GetDecodeCenteringWindow(SetupType st,
                                                     ref bool bEnable,
                                                     ref RECT IntersectRect);

        [DllImport("M3MobileImager.dll", EntryPoint = "MultiDecodeModeEnable")]
        extern static bool _MultiDecodeModeEnable(bool bEnable);

        public bool GetScanResult(ref EVENT_TYPE pEventType, ref DECODE_MSG msg)
        {
            // Both arguments are in-out: the native side writes the event kind and, for a decode,
            // the message into the caller's variables.
            return _GetScanResultNet(ref pEventType, ref msg);
        }

        // Start scan and decode waiting for timeout 
        public bool ScanRead(Int32 dwTimeout, ref DECODE_MSG pmsg)
        {
            // Whatever pmsg held before is passed in too, since ref marshals it both ways.
            return _ScanRead(dwTimeout, ref pmsg);
        }

//--------------------------------------------------------------------
        // Set all symbologies to default.
        public bool DefaultSymbology(SYMID nSymId)
        {
            return _DefaultSymbology(nSymId);
        }
        // Additionally, only nSymId is passed and Symconfig is handled in this function. 
        public bool SetEnableDisableSymbology(SYMID nSymId, Boolean bEnable)
        {
            // nSymId reaches the native side as its integer, e.g. ID_CODE39 as 5 and ID_ALL as
            // 100, with no range check here.
            return _SetEnableDisableSymbology(nSymId, bEnable);
        }

        public bool GetEnableDisableSymbology(SetupType st,
                                              SYMID nSymId,
                                              ref Boolean Enable)
        {
            return _GetEnableDisableSymbology(st, nSymId, ref Enable);
        }
//--------------------------------------------------------------------

        public bool ScanLed(Boolean on)
        {
            return _ScanLed(on);
        }

        /// <summary>
        /// Holds an OR of the SYM_ flags, e.g. SYM_ENABLE | SYM_CHECK_ENABLE = 0x3.
        /// </summary>
        public struct SymFlagsOnly
        {
            public Int32 nFlags;
        }
        
        /// <summary>
        /// The same flags followed by the length limits; the three Int32 fields must stay in this
        /// order for the native layout.
        /// </summary>
        public struct SymFlagsRange
        {
            public Int32 nFlags;
            public Int32 nMinLen;
            public Int32 nMaxLen;
        }
        
        /// <summary>
        /// The two enums marshal as their Int32 values, then come fixed inline character buffers of
        /// 256, 256, 256 and 64; a longer string set here is cut to fit, leaving room for the
        /// terminator.
        /// </summary>
        public struct SymCodeOCR
        {
            public OCRMode ocrMode;
            public OCRDirection ocrDirection;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String tcTemplate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String tcGroupG;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String tcGroupH;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public String tcCheckChar;
        }

        //--------------------------------------------------------------------------------------

        // Additionally, only one function is passed and symbology is handled in this function.
        // if the symbology is not distinguishable in nSymbol, nSymbol would be the relevant value.

        // General overriding function of reading the symbology for all
        public bool ReadSymbologyConfig(SetupType st,
                                        SYMID nSymbol,
                                        ref SymFlagsOnly config)
        {
            // The overload is chosen at compile time by the type of config: a SymFlagsOnly
            // argument routes here, to ReadSymbologyFlagsOnlyConfig.
            return _ReadSymbologyFlagsOnlyConfig(st, nSymbol, ref config);
        }
        // General overriding function of reading the symbology for all
        public bool ReadSymbologyConfig(SetupType st,
                                        SYMID nSymbol,
                                        ref SymFlagsRange config)
        {
            // For example, ReadSymbologyConfig(SetupType.SETUP_CURRENT, SYMID.ID_CODE39, ref
            // range) with a SymFlagsRange lands here and asks for flags plus both lengths.
            return _ReadSymbologyFlagsRangeConfig(st, nSymbol, ref config);
        }
        public bool ReadSymbologyConfig(SetupType st,
                                        ref SymCodeOCR config)
        {
            // Takes no SYMID; the OCR structure goes to its own export with only the setup type.
            return _ReadSymbologyOCRConfig(st, ref config);
        }
        // General overriding function of writing the symbology for all
        public bool WriteSymbologyConfig(SYMID nSymbol,
                                        SymFlagsOnly config)
        {
            // Mirrors the read overloads: the static type of config decides which write export
            // runs, so a SymFlagsRange value must be declared as that type to reach the range
            // writer.
            return _WriteSymbologyFlagsOnlyConfig(nSymbol, config);
        }

        // General overriding function of writing the symbology for all
        public bool WriteSymbologyConfig(SYMID nSymbol,
                                        SymFlagsRange config)
        {
            return _WriteSymbologyFlagsRangeConfig(nSymbol, config);
        }
        public bool WriteSymbologyConfig(SymCodeOCR config)
        {
            return _WriteSymbologyOCRConfig(config);
        }
        //--------------------------------------------------------------------------------------

        public bool CancelIO()
        {
            return _CancelIO();
        }

        public bool SetDecodeCenteringWindow(Boolean bEnable,
                                             ref RECT IntersectRect)
        {
            // The enable flag and the rectangle are sent together; the rectangle is passed by
            // pointer even when disabling.
            return _SetDecodeCenteringWindow(bEnable, ref IntersectRect);
        }

        public bool GetDecodeCenteringWindow(SetupType st,
                                             ref Boolean bEnable,
                                             ref RECT IntersectRect)
        {
            // Both bEnable and IntersectRect are outputs here, filled from the default or current
            // setup chosen by st.
            return _GetDecodeCenteringWindow(st, ref bEnable, ref IntersectRect);
        }

        public bool MultiDecodeModeEnable(Boolean bEnable)
        {
            return _MultiDecodeModeEnable(bEnable);
        }
    }
}
