/*
 * Defines an event argument that carries two strings from a scan with read-only access, plus a set
 * of value-type records that group on/off flags and integer limits for barcode symbologies,
 * reading and decoding. Nothing here acts on these values: each constructor only copies its
 * arguments into same-named fields, so any range, pairing or enabling rule must be kept by the
 * code that fills or uses them. Because the records are structs, assigning one or passing it to a
 * method copies all its fields, and a change made to the copy leaves the original as it was. A
 * record made with new and no arguments starts with every bool false and every int zero.
 */
using System;
using Microsoft.WindowsCE.Forms;

namespace QuadaVik
{
    /// <summary>
    /// Event data for one scan result. Both values are fixed at construction and exposed only
    /// through getters, so code that receives the object can read them but not replace them.
    /// </summary>
    public class ScannerDataArgs : EventArgs
    {
        /// <summary>
        /// Backing store for ScanData; only the constructor writes it.
        /// </summary>
        private string stScanData;
        /// <summary>
        /// Backing store for ScanType; like stScanData, nothing writes it after construction.
        /// </summary>
        private string stScanType;

        /// <summary>
        /// Stores both strings exactly as given. A null or empty value is kept and later returned
        /// unchanged, so readers of ScanData and ScanType must handle those cases themselves.
        /// </summary>
        public ScannerDataArgs(string stScanData, string stScanType)
        {
            // The this prefix is needed because the parameters share the field names and would
            // otherwise shadow them.
            this.stScanData = stScanData;
            this.stScanType = stScanType;
        }

        public string ScanData
        {
            get
            {
                // Returns the same reference the constructor received, with no copy, trimming or
                // conversion.
                return stScanData;
            }
        }
        public string ScanType
        {
            get
            {
                return stScanType;
            }
        }
    }

    /// <summary>
    /// One on/off switch per symbology, in a fixed order that the constructor's parameter list
    /// repeats. With 28 positional bool parameters, swapping two arguments still compiles, so
    /// callers must match the order field by field, or name the arguments, or set the fields after
    /// new.
    /// </summary>
    public struct MCBarCodeType
    {
        public bool bMC_UPCA;             // UPC-A
        public bool bMC_UPCA_ADDON;       // UPC-A Add On
        public bool bMC_UPCE;             // UPC-E
        public bool bMC_EAN13;            // EAN13
        public bool bMC_EAN13_ADDON;      // EAN13 Add On
        public bool bMC_BOOKLAND;         // Bookland/ISBN
        public bool bMC_EAN8;             // EAN8
        public bool bMC_CODE39;           // Code39
        public bool bMC_CODE32;           // Code32
        public bool bMC_PZN;              // Pharmazentralnummer(PZN)
        public bool bMC_CODE128;          // Code128
        public bool bMC_UCCEAN128;        // UCC/EAN-128
        public bool bMC_CODE93;           // Code93
        public bool bMC_CODE35;           // Code35
        public bool bMC_CODE11;           // Code11
        public bool bMC_I2OF5;            // Interleaved 2 of 5
        public bool bMC_CODE25_ITF14;     // ITF14
        public bool bMC_CODE25_MATRIX;    // Matrix 2 of 5
        public bool bMC_CODE25_DLOGIC;    // Datalogic 2 of 5
        public bool bMC_CODE25_INDUSTRY;  // Industrial 2 of 5
        public bool bMC_CODE25_IATA;      // IATA 2 of 5
        public bool bMC_CODABAR;          // Codabar
        public bool bMC_COUPON;           // GS1 Databar Coupon Code
        public bool bMC_MSI;              // MSI
        public bool bMC_PLESSEY;          // Plessey
        public bool bMC_GS1;              // GS1 Databar  
        public bool bMC_GS1_LIMITED;      // GS1 Databar Limited
        public bool bMC_GS1_EXPANDED;     // GS1 Databar Expanded

        /// <summary>
        /// Assigns all 28 fields from the parameter of the same name. A flag added to the struct
        /// must be added here too, or it will not take its value from the caller. Example: passing
        /// true only as the first argument yields bMC_UPCA true and the other 27 false.
        /// </summary>
        public MCBarCodeType(bool bMC_UPCA, bool bMC_UPCA_ADDON, bool bMC_UPCE,
                             bool bMC_EAN13, bool bMC_EAN13_ADDON, bool bMC_BOOKLAND, 
                             bool bMC_EAN8, bool bMC_CODE39, bool bMC_CODE32, 
                             bool bMC_PZN, bool bMC_CODE128, bool bMC_UCCEAN128,
                             bool bMC_CODE93, bool bMC_CODE35, bool bMC_CODE11,
                             bool bMC_I2OF5, bool bMC_CODE25_ITF14, bool bMC_CODE25_MATRIX,
                             bool bMC_CODE25_DLOGIC, bool bMC_CODE25_INDUSTRY, bool bMC_CODE25_IATA,
                             bool bMC_CODABAR, bool bMC_COUPON, bool bMC_MSI,
                             bool bMC_PLESSEY, bool bMC_GS1, bool bMC_GS1_LIMITED, bool bMC_GS1_EXPANDED)
        {
            this.bMC_UPCA = bMC_UPCA;
            this.bMC_UPCA_ADDON = bMC_UPCA_ADDON;
            this.bMC_UPCE = bMC_UPCE;
            this.bMC_EAN13 = bMC_EAN13;
            this.bMC_EAN13_ADDON = bMC_EAN13_ADDON;
            this.bMC_BOOKLAND = bMC_BOOKLAND;
            this.bMC_EAN8 = bMC_EAN8;
            this.bMC_CODE39 = bMC_CODE39;
            this.bMC_CODE32 = bMC_CODE32;
            this.bMC_PZN = bMC_PZN;
            this.bMC_CODE128 = bMC_CODE128;
            this.bMC_UCCEAN128 = bMC_UCCEAN128;
            this.bMC_CODE93 = bMC_CODE93;
            this.bMC_CODE35 = bMC_CODE35;
            this.bMC_CODE11 = bMC_CODE11;
            this.bMC_I2OF5 = bMC_I2OF5;
            this.bMC_CODE25_ITF14 = bMC_CODE25_ITF14;
            this.bMC_CODE25_MATRIX = bMC_CODE25_MATRIX;
            this.bMC_CODE25_DLOGIC = bMC_CODE25_DLOGIC;
            this.bMC_CODE25_INDUSTRY = bMC_CODE25_INDUSTRY;
            this.bMC_CODE25_IATA = bMC_CODE25_IATA;
            this.bMC_CODABAR = bMC_CODABAR;
            this.bMC_COUPON = bMC_COUPON;
            this.bMC_MSI = bMC_MSI;
            this.bMC_PLESSEY = bMC_PLESSEY;
            this.bMC_GS1 = bMC_GS1;
            this.bMC_GS1_LIMITED = bMC_GS1_LIMITED;
            this.bMC_GS1_EXPANDED = bMC_GS1_EXPANDED;
        }
    }
    
    /// <summary>
    /// The flags of MCBarCodeType plus one for Telepen, which MCBarCodeType has no flag for.
    /// </summary>
    public struct MCBarCodeTypeEx
    {
        /// <summary>
        /// Has no constructor, so it is filled by setting fields after new MCBarCodeTypeEx(), which
        /// leaves any flag not set at false. The first 28 fields match MCBarCodeType in name, type
        /// and order, so values can be copied across one field at a time, with bMC_TELEPEN set on
        /// its own.
        /// </summary>
        public bool bMC_UPCA;             // UPC-A
        public bool bMC_UPCA_ADDON;       // UPC-A Add On
        public bool bMC_UPCE;             // UPC-E
        public bool bMC_EAN13;            // EAN13
        public bool bMC_EAN13_ADDON;      // EAN13 Add On
        public bool bMC_BOOKLAND;         // Bookland/ISBN
        public bool bMC_EAN8;             // EAN8
        public bool bMC_CODE39;           // Code39
        public bool bMC_CODE32;           // Code32
        public bool bMC_PZN;              // Pharmazentralnummer(PZN)
        public bool bMC_CODE128;          // Code128
        public bool bMC_UCCEAN128;        // UCC/EAN-128
        public bool bMC_CODE93;           // Code93
        public bool bMC_CODE35;           // Code35
        public bool bMC_CODE11;           // Code11
        public bool bMC_I2OF5;            // Interleaved 2 of 5
        public bool bMC_CODE25_ITF14;     // ITF14
        public bool bMC_CODE25_MATRIX;    // Matrix 2 of 5
        public bool bMC_CODE25_DLOGIC;    // Datalogic 2 of 5
        public bool bMC_CODE25_INDUSTRY;  // Industrial 2 of 5
        public bool bMC_CODE25_IATA;      // IATA 2 of 5
        public bool bMC_CODABAR;          // Codabar
        public bool bMC_COUPON;           // GS1 Databar Coupon Code
        public bool bMC_MSI;              // MSI
        public bool bMC_PLESSEY;          // Plessey
        public bool bMC_GS1;              // GS1 Databar  
        public bool bMC_GS1_LIMITED;      // GS1 Databar Limited
        public bool bMC_GS1_EXPANDED;     // GS1 Databar Expanded
        public bool bMC_TELEPEN;          // Telepen
    }

    /// <summary>
    /// Four independent reading switches. The struct imposes no rule between them, so any
    /// combination of true and false can be stored.
    /// </summary>
    public struct MCReadOption
    {
        public bool bMC_WIDESCANANGLE;   // If true - wide scan area
        public bool bMC_RETURNCHECK;     // If true, returns including check digit
        public bool bMC_ERRORCHECK;      // If true, not returns when barcode has an error
        public bool bMC_HIGHFILTERMODE;  // If true, sets strong filtering

        /// <summary>
        /// Copies the four flags in parameter order. Example: new MCReadOption(true, false, true,
        /// false) sets the wide scan angle and error check flags and leaves the other two false.
        /// </summary>
        public MCReadOption(bool bMC_WIDESCANANGLE, bool bMC_RETURNCHECK, bool bMC_ERRORCHECK, bool bMC_HIGHFILTERMODE)
        {
            this.bMC_WIDESCANANGLE = bMC_WIDESCANANGLE;
            this.bMC_RETURNCHECK = bMC_RETURNCHECK;
            this.bMC_ERRORCHECK = bMC_ERRORCHECK;
            this.bMC_HIGHFILTERMODE = bMC_HIGHFILTERMODE;
        }
    }

    /// <summary>
    /// Three integers stored without range checks; zero, negative or very large values are kept as
    /// passed.
    /// </summary>
    public struct MCModuleOption
    {
        /// <summary>
        /// Held in whole seconds, so a timeout shorter than one second, or a fraction of one,
        /// cannot be expressed here.
        /// </summary>
        public int nMC_TimeOutSec;      // Decoding timeout(Unit:Sec)
        public int nMC_MinLen;
        public int nMC_SecurityLevel;

        /// <summary>
        /// The order is timeout, minimum length, security level. All three are plain ints, so
        /// mixing two of them up still compiles.
        /// </summary>
        public MCModuleOption(int nMC_TimeOutSec, int nMC_MinLen, int nMC_SecurityLevel)
        {
            this.nMC_TimeOutSec = nMC_TimeOutSec;
            this.nMC_MinLen = nMC_MinLen;
            this.nMC_SecurityLevel = nMC_SecurityLevel;
        }
    }

    /// <summary>
    /// Three integers stored as given. No range or meaning is enforced here, so what counts as a
    /// valid value is left to whatever code reads them.
    /// </summary>
    public struct MCPDF417Option
    {
        public int nMC_Quality;
        public int nMC_Tilt;
        public int nMC_SnSSymbol;

        public MCPDF417Option(int nMC_Quality, int nMC_Tilt, int nMC_SnSSymbol)
        {
            this.nMC_Quality = nMC_Quality;
            this.nMC_Tilt = nMC_Tilt;
            this.nMC_SnSSymbol = nMC_SnSSymbol;
        }
    }

    /// <summary>
    /// Each per-symbology option struct from here on starts with an enable flag, then holds further
    /// flags or integers, and several end with a MinLen/MaxLen pair. The enable and add-on switches
    /// here are separate from the matching flags in MCBarCodeType, and nothing in these types keeps
    /// the two in step.
    /// </summary>
    public struct MCBarOption_UPCA
    {
        public bool bMC_UPCA_Enable;    // Enable
        public bool bMC_UPCA_XNum;      // Transmit Numbering System Code
        public bool bMC_UPCA_XCD;       // Transmit Check Digit
        public bool bMC_UPCA_AS_EAN13;  // Conversion of EAN13 
        public bool bMC_UPCA_AddOn;     // Add On

        /// <summary>
        /// The parameter order is Enable, XNum, XCD, AS_EAN13, AddOn. All five are bool, so a
        /// swapped pair compiles silently.
        /// </summary>
        public MCBarOption_UPCA(bool bMC_UPCA_Enable, bool bMC_UPCA_XNum, bool bMC_UPCA_XCD, bool bMC_UPCA_AS_EAN13, bool bMC_UPCA_AddOn)
        {
            this.bMC_UPCA_Enable = bMC_UPCA_Enable;
            this.bMC_UPCA_XNum = bMC_UPCA_XNum;
            this.bMC_UPCA_XCD = bMC_UPCA_XCD;
            this.bMC_UPCA_AS_EAN13 = bMC_UPCA_AS_EAN13;
            this.bMC_UPCA_AddOn = bMC_UPCA_AddOn;
        }
    }

    public struct MCBarOption_UPCE
    {
        public bool bMC_UPCE_Enable;   
        public bool bMC_UPCE_XNum;     
        public bool bMC_UPCE_XCD;      
        /// <summary>
        /// An int rather than a flag; the set of accepted values is not defined in these types.
        /// </summary>
        public int nMC_UPCE_Convert;   

        /// <summary>
        /// Example: new MCBarOption_UPCE(true, false, true, 0) sets Enable and XCD true, XNum
        /// false, and stores 0 as the conversion value.
        /// </summary>
        public MCBarOption_UPCE(bool bMC_UPCE_Enable, bool bMC_UPCE_XNum, bool bMC_UPCE_XCD, int nMC_UPCE_Convert)
        {
            this.bMC_UPCE_Enable = bMC_UPCE_Enable;
            this.bMC_UPCE_XNum = bMC_UPCE_XNum;
            this.bMC_UPCE_XCD = bMC_UPCE_XCD;
            this.nMC_UPCE_Convert = nMC_UPCE_Convert;
        }
    }

    /// <summary>
    /// Carries the Bookland switch alongside EAN-13, while MCBarCodeType keeps bMC_BOOKLAND as a
    /// flag of its own.
    /// </summary>
    public struct MCBarOption_EAN13
    {
        public bool bMC_EAN13_Enable;
        public bool bMC_BOOKLAND_Enable;
        public bool bMC_EAN13_XCD;
        public bool bMC_EAN13_AddOn;

        public MCBarOption_EAN13(bool bMC_EAN13_Enable, bool bMC_BOOKLAND_Enable, bool bMC_EAN13_XCD, bool bMC_EAN13_AddOn)
        {
            this.bMC_EAN13_Enable = bMC_EAN13_Enable;
            this.bMC_BOOKLAND_Enable = bMC_BOOKLAND_Enable;
            this.bMC_EAN13_XCD = bMC_EAN13_XCD;
            this.bMC_EAN13_AddOn = bMC_EAN13_AddOn;
        }
    }

    public struct MCBarOption_EAN8
    {
        public bool bMC_EAN8_Enable;
        public bool bMC_EAN8_XCD;
        public bool nMC_EAN8_AS_EAN13;

        public MCBarOption_EAN8(bool bMC_EAN8_Enable, bool bMC_EAN8_XCD, bool nMC_EAN8_AS_EAN13)
        {
            this.bMC_EAN8_Enable = bMC_EAN8_Enable;
            this.bMC_EAN8_XCD = bMC_EAN8_XCD;
            this.nMC_EAN8_AS_EAN13 = nMC_EAN8_AS_EAN13;
        }
    }

    /// <summary>
    /// Groups the Code32 and PZN enables with Code39 as separate bools, so each can be switched
    /// without the others.
    /// </summary>
    public struct MCBarOption_CODE39
    {
        public bool bMC_CODE39_Enable;
        public bool bMC_CODE32_Enable;
        public bool bMC_PZN_Enable;
        public bool bMC_CODE39_CDV;
        public bool bMC_CODE39_XCD;
        public bool bMC_CODE39_FullASCII;
        /// <summary>
        /// MinLen and MaxLen are stored independently, and nothing checks that MinLen is not above
        /// MaxLen or that either is non-negative. Example: passing 4 and 20 stores 4 and 20, and
        /// passing 20 and 4 is stored just as readily.
        /// </summary>
        public int nMC_CODE39_MinLen;
        public int nMC_CODE39_MaxLen;

        /// <summary>
        /// Eight parameters: six bools, then two ints. Reordering two of the bools compiles without
        /// warning, so arguments must follow the declared order.
        /// </summary>
        public MCBarOption_CODE39(bool bMC_CODE39_Enable, bool bMC_CODE32_Enable, bool bMC_PZN_Enable,
                bool bMC_CODE39_CDV, bool bMC_CODE39_XCD, 
                bool bMC_CODE39_FullASCII, int nMC_CODE39_MinLen, int nMC_CODE39_MaxLen)
        {
            this.bMC_CODE39_Enable = bMC_CODE39_Enable;
            this.bMC_CODE32_Enable = bMC_CODE32_Enable;
            this.bMC_PZN_Enable = bMC_PZN_Enable;
            this.bMC_CODE39_CDV = bMC_CODE39_CDV;
            this.bMC_CODE39_XCD = bMC_CODE39_XCD;
            this.bMC_CODE39_FullASCII = bMC_CODE39_FullASCII;
            this.nMC_CODE39_MinLen = nMC_CODE39_MinLen;
            this.nMC_CODE39_MaxLen = nMC_CODE39_MaxLen;
        }
    }

    /// <summary>
    /// UCC/EAN-128 gets an enable here next to Code128, in addition to its own flag in
    /// MCBarCodeType.
    /// </summary>
    public struct MCBarOption_CODE128
    {
        public bool bMC_CODE128_Enable;
        public bool bMC_UCCEAN128_Enable;
        public int nMC_CODE128_MinLen;
        public int nMC_CODE128_MaxLen;

        /// <summary>
        /// The length limits come last, minimum before maximum, as in every struct here that has
        /// such a pair.
        /// </summary>
        public MCBarOption_CODE128(bool bMC_CODE128_Enable, bool bMC_UCCEAN128_Enable, int nMC_CODE128_MinLen, int nMC_CODE128_MaxLen)
        {
            this.bMC_CODE128_Enable = bMC_CODE128_Enable;
            this.bMC_UCCEAN128_Enable = bMC_UCCEAN128_Enable;
            this.nMC_CODE128_MinLen = nMC_CODE128_MinLen;
            this.nMC_CODE128_MaxLen = nMC_CODE128_MaxLen;
        }
    }

    public struct MCBarOption_CODE93
    {
        public bool bMC_CODE93_Enable;
        public int nMC_CODE93_MinLen;
        public int nMC_CODE93_MaxLen;

        public MCBarOption_CODE93(bool bMC_CODE93_Enable, int nMC_CODE93_MinLen, int nMC_CODE93_MaxLen)
        {
            this.bMC_CODE93_Enable = bMC_CODE93_Enable;
            this.nMC_CODE93_MinLen = nMC_CODE93_MinLen;
            this.nMC_CODE93_MaxLen = nMC_CODE93_MaxLen;
        }
    }

    /// <summary>
    /// Holds only an enable switch, so new MCBarOption_CODE35(false) and new MCBarOption_CODE35()
    /// give the same value.
    /// </summary>
    public struct MCBarOption_CODE35
    {
        public bool bMC_CODE35_Enable;

        public MCBarOption_CODE35(bool bMC_CODE35_Enable)
        {
            this.bMC_CODE35_Enable = bMC_CODE35_Enable;
        }
    }

    /// <summary>
    /// Unlike Code39, 2 of 5, MSI and Plessey, whose CDV is a bool, Code11 keeps nMC_CODE11_CDV as
    /// an int, so it can hold more than two settings; its values are not defined here.
    /// </summary>
    public struct MCBarOption_CODE11
    {
        public bool bMC_CODE11_Enable;
        public bool bMC_CODE11_XCD;
        public int nMC_CODE11_CDV;
        public int nMC_CODE11_MinLen;
        public int nMC_CODE11_MaxLen;

        public MCBarOption_CODE11(bool bMC_CODE11_Enable, bool bMC_CODE11_XCD, int nMC_CODE11_CDV, int nMC_CODE11_MinLen, int nMC_CODE11_MaxLen)
        {
            this.bMC_CODE11_Enable = bMC_CODE11_Enable;
            this.bMC_CODE11_XCD = bMC_CODE11_XCD;
            this.nMC_CODE11_CDV = nMC_CODE11_CDV;
            this.nMC_CODE11_MinLen = nMC_CODE11_MinLen;
            this.nMC_CODE11_MaxLen = nMC_CODE11_MaxLen;
        }
    }

    /// <summary>
    /// Carries enables for five other 2-of-5 variants beside Interleaved 2 of 5, but only a single
    /// CDV flag, a single XCD flag and one length pair for the whole group; there are no
    /// per-variant versions of these fields.
    /// </summary>
    public struct MCBarOption_I2OF5
    {
        public bool bMC_I2OF5_Enable;
        public bool bMC_ITF14_Enable;
        public bool bMC_MATRIX2OF5_Enable;
        public bool bMC_DLOGIG_Enable;
        public bool bMC_INDUSTRY_Enable;
        public bool bMC_IATA_Enable;
        public bool bMC_I2OF5_CDV;
        public bool bMC_I2OF5_XCD;
        public int nMC_I2OF5_MinLen;
        public int nMC_I2OF5_MaxLen;

        /// <summary>
        /// Ten parameters in field order: six enables, then CDV and XCD, then MinLen and MaxLen.
        /// </summary>
        public MCBarOption_I2OF5(bool bMC_I2OF5_Enable, bool bMC_ITF14_Enable,
                bool bMC_MATRIX2OF5_Enable, bool bMC_DLOGIG_Enable, 
                bool bMC_INDUSTRY_Enable, bool bMC_IATA_Enable,
                bool bMC_I2OF5_CDV, bool bMC_I2OF5_XCD,
                int nMC_I2OF5_MinLen, int nMC_I2OF5_MaxLen)
        {
            this.bMC_I2OF5_Enable = bMC_I2OF5_Enable;
            this.bMC_ITF14_Enable = bMC_ITF14_Enable;
            this.bMC_MATRIX2OF5_Enable = bMC_MATRIX2OF5_Enable;
            this.bMC_DLOGIG_Enable = bMC_DLOGIG_Enable;
            this.bMC_INDUSTRY_Enable = bMC_INDUSTRY_Enable;
            this.bMC_IATA_Enable = bMC_IATA_Enable;
            this.bMC_I2OF5_CDV = bMC_I2OF5_CDV;
            this.bMC_I2OF5_XCD = bMC_I2OF5_XCD;
            this.nMC_I2OF5_MinLen = nMC_I2OF5_MinLen;
            this.nMC_I2OF5_MaxLen = nMC_I2OF5_MaxLen;
        }
    }

    /// <summary>
    /// XSS is the only flag here besides the enable; the pair after it holds the length limits, as
    /// in the other structs.
    /// </summary>
    public struct MCBarOption_CODABAR
    {
        public bool bMC_CODABAR_Enable;
        public bool bMC_CODABAR_XSS;
        public int nMC_CODABAR_MinLen;
        public int nMC_CODABAR_MaxLen;

        public MCBarOption_CODABAR(bool bMC_CODABAR_Enable, bool bMC_CODABAR_XSS, int nMC_CODABAR_MinLen, int nMC_CODABAR_MaxLen)
        {
            this.bMC_CODABAR_Enable = bMC_CODABAR_Enable;
            this.bMC_CODABAR_XSS = bMC_CODABAR_XSS;
            this.nMC_CODABAR_MinLen = nMC_CODABAR_MinLen;
            this.nMC_CODABAR_MaxLen = nMC_CODABAR_MaxLen;
        }
    }

    public struct MCBarOption_MSI
    {
        public bool bMC_MSI_Enable;
        public bool bMC_MSI_CDV;
        public bool bMC_MSI_XCD;
        public int nMC_MSI_MinLen;
        public int nMC_MSI_MaxLen;

        /// <summary>
        /// Same shape as MCBarOption_PLESSEY (enable, CDV, XCD, MinLen, MaxLen, in that order), so
        /// one set of arguments fits either constructor.
        /// </summary>
        public MCBarOption_MSI(bool bMC_MSI_Enable, bool bMC_MSI_CDV, bool bMC_MSI_XCD, int nMC_MSI_MinLen, int nMC_MSI_MaxLen)
        {
            this.bMC_MSI_Enable = bMC_MSI_Enable;
            this.bMC_MSI_CDV = bMC_MSI_CDV;
            this.bMC_MSI_XCD = bMC_MSI_XCD;
            this.nMC_MSI_MinLen = nMC_MSI_MinLen;
            this.nMC_MSI_MaxLen = nMC_MSI_MaxLen;
        }
    }

    public struct MCBarOption_PLESSEY
    {
        public bool bMC_PLESSEY_Enable;
        public bool bMC_PLESSEY_CDV;
        public bool bMC_PLESSEY_XCD;
        public int nMC_PLESSEY_MinLen;
        public int nMC_PLESSEY_MaxLen;

        public MCBarOption_PLESSEY(bool bMC_PLESSEY_Enable, bool bMC_PLESSEY_CDV, bool bMC_PLESSEY_XCD, int nMC_PLESSEY_MinLen, int nMC_PLESSEY_MaxLen)
        {
            this.bMC_PLESSEY_Enable = bMC_PLESSEY_Enable;
            this.bMC_PLESSEY_CDV = bMC_PLESSEY_CDV;
            this.bMC_PLESSEY_XCD = bMC_PLESSEY_XCD;
            this.nMC_PLESSEY_MinLen = nMC_PLESSEY_MinLen;
            this.nMC_PLESSEY_MaxLen = nMC_PLESSEY_MaxLen;
        }
    }

    /// <summary>
    /// Three independent enables for the GS1 Databar family. The Coupon flag of MCBarCodeType has
    /// no counterpart in any option struct here.
    /// </summary>
    public struct MCBarOption_GS1
    {
        public bool bMC_GS1_Enable;
        public bool bMC_GS1LIM_Enable;
        public bool bMC_GS1EXP_Enable;

        public MCBarOption_GS1(bool bMC_GS1_Enable, bool bMC_GS1LIM_Enable, bool bMC_GS1EXP_Enable)
        {
            this.bMC_GS1_Enable = bMC_GS1_Enable;
            this.bMC_GS1LIM_Enable = bMC_GS1LIM_Enable;
            this.bMC_GS1EXP_Enable = bMC_GS1EXP_Enable;
        }
    }

    /// <summary>
    /// Telepen has no matching flag in MCBarCodeType; its enable switches are this struct and the
    /// bMC_TELEPEN flag of MCBarCodeTypeEx.
    /// </summary>
    public struct MCBarOption_TELEPEN
    {
        public bool bMC_TELEPEN_Enable;
        public bool bMC_TELEPEN_OldStyle;

        /// <summary>
        /// Example: new MCBarOption_TELEPEN(true, false) stores Enable true and OldStyle false;
        /// with no arguments, both stay false.
        /// </summary>
        public MCBarOption_TELEPEN(bool bMC_TELEPEN_Enable, bool bMC_TELEPEN_OldStyle)
        {
            this.bMC_TELEPEN_Enable = bMC_TELEPEN_Enable;
            this.bMC_TELEPEN_OldStyle = bMC_TELEPEN_OldStyle;
        }
    }
}
