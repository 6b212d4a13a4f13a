/*
 * Tests the WriFreq transfer both directly over an opened SerialPort and through the
 * FormProgressBar dialog that FormMain uses. Run opens the port, lets a factory build a WriFreq,
 * calls DoIt and checks that transmitting has ended. Transfer shows the dialog, clicks Start and
 * pumps the message loop until the button is enabled again. Fields flattens AppData and every
 * channel into one string, so a write and read-back round trip is checked with one equality. The
 * tests share the "cable" collection, so xUnit does not run them in parallel.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using SYNOVEX.Properties;
using Xunit;

namespace SYNOVEX.Tests
{
    /// <summary>
    /// Reads and writes of the radio stand-in over the cable stand-in, through WriFreq.
    /// </summary>
    [Collection("cable")]
    public class TransferTests
    {
        [Fact]
        public void WriteThenReadThroughTheDialogsGivesBackEveryField()
        {
            Settings.Default.password = Cable.Password;
            FormMain main = new FormMain();
            AppData data = main.UploadData();
            // Index 5 is the sixth channel, which is why No is set to "6".
            CHInfoData ch = data.ChannelInfos[5];
            ch.No = "6";
            ch.RxFreq = "438.12500";
            ch.TxFreq = "430.02500";
            ch.Cts_dcs_decoder = "CTCSS/DCS";
            ch.Cts_dcs_encoder = "D023N";
            ch.FhssCode = "12345678";
            ch.TxPower = 0;
            ch.BandWide = ch.ScanAdd = ch.BusyLock = ch.Fhss = ch.Scram = 1;
            ch.LearnFhss = 0;
            data.Sql = 9;
            data.FhssMode = 2;

            FormProgressBar write = Transfer(main, "写频", Cable.Port);
            Assert.Equal("成功!", write.Controls["lab_progress"].Text);
            // A new FormMain reads back, so the comparison uses only what came over the port,
            // taken from read.appData.
            FormProgressBar read = Transfer(new FormMain(), "读频", Cable.Port);
            Assert.Equal(DialogResult.OK, read.DialogResult);
            Assert.Equal(Fields(data), Fields(read.appData));
        }

        [Fact]
        public void WrongPasswordGivesPasswordError()
        {
            Assert.Equal(WRIFREQ_RESULT.PASSWORD_ERROR, Run(Cable.Port, port => new WriFreq(port, "999999")));
        }

        [Fact]
        public void ChangedPasswordIsNeededByTheNextRead()
        {
            // Changes the password to "4321". The next line shows the old password is then
            // refused, and the line after changes it back so later tests still work.
            Assert.Equal(WRIFREQ_RESULT.SUCCESS, Run(Cable.Port, port => new WriFreq(port, new AppData(), Cable.Password, "4321", true)));
            Assert.Equal(WRIFREQ_RESULT.PASSWORD_ERROR, Run(Cable.Port, port => new WriFreq(port, Cable.Password)));
            Assert.Equal(WRIFREQ_RESULT.SUCCESS, Run(Cable.Port, port => new WriFreq(port, new AppData(), "4321", Cable.Password, true)));
            Assert.Equal(WRIFREQ_RESULT.SUCCESS, Run(Cable.Port, port => new WriFreq(port, Cable.Password)));
        }

        [Fact]
        public void SilentPortGivesFailureWithinSecondsWhileTheDialogPolls()
        {
            Stopwatch watch = Stopwatch.StartNew();
            FormProgressBar read = Transfer(new FormMain(), "读频", Cable.SilentPort);
            Assert.Equal("失败!", read.Controls["lab_progress"].Text);
            // Transfer would wait up to 20 seconds, so this 10 second limit tests the transfer's
            // own timeout rather than that loop.
            Assert.InRange(watch.Elapsed.TotalSeconds, 0, 10);
        }

        private static WRIFREQ_RESULT Run(string portName, Func<SerialPort, WriFreq> transfer)
        {
            using (SerialPort port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One))
            {
                port.DtrEnable = port.RtsEnable = true;
                port.Open();
                WriFreq wF = transfer(port);
                WRIFREQ_RESULT result = wF.DoIt();
                // The flag must be cleared after DoIt returns, whether the result was success or
                // an error.
                Assert.False(wF.flagTransmitting);
                return result;
            }
        }

        /// <summary>
        /// Presses Start in the dialog that the main window opens, and waits for the outcome.
        /// </summary>
        private static FormProgressBar Transfer(FormMain main, string title, string portName)
        {
            FormProgressBar form = new FormProgressBar(main, new AppData());
            form.Text = title;
            form.portName = portName;
            form.Show();
            Button start = (Button)form.Controls["pB_btnStart"];
            start.PerformClick();
            Stopwatch watch = Stopwatch.StartNew();
            // The dialog runs on this thread, so DoEvents must pump messages for its work to
            // progress. Start stays disabled during the transfer, and after 20 seconds the next
            // assertion fails.
            while (!start.Enabled && watch.Elapsed.TotalSeconds < 20)
                Application.DoEvents();
            Assert.True(start.Enabled);
            // Progress updates still on their way must not hide the outcome.
            watch.Restart();
            while (watch.Elapsed.TotalSeconds < 0.5)
                Application.DoEvents();
            return form;
        }

        private static string Fields(AppData data)
        {
            // Both objects come from the same types, so the property order is the same on each
            // side. Equal strings therefore mean equal values in matching positions, and
            // string.Join writes a null as an empty string.
            return string.Join("|", typeof(AppData).GetProperties().Select(p => p.GetValue(data)).Concat(
                data.ChannelInfos.SelectMany(ch => typeof(CHInfoData).GetProperties().Select(p => p.GetValue(ch)))));
        }
    }
}
