using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Fixed-size record: byte 0 holds the kind, bytes 1 to 256 hold the NUL-terminated ASCII symbol,
/// and the history entry starts at offset 257.
/// </summary>
internal sealed class FeedRecord
{
    #region Members
    private MessageType m_strType;
    private string m_address;
    private HistoryRecord m_licenseInfo;
    #endregion

    #region Methods
    internal FeedRecord()
    {
    } //constructor

    internal FeedRecord(MessageType strType, string address, HistoryRecord info)
    {
        m_strType = strType;
        m_address = address;
        m_licenseInfo = info;
    } //constructor

    internal MessageType GetKind()
    {
        return m_strType;
    }

    internal void SetKind(MessageType strType)
    {
        m_strType = strType;
    }

    internal string GetSymbol()
    {
        return m_address;
    }

    internal void SetSymbol(string strAddress)
    {
        m_address = strAddress;
    }

    internal HistoryRecord GetSettings()
    {
        return m_licenseInfo;
    }

    internal void SetSettings(HistoryRecord strLicenseInfo)
    {
        m_licenseInfo = strLicenseInfo;
    }

    internal static byte[] Serialize(FeedRecord order)
    {
        byte[] buf = null;
        byte[] arrOriginalBuff = null;
        // A null or empty symbol is written as a lone terminator.
        if (!string.IsNullOrEmpty(order.GetSymbol()))
        {
            buf = System.Text.Encoding.ASCII.GetBytes(order.GetSymbol());
        }
        else
        {
            buf = new byte[0];
        }
        // Total size is 257 + RecordSize(). The symbol must be at most 255 ASCII bytes so its
        // terminator stays before offset 257.
        arrOriginalBuff = new byte[257 + HistoryRecord.RecordSize()];
        // The kind is stored in one byte, so its value must fit in 0 to 255.
        arrOriginalBuff[0] = (byte)order.m_strType;

        //Address
        buf.CopyTo(arrOriginalBuff, 1);
        arrOriginalBuff[1 + buf.Length] = 0;

        //License Info
        buf = HistoryRecord.Serialize(order.GetSettings());
        buf.CopyTo(arrOriginalBuff, 257);

        return arrOriginalBuff;
    }

    internal static FeedRecord Deserialize(byte[] arrOriginalBuff)
    {
        int nMarshalledObjSize = HistoryRecord.RecordSize();
        // Anything other than the exact size written by Serialize yields null rather than a
        // partial record.
        if (arrOriginalBuff == null || arrOriginalBuff.Length != (256 + nMarshalledObjSize + 1))
        {
            return null;
        }
        FeedRecord orderObj = new FeedRecord();
        orderObj.SetKind((MessageType)arrOriginalBuff[0]);
        int nLength = 0;
        int nTemp = 0;
        // The symbol length is counted up to the first NUL after byte 0.
        for (nTemp = 0; nTemp < (arrOriginalBuff.Length - 1); nTemp++)
        {
            //check for null
            if (arrOriginalBuff[nTemp + 1] == 0x00)
            {
                break;
            }
            nLength++;
        }

        string strTemp = System.Text.Encoding.ASCII.GetString(arrOriginalBuff, 1, nLength);
        orderObj.SetSymbol(strTemp);
        //licenseInfo
        HistoryRecord objLicenseInfo = HistoryRecord.ParseAt(arrOriginalBuff, 257);
        orderObj.SetSettings(objLicenseInfo);
        return orderObj;
    }
    #endregion
} //class
