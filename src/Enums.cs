/*
 * Plain enumerations shared across the program. They cover lifecycle states for services, pollers,
 * readers, providers, servers and clients, the command kinds passed through the command
 * interfaces, message and tick classifications, and a flag set of entry kinds. Most members carry
 * explicit values, so the numbers, not the order of declaration, are what gets stored or compared.
 * Two of the enums are backed by byte and one is a bit-flag set.
 */
using System;

/// <summary>
/// The same three-value lifecycle appears in PollerState, ReaderState, ProviderState, ServerState
/// and ClientState. They are distinct types, so a value of one cannot be assigned to another
/// without a cast.
/// </summary>
internal enum ServiceState
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2,
}

/// <summary>
/// Values run contiguously from 0 to 9, with INVALID last.
/// </summary>
internal enum InstrumentType
{
    COMMODITY = 0,
    FNO = 1,
    CD = 2,
    NCDEX = 3,
    EQUITY = 4,
    FX = 5,
    WO = 6,
    Combo = 7,
    ComboType2 = 8,
    INVALID = 9,
}

/// <summary>
/// Explicit values run contiguously from 0 to 60. Give new members new values rather than
/// renumbering existing ones.
/// </summary>
public enum EventKind
{
    UIInternal = 0,
    TickInternal = 1,
    GetHistory = 2,
    GetEODHistory = 3,
    GetCurrent = 4,
    TickData = 5,
    WatchlistRefresh = 6,
    SubscribeWatch = 7,
    UnsubscribeWatch = 8,
    Timer = 9,
    Shutdown = 10,
    Selected = 11,
    Close = 12,
    Open = 13,
    Add = 14,
    Refresh = 15,
    Find = 16,
    Back = 17,
    Next = 18,
    CloseToTray = 19,
    Backfill = 20,
    Backfill_Int = 21,
    BackfillDialog = 22,
    GetWatchlist = 23,
    GetWatchHandleList = 24,
    WatchlistChanged = 25,
    AddTickWatch = 26,
    DeleteTickWatch = 27,
    Control = 28,
    ConfigChange = 29,
    StatusBarUpdate = 30,
    GetDBPath = 31,
    SetDBPath = 32,
    Dispose = 33,
    ConsoleLog = 34,
    GetMainWindow = 35,
    DisplayMainWindowMsg = 36,
    AddPolledWatch = 37,
    OdinToCsvStart = 38,
    OdinToCsvStop = 39,
    SetAllert = 40,
    ContinueAlert = 41,
    GetUIResource = 42,
    GetTickerList = 43,
    GetNSESymbols = 44,
    Focus = 45,
    SymbolMapping = 46,
    GetRegistrationInfo = 47,
    GetAvailableSymbolList = 48,
    NinjaTraderCommand = 49,
    AutoImport = 50,
    DoYahooLogin = 51,
    MivaroAmiChannelNotificationSubscription = 52,
    MivaroAmiChannelNotification = 53,
    LogOff = 54,
    Disable = 55,
    GetPluginDbList = 56,
    GetData = 57,
    /// <summary>
    /// None sits at 58, not 0, so default(EventKind) is UIInternal rather than None.
    /// </summary>
    None = 58,
    StatusMessage = 59,
    ExportProgress = 60,
}

internal enum ReferenceDataKind
{
    Holidays = 0,
    SpecialTradingSessions = 1,
    MCXCodes = 2,
    NCDEXCodes = 3,
    CDExpiryDates = 4,
    FNOCustomExpiry = 5,
}

internal enum PollerState
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2,
}

internal enum ReaderState
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2,
}

internal enum ProviderState
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2,
}

/// <summary>
/// Backed by byte, so every value must fit in 0 to 255. Unsupported stands apart at 100, leaving 9
/// to 99 unused.
/// </summary>
internal enum TradeVariant : byte
{
    TerminalTrader = 0,
    Now = 1,
    OdinDiet = 2,
    AngelOdinDiet = 3,
    OdinClient = 4,
    NestTrader = 5,
    PIB = 6,
    TradeTiger = 7,
    TradeTiger2 = 8,
    Unsupported = 100,
}

internal enum TickDataKind
{
    Tick = 0,
    CandleStickTick = 1,
    CandleStickLast = 2,
    WorldIndicesLTP = 3,
    WorldStockAndForex = 4,
    RTDirectData = 5,
    ComboRTData = 6,
}

/// <summary>
/// Zero is Uninitialized, so a newly declared field of this type starts in that phase.
/// </summary>
internal enum ConnectionPhase
{
    Uninitialized = 0,
    Created = 1,
    Closed = 2,
    Error = 3,
    Disconnected = 4,
    WaitingForClient = 5,
    Connected = 6,
    Writing = 7,
    Flushing = 8,
    Reading = 9,
    Timeout = 10,
    ShuttingDown = 11,
}

internal enum CallMode
{
    Synchronous = 0,
    Asynchronous = 1,
}

/// <summary>
/// Unknown is the highest value, 8, while default(QuoteField) is Ask.
/// </summary>
public enum QuoteField
{
    Ask = 0,
    Bid = 1,
    Last = 2,
    DailyHigh = 3,
    DailyLow = 4,
    DailyVolume = 5,
    LastClose = 6,
    Opening = 7,
    Unknown = 8,
}

internal enum ServerState
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2,
}

/// <summary>
/// Unlike the three-value lifecycle enums, this one has four states; its zero member is the default
/// for an unassigned field.
/// </summary>
internal enum DataLinkState
{
    Uninialized = 0,
    Disconnected = 1,
    Connected = 2,
    Closed = 3,
}

/// <summary>
/// Backed by byte. Values 0 to 20 are contiguous, then ControlData jumps to 224 and the two command
/// results sit at 240 and 241, all within the byte range.
/// </summary>
internal enum MessageType : byte
{
    None = 0,
    NewDataChannel = 1,
    DisconnectControlChannel = 2,
    CloseDataChannel = 3,
    TickHistory = 4,
    TickUpdate = 5,
    NewTick = 6,
    DeleteTick = 7,
    ExchangeList = 8,
    WatchList = 9,
    BackFill = 10,
    PeriodicityUpdate = 11,
    DBPathExchangeMap = 12,
    UpdateCurrentPrices = 13,
    Acknowledge = 14,
    NewDataChannelFailure = 15,
    History = 16,
    Login = 17,
    Subscribe = 18,
    Ticks = 19,
    Spot = 20,
    ControlData = 224,
    CommandSuccess = 240,
    CommandError = 241,
}

internal enum ClientState
{
    UnInitialized = 0,
    Running = 1,
    ShuttingDown = 2,
}

/// <summary>
/// Each member is a single bit, so members combine with | and are tested with &amp; or HasFlag.
/// Bits 2^0 through 2^19 run contiguously, while Trial, Disabled and Invalid sit at 2^24, 2^25 and
/// 2^30, leaving 2^20 to 2^23 unused. No member is zero, so an empty combination has no name.
/// </summary>
[Flags]
internal enum EntryKind
{
    Yahoo = 1,
    Odin = 2,
    TradeTiger = 4,
    TTAdv = 8,
    Forex = 16,
    Now = 32,
    NestTrader = 64,
    MCXDirect = 128,
    LifeTimePackage = 256,
    OdinToCsv = 512,
    FnODirect = 1024,
    Equity = 2048,
    TradeHelperAuto = 4096,
    OdinTradeHelper = 8192,
    NCDEXDirect = 16384,
    CurrencyDer = 32768,
    Flip = 65536,
    EOD = 131072,
    Combo = 262144,
    ComboType2 = 524288,
    Trial = 16777216,
    Disabled = 33554432,
    Invalid = 1073741824,
}
