namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// One of the radio's 16 channels. Frequencies are MHz text ("" for an unused channel);
    /// tones are "Off", a CTCSS tone such as "88.5" or a DCS code such as "D023N".
    /// </summary>
    public class DataChannelInfo
    {
        public string RxFreq { get; set; } = "";
        public string TxFreq { get; set; } = "";
        public string RxCtsDcs { get; set; } = "Off";
        public string TxCtsDcs { get; set; } = "Off";
        public int PowerMode { get; set; }
        public int BandWide { get; set; }
        public int ScanAdd { get; set; }
        public int Test_Code_Type { get; set; }
        public int Detected_Code { get; set; }
        public int JmpFreq { get; set; }
        public int SqueryMode { get; set; }
        public int Compand { get; set; }
        public int Scram { get; set; }
        public int AutoCall { get; set; }
        public int Cepstrum { get; set; }
        public int EscapeNet { get; set; }
        public int BusyLock { get; set; }
        public int Special_Code { get; set; }
    }
}
