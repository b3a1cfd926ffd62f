using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace CPS_NoneDisplay
{
    /// <summary>
    /// Chooses the serial port and the baud rate. A port path that is not listed can be typed.
    /// </summary>
    public class FormCom : Form
    {
        /// <summary>
        /// The port a transfer opens.
        /// </summary>
        public static string PortName = SerialPort.GetPortNames().FirstOrDefault() ?? "";
        /// <summary>
        /// The baud rate a transfer runs at after the handshake.
        /// </summary>
        public static int BaudRate = 9600;

        private ComboBox cbPort = new ComboBox();
        private ComboBox cbBaud = new ComboBox();

        public FormCom()
        {
            Text = "Port";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(260, 110);
            cbPort.Items.AddRange(SerialPort.GetPortNames());
            cbPort.Text = PortName;
            cbBaud.DropDownStyle = ComboBoxStyle.DropDownList;
            cbBaud.Items.AddRange(new object[] { 9600, 19200, 38400, 57600, 115200 });
            cbBaud.SelectedItem = BaudRate;
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            btnOk.Click += new EventHandler(btnOk_Click);
            AcceptButton = btnOk;
            TableLayoutPanel panel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            panel.Controls.Add(new Label { Text = "Port", AutoSize = true });
            panel.Controls.Add(cbPort);
            panel.Controls.Add(new Label { Text = "Baud rate", AutoSize = true });
            panel.Controls.Add(cbBaud);
            panel.Controls.Add(btnOk);
            Controls.Add(panel);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            PortName = cbPort.Text;
            BaudRate = (int)cbBaud.SelectedItem;
        }
    }
}
