namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Created by WriFreq's handshake once the radio has answered; nothing else of it is used.
    /// </summary>
    class WriFreq1
    {
        public WriFreq1(MySerialPort sP, DataRadioInfo data, WRIFREQ_DIR dir)
        {
        }
    }
}
