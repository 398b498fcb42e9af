/*
 * Contracts that decouple components from each other. They cover a host that handles feed commands
 * either directly or as an asynchronous job, a readiness and shutdown flag source, credential
 * checks extended with page download and post, binary codecs with checksum support, byte and
 * stream sinks with progress reporting, an order bridge with a fixed COM identity, and a command
 * router. Commands travel as an EventKind plus an int and two untyped objects whose meaning
 * depends on the command.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

internal interface IWatchlistHost
{
    /// <summary>
    /// The returned object's type depends on the command, so callers must cast it according to the
    /// kind they sent.
    /// </summary>
    object HandleFeedCommand(EventKind command, int numInt, object data, object dataResp);
    /// <summary>
    /// Takes the same arguments as HandleFeedCommand plus an AsyncCallback and a state object, in
    /// the style of the Begin/End asynchronous pattern, and returns a DispatchAsyncResult.
    /// </summary>
    DispatchAsyncResult StartDataJob(AsyncCallback callback, object state, EventKind command, int numInt, object data, object dataResp);
}

internal interface IFlagProvider
{
    bool IsReady();
    bool IsShutdownRequested();
}

internal delegate void StringPairHandler(string first, string second);

internal interface Authenticator
{
    bool ValidateCredentials(string userName, string password);
}

/// <summary>
/// Inherits ValidateCredentials, so every registrar can also authenticate; the two DownloadPage
/// overloads differ only by the json flag.
/// </summary>
internal interface IAccountRegistrar : Authenticator
{
    void DownloadPage(string url, string referer, string saveFile);
    void DownloadPage(string url, string referer, string saveFile, bool json);
    void PostPage(string url, string postData, string referer, string saveFile);
}

internal interface IBinaryCodec
{
    void WriteStream(Stream stream);
    void Flush();
    byte ReadByte(int index);
    uint ComputeChecksum(int index, uint start, uint length);
}

/// <summary>
/// Adds checksum state to the codec: it can be reset to a value, updated with four values at a
/// time, or computed over an array.
/// </summary>
internal interface IChecksumCodec : IBinaryCodec
{
    void UpdateChecksum(uint first, uint second, uint third, uint fourth);
    uint ComputeChecksumArray(uint[] values);
    void ResetChecksum(uint value);
}

public interface IByteSink
{
    void WriteBytes(byte[] data);
}

public interface IStreamCopier
{
    void CopyStream(Stream input, Stream output, long inputSize, long outputSize, IProgressSink progress);
}

public interface IBatchHandler
{
    void HandleBatch(CoderPropId[] propIds, object[] properties);
}

/// <summary>
/// The fixed Guid gives this interface a stable COM identity that external callers bind to.
/// </summary>
[Guid("41A63BA8-2028-4ef1-9693-6E2707A18E0F")]
internal interface IDataExportBridge
{
    int PlaceOrder(string symbol, double price, int quantity);
    int PlaceOrderWithTag(string symbol, double price, int quantity, string tag);
    int ModifyOrder(string symbol, double price, int quantity);
    int ModifyOrderWithTag(string symbol, double price, int quantity, string tag);
    int PlaceDetailedOrder(string exchange, string symbol, string series, string side, int quantity, string orderType, double price, double triggerPrice, string validity, string product, string account, string client, string tag);
    int PlaceOrderById(int orderId);
    int ModifyOrderById(int orderId);
    int CloseOrder(string symbol, double price, int quantity);
    int CloseOrderWithTag(string symbol, double price, int quantity, string tag);
    string GetLastMessage();
    int CloseOrderById(int orderId);
    int CancelOrderById(int orderId);
    string LookupSymbol(string symbol);
}

public interface IStreamSerializable
{
    void SaveToStream(Stream stream);
}

public interface IProgressSink
{
    void ReportProgress(long inputSize, long outputSize);
}

/// <summary>
/// Takes two native pointers and returns an int. An instance handed to native code must stay
/// referenced while that code holds it, or the garbage collector may reclaim it.
/// </summary>
internal delegate int NativeCallback(IntPtr first, IntPtr second);

internal interface ICommandRouter
{
    /// <summary>
    /// Unlike HandleFeedCommand, it also receives a source and a target CommandArgs alongside the
    /// command and its arguments.
    /// </summary>
    object RouteCommand(EventKind command, CommandArgs source, CommandArgs target, int numInt, object data, object dataResp);
}
