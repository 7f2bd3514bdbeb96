#pragma warning disable 1591

/// <summary>
/// The link part of the wrapper: opens the protocol on a serial port with the line settings, runs
/// remote commands and moves files through the native Kermit module, and frees it on Dispose.
/// </summary>
public unsafe partial class CLibKermit
{
    /// <summary>
    /// Writes the line settings, then opens COM&lt;port&gt;; true when the link is up.
    /// </summary>
    public bool Open(int port, uint baud, int dataBits, int parity, int stopBits)
    {
        Pub_Dispose();
        settings = Module1.Pub_NewSettings();
        SetBaud(baud);
        SetDataBits(dataBits);
        SetParity(parity);
        SetStopBits(stopBits);
        pKermit = Module1.Pub_Open(settings, port);
        return IsConnected();
    }

    /// <summary>
    /// Runs a command on the remote Kermit server; returns its exit status.
    /// </summary>
    public int RemoteCommand(string command, out string output)
    {
        output = string.Empty;
        return pKermit != null ? Module1.Pub_RemoteCommand(pKermit, command, out output) : -1;
    }

    public bool SendFile(string localPath, string remotePath)
    {
        return pKermit != null && Module1.Pub_SendFile(pKermit, localPath, remotePath);
    }

    public bool GetFile(string remotePath, string localPath)
    {
        return pKermit != null && Module1.Pub_GetFile(pKermit, remotePath, localPath);
    }

    private void Pub_Dispose()
    {
        Module1.Pub_Close(pKermit, settings);
        pKermit = null;
        settings = null;
    }
}
