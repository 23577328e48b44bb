/*
 * Carries one scan's bar data and bar type strings, fixed at construction, to ScannerDataEvent
 * handlers.
 */
using System;

namespace KScanbarNet
{
    public class ScannerDataArgs:System.EventArgs
    {
        public readonly String BarData;
        public readonly String BarType;

        public ScannerDataArgs(String DataValue, String TypeValue)
        {
            BarData = DataValue;
            BarType = TypeValue;
        }
    }
}
