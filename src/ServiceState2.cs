/// <summary>
/// FeedHost's service and pump states. Idle, the default, means no client is subscribed; Close
/// ends the pump.
/// </summary>
internal enum ServiceState2
{
    Idle = 0,
    Open = 1,
    Close = 2,
}
