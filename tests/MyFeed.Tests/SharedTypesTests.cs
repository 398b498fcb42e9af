using System;
using System.IO;
using System.Threading;
using Xunit;

[Collection("EventRouter")]
public class SharedTypesTests
{
    private sealed class RecordingHost : DataProviderBase
    {
        internal EventKind LastKind;

        public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
        {
            this.LastKind = kind;
            return code * 2;
        }
    }

    [Fact]
    public void ConfigStore2ReadsBackWhatItWrote()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        File.WriteAllText(path, "<settings/>");
        string saved = ConfigStore2.FilePath;
        ConfigStore2.FilePath = path;
        try
        {
            Assert.True(ConfigStore2.WriteAttributes("store", "proxy", new[] { "host", "port" }, new[] { "h1", "80" }));
            Assert.True(ConfigStore2.WriteAttributes("store", "proxy", new[] { "port" }, new[] { "8080" }));
            Assert.Equal(new[] { "h1", "8080", null }, ConfigStore2.ReadAttributes("store", "proxy", new[] { "host", "port", "user" }));
            Assert.Equal(new string[] { null }, ConfigStore2.ReadAttributes("store", "other", new[] { "host" }));
        }
        finally
        {
            ConfigStore2.FilePath = saved;
            File.Delete(path);
        }
    }

    [Fact]
    public void EventRouterReachesTheRegisteredMainForm()
    {
        RecordingHost form = new RecordingHost();
        EventRouter.Register(form);
        try
        {
            Assert.Equal(42, EventRouter.CallMainForm(EventKind.GetWatchlist, 21, this, null));
            Assert.Equal(EventKind.GetWatchlist, form.LastKind);

            ManualResetEvent called = new ManualResetEvent(false);
            DispatchAsyncResult job = EventRouter.BeginCallMainForm(r => called.Set(), null, EventKind.Backfill_Int, 5, this, null);
            Assert.True(called.WaitOne(5000));
            Assert.Equal(10, job.GetExtraState());
        }
        finally
        {
            EventRouter.Register(null);
        }
        Assert.Null(EventRouter.CallMainForm(EventKind.GetWatchlist, 1, this, null));
    }
}
