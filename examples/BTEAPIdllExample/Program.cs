/*
 * Drives one Bluetooth session through M3BTEDllNet and prints each step. Every Find call returns a
 * count. The matching Get call fetches entry i and copies its name as ASCII into the shared name
 * buffer, which Name then reads back. M3BTPInit must succeed before the other calls, and
 * M3BTPClose ends the session.
 */
using System;
using System.Text;
using BTEAPIdllNet;

namespace BTEAPIdllExample
{
    /// <summary>
    /// Starts Bluetooth, finds the devices in range (BTE_INPUT) and the services of the first one,
    /// connects to its first service and back, sets a PIN, and closes.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Every Get call reuses this buffer, so Name has to run before the next Get overwrites it.
        /// </summary>
        static byte[] name = new byte[248];

        static string Name()
        {
            // Reads up to the first zero byte, so "Handheld" followed by zeros gives "Handheld".
            return Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
        }

        static string Address(M3BTEDllNet._TAG_ADD a)
        {
            // Two uppercase hex digits per byte, add0 first, e.g. 00:11:22:33:44:55.
            return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", a.add0, a.add1, a.add2, a.add3, a.add4, a.add5);
        }

        static int Main()
        {
            M3BTEDllNet bt = new M3BTEDllNet();
            M3BTEDllNet._LOCALINFO device, first = new M3BTEDllNet._LOCALINFO();
            M3BTEDllNet._CONNECTINFO service, connection;
            if (!bt.M3BTPInit())
            {
                Console.WriteLine("M3BTPInit failed");
                return 1;
            }
            bt.M3BTPFindLocalDevice(out device, name);
            Console.WriteLine("Local device: " + Name() + " " + Address(device.BD_ADDR));

            uint devices = bt.M3BTPFindDevice();
            for (uint i = 0; i < devices; i++)
            {
                bt.M3BTPGetFindDevice(i, out device, name);
                Console.WriteLine("In range: " + Name() + " " + Address(device.BD_ADDR));
                // FindService reads the address held in first, so the first device in range is the
                // one whose services are listed.
                if (i == 0)
                    first = device;
            }

            uint services = bt.M3BTPFindService(out first);
            for (uint i = 0; i < services; i++)
            {
                bt.M3BTPGetFindService(i, out service, name);
                Console.WriteLine("Service: " + Name() + ", profile 0x" + service.ProfileType.ToString("X4") + ", port " + service.RFCOMMServerPort);
            }
            // Fetches service 0 again because CreateConnection connects to the service fetched
            // last.
            bt.M3BTPGetFindService(0, out service, name);
            if (bt.M3BTPCreateConnection(out connection))
            {
                Console.WriteLine("Connection " + connection.ConnectionID + " to " + Name() + ": connect " + bt.M3BTPConnect(connection.ConnectionID));
                for (uint i = 0; i < bt.M3BTPFindConnection(); i++)
                {
                    M3BTEDllNet._CONNECTINFO listed;
                    bt.M3BTPGetFindConnection(i, out listed);
                    Console.WriteLine("Listed connection " + listed.ConnectionID + " to " + Address(listed.BD_ADDR));
                }
                Console.WriteLine("Disconnect " + bt.M3BTPDisconnect(connection.ConnectionID) + ", delete " + bt.M3BTPDeleteConnection(connection.ConnectionID));
            }

            // none has length 0 and means no PIN is set yet. The old PIN passed by ref must match
            // the current one for a new PIN to be accepted.
            M3BTEDllNet._TAG_BTP_PIN none = new M3BTEDllNet._TAG_BTP_PIN(), pin = new M3BTEDllNet._TAG_BTP_PIN { PINLength = 4 };
            pin.PINCode.PIN_Code0 = pin.PINCode.PIN_Code1 = pin.PINCode.PIN_Code2 = pin.PINCode.PIN_Code3 = (byte)'0';
            Console.WriteLine("Outgoing PIN 0000 set: " + bt.M3BTPSetOutgoingPIN(out pin, ref none));
            bt.M3BTPClose();
            return 0;
        }
    }
}
