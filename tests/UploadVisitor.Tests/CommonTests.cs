/*
 * Exercises the app's shared helpers: update checking and downloading, help-copy lookup, hourly
 * file logging and string and time extensions, XML settings round-trips, timestamped stream
 * writing, skinned label painting, rounded-rectangle paths, and the login-dependent URL constants.
 * Tests that depend on server answers first call StandIns.Reset, sometimes with a JSON config, so
 * each one starts from a known server state. The assembly turns off test parallelization, so these
 * resets and the static Constant values are never changed by two tests at once.
 */
using FSkin;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using UploadVisitor.Common;
using UploadVisitor.Model;
using UploadVisitor.UI;
using Xunit;

namespace UploadVisitor.Tests
{
    public class CommonTests
    {
        [Fact]
        public void UpdateCheckComparesWithTheLatestVersion()
        {
            // The assertions expect the running build's version to be older than 9.0.0 and not
            // older than 1.0.0.
            StandIns.Reset("{\"latest_version\":\"9.0.0\"}");
            Assert.True(UpdateHandle.checkVersionNeedUpdate());
            StandIns.Reset("{\"latest_version\":\"1.0.0\"}");
            Assert.False(UpdateHandle.checkVersionNeedUpdate());
            // With no config, the server reports no latest version, and the check must then answer
            // false without throwing.
            StandIns.Reset();
            Assert.False(UpdateHandle.checkVersionNeedUpdate());
        }

        [Fact]
        public void DownloadRaisesProgressAndCompletion()
        {
            StandIns.Reset("{\"files\":{\"/download/new.txt\":\"new version\"}}");
            string save = Path.GetTempFileName();
            var progress = new ManualResetEvent(false);
            var done = new ManualResetEvent(false);
            // The callbacks only set events because they can fire on another thread, and the test
            // thread waits on those events instead of sleeping.
            UpdateHandle.StartAsyncDownLoad(new SynFileInfo
            {
                DownPath = UpdateHandle.UpdateUrl + "download/new.txt",
                SavePath = save,
                DownloadProgressChanged = (s, e) => progress.Set(),
                DownloadFileCompleted = (s, e) => done.Set(),
            });
            // Completion gets the long 15 s wait, and progress must have fired by then, so its 5 s
            // wait is only a short extra allowance.
            Assert.True(done.WaitOne(15000));
            Assert.True(progress.WaitOne(5000));
            Assert.Equal("new version", File.ReadAllText(save));
        }

        [Fact]
        public void HelpCopyIsCheckedPerSid()
        {
            StandIns.Reset("{\"help_sids\":[\"s1\"]}");
            Assert.True(Expands.CheckHelpCopy("s1"));
            Assert.False(Expands.CheckHelpCopy("s2"));
        }

        [Fact]
        public void ExpandsWritesLogsAndChecksDigits()
        {
            Expands.WriteLog("written by a test");
            // WriteLog appends to one file per hour, Log/log_yyyyMMddHH.txt, under the current
            // directory.
            Assert.Contains("written by a test", File.ReadAllText(Path.Combine(Environment.CurrentDirectory, "Log", $"log_{DateTime.Now:yyyyMMddHH}.txt")));
            Assert.True("0123".IsDigits());
            Assert.False("12a".IsDigits());
            // An empty string does not count as digits.
            Assert.False("".IsDigits());
            // ToTimeStampMs must equal local now in Unix milliseconds, within a tolerance of 1000
            // ms.
            Assert.Equal(DateTimeOffset.Now.ToUnixTimeMilliseconds(), DateTime.Now.ToTimeStampMs(), 1000.0);
        }

        /// <summary>
        /// Settings is public, with a parameterless constructor and public read-write properties,
        /// which XmlSerializer needs.
        /// </summary>
        public class Settings
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void XmlSavesAndLoads()
        {
            string file = Path.GetTempFileName();
            SerializeHandle.XMLSerialize(new Settings { Name = "n", Count = 3 }, file);
            Settings back = SerializeHandle.XMLDeSerialize<Settings>(file);
            Assert.Equal("n", back.Name);
            Assert.Equal(3, back.Count);
            // Malformed XML and a missing file must both come back as null rather than as an
            // exception.
            File.WriteAllText(file, "<broken");
            Assert.Null(SerializeHandle.XMLDeSerialize<Settings>(file));
            Assert.Null(SerializeHandle.XMLDeSerialize<Settings>(file + ".missing"));
        }

        [Fact]
        public void WriterStampsEachLine()
        {
            var stream = new MemoryStream();
            using (var writer = new StreamWriterWithTimestamp(stream))
            {
                writer.Write("a");
                writer.WriteLine("b");
            }
            // Each Write call gets its own [yyyy-MM-dd HH:mm:ss] stamp even with no newline
            // between calls, and only WriteLine adds the line break. A UTF-8 byte-order mark is
            // trimmed if the writer emitted one.
            Assert.Matches(new Regex(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\] a\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\] b\r?\n$"), System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));
        }

        /// <summary>
        /// PaintedLabel calls the protected OnPaint on an offscreen bitmap with a white background,
        /// so tests can read pixels without showing a form.
        /// </summary>
        class PaintedLabel : FSkinLabel
        {
            public Bitmap Render()
            {
                var bitmap = new Bitmap(Width, Height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    OnPaint(new PaintEventArgs(g, ClientRectangle));
                }
                return bitmap;
            }
        }

        [Fact]
        public void SkinnedLabelDrawsItsBorderAndCutsItsText()
        {
            // With empty text, pixel (40,0) is the middle of the top edge: it is not red while
            // Border is off and must turn red once Border is on.
            var label = new PaintedLabel { Width = 80, Height = 24, BorderColor = Color.Red, Text = "" };
            Assert.NotEqual(Color.Red.ToArgb(), label.Render().GetPixel(40, 0).ToArgb());
            label.Border = true;
            Assert.Equal(Color.Red.ToArgb(), label.Render().GetPixel(40, 0).ToArgb());

            label.Border = false;
            // This text is far wider than the label's 80 px width.
            label.Text = "一段很长很长很长很长很长的文字";
            Bitmap cut = label.Render();
            var fitted = new PaintedLabel { Width = 80, Height = 24 };
            using (Graphics g = Graphics.FromImage(cut))
            {
                string text = label.Text;
                // The loop rebuilds the expected cut: it keeps one fewer character each pass and
                // appends "..." until the measured width is below the label width. The label's own
                // rendering must then match a label painted with that precomputed text, checked on
                // every second pixel.
                for (int i = text.Length - 1; i > 0 && g.MeasureString(text, label.Font).Width >= label.Width; i--)
                {
                    text = label.Text.Substring(0, i) + "...";
                }
                Assert.EndsWith("...", text);
                fitted.Text = text;
            }
            Bitmap expected = fitted.Render();
            for (int x = 0; x < cut.Width; x += 2)
                for (int y = 0; y < cut.Height; y += 2)
                    Assert.Equal(expected.GetPixel(x, y), cut.GetPixel(x, y));
        }

        [Fact]
        public void RoundRectStaysOnItsRectangle()
        {
            // With a corner radius of 5, the rounded path must keep exactly the 10,20,100,50
            // rectangle as its bounds.
            RectangleF bounds = FSkinUtils.DrawRoundRect(10, 20, 100, 50, 5).GetBounds();
            Assert.Equal(new RectangleF(10, 20, 100, 50), bounds);
        }

        [Fact]
        public void BaseUrlsFollowTheLoginType()
        {
            // A Txm login points WX_BASE and HelpUrl at the wireless base. A Txg logout leaves
            // WX_BASE unchanged, and only a Txg login switches to BaseUrl and the controller help
            // path.
            Login.OnTxgLoginInfoChanged(null, TxgLoginInfo.TxgLogin, LoginType.Txm);
            Assert.Equal(Constant.TXM_WIRELESS, Constant.WX_BASE);
            Assert.StartsWith(Constant.TXM_WIRELESS, Constant.HelpUrl);
            Login.OnTxgLoginInfoChanged(null, TxgLoginInfo.TxgLogout, LoginType.Txg);
            Assert.Equal(Constant.TXM_WIRELESS, Constant.WX_BASE);
            Login.OnTxgLoginInfoChanged(null, TxgLoginInfo.TxgLogin, LoginType.Txg);
            Assert.Equal(Constant.BaseUrl, Constant.WX_BASE);
            Assert.Equal($"{Constant.BaseUrl}TXMZonghengController/txmzhHelp", Constant.HelpUrl);
        }

        [Fact]
        public void RegHostIsSetOnce()
        {
            // RegHost may be assigned once per process, and RegisterUrl is built from it plus a
            // version query. A second assignment throws a plain Exception with a fixed message.
            Constant.RegHost = "http://reg.example/";
            Assert.Equal("http://reg.example/", Constant.RegHost);
            Assert.StartsWith("http://reg.example/loginui/fortxgReg?version=", Constant.RegisterUrl);
            Assert.Equal("重复设置 RegHost", Assert.Throws<Exception>(() => Constant.RegHost = "http://other.example/").Message);
        }
    }
}
