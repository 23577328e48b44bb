namespace M3MobileImagerNet
{
    /// <summary>
    /// Ordinals are positional starting at 0, so inserting or reordering a member changes every
    /// later id the driver sees; add only at the end, before ID_ALL.
    /// </summary>
    public enum SYMID
    {
        ID_AZTEC,                       // Aztec
        ID_MESA,                        // Aztec MESA
        ID_CODABAR,                     // Codabar
        ID_CODE11,                      // Code 11
        ID_CODE128,                     // Code 128
        ID_CODE39,                      // Code 39
        ID_CODE49,                      // Code 49
        ID_CODE93,                      // Code 93
        ID_COMPOSITE,                   // EAN/UCC Composite
        ID_DATAMATRIX,                  // Data Matrix
        ID_EAN8,                        // EAN/JAN-8 (UPC-E extended to 8 characters)
        ID_EAN13,                       // EAN/JAN-13 (UPC-A extended to 13 characters)
        ID_INT25,                       // Interleaved 2 of 5
        ID_MAXICODE,                    // Maxicode
        ID_MICROPDF,                    // Micro PDF417 
        ID_OCR,                         // OCR
        ID_PDF417,                      // PDF417
        ID_POSTNET,                     // Postnet/PLANET Code
        ID_QR,                          // QRCode
        ID_RSS,                         // Reduced Space Symbology (RSS)
        ID_UPCA,                        // UPC-A
        ID_UPCE0,                       // UPC-E
        /// <summary>
        /// Comment names UPC-E0 while ID_UPCE0 is commented UPC-E; the Scanner.num table uses only
        /// ID_UPCE0.
        /// </summary>
        ID_UPCE1,                       // UPC-E0
        ID_ISBT,                        // ISBT 128
        ID_BPO,                         // BPO 
        ID_CANPOST,                     // Canada POST 
        ID_AUSPOST,                     // AUST POST
        ID_IATA25,                      // IATA 2 of 5
        ID_CODABLOCK,                   // Codablock F
        ID_JAPOST,                      // JPPOST
        ID_PLANET,                      // Planet Code
        ID_DUTCHPOST,                   // DutchPOST
        ID_MSI,                         // MSI
        ID_TLCODE39,                    // TLcode39
        ID_TRIOPTIC,                    // Trioptic code
        ID_CODE32,
        ID_STRT25,
        ID_MATRIX25,
        ID_PLESSEY,
        ID_CHINAPOST,
        ID_KOREAPOST,
        ID_TELEPEN,
        ID_CODE16K,
        ID_POSICODE,
        ID_COUPONCODE,
        ID_USPS4CB,
        ID_IDTAG,
        ID_GS1_128,
        ID_GEN_CODE128,

        /// <summary>
        /// Fixed at 100, outside the range of single ids, and used to address all symbologies at
        /// once.
        /// </summary>
        ID_ALL = 100
    }

    /// <summary>
    /// Numbers are explicit and fixed by the native driver; the low bit is illumination, the next
    /// is aimer.
    /// </summary>
    public enum ScanIlluminat
    {
        SCAN_ILLUM_AIMER_OFF = 0,
        SCAN_ILLUM_ONLY_ON = 1,
        SCAN_AIMER_ONLY_ON = 2,
        SCAN_ILLUM_AIMER_ON = 3
    }

    /// <summary>
    /// DEFAULT reads factory values and CURRENT reads live ones; write calls always change current.
    /// </summary>
    public enum SetupType
    {
        SETUP_DEFAULT,      // Default sets
        SETUP_CURRENT       // Current sets
    }

}
