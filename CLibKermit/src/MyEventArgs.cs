/*
 * Holds byte counts and a message for transfer events; all three stay publicly settable after
 * construction.
 */
using System;

public class MyEventArgs : EventArgs
{
    public int TransferredBytes { get; set; }
    public int TotalBytes { get; set; }
    public string Message { get; set; }

    public MyEventArgs(int transferredBytes, int totalBytes, string message)
    {
        TransferredBytes = transferredBytes;
        TotalBytes = totalBytes;
        Message = message;
    }
}
