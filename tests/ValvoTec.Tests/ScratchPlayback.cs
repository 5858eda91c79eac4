using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;
using ValvoTec.Service;
using Xunit;
using Xunit.Abstractions;

namespace ValvoTec.Tests
{
    [Collection("Database")]
    public class ScratchPlayback
    {
        private readonly ITestOutputHelper _out;
        public ScratchPlayback(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Probe()
        {
            var m = new Mock<ValvoTec.Core.ViewModel.ISmartSearchRegularViewModel>().Object;
            _out.WriteLine("mock ok " + m.GetType());
            var r = new Mock<ValvoTec.Core.ViewModel.ICameraSmartSearchViewModel>().Object;
            _out.WriteLine("mock2 ok " + r.GetType());
        }

        [Fact]
        public void Scratch()
        {
            Assert.NotNull(TestDatabase.Directory);
            var builder = new ContainerBuilder();
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency();
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            builder.RegisterInstance(Mock.Of<ISystemSettingsService>(s => s.GetCurrentSettings() == new SystemSettings()));
            builder.RegisterInstance(Mock.Of<IP2PSDK>());
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            builder.RegisterType<DeviceService>().As<IDeviceService>().InstancePerDependency();
            var c = builder.Build();
            var ds = c.Resolve<IDeviceService>();
            var device = ds.ConnectDevice(new Device { Name = "sim" + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex }).Result;
            _out.WriteLine("status " + device.ConnectionStatus + " ch " + device.Channels.Count);
            var ch = device.Channels[0];
            _out.WriteLine("ch.Device " + (ch.Device != null));
            var now = DateTime.Now;
            var files = ds.GetRecordFileList(ch, now.AddHours(-5), now, new List<RecordFileType> { RecordFileType.All }, CancellationToken.None, TimelineType.DevicePlayBack).Result;
            foreach (var f in files) _out.WriteLine($"{f.StartDate} {f.EndDate} {f.RecordFileType}");
            var times = new List<DateTime>();
            ds.StartExternalPlayback(new IntPtr(7), ch, files[0].StartDate, files[0].EndDate, files, null, false, StreamType.Sub, t => { lock (times) times.Add(t); }).Wait();
            Thread.Sleep(1500);
            lock (times) _out.WriteLine("times " + times.Count + " " + (times.Count > 0 ? times.First() + " .. " + times.Last() : ""));
            ds.SetExternalPlaybackSpeed(ch, new IntPtr(7), 4f, 1);
            Thread.Sleep(1000);
            lock (times) _out.WriteLine("times " + times.Count + " " + (times.Count > 0 ? times.Last().ToString() : ""));
            ds.PauseOrResumePlayback(new IntPtr(7), true, ch);
            Thread.Sleep(600);
            
            Thread.Sleep(600);
            
            ds.StopExternalPlayback(ch, new IntPtr(7)).Wait();
            var frames = ds.GetSmartSearchFrames(ch, now.AddHours(-5), now, CancellationToken.None).Result;
            _out.WriteLine("frames " + (frames == null ? "null" : frames.Count.ToString()));
            if (frames != null) foreach (var fr in frames) _out.WriteLine($"{fr.IsRecordFileOnly} {fr.RecordFile?.StartDate} {fr.RecordFile?.EndDate} {fr.EventTime}");
            var ok = ds.StartPlaybackDownloadByTime(device, ch, files[0].StartDate, files[0].StartDate.AddSeconds(3), StreamType.Sub).Result;
            _out.WriteLine("download " + ok);
            Thread.Sleep(2000);
            var v = ds.GetAllVideos();
            foreach (var vid in v) _out.WriteLine($"{vid.VideoSrc} {vid.IsDownloading} {(File.Exists(vid.VideoSrc) ? new FileInfo(vid.VideoSrc).Length : -1)}");
        }
    }
}
