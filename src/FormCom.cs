using System.Windows.Forms;

namespace CPS_NoneDisplay
{
    public class FormCom : Form
    {
        /// <summary>
        /// The baud rate a transfer runs at after the handshake.
        /// </summary>
        public static int BaudRate = 9600;
    }
}
