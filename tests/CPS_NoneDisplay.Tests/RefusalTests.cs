using System.IO.Ports;
using CPS_NoneDisplay.Data;
using RadioStub;
using Xunit;

namespace CPS_NoneDisplay.Tests
{
    /// <summary>
    /// The refusals the user is told of.
    /// </summary>
    public class RefusalTests
    {
        [Fact]
        public void AnotherModelIsRefused()
        {
            using (Radio radio = new Radio())
            {
                radio.Model = "XYZ-100";
                Assert.Equal(RESULT_STATE.ILLEAGE_MODEL, TransferTests.Transfer(radio, new DataApplication(), WRIFREQ_DIR.DIR_READ, out _));
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (Radio radio = new Radio())
            {
                TransferTests.Put(radio, 0x200, 0x31, 0x32, 0x33, 0x34, 0x00, 0x00);
                DataApplication data = new DataApplication();
                data.dataSysInfor.OptPwd = "9999";
                Assert.Equal(RESULT_STATE.ILLEAGE_PWD, TransferTests.Transfer(radio, data, WRIFREQ_DIR.DIR_READ, out _));
            }
        }

        [Fact]
        public void WriteToAnotherBandIsRefused()
        {
            using (Radio radio = new Radio())
            {
                DataApplication data = new DataApplication();
                data.dataRadioInfo.FrequencyBand = 1;
                Assert.Equal(RESULT_STATE.ILLEAGE_FREDBAND, TransferTests.Transfer(radio, data, WRIFREQ_DIR.DIR_WRITE, out _));
                Assert.Equal(0xFF, radio.Image[0x000]);
            }
        }

        [Fact]
        public void SilentPortWithNoOtherPortFailsTheHandshake()
        {
            Assert.Equal(new[] { "/dev/ttyS0" }, SerialPort.GetPortNames());
            FormSystemInfo.systemInfoDat = new DataSystemInfo();
            using (MySerialPort port = TransferTests.Open("/dev/ttyS0"))
            {
                WriFreq wf = new WriFreq(port, new DataApplication(), WRIFREQ_DIR.DIR_READ);
                Assert.Equal(RESULT_STATE.ILLEAGE_HANDSHAKE, wf.DoIt());
            }
        }
    }
}
