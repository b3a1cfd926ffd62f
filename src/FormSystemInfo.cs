using System.Windows.Forms;
using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    /// <summary>
    /// Edits the settings: OptPwd is the password sent to the radio, ProgramPwd the one written
    /// into it, and Frequency_Measuring_Code_Table holds the 16 test codes.
    /// </summary>
    public class FormSystemInfo : Form
    {
        /// <summary>
        /// The settings shown here; its OptPwd is the password a transfer sends to the radio.
        /// </summary>
        public static DataSystemInfo systemInfoDat = new DataSystemInfo();

        public FormSystemInfo()
        {
            Text = "Settings";
            ClientSize = new System.Drawing.Size(360, 480);
            Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = systemInfoDat });
        }
    }
}
