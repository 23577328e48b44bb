/*
 * Exposes functions of the native BTEAPIdll.dll library to managed code. Each public instance
 * method forwards its arguments unchanged to a private static extern of that library and returns
 * its result, with no checks or state added. The nested structs mirror native records in default
 * sequential layout. Out and ref parameters let the native side fill those records in place.
 * Connection records carry a ConnectionID field of the same uint type that Connect, Disconnect and
 * DeleteConnection accept.
 */
using System.Runtime.InteropServices;

namespace BTEAPIdllNet
{
	//------------------------------------------
	// The declaration of struct for BTEAPIdll
	//------------------------------------------
	public class M3BTEDllNet
	{
		//--------------------------------
		// const definitions
		//--------------------------------
		public static int PIN_CODE_SIZE = 16;

		/// <summary>
		/// The class keeps no fields, so every instance behaves the same. An instance is needed
		/// only because the wrappers are instance methods.
		/// </summary>
		public M3BTEDllNet()
		{
		}

		//------------------------------
		// for Structures
		//------------------------------
		// BD_ADDR
		public struct _TAG_ADD
		{
			/// <summary>
			/// Six separate byte fields, rather than an array, keep the struct blittable and
			/// exactly six bytes long. It can then be copied directly when nested in _CONNECTINFO
			/// and _LOCALINFO.
			/// </summary>
			public byte			add0;
			public byte			add1;
			public byte			add2;
			public byte			add3;
			public byte			add4;
			public byte			add5;
		}

		// ClassOfDevice
		public struct _TAG_CLASS_DEVICE
		{
			/// <summary>
			/// Three byte fields give a blittable three-byte struct, laid out in field order
			/// between BD_ADDR and DeviceAttributes in _LOCALINFO.
			/// </summary>
			public byte			class0;
			public byte			class1;
			public byte			class2;
		}

		// For Coneection Infomation.
		public struct _CONNECTINFO
		{
			public uint			ConnectionID;
			public _TAG_ADD 	BD_ADDR;
			public byte			MajorVersion;
			public byte			MinorVersion;
			public uint			ProfileType;
			public uint			RFCOMMServerPort;
			/// <summary>
			/// A bool field marshals by default as a four-byte Win32 BOOL, not one byte, which
			/// shifts the offsets of ConnectionAttributes and LocalCOMPort.
			/// </summary>
			public bool			UseActiveSync;
			public ushort		ConnectionAttributes;
			public int			LocalCOMPort;
		}

		// For Local Infomation.
		public struct _LOCALINFO
		{
			public _TAG_ADD 			BD_ADDR;
			public _TAG_CLASS_DEVICE	ClassOfDevice;
			public ushort				DeviceAttributes;
		}

		// For PIN Code
		public struct _TAG_BTP_PIN_CODE
		{
			/// <summary>
			/// There are sixteen fields here, matching PIN_CODE_SIZE. Separate bytes keep the
			/// struct blittable at a fixed sixteen bytes.
			/// </summary>
			public byte	PIN_Code0;
			public byte	PIN_Code1;
			public byte	PIN_Code2;
			public byte	PIN_Code3;
			public byte	PIN_Code4;
			public byte	PIN_Code5;
			public byte	PIN_Code6;
			public byte	PIN_Code7;
			public byte	PIN_Code8;
			public byte	PIN_Code9;
			public byte	PIN_Code10;
			public byte	PIN_Code11;
			public byte	PIN_Code12;
			public byte	PIN_Code13;
			public byte	PIN_Code14;
			public byte	PIN_Code15;
		}

		public struct _TAG_BTP_PIN
		{
			public uint					    PINLength;
			public _TAG_BTP_PIN_CODE 		PINCode;
		}

		// -------------------------------------
		// DLL Function
		// -------------------------------------
		[DllImport("BTEAPIdll.dll")]
		private static extern bool fnBTEAPIdll_BTPInitAPI();
		/// <summary>
		/// The native return value is marshaled as a four-byte Win32 BOOL by default, since no
		/// MarshalAs attribute is given.
		/// </summary>
		public bool M3BTPInit()
		{
			return fnBTEAPIdll_BTPInitAPI();
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern bool fnBTEAPIdll_BTPCloseAPI();
		public bool M3BTPClose()
		{
			return fnBTEAPIdll_BTPCloseAPI();
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern void fnBTEAPIdll_BTPFindLocalDevice(out _LOCALINFO localinfo, byte[] name);
		/// <summary>
		/// No length is passed with name, so the caller must allocate it large enough for whatever
		/// the native call writes. A byte array is pinned for the call, so those writes land
		/// directly in the caller's array.
		/// </summary>
		public void M3BTPFindLocalDevice(out _LOCALINFO localinfo, byte[] name)
		{
			fnBTEAPIdll_BTPFindLocalDevice(out localinfo, name);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern uint fnBTEAPIdll_BTPFindDevice();
		public uint M3BTPFindDevice()
		{
			return fnBTEAPIdll_BTPFindDevice();
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern void fnBTEAPIdll_BTPGetFindDevice(uint nSelectNum, out _LOCALINFO localinfo, byte[] name);
		/// <summary>
		/// nSelectNum goes to the native side unchecked, so any range rule is enforced only there.
		/// </summary>
		public void M3BTPGetFindDevice(uint nSelectNum, out _LOCALINFO localinfo, byte[] name)
		{
			fnBTEAPIdll_BTPGetFindDevice(nSelectNum, out localinfo, name);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern uint fnBTEAPIdll_BTPFindService(out _LOCALINFO localinfo);
		public uint M3BTPFindService(out _LOCALINFO localinfo)
		{
			return fnBTEAPIdll_BTPFindService(out localinfo);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern void fnBTEAPIdll_BTPGetFindService( uint nSelectNum, out _CONNECTINFO connectinfo, byte[] name);
		public void M3BTPGetFindService(uint nSelectNum, out _CONNECTINFO connectinfo, byte[] name)
		{
			fnBTEAPIdll_BTPGetFindService(nSelectNum, out connectinfo, name);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern uint fnBTEAPIdll_BTPFindConnection();
		public uint M3BTPFindConnection()
		{
			return fnBTEAPIdll_BTPFindConnection();
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern void fnBTEAPIdll_BTPGetFindConnection( uint nSelectNum, out _CONNECTINFO connectinfo);
		public void M3BTPGetFindConnection(uint nSelectNum, out _CONNECTINFO connectinfo)
		{
			fnBTEAPIdll_BTPGetFindConnection(nSelectNum, out connectinfo);
		}

		/// <summary>
		/// DllImport binds by the extern method's name, so fnBTEAPIdll_BTPCreatConnection must keep
		/// this exact spelling even though the wrapper is named CreateConnection.
		/// </summary>
		[DllImport("BTEAPIdll.dll")]
		private static extern bool fnBTEAPIdll_BTPCreatConnection(out _CONNECTINFO connectinfo);
		public bool M3BTPCreateConnection( out _CONNECTINFO connectinfo)
		{
			return fnBTEAPIdll_BTPCreatConnection(out connectinfo);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern bool fnBTEAPIdll_BTPDeleteConnection( uint ConnectionID);
		public bool M3BTPDeleteConnection( uint ConnectionID)
		{
			return fnBTEAPIdll_BTPDeleteConnection(ConnectionID);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern bool fnBTEAPIdll_BTPConnect( uint ConnectionID );
		public bool M3BTPConnect( uint ConnectionID )
		{
			return fnBTEAPIdll_BTPConnect(ConnectionID);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern bool fnBTEAPIdll_BTPDisconnect( uint DisConnectionID );
		public bool M3BTPDisconnect( uint DisConnectionID )
		{
			return fnBTEAPIdll_BTPDisconnect(DisConnectionID);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern bool fnBTEAPIdll_BTPSetOutgoingPIN( out _TAG_BTP_PIN NewPIN, ref _TAG_BTP_PIN OldPIN);
		/// <summary>
		/// NewPIN is out, so the caller need not initialize it and receives what the native call
		/// writes. OldPIN is ref, so its current value is sent in and any native change comes back.
		/// </summary>
		public bool M3BTPSetOutgoingPIN( out _TAG_BTP_PIN NewPIN, ref _TAG_BTP_PIN OldPIN)
		{
			return fnBTEAPIdll_BTPSetOutgoingPIN( out NewPIN, ref OldPIN);
		}

		[DllImport("BTEAPIdll.dll")]
		private static extern bool fnBTEAPIdll_BTPSetIncomingPIN( out _TAG_BTP_PIN NewPIN, ref _TAG_BTP_PIN OldPIN);
		public bool M3BTPSetIncomingPIN( out _TAG_BTP_PIN NewPIN, ref _TAG_BTP_PIN OldPIN)
		{
			return fnBTEAPIdll_BTPSetIncomingPIN( out NewPIN, ref OldPIN);
		}
	}
}
