using System;

internal sealed class SyncToken
{
    internal string Market;
    internal string Contract;
    internal long Sequence = -1L;

    public SyncToken()
    {
    }

    public override string ToString()
    {
        return (this.Sequence.ToString() + ";" + this.Market + ";" + this.Contract);
    }

    public static SyncToken Parse(string sessionData)
    {
        SyncToken data = null;
        if (!string.IsNullOrEmpty(sessionData))
        {
            string str = sessionData;
            char[] separator = new char[] { ';' };
            string[] strArray = str.Split(separator);
            if (strArray.Length == 3)
            {
                long sequence = -1L;
                if (long.TryParse(strArray[0], out sequence) && (sequence >= 0L))
                {
                    data = new SyncToken();
                    data.Sequence = sequence;
                    data.Market = strArray[1];
                    data.Contract = strArray[2];
                }
            }
        }
        return data;
    }
}
