/*
 * Lets managed code observe transfers through three events that carry MyEventArgs. Each Raise
 * method builds new arguments and copies the event's delegate to a local before invoking it. The
 * local copy means an unsubscribe on another thread cannot null the delegate between the check and
 * the call. Afterwards it disposes the arguments if they implement IDisposable.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;


public unsafe class CallbackHandler : IDisposable
{
    public event MyEventHandler TransferStart;
    public event MyEventHandler TransferEnd;
    public event MyEventHandler TransferProgress;

    public CallbackHandler()
    {
    }

    private void OnDispose()
    {
    }

    public void RaiseTransferStart(int totalBytes)
    {
        // Start reports the total with 0 transferred bytes; progress uses the opposite layout, so
        // 500 bytes sent gives (500, 0, "").
        MyEventArgs args = new MyEventArgs(0, totalBytes, "");
        MyEventHandler handler = TransferStart;
        handler?.Invoke(this, args);

        // Dispose the arguments if needed
        IDisposable disposableArgs = args as IDisposable;
        disposableArgs?.Dispose();
    }

    public void RaiseTransferProgress(int transferredBytes)
    {
        MyEventArgs args = new MyEventArgs(transferredBytes, 0, "");
        MyEventHandler handler = TransferProgress;
        handler?.Invoke(this, args);

        // Dispose the arguments if needed
        IDisposable disposableArgs = args as IDisposable;
        disposableArgs?.Dispose();
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

public delegate void MyEventHandler(object sender, MyEventArgs args);
