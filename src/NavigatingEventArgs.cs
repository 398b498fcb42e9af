/*
 * Cancelable event data carrying one state object; the constructor copies its ref arguments into
 * this object.
 */
using System.ComponentModel;

public sealed class NavigatingEventArgs : CancelEventArgs
{


    private object state;

    public NavigatingEventArgs(ref object state, ref bool Cancel)
    {
        this.state = state;
        this.Cancel = Cancel;
    }



    public object GetState()
    {
        return state;
    }



    public void SetState(object state)
    {
        this.state = state;
    }
}
