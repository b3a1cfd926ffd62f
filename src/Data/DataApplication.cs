namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Everything the program reads from or writes to a radio. A fresh one is writable as it is.
    /// </summary>
    public class DataApplication
    {
        /// <summary>
        /// The 32 bytes written unchanged to radio memory 0x3C0-0x3DF.
        /// </summary>
        public static byte[] data03c0 { get; set; } = new byte[32];

        public DataChannelInfo[] dataChannelInfor { get; set; } = new DataChannelInfo[16];
        public DataSystemInfo dataSysInfor { get; set; } = new DataSystemInfo();
        public DataRadioInfo dataRadioInfo { get; set; } = new DataRadioInfo();
        public DataDTMF dataDtmf { get; set; } = new DataDTMF();

        public DataApplication()
        {
            for (int i = 0; i < dataChannelInfor.Length; i++)
            {
                dataChannelInfor[i] = new DataChannelInfo();
            }
        }
    }
}
