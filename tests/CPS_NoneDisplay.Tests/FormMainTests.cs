using System.Linq;
using System.Windows.Forms;
using CPS_NoneDisplay.Data;
using RadioStub;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    /// <summary>
    /// The main window as a user drives it: choose the port, type the password, Read, Write.
    /// </summary>
    public class FormMainTests
    {
        private static T Find<T>(Control parent, string text = null) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T found && (text == null || c.Text == text))
                {
                    return found;
                }
                T inner = Find<T>(c, text);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }

        [Fact]
        public void ReadShowsTheRadioAndKeepsThePasswordForAWrite()
        {
            using (Radio radio = new Radio())
            using (FormMain form = new FormMain())
            {
                TransferTests.Put(radio, 0x000, 0x08, 0xF8, 0x72, 0xA0, 0x09, 0x03, 0xE4, 0x50, 0x08, 0x85, 0x80, 0x23, 0xC0, 0x00, 0x00, 0xFF);
                TransferTests.Put(radio, 0x200, 0x31, 0x32, 0x33, 0x34, 0x00, 0x00);
                FormCom.PortName = radio.PortName;
                FormSystemInfo.systemInfoDat.OptPwd = "1234";
                form.Show();

                Find<Button>(form, "Read").PerformClick();

                DataGridView grid = Find<DataGridView>(form);
                Assert.Equal("150.500000", grid.Rows[0].Cells["RxFreq"].Value);
                Assert.Equal("1234", FormSystemInfo.systemInfoDat.OptPwd);
                Label status = form.Controls.OfType<Label>().Single(l => l.Dock == DockStyle.Bottom);
                Assert.EndsWith("SUCCESS", status.Text);

                grid.Rows[1].Cells["RxFreq"].Value = "151.25";
                Find<Button>(form, "Write").PerformClick();

                Assert.EndsWith("SUCCESS", status.Text);
                Assert.Equal(new byte[] { 0x09, 0x03, 0xE4, 0x50 }, TransferTests.Bytes(radio, 0x010, 4));
            }
        }
    }
}
