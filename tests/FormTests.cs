/*
 * Drives the windows directly, the way a user would, and checks what they show, what they save to
 * files and what they keep in Settings.Default. The class joins the "cable" collection, so it
 * shares one Cable fixture, and xUnit runs its tests one at a time. Because the settings are
 * written to disk, a test calls Settings.Default.Reload to show that a value was really saved and
 * not only held in memory.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using SYNOVEX.Properties;
using Xunit;

namespace SYNOVEX.Tests
{
    /// <summary>
    /// The main window's jobs, through the forms as Program and FormMain join them.
    /// </summary>
    [Collection("cable")]
    public class FormTests
    {
        [Fact]
        public void MainWindowStartsWithSixteenChannelsAndDefaultSettings()
        {
            FormMain form = new FormMain();
            form.Show();
            // The Controls indexer finds controls by the Name set in InitializeComponent.
            DataGridView grid = (DataGridView)form.Controls["dataGridView"];
            // Sixteen rows and no more, because AllowUserToAddRows is false and the grid adds no
            // empty row for new entries.
            Assert.Equal(16, grid.Rows.Count);
            Assert.Equal("OFF", grid.Rows[15].Cells["Cts_dcs_decoder"].Value);
            AppData data = form.UploadData();
            // Same object, so an edit in the property grid changes the data that UploadData
            // returns.
            Assert.Same(data, ((PropertyGrid)form.Controls["propertyGrid"]).SelectedObject);
            Assert.Equal(3, data.Sql);
            form.Close();
        }

        [Fact]
        public void SaveThenOpenGivesBackEditedDataAndRefusesAFileOfOtherTypes()
        {
            FormMain form = new FormMain();
            form.Show();
            DataGridView grid = (DataGridView)form.Controls["dataGridView"];
            grid.CurrentCell = grid.Rows[2].Cells["RxFreq"];
            grid.BeginEdit(true);
            // The edit is left open on purpose: only the EndEdit inside UploadData, which SaveFile
            // calls, commits it to the channel.
            grid.EditingControl.Text = "438.50000";
            // UploadData returns the live object, so this assignment reaches the saved file.
            form.UploadData().Sql = 7;
            string file = Path.GetTempFileName();
            form.SaveFile(file);

            FormMain opened = new FormMain();
            Assert.True(opened.OpenFile(file));
            Assert.Equal("438.50000", opened.UploadData().ChannelInfos[2].RxFreq);
            Assert.Equal(7, opened.UploadData().Sql);

            // A valid serialized stream of another type, so OpenFile must return false and not
            // just reject unreadable bytes.
            using (FileStream s = File.Create(file))
                new BinaryFormatter().Serialize(s, new ArrayList());
            Assert.False(opened.OpenFile(file));
            // The refused file leaves the data from the earlier open in place.
            Assert.Equal(7, opened.UploadData().Sql);
            form.Close();
        }

        [Fact]
        public void PortDialogSavesTheChosenPortAndPreselectsItNextTime()
        {
            // The port is cleared first, so the preselection checked below can only come from the
            // saved choice.
            Settings.Default.port = "";
            FormSerialPort form = new FormSerialPort();
            form.Show();
            ComboBox box = (ComboBox)form.Controls["cbB_Port"];
            // The fixture's socat link for this port is in /dev, so the dialog lists it.
            Assert.Contains(Cable.SilentPort, box.Items.Cast<string>());
            box.SelectedItem = Cable.SilentPort;
            ((Button)form.Controls["btn_OK"]).PerformClick();
            Settings.Default.Reload();
            Assert.Equal(Cable.SilentPort, Settings.Default.port);

            form = new FormSerialPort();
            form.Show();
            Assert.Equal(Cable.SilentPort, form.Controls["cbB_Port"].Text);
            form.Close();
        }

        [Fact]
        public void LanguageSwitchesTheTextsOfTheWindows()
        {
            FormSerialPort port = new FormSerialPort();
            port.ChangeFormLanguage("English");
            Assert.Equal(" Port Setting", port.Text);
            Assert.Equal("Port", port.Controls["label_Port"].Text);
            Assert.Equal("Cancel(&C)", port.Controls["btn_Cancel"].Text);
            port.ChangeFormLanguage("Chinese");
            Assert.Equal("端口设置", port.Text);
            Assert.Equal("端口", port.Controls["label_Port"].Text);
            Assert.Equal("取消", port.Controls["btn_Cancel"].Text);

            FormMain main = new FormMain();
            ToolStripMenuItem language = (ToolStripMenuItem)main.MainMenuStrip.Items["menu_Language"];
            language.DropDownItems["menu_English"].PerformClick();
            Settings.Default.Reload();
            Assert.Equal("English", Settings.Default.lang);
            Assert.Equal("Read(&R)", main.MainMenuStrip.Items["menu_Read"].Text);
            // A dialog created after the switch shows its texts in the saved language.
            Assert.Equal("Start(&S)", new FormProgressBar(main, new AppData()).Controls["pB_btnStart"].Text);
            // The test ends with the language set back to Chinese.
            language.DropDownItems["menu_Chinese"].PerformClick();
            Assert.Equal("Chinese", Settings.Default.lang);
            Assert.Equal("读频(&R)", main.MainMenuStrip.Items["menu_Read"].Text);
        }
    }
}
