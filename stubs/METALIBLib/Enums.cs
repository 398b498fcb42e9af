// Stand-in for METALIBLib, the COM library that writes and reads MetaStock price data, an outside
// library that no package registry serves. It offers only the members this program calls and keeps
// the data in plain text files (format in MetaFolder).
namespace METALIBLib
{
    /// <summary>
    /// The bar length of an intraday security, valued in minutes.
    /// </summary>
    public enum INTERVAL
    {
        MD_INTRADAY = 1,
        MD_INTRADAY2 = 2,
        MD_INTRADAY3 = 3,
        MD_INTRADAY5 = 5,
        MD_INTRADAY6 = 6,
        MD_INTRADAY10 = 10,
        MD_INTRADAY15 = 15,
        MD_INTRADAY20 = 20,
        MD_INTRADAY30 = 30,
        MD_INTRADAY60 = 60
    }

    /// <summary>
    /// The bar periodicity of a security, valued as the letter the master file stores. Both names
    /// are used by the callers for daily bars.
    /// </summary>
    public enum PERIODICITY
    {
        PER_DAY = 'D',
        MD_DAILY = 'D'
    }
}
