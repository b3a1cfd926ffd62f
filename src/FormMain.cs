using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;
using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    /// <summary>
    /// The main window: the 16 channels, reading and writing the radio, and the result.
    /// </summary>
    public class FormMain : Form
    {
        private DataApplication data = new DataApplication();
        private DataGridView gridChannels = new DataGridView();
        private CheckBox chkEightByte = new CheckBox();
        private Label lblRadio = new Label();
        private Label lblStatus = new Label();

        public FormMain()
        {
            Text = "CPS_NoneDisplay";
            ClientSize = new System.Drawing.Size(900, 520);
            FormSystemInfo.systemInfoDat = data.dataSysInfor;
            gridChannels.Dock = DockStyle.Fill;
            gridChannels.AllowUserToAddRows = false;
            gridChannels.AllowUserToDeleteRows = false;
            gridChannels.DataSource = new BindingList<DataChannelInfo>(data.dataChannelInfor);
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.Add(NewButton("Read", btnRead_Click));
            bar.Controls.Add(NewButton("Write", btnWrite_Click));
            chkEightByte.Text = "8-byte blocks";
            chkEightByte.AutoSize = true;
            bar.Controls.Add(chkEightByte);
            bar.Controls.Add(NewButton("Port...", btnPort_Click));
            bar.Controls.Add(NewButton("Settings...", btnSettings_Click));
            lblRadio.AutoSize = true;
            bar.Controls.Add(lblRadio);
            lblStatus.Dock = DockStyle.Bottom;
            lblStatus.Text = "Port: " + FormCom.PortName;
            Controls.Add(gridChannels);
            Controls.Add(bar);
            Controls.Add(lblStatus);
        }

        private Button NewButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            Transfer(WRIFREQ_DIR.DIR_READ);
        }

        private void btnWrite_Click(object sender, EventArgs e)
        {
            Transfer(WRIFREQ_DIR.DIR_WRITE);
        }

        private void btnPort_Click(object sender, EventArgs e)
        {
            using (FormCom form = new FormCom())
            {
                form.ShowDialog(this);
            }
            lblStatus.Text = "Port: " + FormCom.PortName;
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            using (FormSystemInfo form = new FormSystemInfo())
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Runs one transfer on this thread. WriFreq's timer reports a port change on its own
        /// thread, so the handler only keeps the name.
        /// </summary>
        private void Transfer(WRIFREQ_DIR dir)
        {
            gridChannels.EndEdit();
            string found = null;
            RESULT_STATE result;
            MySerialPort port = new MySerialPort();
            port.PortName = FormCom.PortName;
            port.BaudRate = 9600;
            port.DataBits = 8;
            port.Parity = Parity.None;
            port.StopBits = StopBits.One;
            lblStatus.Text = (dir == WRIFREQ_DIR.DIR_READ ? "Reading " : "Writing ") + FormCom.PortName + "...";
            lblStatus.Refresh();
            Cursor = Cursors.WaitCursor;
            try
            {
                port.Open();
                WriFreq wf = new WriFreq(port, data, dir);
                wf.comstate += name => found = name;
                result = chkEightByte.Checked ? wf.DoIt1() : wf.DoIt();
                if (dir == WRIFREQ_DIR.DIR_READ && result == RESULT_STATE.SUCCESS)
                {
                    Show(wf.bufForData);
                }
            }
            catch (Exception ex)
            {
                lblStatus.Text = FormCom.PortName + ": " + ex.Message;
                return;
            }
            finally
            {
                port.Close();
                Cursor = Cursors.Default;
            }
            if (found != null)
            {
                FormCom.PortName = found;
            }
            lblStatus.Text = (dir == WRIFREQ_DIR.DIR_READ ? "Read " : "Write ") + FormCom.PortName + ": " + result;
        }

        /// <summary>
        /// Shows what a read gave, keeping the password the user typed for the next transfer.
        /// </summary>
        private void Show(DataApplication read)
        {
            read.dataSysInfor.OptPwd = data.dataSysInfor.OptPwd;
            data = read;
            FormSystemInfo.systemInfoDat = data.dataSysInfor;
            gridChannels.DataSource = new BindingList<DataChannelInfo>(data.dataChannelInfor);
            lblRadio.Text = "Version " + data.dataRadioInfo.SoftwareVersion + "  Band " + data.dataRadioInfo.FrequencyBand
                + "  Serial " + data.dataRadioInfo.SerialNumber;
        }
    }
}
