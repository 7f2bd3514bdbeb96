using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

#pragma warning disable 0628
#pragma warning disable 0626
#pragma warning disable 1591

public unsafe partial class CLibKermit : IDisposable
{
    private CProt* pKermit;
    private CSettings* settings;

    public CallbackHandler handler;

    public CLibKermit()
    {
        // Initialize the CallbackHandler
        handler = new CallbackHandler();
    }

    /// <summary>
    /// Checks if the connection is active.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsConnected()
    {
        if (pKermit != null)
        {
            // Only asked while a protocol object exists; with none the link counts as down.
            return Module1.Pub_IsConnected(pKermit);
        }
        return false;
    }

    /// <summary>
    /// Aborts the current operation.
    /// Just sets the abort flag in pKermit.
    /// </summary>
    public void Abort()
    {
        *((sbyte*)pKermit + 4) = (sbyte)1;
    }

    /// <summary>
    /// Sets the baud rate for the Kermit protocol.
    /// </summary>
    /// <param name="baud">The baud rate.</param>
    public void SetBaud(uint baud)
    {
        *(int*)((byte*)settings + 4) = (int)baud;
    }

    /// <summary>
    /// Sets the checksum type for the Kermit protocol.
    /// </summary>
    public void SetChecksumType(int check)
    {
        *(int*)((byte*)settings + 28) = check;
    }

    /// <summary>
    /// Sets the translation mode for the Kermit protocol.
    /// </summary>
    /// <param name="trans">The translation mode.</param>
    public void SetTranslationMode(int trans)
    {
        *(int*)((byte*)settings + 24) = trans;
    }

    /// <summary>
    /// Sets the number of data bits.
    /// </summary>
    /// <param name="dataBits">The number of data bits.</param>
    public void SetDataBits(int dataBits)
    {
        *(int*)((byte*)settings + 12) = dataBits;
    }

    /// <summary>
    /// Sets the number of stop bits.
    /// Valid values are 1 for one stop bit and 2 for two stop bits.
    /// </summary>
    public void SetStopBits(int stopBits)
    {
        // Stores 1 as 0 and 2 as 2; any other value is ignored and the previous setting stays.
        if (stopBits == 1)
        {
            *(int*)((byte*)settings + 20) = 0;
        }
        else if (stopBits == 2)
        {
            *(int*)((byte*)settings + 20) = 2;
        }
    }

    /// <summary>
    /// Sets the parity for the communication.
    /// Valid values:
    /// 0 : NONE
    /// 1 : ODD
    /// 2 : EVEN
    /// 3 : MARK
    /// 4 : SPACE
    /// </summary>
    public void SetParity(int parity)
    {
        // Values outside 0 to 4 are ignored, leaving the previous parity.
        if (parity == 0)
        {
            *(int*)((byte*)settings + 16) = 0;
        }
        else if (parity == 1)
        {
            *(int*)((byte*)settings + 16) = 1;
        }
        else if (parity == 2)
        {
            *(int*)((byte*)settings + 16) = 2;
        }
        else if (parity == 3)
        {
            *(int*)((byte*)settings + 16) = 3;
        }
        else if (parity == 4)
        {
            *(int*)((byte*)settings + 16) = 4;
        }
    }

    /// <summary>
    /// Native teardown runs only on explicit Dispose; no finalizer is declared, so an undisposed
    /// instance never calls Pub_Dispose.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            Pub_Dispose();
        }
    }

    /// <summary>
    /// Disposes the library.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
