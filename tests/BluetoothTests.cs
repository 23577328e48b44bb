/*
 * Checks M3BTEDllNet against a scripted Bluetooth neighbourhood: the local device, a headset with
 * two services and a printer with one. Each test calls M3BTPInit itself and reads names through
 * the shared buffer. Dispose closes the session so the next test can start again.
 */
using System;
using System.Text;
using BTEAPIdllNet;
using Xunit;

public class BluetoothTests : IDisposable
{
    private readonly M3BTEDllNet bt = new M3BTEDllNet();
    private readonly byte[] name = new byte[248];

    public BluetoothTests()
    {
        // The local line comes first, then each device followed by its services as profile, RFCOMM
        // port and name. The class field is three hex bytes, so 5A020C gives class0 0x5A and
        // class2 0x0C.
        Input.Write("BTE_INPUT",
            "local 00:11:22:33:44:55 5A020C Handheld",
            "device 00:1B:DC:0F:12:34 240404 Headset",
            "service 0x111E 1 Handsfree",
            "service 0x1108 2 Headset Audio Gateway",
            "device 00:1B:DC:0F:56:78 1F0100 Printer",
            "service 0x1101 3 Serial Port");
    }

    public void Dispose()
    {
        bt.M3BTPClose();
    }

    private string Name()
    {
        return Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
    }

    private static string Address(M3BTEDllNet._TAG_ADD a)
    {
        return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", a.add0, a.add1, a.add2, a.add3, a.add4, a.add5);
    }

    /// <summary>
    /// Puts the first four characters into the PIN as ASCII bytes and sets PINLength to the string
    /// length.
    /// </summary>
    private static M3BTEDllNet._TAG_BTP_PIN Pin(string digits)
    {
        M3BTEDllNet._TAG_BTP_PIN pin = new M3BTEDllNet._TAG_BTP_PIN { PINLength = (uint)digits.Length };
        pin.PINCode.PIN_Code0 = (byte)digits[0];
        pin.PINCode.PIN_Code1 = (byte)digits[1];
        pin.PINCode.PIN_Code2 = (byte)digits[2];
        pin.PINCode.PIN_Code3 = (byte)digits[3];
        return pin;
    }

    [Fact]
    public void InitFindsTheLocalDeviceAndCallsBeforeInitFail()
    {
        // Closes first so the test begins uninitialised. A second Close then fails, and FindDevice
        // counts no devices.
        bt.M3BTPClose();
        Assert.False(bt.M3BTPClose());
        Assert.Equal(0u, bt.M3BTPFindDevice());
        Assert.True(bt.M3BTPInit());
        M3BTEDllNet._LOCALINFO local;
        bt.M3BTPFindLocalDevice(out local, name);
        Assert.Equal("Handheld", Name());
        Assert.Equal("00:11:22:33:44:55", Address(local.BD_ADDR));
        Assert.Equal(0x5A, local.ClassOfDevice.class0);
        Assert.Equal(0x0C, local.ClassOfDevice.class2);
        Assert.True(bt.M3BTPClose());
        // Pointing BTE_INPUT at a missing path makes Init fail.
        Environment.SetEnvironmentVariable("BTE_INPUT", "/nonexistent");
        Assert.False(bt.M3BTPInit());
    }

    [Fact]
    public void InquiryListsTheDevicesInRange()
    {
        Assert.True(bt.M3BTPInit());
        Assert.Equal(2u, bt.M3BTPFindDevice());
        M3BTEDllNet._LOCALINFO device;
        // Index 1 is the second device line, the printer, whose class 1F0100 puts 0x01 in class1.
        bt.M3BTPGetFindDevice(1, out device, name);
        Assert.Equal("Printer", Name());
        Assert.Equal("00:1B:DC:0F:56:78", Address(device.BD_ADDR));
        Assert.Equal(0x01, device.ClassOfDevice.class1);
    }

    [Fact]
    public void ServicesOfADeviceAndNoneForAnAddressOutOfRange()
    {
        Assert.True(bt.M3BTPInit());
        M3BTEDllNet._LOCALINFO device;
        bt.M3BTPGetFindDevice(0, out device, name);
        // FindService counts the services of the device whose address is passed in: two for the
        // headset.
        Assert.Equal(2u, bt.M3BTPFindService(out device));
        M3BTEDllNet._CONNECTINFO service;
        bt.M3BTPGetFindService(1, out service, name);
        Assert.Equal("Headset Audio Gateway", Name());
        Assert.Equal(0x1108u, service.ProfileType);
        Assert.Equal(2u, service.RFCOMMServerPort);
        Assert.Equal("00:1B:DC:0F:12:34", Address(service.BD_ADDR));
        // An address that no device has gives no services.
        device.BD_ADDR.add5 = 0x99;
        Assert.Equal(0u, bt.M3BTPFindService(out device));
    }

    [Fact]
    public void ConnectionsAreCreatedListedConnectedAndDeleted()
    {
        Assert.True(bt.M3BTPInit());
        M3BTEDllNet._CONNECTINFO connection, listed;
        // CreateConnection fails until a service has been fetched. It then connects to that
        // service, here the audio gateway on port 2.
        Assert.False(bt.M3BTPCreateConnection(out connection));
        M3BTEDllNet._LOCALINFO device;
        bt.M3BTPGetFindDevice(0, out device, name);
        Assert.Equal(2u, bt.M3BTPFindService(out device));
        bt.M3BTPGetFindService(1, out connection, name);
        Assert.True(bt.M3BTPCreateConnection(out connection));
        Assert.Equal(0x1108u, connection.ProfileType);
        Assert.Equal(2u, connection.RFCOMMServerPort);
        Assert.Equal(1u, bt.M3BTPFindConnection());
        bt.M3BTPGetFindConnection(0, out listed);
        Assert.Equal(connection.ConnectionID, listed.ConnectionID);
        Assert.Equal("00:1B:DC:0F:12:34", Address(listed.BD_ADDR));

        // Connect fails for an unknown id and for a connection already up. Disconnect fails once
        // the connection is down, and Delete fails for an unknown id.
        Assert.False(bt.M3BTPConnect(connection.ConnectionID + 1));
        Assert.True(bt.M3BTPConnect(connection.ConnectionID));
        Assert.False(bt.M3BTPConnect(connection.ConnectionID));
        Assert.True(bt.M3BTPDisconnect(connection.ConnectionID));
        Assert.False(bt.M3BTPDisconnect(connection.ConnectionID));
        Assert.False(bt.M3BTPDeleteConnection(connection.ConnectionID + 1));
        Assert.True(bt.M3BTPDeleteConnection(connection.ConnectionID));
        // A deleted connection is no longer listed and can't be connected.
        Assert.Equal(0u, bt.M3BTPFindConnection());
        Assert.False(bt.M3BTPConnect(connection.ConnectionID));
    }

    [Fact]
    public void PinsChangeOnlyWithTheirOldPin()
    {
        Assert.True(bt.M3BTPInit());
        M3BTEDllNet._TAG_BTP_PIN none = new M3BTEDllNet._TAG_BTP_PIN(), pin = Pin("1234"), next = Pin("5678"), wrong = Pin("5679");
        // With no PIN set, the empty old PIN is accepted. After that only the current PIN allows a
        // change, so 5678 replaces 1234 and 5679 is refused. The incoming PIN is kept apart and
        // starts from none.
        Assert.True(bt.M3BTPSetOutgoingPIN(out pin, ref none));
        Assert.False(bt.M3BTPSetOutgoingPIN(out next, ref none));
        Assert.True(bt.M3BTPSetOutgoingPIN(out next, ref pin));
        Assert.False(bt.M3BTPSetOutgoingPIN(out pin, ref wrong));
        Assert.True(bt.M3BTPSetIncomingPIN(out pin, ref none));
        Assert.True(bt.M3BTPSetIncomingPIN(out next, ref pin));
    }
}
