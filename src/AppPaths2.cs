using System;

/// <summary>
/// Addresses of the files the program reads from its data server. Each is a file name under
/// ServerLocator.GetServerUrl, the folder of the server found reachable.
/// </summary>
internal static class AppPaths2
{
    /// <summary>
    /// The server configuration: feed providers and their keys.
    /// </summary>
    internal static string GetConfigSource()
    {
        return ServerLocator.GetServerUrl() + "Config";
    }

    /// <summary>
    /// The exchange list with each exchange's session hours.
    /// </summary>
    internal static string GetExchangesSource()
    {
        return ServerLocator.GetServerUrl() + "Exchanges";
    }

    /// <summary>
    /// The links and pages the program shows.
    /// </summary>
    internal static string GetConfigUrl()
    {
        return ServerLocator.GetServerUrl() + "Links";
    }

    /// <summary>
    /// A reference list, such as the MCX contract codes, named after its kind.
    /// </summary>
    internal static string GetReferenceFile(ReferenceDataKind kind)
    {
        return ServerLocator.GetServerUrl() + kind.ToString();
    }

    /// <summary>
    /// A market's symbol code map, named after the market as its local copy is.
    /// </summary>
    internal static string GetReferenceFile(EntryKind market)
    {
        return ServerLocator.GetServerUrl() + market.ToString();
    }

    /// <summary>
    /// The licence of this machine key, program version and edition.
    /// </summary>
    internal static string BuildLicenseUrl(string machineKey, string version, string productId)
    {
        return ServerLocator.GetServerUrl() + "License?key=" + Uri.EscapeDataString(machineKey) + "&version=" + Uri.EscapeDataString(version) + "&product=" + Uri.EscapeDataString(productId);
    }

    /// <summary>
    /// Where a licence release request is posted.
    /// </summary>
    internal static string GetVerifyUrl()
    {
        return ServerLocator.GetServerUrl() + "Verify";
    }
}
