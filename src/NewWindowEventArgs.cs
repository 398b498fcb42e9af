/*
 * Cancelable event data for a request to open a new window, holding the address, target frame name
 * and a raw flags value, each fixed at construction and read through getters.
 */
using System.ComponentModel;

public sealed class NewWindowEventArgs : CancelEventArgs
{



    private string urlString;


    private string targetFrameName;


    private uint flags;

    public NewWindowEventArgs(string urlString, string targetFrameName, uint flags)
    {
        this.urlString = urlString;
        this.targetFrameName = targetFrameName;
        this.flags = flags;
    }



    public string GetUrl()
    {
        return urlString;
    }



    public string GetTarget()
    {
        return targetFrameName;
    }



    public uint GetFlags()
    {
        return flags;
    }
}
