/*
 * Declares the entry points of the native CFReader.dll and two helpers that convert between .NET
 * strings and NUL-terminated byte arrays. The class holds no state of its own, and every extern
 * call goes straight into the native library. Settings stored by a setter such as
 * RDR_SetCommTimeout are read back only through the matching getter. The wrapper in
 * SYLARIA_CFReader turns each string argument into bytes with StringToByte. For output it hands
 * the native side a zeroed byte buffer of its own chosen size, then turns the filled buffer back
 * into a string with ByteToString. Struct arguments such as presetSettings and readerConfig cross
 * by ref, so the native side reads the caller's copy in place.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;


namespace CFReaderDLLWrapper
{
	/// <summary>
	/// Internal, so only code in this assembly, such as the SYLARIA_CFReader wrapper, can call the
	/// externs and helpers directly. Byte-array parameters are passed as plain arrays. The native
	/// side writes output into the array the caller allocated, so that array must be large enough
	/// for what the function produces.
	/// </summary>
	internal class Interface
	{
	    //CFID opendev
	    //CFIDopenautodetect
        [DllImport("CFReader.dll", EntryPoint = "RDR_OpenSingle")]
        public static extern byte RDR_OpenSingle(byte[] commDevice, byte autodetect, short knownReader, ref SYLARIA_CFReader.presetSettings settings);

		//CFID dtctcom
        [DllImport("CFReader.dll", EntryPoint = "RDR_DetectSerialPort")]
        public static extern IntPtr RDR_DetectSerialPort(byte[] buffer);

		//CFID getresumestate
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetResumeState")]
        public static extern byte RDR_GetResumeState();

		//CFID opencomm
        [DllImport("CFReader.dll", EntryPoint = "RDR_OpenComm")]
        public static extern byte RDR_OpenComm(byte[] device, byte autodetect, ref SYLARIA_CFReader.presetSettings settings);

		//CFID commextfn
        [DllImport("CFReader.dll", EntryPoint = "RDR_CommExtFunction")]
        public static extern void RDR_CommExtFunction(int function);

		//CFID closecomm
        [DllImport("CFReader.dll", EntryPoint = "RDR_CloseComm")]
        public static extern void RDR_CloseComm();

		//CFID gotosleep
        [DllImport("CFReader.dll", EntryPoint = "RDR_SleepComm")]
        public static extern void RDR_SleepComm();

		//CFID wakeup
        [DllImport("CFReader.dll", EntryPoint = "RDR_WakeupComm")]
        public static extern char RDR_WakeupComm();

		//CFID emptycomm
        [DllImport("CFReader.dll", EntryPoint = "RDR_EmptyCommRcvBuffer")]
        public static extern void RDR_EmptyCommRcvBuffer();

		//CFID abortread
        [DllImport("CFReader.dll", EntryPoint = "RDR_AbortContinuousRead")]
        public static extern void RDR_AbortContinuousRead();

        //CFID abortreadex
        [DllImport("CFReader.dll", EntryPoint = "RDR_AbortContinuousReadExt")]
        public static extern void RDR_AbortContinuousReadExt();


		//CFID setprotocol
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetCommProtocol")]
        public static extern void RDR_SetCommProtocol(byte protocol);

		//CFID getprotocol
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetCommProtocol")]
        public static extern byte RDR_GetCommProtocol();

		//CFID setbaudrate
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetCommBaudRate")]
        public static extern void RDR_SetCommBaudRate(int bdRate);

		//CFID getbaudrate
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetCommBaudRate")]
        public static extern int RDR_GetCommBaudRate();

		//CFID setcontrcv
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetCommContRcv")]
        public static extern void RDR_SetCommContRcv(byte contReceiveMode);

		//CFID getcontrcv
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetCommContRcv")]
        public static extern byte RDR_GetCommContRcv();

		//CFID settimeout
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetCommTimeout")]
        public static extern void RDR_SetCommTimeout(int timeout);

		//CFID gettimeout
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetCommTimeout")]
        public static extern int RDR_GetCommTimeout();


		//CFID reader.dtct
        [DllImport("CFReader.dll", EntryPoint = "RDR_DetectReader")]
        public static extern byte RDR_DetectReader();

		//CFID reader.open
        [DllImport("CFReader.dll", EntryPoint = "RDR_OpenReader")]
        public static extern byte RDR_OpenReader(byte id, short knownReader);

		//CFID reader.close
        [DllImport("CFReader.dll", EntryPoint = "RDR_CloseReader")]
        public static extern void RDR_CloseReader();

		//CFID reader.reset
        [DllImport("CFReader.dll", EntryPoint = "RDR_ResetReader")]
        public static extern void RDR_ResetReader();

		//CFID scmd
        [DllImport("CFReader.dll", EntryPoint = "RDR_SendCommand")]
        public static extern int RDR_SendCommand(byte[] command, byte[] data);

		//CFID getd
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetData")]
        public static extern IntPtr RDR_GetData(byte[] buffer);

		//CFID scmdget
        [DllImport("CFReader.dll", EntryPoint = "RDR_SendCommandGetData")]
        public static extern IntPtr RDR_SendCommandGetData(byte[] command, byte[] data, byte[] buffer);

		//CFID getdex
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetDataTimeout")]
        public static extern IntPtr RDR_GetDataTimeout(byte[] buffer, int timeout);

		//CFID scmdgetex
        [DllImport("CFReader.dll", EntryPoint = "RDR_SendCommandGetDataTimeout")]
        public static extern IntPtr RDR_SendCommandGetDataTimeout(byte[] command, byte[] data, byte[] buffer, int timeout);

		//CFID setrdrcfg
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetReaderConfig")]
        public static extern void RDR_SetReaderConfig(ref SYLARIA_CFReader.readerConfig settings);

		//CFID getrdrcfg
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetReaderConfig")]
        public static extern SYLARIA_CFReader.readerConfig RDR_GetReaderConfig();

		//CFID gettype
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetReaderType")]
        public static extern IntPtr RDR_GetReaderType(byte[] buffer);

		//CFID getstn
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetStationID")]
        public static extern byte RDR_GetStationID();

		//CFID cmdavail
        [DllImport("CFReader.dll", EntryPoint = "RDR_IsCommandAvailable")]
        public static extern byte RDR_IsCommandAvailable(byte[] buffer);

		//CFID getid
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetDeviceID")]
        public static extern IntPtr RDR_GetDeviceID(byte[] buffer);

		//CFID broadcast
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetBroadcast")]
        public static extern void RDR_SetBroadcast(byte broadcast);

		//CFID getbroadcast
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetBroadcast")]
        public static extern byte RDR_GetBroadcast();

		//CFID getverstr
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetDLLVersionStr")]
        public static extern IntPtr RDR_GetDLLVersionStr(byte[] buffer);

		//CFID dbgsetstate
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetDebugOutputState")]
        public static extern void RDR_SetDebugOutputState(byte state);

		//CFID dbggetstate
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetDebugOutputState")]
        public static extern byte RDR_GetDebugOutputState();

		//CFID dbggetout
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetDebugOutput")]
        public static extern IntPtr RDR_GetDebugOutput(byte[] buffer);	

		//CFID timerstart
        [DllImport("CFReader.dll", EntryPoint = "RDR_StartTimer")]
        public static extern void RDR_StartTimer();
 
		//CFID gettiming
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetTiming")]
        public static extern int RDR_GetTiming();

		//CFID getbinflag
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetBinFlag")]
        public static extern byte RDR_GetBinFlag();

		//CFID getbinproto
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetBinProtocol")]
        public static extern byte RDR_GetBinProtocol();

		//CFID fwload
        [DllImport("CFReader.dll", EntryPoint = "RDR_LoadFirmware")]
        public static extern int RDR_LoadFirmware(byte[] data, int length, byte[] password, byte option);
		
		//CFID fwinit
        [DllImport("CFReader.dll", EntryPoint = "RDR_InitUpdateFirmware")]
        public static extern void RDR_InitUpdateFirmware();

        //CFID fwupd
        [DllImport("CFReader.dll", EntryPoint = "RDR_UpdateFirmware")]
        public static extern byte RDR_UpdateFirmware();

        //CFID desencrypt
        [DllImport("CFReader.dll", EntryPoint = "RDR_DESEncrypt")]
        public static extern IntPtr RDR_DESEncrypt(byte options, byte[] key, byte[] data, int length, byte[] output);

        //CFID desdecrypt
        [DllImport("CFReader.dll", EntryPoint = "RDR_DESDecrypt")]
        public static extern IntPtr RDR_DESDecrypt(byte options, byte[] key, byte[] data, int length, byte[] output);

        //CFID desfire
        [DllImport("CFReader.dll", EntryPoint = "RDR_DESFire")]
        public static extern IntPtr RDR_DESFire(byte command, byte[] data, byte[] output);

        //CFID setdesfiretimeout
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetDESFireSAMTimeout")]
        public static extern void RDR_SetDESFireSAMTimeout(byte timeout);

        //CFID getdesfiretimeout
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetDESFireSAMTimeout")]
        public static extern byte RDR_GetDESFireSAMTimeout();

        //CFID inttofloat
        [DllImport("CFReader.dll", EntryPoint = "RDR_IntToFloat")]
        public static extern void RDR_IntToFloat(ref float dest, int src);

        //CFID sethigh
        [DllImport("CFReader.dll", EntryPoint = "RDR_SetHighBaudrates")]
        public static extern void RDR_SetHighBaudrates(byte enable);

        //CFID gethigh
        [DllImport("CFReader.dll", EntryPoint = "RDR_GetHighBaudrates")]
        public static extern byte RDR_GetHighBaudrates();


		/// <summary>
		/// Reads a native NUL-terminated byte buffer back into a string. It stops at the first zero
		/// byte, so binary data that contains zeros is cut short at that point.
		/// </summary>
		public static string ByteToString(byte[] input)
		{
			// The builder collects one char per byte. A byte b becomes code point U+00b, so 0xE9
			// turns into 'é' and is not decoded as UTF-8 or any other multi-byte encoding.
			StringBuilder buf = new StringBuilder();
			// GetLength(0) is the array's length, so an array with no zero byte is converted in
			// full. An empty array yields "", and a null array throws before any work is done.
			for (int i = 0; i < input.GetLength(0); i++)
			{
				// Worked example: {0x41, 0x42, 0x00, 0x43} stops at index 2 and yields "AB". The
				// 0x43 after the terminator is never read.
				if (input[i] == 0) break;
				buf.Append((char)input[i]);
			}
			// The result holds only the bytes before the terminator. Its length can be anything
			// from 0 to input.Length.
			return buf.ToString();
		}

        /// <summary>
        /// Builds the NUL-terminated byte array that the native functions expect from a .NET
        /// string. A null input throws when its Length is read.
        /// </summary>
        public static byte[] StringToByte(String input)
        {
            int length = input.Length;
            // One extra slot holds the terminator. For example, "COM3" gives a 5-byte array
            // {'C','O','M','3',0}, and "" gives the single byte {0}.
            byte[] buf = new byte[length + 1];
            for (int i = 0; i < length; i++)
            {
                // The (byte) cast keeps only the low 8 bits of each char, as C# does by default in
                // an unchecked context. Chars up to U+00FF round-trip through ByteToString; higher
                // chars lose their upper byte. A '\0' inside the string is copied as is, so the
                // native side and ByteToString both treat it as the end of the text.
                buf[i] = (byte)input[i];
            }
            // The terminator is written explicitly at index length. Because of it, the native side
            // can find the end of the string without being passed a separate length.
            buf[length] = 0;

            // The returned array is a fresh allocation. Callers in SYLARIA_CFReader assign it over
            // any buffer they allocated beforehand, so the array that reaches the native side is
            // exactly length + 1 bytes long.
            return buf;
        }
    }
	
}
