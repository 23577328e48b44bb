/*
 * Integer codes for the native OCR setup carried in SymCodeOCR; members take implicit values from
 * 0 upward, so their order fixes each code.
 */
namespace M3MobileImagerNet
{
    public enum OCRMode
    {
        OCR_MODE_DISABLED,             // Disable (Default)
        OCR_MODE_A,                    // A
        OCR_MODE_B,                    // B
        OCR_MODE_MONEY,                // MONEY 
        OCR_MODE_MICR_UNSUPPORTED,     // MICR (not supported) 
    }

    public enum OCRDirection
    {
        OCR_DIRECTION_LeftToRight,
        OCR_DIRECTION_TopToBottom,
        OCR_DIRECTION_RightToLeft,
        OCR_DIRECTION_BottomToTop,
    }
}
