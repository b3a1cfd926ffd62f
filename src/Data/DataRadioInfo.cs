namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// What the radio tells of itself: model number, band, serial number and versions.
    /// </summary>
    public class DataRadioInfo
    {
        public int Model { get; set; }
        public int FrequencyBand { get; set; }
        public string SerialNumber { get; set; } = "";
        public string SoftwareVersion { get; set; } = "";
        public string Embeddedinformation { get; set; } = "";
    }
}
