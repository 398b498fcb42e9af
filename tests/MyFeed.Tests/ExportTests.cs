using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using METALIBLib;
using Xunit;

public class ExportTests
{
    private static string TempFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        return folder;
    }

    private static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    [Fact]
    public void EndOfDayLinesImportIntoThePriceFolderOneBarPerDate()
    {
        string folder = TempFolder();
        // The writer as its constructor leaves it once the registration, a COM object, has passed.
        ZenranixWriter2 writer = (ZenranixWriter2)FormatterServices.GetUninitializedObject(typeof(ZenranixWriter2));
        MLWriterClass ml = new MLWriterClass();
        ml.CreateDirectory(folder);
        SetField(writer, "_ZenraNixDirectory", folder);
        SetField(writer, "_MLWriter", ml);
        SetField(writer, "_ZenraNixInitialized", true);
        // The lines as the end-of-day writers make them: symbol, name, date, four prices, volume.
        string csv = Path.Combine(folder, "eod.csv");
        File.WriteAllLines(csv, new[]
        {
            "INFY,Infosys,3/4/2024,1640.5,1650.5,1662,1655.25,120000",
            "INFY,Infosys,3/5/2024,1650,1655,1670,1668,98000",
            "INFY,Infosys,3/5/2024,1651,1656,1671,1669,99000",
            "TCS,Tata Consultancy,3/5/2024,3990,4000.5,4021,4010,45000",
        });

        Logger.SetEnabled(false);
        try
        {
            writer.ImportCsvFile(csv);
            writer.Dispose();
        }
        finally
        {
            Logger.SetEnabled(true);
        }

        Assert.Equal(new List<string> { "INFY", "TCS" }, writer.ReadSymbolList());
        Assert.Equal(new[] { 20240304, 20240305 }, writer.GetDayDates("INFY"));
        Assert.Equal(new[] { 20240305 }, writer.GetDayDates("TCS"));
    }

    [Fact]
    public void ZipExtractorUnpacksSubfoldersAndThrowsOnADamagedArchive()
    {
        string source = TempFolder();
        Directory.CreateDirectory(Path.Combine(source, "eq"));
        File.WriteAllText(Path.Combine(source, "eq", "bhav.csv"), "INFY,1650.5");
        string zip = Path.Combine(TempFolder(), "day.zip");
        new FastZip().CreateZip(zip, source, true, null);
        string target = Path.Combine(TempFolder(), "out");

        ZipExtractor.ExtractArchive(zip, target, null, false);

        Assert.Equal("INFY,1650.5", File.ReadAllText(Path.Combine(target, "eq", "bhav.csv")));
        byte[] damaged = File.ReadAllBytes(zip);
        Array.Resize(ref damaged, damaged.Length / 2);
        File.WriteAllBytes(zip, damaged);
        Assert.ThrowsAny<Exception>(() => ZipExtractor.ExtractArchive(zip, target, null, false));
    }
}
