// Plain stand-in for the native Kermit module that the C++/CLI wrapper CLibKermit was built
// on: its protocol and settings blocks (CProt, CSettings) and its global functions (Module1). The
// serial link leads to the device, and the Kermit protocol itself is not rebuilt here: this
// stand-in opens and closes the serial port with the settings the wrapper wrote, and refuses every
// remote command and file transfer (they return a failure), so the project's serial path runs up
// to the device's side.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;

/// <summary>
/// Protocol block of one link: Connected at offset 0, the abort flag at offset 4.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct CProt
{
    public int Connected;
    public sbyte Abort;
    public int Handle;
}

/// <summary>
/// Line settings, at the offsets the wrapper writes: baud 4, data bits 12, parity 16 (0 none,
/// 1 odd, 2 even, 3 mark, 4 space), stop bits 20 (0 one, 2 two), translation 24, checksum 28.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct CSettings
{
    public int Port;
    public int Baud;
    public int Reserved;
    public int DataBits;
    public int Parity;
    public int StopBits;
    public int Translation;
    public int Checksum;
}

public static unsafe class Module1
{
    private static readonly Dictionary<int, SerialPort> ports = new Dictionary<int, SerialPort>();

    private static int nextHandle = 1;

    /// <summary>
    /// A zeroed settings block (no parity, one stop bit).
    /// </summary>
    public static CSettings* Pub_NewSettings()
    {
        CSettings* settings = (CSettings*)Marshal.AllocHGlobal(sizeof(CSettings));
        *settings = new CSettings();
        return settings;
    }

    /// <summary>
    /// Opens serial port COM&lt;port&gt; with the settings; the block's Connected tells whether it
    /// opened.
    /// </summary>
    public static CProt* Pub_Open(CSettings* settings, int port)
    {
        CProt* prot = (CProt*)Marshal.AllocHGlobal(sizeof(CProt));
        *prot = new CProt();
        SerialPort serial = new SerialPort("COM" + port, settings->Baud, (Parity)settings->Parity,
            settings->DataBits, settings->StopBits == 2 ? StopBits.Two : StopBits.One);
        try
        {
            serial.Open();
            prot->Handle = nextHandle++;
            ports[prot->Handle] = serial;
            prot->Connected = 1;
        }
        catch (Exception)
        {
            serial.Dispose();
        }
        return prot;
    }

    public static bool Pub_IsConnected(CProt* prot)
    {
        return prot->Connected != 0 && ports.TryGetValue(prot->Handle, out SerialPort serial) && serial.IsOpen;
    }

    /// <summary>
    /// A remote command needs the Kermit server on the device: refused here (-1).
    /// </summary>
    public static int Pub_RemoteCommand(CProt* prot, string command, out string output)
    {
        output = "Kermit remote commands are not available in this stand-in";
        return -1;
    }

    /// <summary>
    /// A Kermit SEND needs the Kermit server on the device: refused here.
    /// </summary>
    public static bool Pub_SendFile(CProt* prot, string localPath, string remotePath)
    {
        return false;
    }

    /// <summary>
    /// A Kermit GET needs the Kermit server on the device: refused here.
    /// </summary>
    public static bool Pub_GetFile(CProt* prot, string remotePath, string localPath)
    {
        return false;
    }

    /// <summary>
    /// Closes the port and frees both blocks.
    /// </summary>
    public static void Pub_Close(CProt* prot, CSettings* settings)
    {
        if (prot != null)
        {
            if (ports.TryGetValue(prot->Handle, out SerialPort serial))
            {
                serial.Dispose();
                ports.Remove(prot->Handle);
            }
            Marshal.FreeHGlobal((IntPtr)prot);
        }
        if (settings != null)
            Marshal.FreeHGlobal((IntPtr)settings);
    }

    // C++ runtime glue of the wrapper's native value types (ATL.NativeCell, std.NativeString).

    public static void CopyNativeCell(void* self, void* other)
    {
        *(int*)other = *(int*)self;
    }

    public static void ReleaseNativeCell(void* self)
    {
        *(int*)self = 0;
    }

    /// <summary>
    /// Copies the string block (28 bytes); position and count are not used.
    /// </summary>
    public static void AssignString(void* self, void* other, uint position, uint count)
    {
        Buffer.MemoryCopy(other, self, 28, 28);
    }

    /// <summary>
    /// Native heap blocks are not held by this stand-in: nothing to free.
    /// </summary>
    public static void delete(int pointer)
    {
    }
}
