/*
 * Holds product-wide licensing and identity settings as static state: a product number, per-feed
 * switches, and cached machine keys. Machine keys come from hardware hashes supplied by
 * MachineFingerprint, or from folder creation times when those fail. CombineHashes mixes the
 * number, ToKeyString turns it into a 16-character string over a lookup alphabet, and ScrambleKey
 * shifts that string for some products. License checks download a response for the machine key,
 * then fall back to the registry copy, then to a license assembly read by reflection. The signed
 * four-field record is then checked with RSA/SHA1 against the machine key, package kind, license
 * level and expiry date. ProductId is read by the key routines, the lookups and the validators, so
 * it must hold its final value before any of them run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// All members declared here are static, so every caller shares one set of settings and caches for
/// the whole process; an instance adds nothing beyond what ConfigStore2 provides.
/// </summary>
internal sealed class ClientTag : ConfigStore2
{
    public ClientTag()
    {
    }

    /// <summary>
    /// The validators compare this against LicenseLevel.Lifetime. A lifetime package is accepted
    /// only when this is Lifetime, and a dated package is refused when it is.
    /// </summary>
    public static LicenseLevel CurrentLevel = LicenseLevel.Standard;
    public static bool IsOfflineAllowed = true;
    /// <summary>
    /// Selects the name index, the server endpoint pair, the scramble shift, whether machine keys
    /// are scrambled (0 or above 50), and the extra key arithmetic applied above 75.
    /// </summary>
    public static int ProductId = ConstantTable.Option05;
    public static bool IsDemoMode = false;
    /// <summary>
    /// The running program's version; DetailsForm names its page cache files with it.
    /// </summary>
    public static Version AppVersion = Assembly.GetExecutingAssembly().GetName().Version;
    /// <summary>
    /// This flag and the six below it are read only by GetIntervalFor, where each one lifts the
    /// interval for its own entry kind from 150 to 200.
    /// </summary>
    public static bool McxDirectEnabled = true;
    public static bool FnoDirectEnabled = true;
    public static bool NcdexDirectEnabled = true;
    public static bool EquityEnabled = true;
    public static bool CurrencyDerEnabled = true;
    public static bool ForexEnabled = true;
    public static bool YahooEnabled = true;
    /// <summary>
    /// Filled by the first successful GetSystemKey call and returned unchanged after that.
    /// </summary>
    private static string systemKeyCache = null;
    /// <summary>
    /// Filled by the first GetDeviceKey call and returned unchanged after that.
    /// </summary>
    private static string deviceKeyCache = null;
    /// <summary>
    /// Shared by GetMachineFingerprint, GetMachineKey(false) and GetSecondaryFingerprint. Whichever
    /// of them runs first stores its key here, and each of the others then returns that stored key
    /// instead of computing its own.
    /// </summary>
    private static string fingerprintCache = null;
    /// <summary>
    /// The character set used by ScrambleKey and BuildDeviceFingerprint. The other key routines
    /// look up the same string id directly rather than reading this field.
    /// </summary>
    private static string Alphabet = StringTable.LookupString(130649556);
    /// <summary>
    /// Maps each alphabet character to its position, so ScrambleKey can shift a character without
    /// searching. InitializeLookups builds it once; a character repeated in Alphabet would make
    /// Dictionary.Add throw there.
    /// </summary>
    private static Dictionary<char, int> AlphabetIndex = null;
    /// <summary>
    /// Stays null until InitializeLookups fills it with seventeen ids, each mapped to true.
    /// </summary>
    public static Dictionary<int, bool> EnabledProductIds = null;
    /// <summary>
    /// GetProductName indexes this with ProductId. There are 85 entries, covering ids 0 to 84, and
    /// id 84 is answered separately there.
    /// </summary>
    public static string[] ProductNames = new string[]
    {
        StringTable.LookupString(130649597), StringTable.LookupString(130649576), StringTable.LookupString(130649498), StringTable.LookupString(130649524),
        StringTable.LookupString(130649516), StringTable.LookupString(130649435), StringTable.LookupString(130649462), StringTable.LookupString(130649450),
        StringTable.LookupString(130649344), StringTable.LookupString(130649407), StringTable.LookupString(130649811), StringTable.LookupString(130649800),
        StringTable.LookupString(130649855), StringTable.LookupString(130649834), StringTable.LookupString(130649731), StringTable.LookupString(130649776),
        StringTable.LookupString(130649774), StringTable.LookupString(130649676), StringTable.LookupString(130649725), StringTable.LookupString(130649708),
        StringTable.LookupString(130649606), StringTable.LookupString(130649657), StringTable.LookupString(130650064), StringTable.LookupString(130650101),
        StringTable.LookupString(130650093), StringTable.LookupString(130650012), StringTable.LookupString(130650036), StringTable.LookupString(130650022),
        StringTable.LookupString(130649936), StringTable.LookupString(130649923), StringTable.LookupString(130649974), StringTable.LookupString(130649954),
        StringTable.LookupString(130649874), StringTable.LookupString(130649868), StringTable.LookupString(130649912), StringTable.LookupString(130649890),
        StringTable.LookupString(130646212), StringTable.LookupString(130646270), StringTable.LookupString(130646249), StringTable.LookupString(130646169),
        StringTable.LookupString(130646156), StringTable.LookupString(130646206), StringTable.LookupString(130646084), StringTable.LookupString(130646091),
        StringTable.LookupString(130646112), StringTable.LookupString(130646034), StringTable.LookupString(130646028), StringTable.LookupString(130646075),
        StringTable.LookupString(130646056), StringTable.LookupString(130646488), StringTable.LookupString(130646513), StringTable.LookupString(130646499),
        StringTable.LookupString(130646075), StringTable.LookupString(130646430), StringTable.LookupString(130646408), StringTable.LookupString(130646459),
        StringTable.LookupString(130646340), StringTable.LookupString(130646397), StringTable.LookupString(130646380), StringTable.LookupString(130646277),
        StringTable.LookupString(130646282), StringTable.LookupString(130646741), StringTable.LookupString(130646722), StringTable.LookupString(130646782),
        StringTable.LookupString(130646676), StringTable.LookupString(130646670), StringTable.LookupString(130646713), StringTable.LookupString(130646696),
        StringTable.LookupString(130646622), StringTable.LookupString(130649800), StringTable.LookupString(130649923), StringTable.LookupString(130646601),
        StringTable.LookupString(130649954), StringTable.LookupString(130646649), StringTable.LookupString(130646632), StringTable.LookupString(130646559),
        StringTable.LookupString(130646537), StringTable.LookupString(130646590), StringTable.LookupString(130647002), StringTable.LookupString(130647031),
        StringTable.LookupString(130647013), StringTable.LookupString(130646932), StringTable.LookupString(130646913), StringTable.LookupString(130646966),
        StringTable.LookupString(130646948)
    };

    /// <summary>
    /// Returns true for fifteen ids. These are the ids in EnabledProductIds except 65 and 83.
    /// </summary>
    public static bool IsSubscriptionProduct()
    {
        if (ProductId == 66 || ProductId == 68 || ProductId == 69 || ProductId == 70 || ProductId == 71 ||
            ProductId == 72 || ProductId == 73 || ProductId == 74 || ProductId == 76 || ProductId == 77 ||
            ProductId == 79 || ProductId == 80 || ProductId == 81 || ProductId == 82 || ProductId == 84)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only id 83 counts here, and it is not one of the subscription ids.
    /// </summary>
    public static bool IsSpecialProduct()
    {
        if (ProductId == 83)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Id 66 also passes IsSubscriptionProduct, so both checks can be true for the same product.
    /// </summary>
    public static bool IsLegacyProduct()
    {
        if (ProductId == 6 || ProductId == 52 || ProductId == 65 || ProductId == 66)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a new two-element array on each call, so callers may change it without touching
    /// shared state. Ids 29 and 70 get the alternate pair; every other id gets the default pair.
    /// </summary>
    public static string[] GetServerEndpoints()
    {
        if (ProductId == 29 || ProductId == 70)
        {
            string[] alternate = new string[2];
            alternate[0] = StringTable.LookupString(130646871);
            alternate[1] = StringTable.LookupString(130646851);
            return alternate;
        }
        string[] endpoints = new string[2];
        endpoints[0] = StringTable.LookupString(130646896);
        endpoints[1] = StringTable.LookupString(130646888);
        return endpoints;
    }

    /// <summary>
    /// Each table is built only while it is still null, so repeated calls do no further work.
    /// ScrambleKey calls this before it reads AlphabetIndex.
    /// </summary>
    public static void InitializeLookups()
    {
        if (EnabledProductIds == null)
        {
            EnabledProductIds = new Dictionary<int, bool>();
            EnabledProductIds.Add(65, true);
            EnabledProductIds.Add(66, true);
            EnabledProductIds.Add(68, true);
            EnabledProductIds.Add(69, true);
            EnabledProductIds.Add(70, true);
            EnabledProductIds.Add(71, true);
            EnabledProductIds.Add(72, true);
            EnabledProductIds.Add(73, true);
            EnabledProductIds.Add(74, true);
            EnabledProductIds.Add(76, true);
            EnabledProductIds.Add(77, true);
            EnabledProductIds.Add(79, true);
            EnabledProductIds.Add(80, true);
            EnabledProductIds.Add(81, true);
            EnabledProductIds.Add(82, true);
            EnabledProductIds.Add(83, true);
            EnabledProductIds.Add(84, true);
        }
        // AlphabetIndex is guarded on its own, so a call made after EnabledProductIds already
        // exists still builds the index.
        if (AlphabetIndex != null)
        {
            return;
        }
        AlphabetIndex = new Dictionary<char, int>();
        char[] characters = Alphabet.ToCharArray();
        for (int i = 0; i < characters.Length; i++)
        {
            AlphabetIndex.Add(characters[i], i);
        }
    }

    /// <summary>
    /// Starts at 150 and raises it to 200 only when the kind matches a case and that kind's flag is
    /// set. For example, Forex with ForexEnabled false stays at 150, and any kind without a case
    /// stays at 150.
    /// </summary>
    public static int GetIntervalFor(EntryKind kind)
    {
        int interval = 150;
        switch (kind)
        {
            case EntryKind.MCXDirect:
                if (McxDirectEnabled)
                {
                    interval = 200;
                }
                break;
            case EntryKind.FnODirect:
                if (FnoDirectEnabled)
                {
                    interval = 200;
                }
                break;
            case EntryKind.NCDEXDirect:
                if (NcdexDirectEnabled)
                {
                    interval = 200;
                }
                break;
            case EntryKind.Equity:
                if (EquityEnabled)
                {
                    interval = 200;
                }
                break;
            case EntryKind.CurrencyDer:
                if (CurrencyDerEnabled)
                {
                    interval = 200;
                }
                break;
            case EntryKind.Forex:
                if (ForexEnabled)
                {
                    interval = 200;
                }
                break;
            case EntryKind.Yahoo:
                if (YahooEnabled)
                {
                    interval = 200;
                }
                break;
        }
        return interval;
    }

    /// <summary>
    /// Shifts each alphabet character forward by ProductId positions, wrapping at the end;
    /// characters not in the alphabet are copied unchanged. For example, if the alphabet had 10
    /// characters and ProductId were 83, a character at index 4 would become the one at (4 + 83) %
    /// 10 = 7.
    /// </summary>
    private static string ScrambleKey(string value)
    {
        // AlphabetIndex must exist before the loop below reads it, and this call builds it on
        // first use.
        InitializeLookups();
        int length = Alphabet.Length;
        char[] characters = value.ToCharArray();
        int shift = ProductId;
        // A shift of zero would return the input unchanged, so product 0 uses 999 instead.
        if (ProductId == 0)
        {
            shift = 999;
        }
        for (int i = 0; i < characters.Length; i++)
        {
            if (AlphabetIndex.ContainsKey(characters[i]))
            {
                int position = (AlphabetIndex[characters[i]] + shift) % length;
                characters[i] = Alphabet[position];
            }
        }
        return new string(characters);
    }

    /// <summary>
    /// Id 84 returns its own string. Any other id indexes ProductNames directly, so an id outside 0
    /// to 84 throws IndexOutOfRangeException.
    /// </summary>
    public static string GetProductName()
    {
        if (ProductId == 84)
        {
            return StringTable.LookupString(130646814);
        }
        return ProductNames[ProductId];
    }

    public static string GetProductFolder()
    {
        return IntegrityChecker.GetFolderName();
    }

    /// <summary>
    /// Joins the install directory with the product folder name plus a fixed suffix, making a
    /// single file name rather than a subfolder path.
    /// </summary>
    public static string GetDataFilePath()
    {
        string path = IntegrityChecker.GetInstallDirectory();
        string fileName = GetProductFolder() + StringTable.LookupString(130647245);
        path = Path.Combine(path, fileName);
        return path;
    }

    /// <summary>
    /// Looks up an image whose key is ProductId as text. When there is none, it returns the icon
    /// file from disk, which may be null. Otherwise it draws the image onto a new bitmap of the
    /// same size and converts that bitmap to an icon through its HICON handle.
    /// </summary>
    public static Icon GetIconFromImageList(ImageList images)
    {
        if (images.Images[ProductId.ToString()] == null)
        {
            return GetIconFile();
        }
        Image image = images.Images[ProductId.ToString()];
        Bitmap bitmap = new Bitmap(image.Width, image.Height);
        Graphics graphics = Graphics.FromImage(bitmap);
        graphics.DrawImage(image, 0, 0);
        graphics.Flush();
        graphics.Dispose();
        return Icon.FromHandle(bitmap.GetHicon());
    }

    /// <summary>
    /// Returns null when the file is absent. It reads the same product file name as GetImageFile,
    /// loaded here as an Icon rather than an Image.
    /// </summary>
    public static Icon GetIconFile()
    {
        Icon icon = null;
        string path = IntegrityChecker.GetInstallDirectory();
        string fileName = GetProductFolder() + StringTable.LookupString(130647293);
        path = Path.Combine(path, fileName);
        if (File.Exists(path))
        {
            icon = new Icon(path);
        }
        return icon;
    }

    /// <summary>
    /// Returns null when the file is absent. Image.FromFile keeps the file open until the returned
    /// image is disposed.
    /// </summary>
    public static Image GetImageFile()
    {
        Image image = null;
        string path = IntegrityChecker.GetInstallDirectory();
        string fileName = GetProductFolder() + StringTable.LookupString(130647293);
        path = Path.Combine(path, fileName);
        if (File.Exists(path))
        {
            image = Image.FromFile(path);
        }
        return image;
    }

    /// <summary>
    /// Logs a warning and returns null when the logo is missing. Load errors are swallowed as well,
    /// so callers must handle a null result in both cases.
    /// </summary>
    public static Image LoadLogoImage()
    {
        string path = IntegrityChecker.GetInstallDirectory();
        path = Path.Combine(path, StringTable.LookupString(130647270));
        if (!File.Exists(path))
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130647196), new object[] { path });
            return null;
        }
        Image image = null;
        try
        {
            image = Image.FromFile(path);
        }
        catch
        {
        }
        return image;
    }

    /// <summary>
    /// Resolves the license in order: a fresh server response, then the registry copy, then a
    /// license assembly in the install folder. Outputs start as "not licensed": expiry yesterday,
    /// kind Invalid, interval 0. Unlike CheckLicenseStatus, this version also treats a response
    /// ending in a particular marker as a failed download, shows the server message after a
    /// successful fresh check, and returns a polling interval.
    /// </summary>
    internal static LicenseStatus ValidateStoredLicense(out string clientId, out DateTime expiryDate, out string systemKey, out string registeredKey, out EntryKind packageType, out int interval)
    {
        string licenseData = null;
        string signature = null;
        string publicKey = null;
        LicenseStatus status = LicenseStatus.Invalid;
        bool blocked = IntegrityChecker.IsFlagged(StringTable.LookupString(130614342));
        string storedKey = null;
        clientId = null;
        expiryDate = DateTime.Now.AddDays(-1d);
        systemKey = null;
        registeredKey = null;
        packageType = EntryKind.Invalid;
        interval = 0;
        // The request URL carries the registry-backed machine key, the running version and the
        // product id. The request is sent before the block flag below is checked.
        string machineKey = RegistryLicense.GetOrCreateKey(out storedKey);
        string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        string url = AppPaths2.BuildLicenseUrl(machineKey, version, ProductId.ToString());
        string response = WebDownloader.DownloadString(url);
        bool fromRegistry = false;

        // When the integrity flag is set, no response is examined, and the reset at the end forces
        // the result to Invalid.
        if (blocked)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130647200), new object[0]);
        }
        else
        {
            bool tryFallback = true;
            // An empty reply, or one ending in the marker, falls back to the stored copy.
            // fromRegistry records that, so the copy is not saved back to the registry.
            if (string.IsNullOrEmpty(response) || response.EndsWith(StringTable.LookupString(130647117)))
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130647505), new object[0]);
                response = RegistryLicense.LoadLicense(out storedKey);
                if (string.IsNullOrEmpty(response))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130647525), new object[0]);
                }
                else
                {
                    fromRegistry = true;
                }
            }

            if (!string.IsNullOrEmpty(response))
            {
                // Expected layout: four license fields, a signature, an optional message, and an
                // optional interval. The first four fields are joined again with the separator
                // because the signature covers them as one string, and RefreshLicenseKey then
                // splits that text on ';' and needs exactly four fields.
                string[] parts = response.Split(';');
                if (parts.Length >= 5)
                {
                    string separator = StringTable.LookupString(130640069);
                    licenseData = string.Concat(new string[] { parts[0], separator, parts[1], separator, parts[2], separator, parts[3] });
                    signature = parts[4];
                    publicKey = StringTable.LookupString(130647437);
                    status = RefreshLicenseKey(out clientId, out expiryDate, out systemKey, out registeredKey, out packageType, licenseData, signature, publicKey, true);
                    if (status == LicenseStatus.Valid)
                    {
                        // Only a fresh server reply is written to the registry and has its message
                        // shown, so a registry-loaded copy never re-saves itself or repeats its
                        // message.
                        if (!fromRegistry)
                        {
                            RegistryLicense.SaveLicense(response);
                            if (parts.Length > 5)
                            {
                                string message = parts[5];
                                if (!string.IsNullOrEmpty(message))
                                {
                                    MessageBox.Show(message, StringTable.LookupString(130647670));
                                }
                            }
                        }
                        // The interval is taken from the seventh field whether the response came
                        // from the server or the registry; an unparsable value gives 0.
                        if (parts.Length > 6)
                        {
                            if (!int.TryParse(parts[6], out interval))
                            {
                                interval = 0;
                            }
                        }
                        tryFallback = false;
                    }
                    else if (parts.Length > 5)
                    {
                        string message = parts[5];
                        if (!string.IsNullOrEmpty(message))
                        {
                            MessageBox.Show(message, StringTable.LookupString(130647670));
                        }
                        tryFallback = false;
                    }
                }
            }

            // Reached when no usable response was found, or when validation failed and the reply
            // had no message field. Any failure while loading the assembly or reading its two
            // static properties leaves loaded false, so status keeps its earlier value.
            if (tryFallback)
            {
                bool loaded = false;
                try
                {
                    string assemblyPath = IntegrityChecker.GetInstallDirectory();
                    assemblyPath = Path.Combine(assemblyPath, StringTable.LookupString(130647661));
                    Assembly licenseAssembly = Assembly.LoadFile(assemblyPath);
                    Type licenseType = licenseAssembly.GetType(StringTable.LookupString(130647577), true, true);
                    PropertyInfo property = licenseType.GetProperty(StringTable.LookupString(130647594), BindingFlags.Static | BindingFlags.Public);
                    licenseData = property.GetValue(licenseType, null).ToString();
                    property = licenseType.GetProperty(StringTable.LookupString(130648003), BindingFlags.Static | BindingFlags.Public);
                    signature = property.GetValue(licenseType, null).ToString();
                    loaded = true;
                }
                catch (Exception)
                {
                }
                if (loaded)
                {
                    // The assembly path checks its data against a different stored public key from
                    // the one used for the server response.
                    publicKey = StringTable.LookupString(130648051);
                    status = RefreshLicenseKey(out clientId, out expiryDate, out systemKey, out registeredKey, out packageType, licenseData, signature, publicKey, true);
                }
            }
        }

        // Covers the blocked path, the no-data paths, and validator exits that happen before
        // registeredKey is set. Both key outputs fall back to the machine key, with Invalid status
        // and an expiry of yesterday.
        if (string.IsNullOrEmpty(systemKey) || string.IsNullOrEmpty(registeredKey))
        {
            systemKey = RegistryLicense.GetOrCreateKey(out storedKey);
            status = LicenseStatus.Invalid;
            registeredKey = systemKey;
            expiryDate = DateTime.Now.AddDays(-1d);
        }
        return status;
    }

    /// <summary>
    /// Checks one signed record of four fields: key;date;client;kind. The verify flag set to false
    /// skips the RSA check. systemKey is always filled from the registry key, while registeredKey
    /// is set only once the kind field has parsed, so earlier failures leave it null for the
    /// caller's reset.
    /// </summary>
    internal static LicenseStatus RefreshLicenseKey(out string clientId, out DateTime expiryDate, out string systemKey, out string registeredKey, out EntryKind packageType, string licenseData, string signature, string publicKey, bool verify)
    {
        string storedKey = null;
        LicenseStatus status = LicenseStatus.Invalid;
        clientId = null;
        expiryDate = DateTime.Now.AddDays(-1d);
        systemKey = RegistryLicense.GetOrCreateKey(out storedKey);
        registeredKey = null;
        packageType = EntryKind.Invalid;
        try
        {
            bool valid = true;
            Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130652556), new object[] { licenseData });
            if (verify)
            {
                valid = VerifySignature(licenseData, signature, publicKey);
            }
            if (!valid)
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130652603), new object[] { signature, publicKey });
                return status;
            }

            // Any field count other than four, such as a record whose client field contains a ';',
            // is rejected as malformed.
            string[] fields = licenseData.Split(';');
            if (fields == null || fields.Length != 4)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652487), new object[0]);
                return status;
            }
            string keyField = fields[0];
            string dateField = fields[1];
            string clientField = fields[2];
            string kindField = fields[3];
            int kindValue = -1;
            if (!int.TryParse(kindField, out kindValue))
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652513), new object[0]);
                return status;
            }
            // The kind must fall between 0 and 2^30 - 1 before it is cast to the EntryKind flags.
            if (kindValue < 0 || kindValue >= 1073741824)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652513), new object[0]);
                return status;
            }
            packageType = (EntryKind)kindValue;
            registeredKey = systemKey;
            // A key field equal to this stored string ends the check with Invalid, even though
            // registeredKey is already set.
            if (keyField == StringTable.LookupString(130652431))
            {
                return status;
            }
            // The comparison ignores case, so a record key that differs from the machine key only
            // in letter case still matches.
            if (string.Compare(systemKey, keyField, true) != 0)
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130652452), new object[] { systemKey, keyField });
                registeredKey = systemKey;
                return status;
            }

            // A lifetime package is accepted only on a lifetime build. It then reports an expiry
            // of 30 days from now instead of reading the date field.
            if ((packageType & EntryKind.LifeTimePackage) == EntryKind.LifeTimePackage)
            {
                if (CurrentLevel != LicenseLevel.Lifetime)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652868), new object[0]);
                    registeredKey = systemKey;
                    MessageBox.Show(StringTable.LookupString(130652806), StringTable.LookupString(130620167));
                    return status;
                }
                clientId = clientField;
                expiryDate = DateTime.Now.AddDays(30d);
                return LicenseStatus.Valid;
            }
            // A dated package is refused on a lifetime build, with a message box as well as a log
            // entry.
            if (CurrentLevel == LicenseLevel.Lifetime)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652766), new object[0]);
                registeredKey = systemKey;
                MessageBox.Show(StringTable.LookupString(130652696), StringTable.LookupString(130620167));
                return status;
            }

            // The date field is read as year/month/day. Fewer than three parts, or an impossible
            // date such as month 13, throws inside this try; the catch logs it, and the method
            // falls through to return Invalid.
            try
            {
                DateTime today = DateTime.Now;
                string[] dateParts = dateField.Split('/');
                int year = 0;
                int month = 0;
                int day = 0;
                if (!int.TryParse(dateParts[0], out year))
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648922), new object[] { dateParts[2] });
                    return status;
                }
                if (!int.TryParse(dateParts[1], out month))
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648964), new object[] { dateParts[0] });
                    return status;
                }
                if (!int.TryParse(dateParts[2], out day))
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648996), new object[] { dateParts[1] });
                    return status;
                }
                DateTime expiry = new DateTime(year, month, day);
                // A clock reporting the year 2000 triggers CheckTempAccess, and the license is
                // treated as Invalid.
                if (today.Year == 2000)
                {
                    VersionDateReader.CheckTempAccess();
                    return status;
                }
                if (today < DateTime.Now)
                {
                    today = DateTime.Now;
                }
                // The expiry is midnight at the start of the given day, so any moment on that day
                // already counts as Expired.
                if (today > expiry)
                {
                    return LicenseStatus.Expired;
                }
                clientId = clientField;
                expiryDate = expiry;
                return LicenseStatus.Valid;
            }
            catch (Exception ex)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652729), new object[0]);
                Logger.LogExceptionWithMessage(StringTable.LookupString(130653138), ex);
            }
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653138), ex);
        }
        return status;
    }

    /// <summary>
    /// Verifies a signed value pair read through ReadAttributes and checks the expiry date embedded
    /// in the signed text. It returns false when the stored key is empty, when either value is
    /// missing, when the signature fails, or when the date is passed or cannot be parsed. A
    /// temporary file is opened at the start and is disposed and deleted only on the path after a
    /// good signature.
    /// </summary>
    internal static bool VerifyLicenseFile()
    {
        string tempFile = Path.GetTempFileName();
        FileStream tempStream = new FileStream(tempFile, FileMode.OpenOrCreate);
        bool valid = false;
        string publicKey = StringTable.LookupString(130648051);
        if (!string.IsNullOrEmpty(publicKey))
        {
            string[] values = ReadAttributes(StringTable.LookupString(130653135), StringTable.LookupString(130653158), new string[] { StringTable.LookupString(130653076), StringTable.LookupString(130653081) });
            if (values != null && values.Length == 2 && !string.IsNullOrEmpty(values[0]) && !string.IsNullOrEmpty(values[1]))
            {
                // The stored key is base64 of XML key text, the form that
                // RSACryptoServiceProvider.FromXmlString reads.
                publicKey = Encoding.ASCII.GetString(Convert.FromBase64String(publicKey));
                byte[] signatureBytes = Convert.FromBase64String(values[1]);
                byte[] dataBytes = Encoding.ASCII.GetBytes(values[0]);
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(publicKey);
                valid = rsa.VerifyData(dataBytes, new SHA1CryptoServiceProvider(), signatureBytes);
                if (valid)
                {
                    // The date starts after the first 49 characters of the signed text. A shorter
                    // text makes Substring throw here, outside the try, so the exception reaches
                    // the caller.
                    string dateText = values[0].Substring(49);
                    try
                    {
                        // This date is month/day/year, unlike the year/month/day order in the
                        // validators.
                        string[] dateParts = dateText.Split('/');
                        int year = 0;
                        int month = 0;
                        int day = 0;
                        if (!int.TryParse(dateParts[0], out month))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648964), new object[] { dateParts[0] });
                            return false;
                        }
                        if (!int.TryParse(dateParts[1], out day))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648996), new object[] { dateParts[1] });
                            return false;
                        }
                        if (!int.TryParse(dateParts[2], out year))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648922), new object[] { dateParts[2] });
                            return false;
                        }
                        DateTime expiry = new DateTime(year, month, day);
                        // Midnight of the given date already counts as expired, because the test
                        // uses greater-than-or-equal.
                        if (DateTime.Now >= expiry)
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652729), new object[0]);
                        Logger.LogExceptionWithMessage(StringTable.LookupString(130653059), ex);
                    }
                    tempStream.Dispose();
                    valid = true;
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogExceptionWithMessage(StringTable.LookupString(130653059), ex);
                    }
                }
            }
        }
        return valid;
    }

    /// <summary>
    /// Follows the same server, registry and assembly order as ValidateStoredLicense, but checks
    /// through ValidateLicenseKey. Only an empty reply counts as a failed download, no message is
    /// shown after success, and there is no interval output.
    /// </summary>
    internal static LicenseStatus CheckLicenseStatus(out string clientId, out DateTime expiryDate, out string systemKey, out string registeredKey, out EntryKind packageType)
    {
        string licenseData = null;
        string signature = null;
        string publicKey = null;
        LicenseStatus status = LicenseStatus.Invalid;
        bool blocked = IntegrityChecker.IsFlagged(StringTable.LookupString(130614342));
        clientId = null;
        expiryDate = DateTime.Now.AddDays(-1d);
        systemKey = null;
        registeredKey = null;
        packageType = EntryKind.Invalid;
        string storedKey = null;
        string machineKey = RegistryLicense.GetOrCreateKey(out storedKey);
        string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        string url = AppPaths2.BuildLicenseUrl(machineKey, version, ProductId.ToString());
        string response = WebDownloader.DownloadString(url);
        bool fromRegistry = false;

        if (blocked)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130647200), new object[0]);
        }
        else
        {
            bool tryFallback = true;
            if (string.IsNullOrEmpty(response))
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130647505), new object[0]);
                response = RegistryLicense.LoadLicense(out storedKey);
                if (string.IsNullOrEmpty(response))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130647525), new object[0]);
                }
                else
                {
                    fromRegistry = true;
                }
            }

            if (!string.IsNullOrEmpty(response))
            {
                string[] parts = response.Split(';');
                if (parts.Length >= 5)
                {
                    string separator = StringTable.LookupString(130640069);
                    licenseData = string.Concat(new string[] { parts[0], separator, parts[1], separator, parts[2], separator, parts[3] });
                    signature = parts[4];
                    publicKey = StringTable.LookupString(130647437);
                    status = ValidateLicenseKey(out clientId, out expiryDate, out systemKey, out registeredKey, out packageType, licenseData, signature, publicKey);
                    if (status == LicenseStatus.Valid)
                    {
                        if (!fromRegistry)
                        {
                            RegistryLicense.SaveLicense(response);
                        }
                        tryFallback = false;
                    }
                    else if (parts.Length > 5)
                    {
                        string message = parts[5];
                        if (!string.IsNullOrEmpty(message))
                        {
                            MessageBox.Show(message, StringTable.LookupString(130647670));
                        }
                        tryFallback = false;
                    }
                }
            }

            if (tryFallback)
            {
                bool loaded = false;
                try
                {
                    string assemblyPath = IntegrityChecker.GetInstallDirectory();
                    assemblyPath = Path.Combine(assemblyPath, StringTable.LookupString(130647661));
                    Assembly licenseAssembly = Assembly.LoadFile(assemblyPath);
                    Type licenseType = licenseAssembly.GetType(StringTable.LookupString(130647577), true, true);
                    PropertyInfo property = licenseType.GetProperty(StringTable.LookupString(130647594), BindingFlags.Static | BindingFlags.Public);
                    licenseData = property.GetValue(licenseType, null).ToString();
                    property = licenseType.GetProperty(StringTable.LookupString(130648003), BindingFlags.Static | BindingFlags.Public);
                    signature = property.GetValue(licenseType, null).ToString();
                    loaded = true;
                }
                catch (Exception)
                {
                }
                if (loaded)
                {
                    publicKey = StringTable.LookupString(130648051);
                    status = ValidateLicenseKey(out clientId, out expiryDate, out systemKey, out registeredKey, out packageType, licenseData, signature, publicKey);
                }
            }
        }

        if (string.IsNullOrEmpty(systemKey) || string.IsNullOrEmpty(registeredKey))
        {
            systemKey = RegistryLicense.GetOrCreateKey(out storedKey);
            status = LicenseStatus.Invalid;
            registeredKey = systemKey;
            expiryDate = DateTime.Now.AddDays(-1d);
        }
        return status;
    }

    /// <summary>
    /// Differs from RefreshLicenseKey in two ways. The signature is always checked, and a key field
    /// equal to the stored string skips the machine-key match instead of failing. That bypass is
    /// refused for lifetime packages, so only dated records can pass with that key field, and they
    /// still go through the date check.
    /// </summary>
    internal static LicenseStatus ValidateLicenseKey(out string clientId, out DateTime expiryDate, out string systemKey, out string registeredKey, out EntryKind packageType, string licenseData, string signature, string publicKey)
    {
        string storedKey = null;
        LicenseStatus status = LicenseStatus.Invalid;
        clientId = null;
        expiryDate = DateTime.Now.AddDays(-1d);
        systemKey = RegistryLicense.GetOrCreateKey(out storedKey);
        registeredKey = null;
        packageType = EntryKind.Invalid;
        try
        {
            Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130652556), new object[] { licenseData });
            bool valid = VerifySignature(licenseData, signature, publicKey);
            if (!valid)
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130652603), new object[] { signature, publicKey });
                return status;
            }

            string[] fields = licenseData.Split(';');
            if (fields == null || fields.Length != 4)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652487), new object[0]);
                return status;
            }
            string keyField = fields[0];
            string dateField = fields[1];
            string clientField = fields[2];
            string kindField = fields[3];
            int kindValue = -1;
            if (!int.TryParse(kindField, out kindValue))
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652513), new object[0]);
                return status;
            }
            if (kindValue < 0 || kindValue >= 1073741824)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652513), new object[0]);
                return status;
            }
            packageType = (EntryKind)kindValue;
            registeredKey = systemKey;
            if (keyField != StringTable.LookupString(130652431))
            {
                if (string.Compare(systemKey, keyField, true) != 0)
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130652452), new object[] { systemKey, keyField });
                    registeredKey = systemKey;
                    return status;
                }
            }
            else if ((packageType & EntryKind.LifeTimePackage) == EntryKind.LifeTimePackage)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130653104), new object[0]);
                registeredKey = systemKey;
                return status;
            }

            if ((packageType & EntryKind.LifeTimePackage) == EntryKind.LifeTimePackage)
            {
                if (CurrentLevel != LicenseLevel.Lifetime)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652868), new object[0]);
                    registeredKey = systemKey;
                    MessageBox.Show(StringTable.LookupString(130653022), StringTable.LookupString(130620167));
                    return status;
                }
                clientId = clientField;
                expiryDate = DateTime.Now.AddDays(30d);
                return LicenseStatus.Valid;
            }
            if (CurrentLevel == LicenseLevel.Lifetime)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652766), new object[0]);
                registeredKey = systemKey;
                MessageBox.Show(StringTable.LookupString(130652696), StringTable.LookupString(130620167));
                return status;
            }

            try
            {
                DateTime today = DateTime.Now;
                string[] dateParts = dateField.Split('/');
                int year = 0;
                int month = 0;
                int day = 0;
                if (!int.TryParse(dateParts[0], out year))
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648922), new object[] { dateParts[2] });
                    return status;
                }
                if (!int.TryParse(dateParts[1], out month))
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648964), new object[] { dateParts[0] });
                    return status;
                }
                if (!int.TryParse(dateParts[2], out day))
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648996), new object[] { dateParts[1] });
                    return status;
                }
                DateTime expiry = new DateTime(year, month, day);
                if (today.Year == 2000)
                {
                    VersionDateReader.CheckTempAccess();
                    return status;
                }
                if (today < DateTime.Now)
                {
                    today = DateTime.Now;
                }
                if (today > expiry)
                {
                    return LicenseStatus.Expired;
                }
                clientId = clientField;
                expiryDate = expiry;
                return LicenseStatus.Valid;
            }
            catch (Exception ex)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130652729), new object[0]);
                Logger.LogExceptionWithMessage(StringTable.LookupString(130653138), ex);
            }
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653138), ex);
        }
        return status;
    }

    /// <summary>
    /// Formats the request key with the current tick count, encrypts it with the stored parameters,
    /// and posts it to the verify URL. The raw reply is returned through response. The result is
    /// true only when the reply equals the stored string, ignoring case; a failed post yields null,
    /// which never matches.
    /// </summary>
    internal static bool FetchServerHash(string requestKey, out string response)
    {
        bool matched = false;
        response = null;
        string url = AppPaths2.GetVerifyUrl();
        string payload = string.Format(StringTable.LookupString(130653051), requestKey, DateTime.Now.Ticks);
        byte[] encrypted = SymmetricDecryptor.EncryptToBytes(payload, StringTable.LookupString(130653033), StringTable.LookupString(130652929), StringTable.LookupString(130619195), 2, StringTable.LookupString(130652985), 256);
        string reply = PostRequest(url, encrypted);
        response = reply;
        if (string.Compare(reply, StringTable.LookupString(130653398), true) == 0)
        {
            matched = true;
        }
        return matched;
    }

    /// <summary>
    /// Builds the key fresh through GetMachineKey(true), without reading or filling the shared
    /// cache. Products 0 and above 50 receive the scrambled form.
    /// </summary>
    internal static string GetEncodedMachineKey()
    {
        string key = GetMachineKey(true);
        if (ProductId == 0 || ProductId > 50)
        {
            key = ScrambleKey(key);
        }
        return key;
    }

    /// <summary>
    /// Goes through GetMachineKey(false), so it may return a key already cached by
    /// GetMachineFingerprint or GetSecondaryFingerprint before the scramble is applied.
    /// </summary>
    internal static string GetRawMachineKey()
    {
        string key = GetMachineKey(false);
        if (ProductId == 0 || ProductId > 50)
        {
            key = ScrambleKey(key);
        }
        return key;
    }

    /// <summary>
    /// Starts from GetSecondaryFingerprint, which returns the shared cached key when one exists,
    /// and then applies the same scrambling rule.
    /// </summary>
    internal static string GetSecondaryMachineKey()
    {
        string key = GetSecondaryFingerprint();
        if (ProductId == 0 || ProductId > 50)
        {
            key = ScrambleKey(key);
        }
        return key;
    }

    /// <summary>
    /// Unlike the other key builders, this one never caches. It adds the four hardware hashes to
    /// the averaged creation ticks of the system and program-files folders, instead of mixing them
    /// through CombineHashes. If reading the hashes fails, the folder number alone is used.
    /// </summary>
    internal static string BuildDeviceFingerprint()
    {
        string[] folders = new string[3];
        folders[0] = Environment.SystemDirectory;
        folders[1] = Environment.GetFolderPath(Environment.SpecialFolder.System);
        folders[2] = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        long value = SumDirectoryTicks(folders);
        try
        {
            int diskHash = MachineFingerprint.GetDiskSerialHash(null);
            int processorHash = MachineFingerprint.GetProcessorIdHash();
            int boardHash = MachineFingerprint.GetBoardIdHash();
            int macHash = MachineFingerprint.GetMacAddressHash();
            // The four hashes are summed as int values before that sum is added to the long total.
            value += diskHash + processorHash + boardHash + macHash;
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653380), ex);
        }
        return ToKeyString(value, Alphabet);
    }

    /// <summary>
    /// Mixes the disk, processor, board and MAC hashes. When any of them throws, it uses the two
    /// system folders' averaged creation ticks instead. The result is cached, and because the cache
    /// check tests for empty text, a stored key is reused for the rest of the process.
    /// </summary>
    internal static string GetSystemKey()
    {
        if (!string.IsNullOrEmpty(systemKeyCache))
        {
            return systemKeyCache;
        }
        long value = 0L;
        try
        {
            int diskHash = MachineFingerprint.GetDiskSerialHash(null);
            int processorHash = MachineFingerprint.GetProcessorIdHash();
            int boardHash = MachineFingerprint.GetBoardIdHash();
            int macHash = MachineFingerprint.GetMacAddressHash();
            value = CombineHashes(diskHash, processorHash, boardHash, macHash);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653380), ex);
            value = SumDirectoryTicks(new string[] { Environment.SystemDirectory, Environment.GetFolderPath(Environment.SpecialFolder.System) });
        }
        string key = ToKeyString(value, StringTable.LookupString(130649556));
        systemKeyCache = key;
        return key;
    }

    /// <summary>
    /// Like GetSystemKey, but without the MAC hash: the fourth input to CombineHashes is 0.
    /// </summary>
    internal static string GetDeviceKey()
    {
        if (!string.IsNullOrEmpty(deviceKeyCache))
        {
            return deviceKeyCache;
        }
        long value = 0L;
        try
        {
            int diskHash = MachineFingerprint.GetDiskSerialHash(null);
            int processorHash = MachineFingerprint.GetProcessorIdHash();
            int boardHash = MachineFingerprint.GetBoardIdHash();
            value = CombineHashes(diskHash, processorHash, boardHash, 0);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653380), ex);
            value = 0L;
        }
        // ToKeyString emits nothing on any pass for a value of zero, so a zero or negative
        // combination is replaced by the folder-based number.
        if (value <= 0L)
        {
            value = SumDirectoryTicks(GetFallbackFolders());
        }
        string key = ToKeyString(value, StringTable.LookupString(130649556));
        deviceKeyCache = key;
        return key;
    }

    /// <summary>
    /// Uses the adapter hash in place of the disk hash. It shares fingerprintCache with
    /// GetMachineKey(false) and GetSecondaryFingerprint, so whichever runs first decides the key
    /// that all three return.
    /// </summary>
    internal static string GetMachineFingerprint()
    {
        if (!string.IsNullOrEmpty(fingerprintCache))
        {
            return fingerprintCache;
        }
        long value = 0L;
        try
        {
            int adapterHash = MachineFingerprint.GetAdapterIdHash();
            int processorHash = MachineFingerprint.GetProcessorIdHash();
            int boardHash = MachineFingerprint.GetBoardIdHash();
            value = CombineHashes(adapterHash, processorHash, boardHash, 0);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653380), ex);
            value = 0L;
        }
        if (value <= 0L)
        {
            value = SumDirectoryTicks(GetFallbackFolders());
        }
        string key = ToKeyString(value, StringTable.LookupString(130649556));
        fingerprintCache = key;
        return key;
    }

    /// <summary>
    /// With refresh set to true, the shared cache is neither read nor written, and refresh is
    /// passed on to GetFallbackHash. With refresh set to false, a cached key from any of the three
    /// sharing methods is returned at once.
    /// </summary>
    internal static string GetMachineKey(bool refresh)
    {
        if (!refresh && !string.IsNullOrEmpty(fingerprintCache))
        {
            return fingerprintCache;
        }
        long value = 0L;
        try
        {
            int fallbackHash = MachineFingerprint.GetFallbackHash(refresh);
            int processorHash = MachineFingerprint.GetProcessorIdHash();
            int boardHash = MachineFingerprint.GetBoardIdHash();
            value = CombineHashes(fallbackHash, processorHash, boardHash, 0);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653380), ex);
            value = 0L;
        }
        if (value <= 0L)
        {
            value = SumDirectoryTicks(GetFallbackFolders());
        }
        // Products above 75 rescale the value, dividing first in integer arithmetic. For example,
        // with ProductId 80 and value 730, the result is 730 / 73 = 10, then 10 * 80 = 800. The
        // divisor is at least 69 here, so it is never zero.
        if (ProductId > 75)
        {
            try
            {
                value = value / (ProductId - 7) * ProductId;
            }
            catch
            {
            }
        }
        string key = ToKeyString(value, StringTable.LookupString(130649556));
        if (!refresh)
        {
            fingerprintCache = key;
        }
        return key;
    }

    /// <summary>
    /// Same steps as GetMachineKey(false), but with the trimmed adapter hash. Because it returns
    /// fingerprintCache when set, its result equals whichever sharing method filled the cache
    /// first.
    /// </summary>
    internal static string GetSecondaryFingerprint()
    {
        if (!string.IsNullOrEmpty(fingerprintCache))
        {
            return fingerprintCache;
        }
        long value = 0L;
        try
        {
            int adapterHash = MachineFingerprint.GetAdapterIdHashTrimmed();
            int processorHash = MachineFingerprint.GetProcessorIdHash();
            int boardHash = MachineFingerprint.GetBoardIdHash();
            value = CombineHashes(adapterHash, processorHash, boardHash, 0);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653380), ex);
            value = 0L;
        }
        if (value <= 0L)
        {
            value = SumDirectoryTicks(GetFallbackFolders());
        }
        if (ProductId > 75)
        {
            try
            {
                value = value / (ProductId - 7) * ProductId;
            }
            catch
            {
            }
        }
        string key = ToKeyString(value, StringTable.LookupString(130649556));
        fingerprintCache = key;
        return key;
    }

    /// <summary>
    /// Decodes the base64 key into XML key text and loads it into RSA. It then checks the base64
    /// signature against the ASCII bytes of data using SHA1. Bad base64, bad XML or any other
    /// exception is logged and gives false rather than propagating.
    /// </summary>
    public static bool VerifySignature(string data, string signature, string publicKey)
    {
        bool valid = false;
        try
        {
            publicKey = Encoding.ASCII.GetString(Convert.FromBase64String(publicKey));
            byte[] signatureBytes = Convert.FromBase64String(signature);
            byte[] dataBytes = Encoding.ASCII.GetBytes(data);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKey);
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130653428), new object[0]);
            valid = rsa.VerifyData(dataBytes, new SHA1CryptoServiceProvider(), signatureBytes);
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130653422), new object[0]);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130653322), ex);
            valid = false;
        }
        return valid;
    }

    /// <summary>
    /// Sends the bytes as the request body with the stored method and content type, and returns the
    /// whole response body as text. Any exception, including an HTTP error status, returns null.
    /// </summary>
    private static string PostRequest(string url, byte[] data)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = StringTable.LookupString(130633415);
            request.ContentType = StringTable.LookupString(130632308);
            request.ContentLength = data.Length;
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(data, 0, data.Length);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream());
            string result = reader.ReadToEnd();
            return result;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Unlike BuildDeviceFingerprint, the third folder here is the desktop directory rather than
    /// program files.
    /// </summary>
    private static string[] GetFallbackFolders()
    {
        string[] folders = new string[3];
        folders[0] = Environment.SystemDirectory;
        folders[1] = Environment.GetFolderPath(Environment.SpecialFolder.System);
        folders[2] = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        return folders;
    }

    /// <summary>
    /// Averages the UTC creation ticks of the folders that exist, dividing each term by the count
    /// before adding. For example, two folders with ticks 1000 and 1003 give 500 + 501 = 1001. When
    /// no folder exists, the count is 0 and the second loop adds nothing, so no division happens
    /// and the result is 0.
    /// </summary>
    private static long SumDirectoryTicks(string[] folders)
    {
        long count = 0L;
        long total = 0L;
        foreach (string folder in folders)
        {
            if (Directory.Exists(folder))
            {
                count++;
            }
        }
        foreach (string folder in folders)
        {
            if (Directory.Exists(folder))
            {
                DirectoryInfo info = new DirectoryInfo(folder);
                long ticks = info.CreationTimeUtc.Ticks;
                total += ticks / count;
            }
        }
        return total;
    }

    /// <summary>
    /// Adds the four inputs, then adds each input shifted left by 8, 16, 24 and 32 bits, taking
    /// absolute values along the way. For example, inputs 1, 2, 3 and 0 give 6, then 262, then
    /// 131334, then 50462982, and the final step adds 0. The inputs are long, so the 32-bit shift
    /// keeps its high bits.
    /// </summary>
    private static long CombineHashes(long first, long second, long third, long fourth)
    {
        long value = first + second + third + fourth;
        value = Math.Abs(value) + Math.Abs(first << 8);
        value = Math.Abs(value) + Math.Abs(second << 16);
        value = Math.Abs(value) + Math.Abs(third << 24);
        value = Math.Abs(value) + Math.Abs(fourth << 32);
        value = Math.Abs(value);
        return value;
    }

    /// <summary>
    /// Writes the value in base N, where N is the alphabet length, least significant digit first.
    /// While the text is shorter than 16 characters, it multiplies that pass's starting value by 7
    /// and appends another run, then cuts the text to 16 characters. For example, with 10
    /// characters and value 12345, the digit positions are 5,4,3,2,1, then from 86415 they are
    /// 5,1,4,6,8, then from 604905 they are 5,0,9,4,0,6, which makes exactly 16.
    /// </summary>
    private static string ToKeyString(long value, string alphabet)
    {
        string result = string.Empty;
        while (true)
        {
            long start = value;
            while (value > 0L)
            {
                result = string.Concat(result, alphabet[(int)(value % alphabet.Length)]);
                value /= alphabet.Length;
            }
            if (result.Length >= 16)
            {
                break;
            }
            // A negative value emits nothing on its first pass, so multiplying by 7 and flipping
            // the sign below gives the next pass a positive number to encode.
            value = start * 7L;
            if (value < 0L)
            {
                value *= -1L;
            }
        }
        // The last pass can go past 16 characters, and only the first 16 are kept.
        if (result.Length > 16)
        {
            result = result.Substring(0, 16);
        }
        return result;
    }
}
