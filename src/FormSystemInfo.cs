using System.Windows.Forms;
using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    public class FormSystemInfo : Form
    {
        /// <summary>
        /// The settings shown here; its OptPwd is the password a transfer sends to the radio.
        /// </summary>
        public static DataSystemInfo systemInfoDat = new DataSystemInfo();
    }
}
