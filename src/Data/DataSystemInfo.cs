namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// The radio's settings. OptPwd is the password sent to the radio, ProgramPwd the one
    /// written into it.
    /// </summary>
    public class DataSystemInfo
    {
        public string OptPwd { get; set; } = "";
        public string ProgramPwd { get; set; } = "";
        public string Last_set_time { get; set; } = "";
        public string[] Frequency_Measuring_Code_Table { get; set; } = new string[16]
            { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public int Pd { get; set; }
        public int PowerCh { get; set; }
        public int ToT { get; set; }
        public int TOTAlarm { get; set; }
        public int TOTKeyAgain { get; set; }
        public int ToTResume { get; set; }
        public int Sql { get; set; }
        public int Save { get; set; }
        public int VoxLv { get; set; }
        public int VoxDelay { get; set; }
        public int Tail { get; set; }
        public int Voice { get; set; }
        public int Beep { get; set; }
        public int Jmp { get; set; }
        public int Testjump { get; set; }
        public int Testmode { get; set; }
        public int Scanmode { get; set; }
        public int PriorCh { get; set; }
        public int PF1Short { get; set; }
        public int PF1Long { get; set; }
        public int PF2Short { get; set; }
        public int PF2Long { get; set; }
        public int PF3Short { get; set; }
        public int PF3Long { get; set; }
        public int ScramFreq1 { get; set; }
        public int ScramFreq2 { get; set; }
        public int ScramFreq3 { get; set; }
        public int ScramFreq4 { get; set; }
        public int ScramFreq5 { get; set; }
        public int ScramFreq6 { get; set; }
        public int ScramFreq7 { get; set; }
        public int ScramFreq8 { get; set; }
    }
}
