using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

internal sealed class RemoteSession
{
    public static string ServerBanner = StringTable.LookupString(130560357);
    public static int DefaultPort = 0x906d;
    private int iOffset;
    private ASCIIEncoding arrayEncoding = new ASCIIEncoding();
    private Socket stateConnection;
    private StreamWriter wr;
    private byte[] bufferReceived = new byte[0x400];
    private int iBytes;
    private TextHandler textHandler;
    private IntHandler intHandler;
    private TickHandler tickHandler;
    private FlagHandler flagHandler;
    private PairHandler pairHandler;
    private Thread readerThread;

    public RemoteSession(Socket socket, TextHandler textHandler, IntHandler intHandler, TickHandler tickHandler, FlagHandler flagHandler, PairHandler pairHandler)
    {
        this.textHandler = textHandler;
        this.intHandler = intHandler;
        this.tickHandler = tickHandler;
        this.stateConnection = socket;
        this.flagHandler = flagHandler;
        this.readerThread = new Thread(new ThreadStart(this.ReceiveLoop));
        this.readerThread.Name = StringTable.LookupString(130560490);
        this.pairHandler = pairHandler;
        try
        {
            if ((pairHandler != null) && (RegistryReader.LoadDocument()[RegistryReader.GetDocumentName()][StringTable.LookupString(130560391)] != null) && ((Convert.ToInt32(RegistryReader.LoadDocument()[RegistryReader.GetDocumentName()][StringTable.LookupString(130560391)].InnerText) & 0x10000) != 0))
            {
                try
                {
                    this.wr = new StreamWriter(RegistryReader.GetDataFolder() + StringTable.LookupString(130560438));
                }
                catch
                {
                }
            }
            if (this.wr != null)
            {
                this.Trace(StringTable.LookupString(130560425));
            }
        }
        catch (Exception)
        {
        }
        this.readerThread.Start();
    }

    public void Disconnect()
    {
        lock (this)
        {
            if ((this.stateConnection != null) && this.stateConnection.Connected)
            {
                try
                {
                    this.stateConnection.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                this.stateConnection.Close();
            }
        }
    }

    private void ReceiveLoop()
    {
        if (this.wr != null)
        {
            this.Trace("Startig Socket Thread");
        }
        try
        {
            while (true)
            {
                switch (this.ReadInt())
                {
                    case 0:
                    {
                        string text = this.ReadString();
                        if (this.textHandler == null)
                        {
                            break;
                        }
                        this.textHandler(text);
                        break;
                    }
                    case 1:
                    {
                        QuoteField field = (QuoteField) this.ReadInt();
                        string symbol = this.ReadString();
                        double price = this.ReadDouble();
                        int size = this.ReadInt();
                        DateTime date = DateTime.MinValue;
                        string stamp = this.ReadString();
                        if (stamp.Length > 0)
                        {
                            try
                            {
                                date = new DateTime(Convert.ToInt32(stamp.Substring(0, 4)), Convert.ToInt32(stamp.Substring(4, 2)), Convert.ToInt32(stamp.Substring(6, 2)), Convert.ToInt32(stamp.Substring(8, 2)), Convert.ToInt32(stamp.Substring(10, 2)), Convert.ToInt32(stamp.Substring(12, 2)));
                            }
                            catch
                            {
                            }
                        }
                        if (this.tickHandler == null)
                        {
                            break;
                        }
                        this.tickHandler(symbol, field, price, size, date);
                        break;
                    }
                    case 2:
                    {
                        string key = this.ReadString();
                        string reasonKey = this.ReadString();
                        if (this.wr != null)
                        {
                            string[] textArray1 = new string[5];
                            textArray1[0] = "BackfillComplete key = ";
                            textArray1[1] = key;
                            textArray1[2] = ", reasonKey = ";
                            textArray1[3] = reasonKey;
                            textArray1[4] = " without sending an error message.";
                            this.Trace(string.Concat(textArray1));
                        }
                        if (this.pairHandler == null)
                        {
                            break;
                        }
                        this.pairHandler(key, reasonKey);
                        break;
                    }
                    case 3:
                    {
                        int value = this.ReadInt();
                        if (this.intHandler == null)
                        {
                            break;
                        }
                        this.intHandler(value);
                        break;
                    }
                    case 4:
                    {
                        string name = this.ReadString();
                        int flag = this.ReadInt();
                        if (this.flagHandler != null)
                        {
                            this.flagHandler(name, flag != 0);
                        }
                        break;
                    }
                }
            }
        }
        catch (Exception exception)
        {
            if (this.wr != null)
            {
                this.Trace("Thread Error " + exception);
            }
            this.Disconnect();
        }
    }

    public double ReadDouble()
    {
        return Convert.ToDouble(this.ReadString(), CultureInfo.InvariantCulture);
    }

    public int ReadInt()
    {
        return Convert.ToInt32(this.ReadString(), CultureInfo.InvariantCulture);
    }

    public string ReadString()
    {
        bool flag;
        string str2 = string.Empty;
        do
        {
            if (this.iOffset >= this.iBytes)
            {
                try
                {
                    this.iBytes = this.stateConnection.Receive(this.bufferReceived, this.bufferReceived.Length, SocketFlags.None);
                }
                catch
                {
                    this.Disconnect();
                    throw;
                }
                if (this.iBytes == 0)
                {
                    this.Disconnect();
                    throw new ArgumentException(StringTable.LookupString(130560744));
                }
                this.iOffset = 0;
            }
            int length = 0;
            flag = false;
            while (this.iOffset + length < this.iBytes)
            {
                if (this.bufferReceived[this.iOffset + length] == 0)
                {
                    flag = true;
                    break;
                }
                length++;
            }
            str2 = str2 + this.arrayEncoding.GetString(this.bufferReceived, this.iOffset, length);
            this.iOffset += length + 1;
        }
        while (!flag);
        if (this.wr != null)
        {
            this.Trace(StringTable.LookupString(130560653) + str2 + StringTable.LookupString(130562420));
        }
        return str2;
    }

    public void SendDouble(double value)
    {
        this.Send(value.ToString(CultureInfo.InvariantCulture));
    }

    public void SendInt(int value)
    {
        this.Send(value.ToString(CultureInfo.InvariantCulture));
    }

    public void Send(string send)
    {
        if ((this.stateConnection != null) && this.stateConnection.Connected)
        {
            if (this.wr != null)
            {
                this.Trace(StringTable.LookupString(130560686) + send + StringTable.LookupString(130562420));
            }
            lock (this)
            {
                byte[] buffer = new byte[send.Length + 2];
                int bytesToSend = this.arrayEncoding.GetBytes(send, 0, send.Length, buffer, 0);
                buffer[bytesToSend] = 0;
                try
                {
                    this.stateConnection.Send(buffer, bytesToSend + 1, SocketFlags.None);
                }
                catch
                {
                    this.Disconnect();
                }
            }
        }
    }

    public void Trace(string s)
    {
        if (this.wr != null)
        {
            this.wr.WriteLine(DateTime.Now.ToString(StringTable.LookupString(130560587)) + s);
            this.wr.Flush();
        }
    }

    public bool IsConnected()
    {
        return ((this.stateConnection != null) && this.stateConnection.Connected);
    }

    public delegate void TextHandler(string text);

    public delegate void IntHandler(int value);

    public delegate void TickHandler(string symbol, QuoteField field, double price, int size, DateTime time);

    public delegate void FlagHandler(string name, bool flag);

    public delegate void PairHandler(string key, string reasonKey);
}
