using System.IO.Ports;

namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// The serial port a transfer runs on. WriFreq uses SerialPort's own members only.
    /// </summary>
    public class MySerialPort : SerialPort
    {
    }
}
