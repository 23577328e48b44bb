using System;


namespace CFReaderDLLWrapper
{
    /// <summary>
    /// Instance-level wrapper over the static native calls. No handle is passed to any native
    /// function, so every instance drives the same native port and reader state. The byte members
    /// hold control-line codes for callers to pass to the native side.
    /// </summary>
    public class SYLARIA_CFReader
    {
        //CFID CLRDTR
        public byte CLRDTR = 0x06;
		
        //CFID CLRRTS
        public byte CLRRTS = 0x04;

		//CFID SETDTR
        public byte SETDTR = 0x05;

        //CFID SETRTS
        public byte SETRTS = 0x03;


        //CFID psettings
        public struct presetSettings
        {
            /// <summary>
            /// The layout must match the native structure field for field: two 32-bit integers in
            /// this order, passed by reference.
            /// </summary>
            public Int32 baudRate;
            public Int32 protocol;

        }

        //CFID opendev
        //CFID opendevsnip
        public byte RDR_OpenSingle(string commDevice, byte autodetect, short knownReader, presetSettings settings)
        {
            byte[] buffer = new byte[15];
            buffer[0] = 0;

            // The array actually passed is the one returned by StringToByte, sized to the device
            // name plus its terminator.
            buffer = Interface.StringToByte(commDevice);
            return Interface.RDR_OpenSingle(buffer, autodetect, knownReader, ref settings);
        }

		//CFID dtctcom
        public void RDR_DetectSerialPort(ref string buffer)
        {
            // allocate enough space for all detected reader devices
            byte[] buf = new byte[514];
            buf[0] = 0;

            // The port list is written into buf. The returned pointer is discarded, and the text
            // is read back from the array.
            Interface.RDR_DetectSerialPort(buf);
            // Yields an empty string if the native side wrote nothing, because buf[0] starts as 0.
            buffer = Interface.ByteToString(buf);
        }


		//CFID getresumestate
        public byte RDR_GetResumeState()
        {
            return Interface.RDR_GetResumeState();
        }


		//CFID opencomm
        public byte RDR_OpenComm(string device, byte autodetect, presetSettings settings)
        {
            byte[] buffer = new byte[15];
            buffer[0] = 0;

            // The array actually passed is the one returned by StringToByte, sized to the device
            // name plus its terminator.
            buffer = Interface.StringToByte(device);

            return Interface.RDR_OpenComm(buffer, autodetect, ref settings);
        }

		//CFID closecomm
        public void RDR_CloseComm()
        {
            Interface.RDR_CloseComm();
        }

		//CFID commextfn
        public void RDR_CommExtFunction(int function)
        {
            Interface.RDR_CommExtFunction(function);
        }

		//CFID gotosleep
        public void RDR_SleepComm()
        {
            Interface.RDR_SleepComm();
        }

        //CFID wakeup
        public char RDR_WakeupComm()
        {
            return Interface.RDR_WakeupComm();
        }

        //CFID emptycomm
        public void RDR_EmptyCommRcvBuffer()
        {
            Interface.RDR_EmptyCommRcvBuffer();
        }

		//CFID abortread
        public void RDR_AbortContinuousRead()
        {
            Interface.RDR_AbortContinuousRead();
        }

        //CFID abortreadex
        public void RDR_AbortContinuousReadExt()
        {
            Interface.RDR_AbortContinuousReadExt();
        }

		//CFID setprotocol
        public void RDR_SetCommProtocol(byte protocol)
        {
            Interface.RDR_SetCommProtocol(protocol);
        }

		//CFID getprotocol
        public byte RDR_GetCommProtocol()
        {
            return Interface.RDR_GetCommProtocol();
        }

		//CFID setbaudrate
        public void RDR_SetCommBaudRate(int bdRate)
        {
            Interface.RDR_SetCommBaudRate(bdRate);
        }

		//CFID getbaudrate
        public int RDR_GetCommBaudRate()
        {
            return Interface.RDR_GetCommBaudRate();
        }

		//CFID setcontrcv
        public void RDR_SetCommContRcv(byte contReceiveMode)
        {
            Interface.RDR_SetCommContRcv(contReceiveMode);
        }

		//CFID getcontrcv
        public byte RDR_GetCommContRcv()
        {
            return Interface.RDR_GetCommContRcv();
        }

		//CFID settimeout
        public void RDR_SetCommTimeout(int timeout)
        {
            Interface.RDR_SetCommTimeout(timeout);
        }

		//CFID gettimeout
        public int RDR_GetCommTimeout()
        {
            return Interface.RDR_GetCommTimeout();
        }

		//CFID reader.dtct
        public byte RDR_DetectReader()
        {
            return Interface.RDR_DetectReader();
        }
		
		//CFID reader.open
        public byte RDR_OpenReader(byte id, short knownReader)
        {
            return Interface.RDR_OpenReader(id, knownReader);
        }

		//CFID reader.close
        public void RDR_CloseReader()
        {
            Interface.RDR_CloseReader();
        }

		//CFID reader.reset
        public void RDR_ResetReader()
        {
            Interface.RDR_ResetReader();
        }

		//CFID scmd
        public void RDR_SendCommand(string command, string data)
        {
            // allocate enough memory for the I/O
            byte[] cmd = new byte[514];
            byte[] dat = new byte[514];
            cmd[0] = 0;
            dat[0] = 0;

            cmd = Interface.StringToByte(command);
            dat = Interface.StringToByte(data);

            // The native result code is discarded, so this method reports neither success nor
            // failure.
            Interface.RDR_SendCommand(cmd, dat);
        }

		//CFID getd
        public void RDR_GetData(ref string buffer)
        {
            // allocate enough memory for the output data
            byte[] buf = new byte[514];
            buf[0] = 0;

            // The output is read back from buf, not from the returned pointer. If nothing is
            // written, the result is empty because buf[0] is 0.
            Interface.RDR_GetData(buf);
            buffer = Interface.ByteToString(buf);
        }

		//CFID scmdget
        public void RDR_SendCommandGetData(string command, string data, ref string buffer)
        {
            // allocate enough memory for the I/O
            byte[] cmd = new byte[514];
            byte[] dat = new byte[514];
            byte[] buf = new byte[514];
            cmd[0] = 0;
            dat[0] = 0;
            buf[0] = 0;

            // Both strings go to the native side as NUL-terminated arrays sized by StringToByte.
            cmd = Interface.StringToByte(command);
            dat = Interface.StringToByte(data);

            // The reply lands in buf, which is 514 bytes. ByteToString then cuts it at the first
            // zero byte.
            Interface.RDR_SendCommandGetData(cmd, dat, buf);
            buffer = Interface.ByteToString(buf);
        }

		//CFID getdex
        public void RDR_GetDataTimeout(ref string buffer, int timeout)
        {
            // allocate enough memory for the output data
            byte[] buf = new byte[514];
            buf[0] = 0;

            // The timeout is passed straight through. Its unit is whatever the native function
            // uses.
            Interface.RDR_GetDataTimeout(buf, timeout);
            buffer = Interface.ByteToString(buf);
        }

		//CFID scmdgetex
        public void RDR_SendCommandGetDataTimeout(string command, string data, ref string buffer, int timeout)
        {
            // allocate enough memory for the I/O
            byte[] cmd = new byte[514];
            byte[] dat = new byte[514];
            byte[] buf = new byte[514];
            cmd[0] = 0;
            dat[0] = 0;
            buf[0] = 0;

            cmd = Interface.StringToByte(command);
            dat = Interface.StringToByte(data);

            // Same flow as RDR_SendCommandGetData, with the timeout passed unchanged to the native
            // side.
            Interface.RDR_SendCommandGetDataTimeout(cmd, dat, buf, timeout);
            buffer = Interface.ByteToString(buf);
        }

		
		//CFID readerconfig
        public struct readerConfig
        {
            /// <summary>
            /// Native layout: a 32-bit baud rate followed by two single bytes. Under default
            /// sequential layout the struct size rounds up to 8, so the native side must use the
            /// same packing.
            /// </summary>
            public Int32 baudRate;
            public byte protocol;
            public byte stationID;

        }

		//CFID setrdrcfg
        public void RDR_SetReaderConfig(ref readerConfig settings)
        {
            Interface.RDR_SetReaderConfig(ref settings);
        }

		//CFID getrdrcfg
        public readerConfig RDR_GetReaderConfig()
        {
            // The struct is returned by value from native code and copied into this managed
            // readerConfig.
            return Interface.RDR_GetReaderConfig();
        }

		//CFID gettype
        public void RDR_GetReaderType(ref string buffer)
        {
            // allocate enough memory for device type string
            byte[] buf = new byte[100];
            buf[0] = 0;

            // The native reader-type string must fit in 100 bytes including its terminator.
            Interface.RDR_GetReaderType(buf);
            buffer = Interface.ByteToString(buf);
        }

		//CFID getstn
        public byte RDR_GetStationID()
        {
            return Interface.RDR_GetStationID();
        }

		//CFID cmdavail
        public byte RDR_IsCommandAvailable(string command)
        {
            byte[] cmd = new byte[514];
            cmd[0] = 0;
            // The command is passed as its NUL-terminated bytes. The byte returned is the native
            // answer, unchanged.
            cmd = Interface.StringToByte(command);

            return Interface.RDR_IsCommandAvailable(cmd);
        }

		//CFID getid
        public void RDR_GetDeviceID(ref string buffer)
        {
            // allocate enough memory for device ID string
            byte[] buf = new byte[20];
            buf[0] = 0;

            // The device ID buffer is only 20 bytes, including the terminator.
            Interface.RDR_GetDeviceID(buf);
            buffer = Interface.ByteToString(buf);
        }

		//CFID broadcast
        public void RDR_SetBroadcast(byte broadcast)
        {
            Interface.RDR_SetBroadcast(broadcast);
        }

		//CFID getbroadcast
        public byte RDR_GetBroadcast()
        {
            return Interface.RDR_GetBroadcast();
        }

		//CFID getverstr
        public void RDR_GetDLLVersionStr(ref string buffer)
        {
            // allocate enough memory for the version string
            byte[] buf = new byte[100];
            buf[0] = 0;

            // The version string must fit in 100 bytes including its terminator.
            Interface.RDR_GetDLLVersionStr(buf);
            buffer = Interface.ByteToString(buf);
        }

		//CFID dbgsetstate
        public void RDR_SetDebugOutputState(byte state)
        {
            Interface.RDR_SetDebugOutputState(state);
        }

		//CFID dbggetstate
        public byte RDR_GetDebugOutputState()
        {
            return Interface.RDR_GetDebugOutputState();
        }

		//CFID dbggetout
        public void RDR_GetDebugOutput(ref string buffer)
        {
            // allocate sufficient memory
            byte[] buf = new byte[2048];
            buf[0] = 0;

            // Debug output gets the largest buffer, 2048 bytes, including the terminator.
            Interface.RDR_GetDebugOutput(buf);
            buffer = Interface.ByteToString(buf);
        }

		//CFID timerstart
        public void RDR_StartTimer()
        {
            Interface.RDR_StartTimer();
        }

		//CFID gettiming
        public float RDR_GetTiming()
        {
            float temp = 0;

            // The native side reports timing as an int. It is converted to float by the native
            // RDR_IntToFloat rather than by a C# cast, so the result is whatever that function
            // produces from the raw value.
            int timetemp = Interface.RDR_GetTiming();
            Interface.RDR_IntToFloat(ref temp, timetemp);

            return temp;
        }

		//CFID getbinflag
        public byte RDR_GetBinFlag()
        {
            return Interface.RDR_GetBinFlag();
        }

		//CFID getbinproto
        public byte RDR_GetBinProtocol()
        {
            return Interface.RDR_GetBinProtocol();
        }

		//CFID fwload
        public int RDR_LoadFirmware(string data, int length, string password, byte option)
        {
            // A length of zero makes the buf[0] assignment throw IndexOutOfRangeException before
            // any native call.
            byte[] buf = new byte[length];
            byte[] pass = new byte[16];
            buf[0] = 0;
            pass[0] = 0;

            // The array passed is the data bytes, padded with zero bytes to length when shorter,
            // plus one terminator, so the native side can read all length bytes.
            buf = Interface.StringToByte(data.PadRight(length, '\0'));
            // The password crosses as its NUL-terminated bytes, sized to the string rather than
            // 16.
            pass = Interface.StringToByte(password);

            return Interface.RDR_LoadFirmware(buf, length, pass, option);
        }
		
		//CFID fwinit
        public void RDR_InitUpdateFirmware()
        {
            Interface.RDR_InitUpdateFirmware();
        }

        //CFID fwupd
        public byte RDR_UpdateFirmware()
        {
            return Interface.RDR_UpdateFirmware();
        }

        //CFID desencrypt
        public void RDR_DESEncrypt(byte options, string key, string data, int length, ref string output)
        {
            // The key crosses as a NUL-terminated array sized to its string, the data padded with
            // zero bytes to length, and a length of zero throws at the d[0] assignment.
            byte[] k = new byte[16];
            byte[] d = new byte[length];
            // The output array is exactly length bytes, so the native side must write no more than
            // that.
            byte[] buf = new byte[length];
            k[0] = 0;
            d[0] = 0;
            buf[0] = 0;

            k = Interface.StringToByte(key);
            d = Interface.StringToByte(data.PadRight(length, '\0'));

            Interface.RDR_DESEncrypt(options, k, d, length, buf);
            // The cryptogram is binary: output holds all length bytes, one char per byte, zero
            // bytes included.
            output = new string(Array.ConvertAll(buf, b => (char)b));
        }

        //CFID desdecrypt
        public void RDR_DESDecrypt(byte options, string key, string data, int length, ref string output)
        {
            // Mirrors RDR_DESEncrypt. The key is sized to its string, the data padded to length, and
            // a length of zero throws at the d[0] assignment.
            byte[] k = new byte[16];
            byte[] d = new byte[length];
            byte[] buf = new byte[length];
            k[0] = 0;
            d[0] = 0;
            buf[0] = 0;

            k = Interface.StringToByte(key);
            d = Interface.StringToByte(data.PadRight(length, '\0'));

            Interface.RDR_DESDecrypt(options, k, d, length, buf);
            // Decrypted text ends at the first zero byte, and an output buffer without a zero byte
            // is converted whole.
            output = Interface.ByteToString(buf);
        }

        //CFID desfire
        public void RDR_DESFire(byte command, string data, ref string output)
        {
            byte[] d = new byte[514];
            byte[] buf = new byte[514];
            d[0] = 0;
            buf[0] = 0;

            // The data crosses as its NUL-terminated bytes. The command byte selects the operation
            // on the native side.
            d = Interface.StringToByte(data);
            Interface.RDR_DESFire(command, d, buf);
            // The reply is read from the 514-byte buf up to its first zero byte. The returned
            // pointer is discarded.
            output = Interface.ByteToString(buf);
        }

        //CFID setdesfiretimeout
        public void RDR_SetDESFireSAMTimeout(byte timeout)
        {
            Interface.RDR_SetDESFireSAMTimeout(timeout);
        }

        //CFID getdesfiretimeout
        public byte RDR_GetDESFireSAMTimeout()
        {
            return Interface.RDR_GetDESFireSAMTimeout();
        }

        //CFID sethigh
        public void RDR_SetHighBaudrates(byte enable)
        {
            Interface.RDR_SetHighBaudrates(enable);
        }

        //CFID gethigh
        public byte RDR_GetHighBaudrates()
        {
            return Interface.RDR_GetHighBaudrates();
        }

    }
}
