/*
 * Drives the forms end to end. The constructor takes a free loopback port, starts GameServer.exe
 * under mono on it and reads the first output line as the address. It then leaves a background
 * thread collecting every later line and opens A_YaMiaoFangYu through FrmMain's button. Each fact
 * fills controls by name, clicks buttons, pumps messages past the queued second, and checks either
 * the controls or the "sent" lines the server printed. Sent() must kill the server before reading
 * those lines, and Dispose closes the window and kills the server if it is still running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TRTools.Tests
{
    /// <summary>
    /// Each job run as a user runs it: a shown FrmMain, the form that its 压秒防御 button opens, and
    /// the stand-in game server from stubs/GameServer on a free loopback port.
    /// </summary>
    public class JobTests : IDisposable
    {
        const string Format = "yyyy-MM-dd HH:mm:ss";
        readonly Process server;
        /// <summary>
        /// Written by the reader thread and read by the test thread, so every access goes through
        /// lock.
        /// </summary>
        readonly List<string> printed = new List<string>();
        readonly Thread reader;
        readonly FrmMain main = new FrmMain();
        A_YaMiaoFangYu form;

        public JobTests()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the server
            // can bind that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // This blocks until the server is listening, because it prints its prefix only after
            // listener.Start.
            string address = server.StandardOutput.ReadLine();
            reader = new Thread(() =>
            {
                // ReadLine returns null once the server's output closes, which ends the thread.
                for (string line; (line = server.StandardOutput.ReadLine()) != null;)
                    lock (printed) printed.Add(line);
            });
            reader.Start();
            main.Show();
            OpenYaMiaoFangYu(address);
        }

        public void Dispose()
        {
            main.Close();
            // Sent() may already have killed the server.
            if (!server.HasExited) server.Kill();
        }

        void OpenYaMiaoFangYu(string address)
        {
            main.Controls["txtWebURL"].Text = address;
            ((Button)main.Controls["CmdYaMiaoFangYu"]).PerformClick();
            // Last picks the form just opened, because the constructor opens one and
            // StartOpensYaMiaoFangYuWithTheAddressTyped opens a second.
            form = Application.OpenForms.OfType<A_YaMiaoFangYu>().Last();
        }

        /// <summary>
        /// The Controls indexer searches only the form's direct children and returns null for an
        /// unknown name, so these helpers need the controls to sit directly on the form.
        /// </summary>
        Control C(string name) { return form.Controls[name]; }
        ListBox List(string name) { return (ListBox)form.Controls[name]; }
        void Click(string name) { ((Button)form.Controls[name]).PerformClick(); }

        /// <summary>Target (3|4), 50 minutes from the village, with 5 of t2 and 1 of t6.</summary>
        void Add(DateTime wanted)
        {
            // (3|4) is sqrt(9+16) = 5 fields away, and at 6 fields an hour that is 3000 s, shown
            // as 0:50:00.
            C("txtDestX").Text = "3";
            C("txtDestY").Text = "4";
            C("txtT22").Text = "5";
            C("txtDestTime").Text = wanted.ToString(Format);
            Click("CmdAdd");
        }

        /// <summary>Lets the form's timer tick until the given second has passed.</summary>
        static void PumpPast(DateTime second)
        {
            // The 1.5 s margin gives the timer at least one tick after the queued second has fully
            // passed.
            while (DateTime.Now < second.AddSeconds(1.5))
            {
                // No message loop runs in a test, so the form's timer fires only while DoEvents is
                // pumping.
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        string[] Sent()
        {
            // Killing the server closes its output and Join waits for the reader to finish, so the
            // list is complete before it is read.
            server.Kill();
            reader.Join();
            // Refusals print "refused: …", so only accepted sends are counted.
            lock (printed) return printed.Where(p => p.StartsWith("sent")).ToArray();
        }

        [Fact]
        public void StartOpensYaMiaoFangYuWithTheAddressTyped()
        {
            OpenYaMiaoFangYu("http://localhost:1/");
            Assert.True(form.Visible);
            Assert.Equal("http://localhost:1/", form.WebURL);
            Assert.Same(main, form.ParentA);
        }

        [Fact]
        public void AddQueuesTheSendSecondOnlyWhenTheWantedArrivalIsLater()
        {
            Add(DateTime.Now.AddHours(1));
            Assert.Equal("0:50:00", C("txtLength").Text);
            Assert.Matches(@"^\d\d:\d\d:\d\d$", C("txtDestTime_infact").Text);
            Assert.Equal(new object[] { "3|4" }, List("lstZM_Location").Items.Cast<object>());
            DateTime queued = DateTime.Parse((string)List("lstZMTime").Items.Cast<object>().Single());
            // Arrival wanted in 3600 s minus 3000 s of travel gives a send about 600 s from now.
            Assert.InRange(queued, DateTime.Now.AddSeconds(595), DateTime.Now.AddSeconds(605));

            Add(DateTime.Now.AddMinutes(40));
            // The 40 minutes wanted is shorter than the 50-minute travel, and the queue ends up
            // empty, including the first order's second.
            Assert.Empty(List("lstZMTime").Items);
        }

        [Fact]
        public void StartSendsTheOrderOnceAtTheQueuedSecond()
        {
            // 3003 s minus 3000 s of travel puts the queued second about 3 s from now.
            Add(DateTime.Now.AddSeconds(3003));
            DateTime queued = DateTime.Parse((string)List("lstZMTime").Items[0]);
            Click("CmdStart");
            PumpPast(queued);
            Assert.InRange(DateTime.Parse(C("txtCT").Text), queued, DateTime.Now);
            Assert.Empty(List("lstZMTime").Items);
            string sent = Assert.Single(Sent());
            // Add never sets c or t6, so c=2 and t6=1 come from the form itself.
            Assert.StartsWith("sent c=2 to (3|4): t1=0 t2=5 t3=0 t4=0 t5=0 t6=1 t7=0 ", sent);
        }

        [Fact]
        public void EndBeforeTheQueuedSecondSendsNothing()
        {
            Add(DateTime.Now.AddSeconds(3003));
            DateTime queued = DateTime.Parse((string)List("lstZMTime").Items[0]);
            Click("CmdStart");
            Application.DoEvents();
            Click("CmdEnd");
            PumpPast(queued);
            Assert.True(C("CmdStart").Enabled);
            Assert.Empty(Sent());
        }

        [Fact]
        public void ClearEmptiesTheOrderSoStartSendsNothing()
        {
            Add(DateTime.Now.AddSeconds(3003));
            DateTime queued = DateTime.Parse((string)List("lstZMTime").Items[0]);
            Click("CmdClear");
            Assert.Empty(List("lstZM").Items);
            Assert.Empty(List("lstZM_Location").Items);
            Assert.Empty(List("lstZMTime").Items);
            Click("CmdStart");
            PumpPast(queued);
            Assert.Empty(Sent());
        }
    }
}
