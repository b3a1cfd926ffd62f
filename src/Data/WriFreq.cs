/*
 * Reads a radio's memory over a serial port into a DataApplication object, or writes one back.
 * DoIt1 and DoIt each run handShake first: it sends the handshake packet, checks the model string
 * and version the radio returns, and sends a checkkey packet. The transfer then steps through
 * addresses 0x000-0x0FF, 0x200-0x2FF and 0x3C0 onward, 8 bytes per packet in readInfo and
 * writeInfo or 128 in newReadInfo and newWriteInfo. Composition_Package frames outgoing packets;
 * replies are parsed by COM_Pkt_Recv or by inline header reads, each checked by XOR. A 400 ms
 * timer shares state, timesForRetry, flagRetry and flagTransmitting with these polling loops to
 * resend, switch ports or end a run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Timers;
using System.Threading;

namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Holds one transfer. The constructor fixes the direction and the DataApplication objects.
    /// DoIt or DoIt1 then blocks the calling thread in polling loops while the public eepAddr,
    /// totel, progressV and flagTransmitting fields show the address, step count, progress and
    /// running flag.
    /// </summary>
    class WriFreq
    {
        private byte[] DataPacket;
        private MySerialPort sP;
        private ComProtocol protocol;
        /// <summary>
        /// Created and enabled by TimerInit in the constructor. Its Elapsed handler runs on a
        /// thread-pool thread while the transfer loops poll, so both sides read and write state,
        /// flagRetry and timesForRetry.
        /// </summary>
        private System.Timers.Timer timer;
        private bool F;
        /// <summary>
        /// Set to TYPE1 or TYPE2 only by ProtocolPortChangeBaudRate, from the second byte of its
        /// reply.
        /// </summary>
        private PROTOCOL_TYPE protocol_type = PROTOCOL_TYPE.TYPE1;
        private byte[] bufferdata = new byte[4096];
        /// <summary>
        /// End marker for the frames ProtocolCreatePacket builds; SyncHeader below is their start
        /// byte. This framing differs from the 0x24-led packets of Composition_Package.
        /// </summary>
        private byte[] Enddata = new byte[] { 0x03 };
        private byte SyncHeader = 0x02;
        /// <summary>
        /// Index where ProtocolCreatePacket starts its checksum, so the start byte at index 0 is
        /// left out.
        /// </summary>
        private int cmdIdx = 1;
        /// <summary>
        /// Four address bytes, counted into ProtocolCreatePacket's length byte.
        /// </summary>
        private int addrLen = 4;
        private int checksumlen = 1;
        private int cmdlen = 1;
        private int synclen = 1;
        private int packectdatalen = 1;
        private int BaudRate = 9600;
        /// <summary>
        /// Acknowledge code expected at COM_Buffer[3] in packets parsed by COM_Pkt_Recv, or at
        /// bufForReceiveData[ack_nackIdx] in bodies read inline. Both positions are the first byte
        /// after the command byte.
        /// </summary>
        private static int COM_ACK = 0x06;
        private static int COM_NACK = 0x15;
        /// <summary>
        /// Size of COM_Buffer. A length byte is at most 255, so the parsers' length test always
        /// passes and a packet uses at most 257 bytes of the buffer.
        /// </summary>
        private static int MAX_COM_BUF_LEN = 1024;
        /// <summary>
        /// Copied from FormCom.BaudRate once, when the class is first used, so a later change there
        /// does not reach it. ReSetPort reads FormCom.BaudRate afresh each time.
        /// </summary>
        public static int baud_size = FormCom.BaudRate;
        /// <summary>
        /// Static index into SerialPort.GetPortNames that Timer_Elapsed uses to move to the next
        /// port. handShake and ProtocolPortChangeBaudRate set it to 0, so the first switch opens
        /// the second name in the list.
        /// </summary>
        private static int pIdx = 0;
        private PROTOCOL_STATE protocol_state = PROTOCOL_STATE.PROTOCOL_STATE1;
        private ProtocolResult protocolResult = ProtocolResult.FAIL;
        private bool transferflg = true;
        private DataApplication dataApplication = new DataApplication();
        private byte counts = 0;
        public bool model_pd = true;
        // true  == 单串口  false == 双串口；
        private bool single_comport = true;
        //写频进度条
        public int progressV = 96;
        /// <summary>
        /// Set once the 0x24 sync byte and the length byte of an inline reply have been read, so
        /// later passes wait for the body without reading the header again.
        /// </summary>
        private bool headerRead = false;
        /// <summary>
        /// Length byte of the current inline reply: the count of bytes after it, command byte and
        /// checksum included.
        /// </summary>
        private int packetPageLen = 0;
        /// <summary>
        /// Set to 2 when a body is dropped in single-port mode and back to 1 before each send. The
        /// inline readers test it only together with single_comport.
        /// </summary>
        private int times = 1;
        /// <summary>
        /// Index of the band byte in bufForReceiveData, used by explainFreqBand and checkFreqBand.
        /// </summary>
        private int FreqRangeByteIndex = 8;
        /// <summary>
        /// pkt_count and chkIdx are recomputed for every inline reply. pkt_count = packetPageLen -
        /// type_count - 1 is the last index of the XORed span that starts at pktIdx, and chkIdx =
        /// type_count + pkt_count is the checksum byte. A 14-byte body gives 12 and 13.
        /// </summary>
        private int pkt_count = 0;
        private int type_count = 1;
        private int version_count = 5;
        /// <summary>
        /// Data bytes per reply in the 8-byte loops; they start at bufForReceiveData[dataIdx].
        /// </summary>
        private int data_count = 8;
        private int pktIdx = 1;
        private int typeIdx = 0;
        private int chkIdx = 0;
        /// <summary>
        /// versionIdx and version_count only size the copy loop in HANDSHAKE4. The bytes themselves
        /// come from COM_Buffer starting at newVersionIdx, which that loop advances.
        /// </summary>
        private int versionIdx = 9;
        private int newVersionIdx = 11;

        private int ack_nackIdx = 1;
        /// <summary>
        /// Data in a read reply starts at body index 5, after the command byte and four more bytes.
        /// The 8-byte loops copy 8 bytes from here and newReadInfo copies whole blocks from here
        /// into readImage.
        /// </summary>
        private int dataIdx = 5;
        /// <summary>
        /// Shared output buffer filled by Composition_Package and Composition_BaudPackage. Its 136
        /// bytes fit the largest packet, new_write_cmd's 135 bytes plus the checksum. Only the
        /// first Length + 1 bytes are sent, so leftovers from a longer earlier packet are not
        /// transmitted.
        /// </summary>
        private byte[] send_data_package = new byte[136];
        /// <summary>
        /// Packet assembled by COM_Pkt_Recv: [0] the 0x24 sync byte, [1] the length, [2] the
        /// command, then length - 2 data bytes and the checksum.
        /// </summary>
        private byte[] COM_Buffer = new byte[MAX_COM_BUF_LEN];
        private int COM_Buf_Index = 0;
        /// <summary>
        /// Set to 1 by the parser when a packet with a good checksum is complete. Each waiting
        /// state tests it and resets it to 0 before it looks at COM_Buffer.
        /// </summary>
        private int COM_Buf_State = 0;
        /// <summary>
        /// Parser position, kept between calls so a packet can arrive one byte per loop pass. It
        /// goes back to PKT_STATE_SYNC only after a packet completes.
        /// </summary>
        public COM_PKT_STATE ComPktState = COM_PKT_STATE.PKT_STATE_SYNC;

        /// <summary>
        /// Static halves of the last-set time, shared by every instance. readInfo stores the bytes
        /// read at 552 and 560 here, and loadLastSetTime replaces both with the current time, which
        /// writeInfo then sends at 552 and 560.
        /// </summary>
        private static byte[] lastsettime1 = new byte[8];
        private static byte[] lastsettime2 = new byte[8];

        //读取频点开始
        private byte[] read_cmd = { 0x24, 0x06, 0x81, 0x52, 0x00, 0x00, 0x80 };
        private byte[] read_cmd2 = { 0x24, 0x06, 0x81, 0x52, 0x03, 0xE0, 0x80 };
        //读取频点结束

        private byte[] buf1 = new byte[8];
        //握手开始
        private byte[] handshake = { 0x24, 0x0B, 0x81, 0x02, 0x43, 0x4F, 0x4E, 0x4E, 0x45, 0x43, 0x54, 0x02 };
        /// <summary>
        /// Packet for ProtocolPortChangeBaudRate. Bytes 3 to 6 are overwritten with baud_size,
        /// least significant byte first, and Composition_BaudPackage puts the checksum in the last
        /// byte.
        /// </summary>
        private byte[] baud = { 0x02, 0xAA, 0x06, 0x00, 0xC2, 0x01, 0x00, 0x00, 0x03, 0x00 };
        /// <summary>
        /// Public and changed in place: in the DoIt path HANDSHAKE4 writes the password into bytes
        /// 4 to 9 before sending, so the array keeps the last password sent.
        /// </summary>
        public byte[] checkkey_read = { 0x24, 0x09, 0x81, 0x52, 0x58, 0x59, 0x40, 0x31, 0x36, 0x00 };
        /// <summary>
        /// Used for writes the way checkkey_read is used for reads, including the password bytes 4
        /// to 9.
        /// </summary>
        private byte[] checkkey_write = { 0x24, 0x09, 0x81, 0x57, 0x58, 0x59, 0x40, 0x31, 0x36, 0x00 };
        //握手结束
        private byte[] read_finish_cmd = { 0x24, 0x06, 0x81, 0x52, 0x45, 0x4E, 0x44 };
        /// <summary>
        /// Finish commands. read_finish_cmd ends a read and this one ends a write; each is answered
        /// by an ACK packet.
        /// </summary>
        private byte[] write_finish_cmd = { 0x24, 0x06, 0x81, 0x57, 0x45, 0x4E, 0x44 };

        private byte[] readQ75_cmd = { 0x52, 0x00, 0x00, 0x10 };
        private byte[] readQ75_cmd2 = { 0x52, 0x02, 0xF0, 0x10 };
        private byte[] bufQ1 = new byte[16];


        private byte[] handshakeQ75 = { 0x50, 0x52, 0x58, 0x55, 0x52, 0x41, 0x4D };
        public byte[] checkkey_readQ75 = { 0x52, 0x02, 0xF0, 0x10 };
        private byte[] writeQ75_radio = { 0x02 };
        private byte[] writeQ75_next = { 0x06 };
        private byte[] readQ75_ok = { 0x06 };
        private byte[] readQ75_finish_cmd = { 0x45 };



        private byte[] datQ1 = new byte[] { 0x57, 0x00, 0x00, 0x10, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
        private byte[] datQ2 = new byte[] { 0x57, 0x00, 0x00, 0x10, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };



        /// <summary>
        /// 7 header bytes (the address goes in bytes 4 and 5, byte 6 is the count 8), then 8 data
        /// bytes of 0xFF. write_template stays a clean template while write_cmd is filled and
        /// sent.
        /// </summary>
        private byte[] write_template = new byte[] { 0x24, 0x0D,  0x01, 0x57, 0x00, 0x00, 0x08,
            0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff };
        private byte[] write_cmd = new byte[] { 0x24, 0x0D,  0x01, 0x57, 0x00, 0x00, 0x08,
            0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff };

        /// <summary>
        /// Same header with count 0x80 (128), followed by 128 data bytes. new_write_template is the
        /// clean copy.
        /// </summary>
        private byte[] new_write_cmd = new byte[] { 0x24, 0x0D,  0x01, 0x57, 0x00, 0x00, 0x80,
             //8
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //16
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //24
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //32
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //40
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //48
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //56
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //64
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //72
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //80
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //88
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //96
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //104
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //112
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //120
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //128
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
        private byte[] new_write_template = new byte[] { 0x24, 0x0D, 0x01, 0x57, 0x00, 0x00, 0x80,
            //8
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //16
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //24
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //32
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //40
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //48
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //56
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //64
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //72
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //80
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //88
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //96
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //104
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //112
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //120
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
            //128
            0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

        private byte[] TabelEndCommucation = { 0x45, 0x4E, 0x44, 0x23 };
        /// <summary>
        /// Target offset in bufdata for the load methods. convertChnelData sets it before each
        /// call, and addBufData and loadLastSetTime write at that offset.
        /// </summary>
        private int dataIndex = 0;
        /// <summary>
        /// Offset of the first data byte in write_cmd, new_write_cmd and lastPacket, after the 7
        /// header bytes.
        /// </summary>
        private int bufIndex = 7;
        /// <summary>
        /// 1024-byte memory image built by convertChnelData. newWriteInfo sends slices of it, with
        /// each slice's bufdata offset equal to the address in the packet.
        /// </summary>
        private byte[] bufdata = new byte[1024];
        /// <summary>
        /// Read position in bufcodedat while convertChnelData copies the 192 code bytes into
        /// bufdata.
        /// </summary>
        private int codedatIdx = 0;
        private byte[] bufcodedat = new byte[192];
        /// <summary>
        /// Inline reply buffer. After the header is read, the body is read to index 0 onward: [0]
        /// is the command byte, [1] the ACK or first field, data starts at [5] and the checksum is
        /// last.
        /// </summary>
        private byte[] bufForReceiveData = new byte[206];

        /// <summary>
        /// Object the decoders fill. It is a new DataApplication for reads and the caller's data
        /// for writes.
        /// </summary>
        public DataApplication bufForData = null;
        /// <summary>
        /// Source for writes: the caculate and load methods take channel and system values from
        /// here.
        /// </summary>
        private DataApplication appData = null;
        private DataApplication dataApp = new DataApplication();
        /// <summary>
        /// Current memory address of the transfer, public so callers can watch or preset it. The
        /// loops step it forward and jump from 256 to 512 and from 768 to 960.
        /// </summary>
        public ushort eepAddr = 0;
        public ushort eepAddr1 = (992);
        /// <summary>
        /// Channel counter for the 8-byte loops, raised once per channel after its second 8-byte
        /// block.
        /// </summary>
        private int numOfChannel = 0;
        /// <summary>
        /// Set to 1 by DoIt1 and 2 by DoIt. HANDSHAKE4 fills in the password and refuses a band
        /// mismatch only when it is not 1.
        /// </summary>
        private int radioinfo1 = 0;
        /// <summary>
        /// Maps codes 0 to 15 to characters for explainDTMFWordData and explainStorageData. A code
        /// above 15 indexes past the end and throws, which those methods catch.
        /// </summary>
        private char[] TABLE_DTMF_WORD = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', '*', '#' };
        /// <summary>
        /// Lowercase hex digits, so decoded code strings are lowercase; Convert.ToByte with base 16
        /// in loadDetectcode reads either case back.
        /// </summary>
        private char[] number_Table = new char[16] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
        public MySerialPort sp = null;
        public WRIFREQ_DIR opDir = WRIFREQ_DIR.DIR_READ;
        /// <summary>
        /// Current step of whichever loop is running. Timer_Elapsed also reads it and may set it to
        /// STATE_HANDSHAKE1.
        /// </summary>
        public STATE state = STATE.STATE_HANDSHAKE1;
        /// <summary>
        /// Keeps every transfer loop running. The loops clear it on success or refusal, and
        /// Timer_Elapsed clears it when the retries run out, which makes the running loop return
        /// its failure value.
        /// </summary>
        public bool flagTransmitting = false;
        /// <summary>
        /// Set by Timer_Elapsed while it handles a tick. The loops skip their switch while it is
        /// true, and the read and write loops clear it in their else branch.
        /// </summary>
        private bool flagRetry = false;
        private bool flagReadProtocol = false;
        /// <summary>
        /// Ticks left before Timer_Elapsed gives up on the current step. Each sending state sets
        /// it: 3 in most, 5 in newReadInfo's requests and in ProtocolPortChangeBaudRate, 2 after a
        /// write ACK.
        /// </summary>
        private int timesForRetry = 3;
        /// <summary>
        /// Only checkFreqBand assigns it, and only the value 1; HANDSHAKE4 refuses a DoIt write
        /// while it is 1.
        /// </summary>
        private int FreqBandMismatch = 0;
        private int jmp = 0;
        /// <summary>
        ///  此处用来解决写频异常，无法再写的问题
        /// </summary>
        private byte[] bufcheckdata1 = new byte[1024];
        private byte[] bufcheckdata2 = new byte[1024];
        /// <summary>
        /// Next free index in bufcheckdata1; writeInfo moves it on by 8 for every packet it sends.
        /// </summary>
        private int checkarray_offset1 = 0;
        private int checkarray_offset2 = 0;
        public int totel1 = 74;
        public int totel2 = 74;
        /// <summary>
        /// Counts address steps, one per accepted block, and is public so callers can show
        /// progress. A full run adds 67 in readInfo and writeInfo, 5 in newReadInfo and 4 in
        /// newWriteInfo.
        /// </summary>
        public int totel = 0;
        #region
        private WriFreq1 wF1 = null;
        #endregion
        /// <summary>
        /// For a read, the decoders fill a fresh DataApplication in bufForData while appData keeps
        /// the caller's object; for a write both fields point to the caller's data. TimerInit at
        /// the end starts the 400 ms timer at once, before DoIt or DoIt1 is called.
        /// </summary>
        public WriFreq(MySerialPort sP, DataApplication data, WRIFREQ_DIR dir)
        {

            this.sp = sP;
            if (dir == WRIFREQ_DIR.DIR_READ)
            {
                this.appData = data;
                bufForData = new DataApplication();
                this.opDir = WRIFREQ_DIR.DIR_READ;

            }
            else
            {
                this.bufForData = data;
                this.appData = data;
                this.opDir = WRIFREQ_DIR.DIR_WRITE;
            }
            TimerInit();
        }

        /// <summary>
        /// Raised by Timer_Elapsed with the new port name each time it opens another port.
        /// </summary>
        public event comState comstate;
        public event RWState rwstate;

        /// <summary>
        /// XORs buf[offset] through buf[len] inclusive, so len is an end index, not a count. With
        /// offset 3 and len 5 the result is buf[3] ^ buf[4] ^ buf[5]. Callers either include the
        /// checksum in the range and test for 0, or stop before it and compare with it.
        /// </summary>
        private byte xorChecksum(byte[] buf, int offset, int len)
        {
            byte checksum = buf[offset];
            for (int i = offset + 1; i < len + 1; i++)
            {
                checksum ^= buf[i];
            }
            return checksum;
        }

        /// <summary>
        /// Two uppercase hex digits per byte, with no separators: {0x0A, 0xFF} gives "0AFF". A null
        /// array gives an empty string.
        /// </summary>
        private static string ToHexString(byte[] bytes)
        {
            string hexString = string.Empty;
            if (bytes != null)
            {
                StringBuilder strB = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    strB.Append(bytes[i].ToString("X2"));
                }
                hexString = strB.ToString();
            }
            return hexString;
        }
        /// <summary>
        /// 8-byte transfer. After handShake succeeds, ReSetPort reopens the port at
        /// FormCom.BaudRate, then readInfo or writeInfo runs from the current eepAddr. A handshake
        /// failure code is passed through unchanged, and an exception in any step becomes
        /// ILLEGAL_DATA.
        /// </summary>
        public RESULT_STATE DoIt1()
        {
			RESULT_STATE result = RESULT_STATE.SUCCESS;
            // With radioinfo1 at 1, HANDSHAKE4 sends the checkkey arrays as they stand, without
            // the password.
            radioinfo1 = 1;
            flagTransmitting = true;
            try
            {
                if ((result = handShake()) == RESULT_STATE.SUCCESS)
                {
                    ReSetPort();
                    if (opDir == WRIFREQ_DIR.DIR_READ)
                    {
                        state = STATE.STATE_READ1;
                        if (readInfo()) return RESULT_STATE.SUCCESS;
                        return RESULT_STATE.FAIL;
                    }
                    else
                    {
                        state = STATE.STATE_WRITE1;
                        if (writeInfo()) return RESULT_STATE.SUCCESS;
                        return RESULT_STATE.FAIL;
                    }
                }
                else return result;
            }
            catch
            {
                return RESULT_STATE.ILLEGAL_DATA;
            }
        }

        /// <summary>
        /// 128-byte transfer on the port as it is, with no ReSetPort. convertChnelData first builds
        /// bufdata from appData, for reads as well as writes, then handShake runs, then newReadInfo
        /// or newWriteInfo.
        /// </summary>
        public RESULT_STATE DoIt()
        {
			RESULT_STATE result = RESULT_STATE.SUCCESS;
            radioinfo1 = 2;
            flagTransmitting = true;
            //严对机器将va数据转换成hex数据
            convertChnelData(eepAddr, appData);
            // convertChnelData above runs outside this try. An exception from it, such as
            // caculateSubAudio indexing an empty tone string, leaves DoIt as an exception instead
            // of becoming ILLEGAL_DATA.
            try
            {
                if ((result = handShake()) == RESULT_STATE.SUCCESS)
                {
                    if (opDir == WRIFREQ_DIR.DIR_READ)
                    {
                        // newReadInfo starts in STATE_TYPE1_READ1, which pauses 20 ms before each
                        // request; STATE_TYPE2_READ1 sends the same request without the pause.
                        state = STATE.STATE_TYPE1_READ1;
                        if (newReadInfo()) return RESULT_STATE.SUCCESS;
                        return RESULT_STATE.FAIL;
                    }
                    else
                    {
                        state = STATE.STATE_WRITE1;
                        if (newWriteInfo()) return RESULT_STATE.SUCCESS;
                        return RESULT_STATE.FAIL;
                    }
                }
                else return result;
            }
            catch
            {
                return RESULT_STATE.ILLEGAL_DATA;
            }
        }

        /// <summary>
        /// Sends a baud-rate packet in the 0x02-led framing. UPBAUD_SEND sends 10 bytes and arms
        /// the timer for 5 ticks; UPBAUD_RECEPTION waits a second and reads two bytes. 0x02 0xAA
        /// marks TYPE1 and succeeds, 0x02 followed by any other byte marks TYPE2 and fails, and any
        /// other first byte repeats the reception step.
        /// </summary>
        private RESULT_STATE ProtocolPortChangeBaudRate()
        {
            timesForRetry = 3;/* 超时重发次数 */
            pIdx = 0;          /* 串口下标 */
            flagReadProtocol = false;
            state = STATE.STATE_UPBAUD_SEND;

            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_UPBAUD_SEND:
                            headerRead = false;
                            times = 1;
                            // With baud_size 9600 (0x2580), bytes 3 to 6 become 0x80, 0x25, 0x00,
                            // 0x00.
                            baud[3] = (byte)baud_size;
                            baud[4] = (byte)(baud_size >> 8);
                            baud[5] = (byte)(baud_size >> 16);
                            baud[6] = (byte)(baud_size >> 24);
                            Composition_BaudPackage(baud);
                            sp.Write(send_data_package, 0, baud.Length);

                            state = STATE.STATE_UPBAUD_RECEPTION;
                            flagRetry = false;
                            TimerStart(5);
                            break;
                        case STATE.STATE_UPBAUD_RECEPTION:
                            Thread.Sleep(1000); /* 中间必须延时等待 */
                            sp.Read(bufForReceiveData, 0, 2);

                            if ((bufForReceiveData[0] == 0x02))
                            {
                                if (bufForReceiveData[1] == 0xAA)
                                {
                                    protocol_type = PROTOCOL_TYPE.TYPE1;
                                    return RESULT_STATE.SUCCESS;    /* 升波特率成功 */
                                }
                                else
                                    protocol_type = PROTOCOL_TYPE.TYPE2;
                                return RESULT_STATE.FAIL;   /* 升波特率失败 */
                            }
                            break;
                        // Timer_Elapsed sets state to STATE_HANDSHAKE1 after it opens another
                        // port, and that case lands here: the timer is stopped and the change
                        // returns FAIL.
                        default:
                            timer.Stop();
                            return RESULT_STATE.FAIL;    /* 升波特率失败 */
                    }
                }
            }
            return RESULT_STATE.FAIL;   /* 升波特率失败 */
        }

        /// <summary>
        /// Byte-at-a-time parser for packets framed the way Composition_Package builds them: sync
        /// 0x24, length, command, length - 2 data bytes, checksum. For a length byte of 6 it stores
        /// 4 data bytes at COM_Buffer[3..6] and the checksum at [7].
        /// </summary>
        private void COM_Pkt_Recv(Byte com_data)
        {
            switch (ComPktState)
            {
                case COM_PKT_STATE.PKT_STATE_SYNC:
                    if (com_data == 0x24)
                    {
                        COM_Buffer[0] = com_data;
                        ComPktState = COM_PKT_STATE.PKT_STATE_LENGTH;
                    }
                    break;
                case COM_PKT_STATE.PKT_STATE_LENGTH:
                    // A byte is always below MAX_COM_BUF_LEN, so this branch is always taken.
                    if (com_data < MAX_COM_BUF_LEN)
                    {
                        COM_Buffer[1] = com_data;
                        ComPktState = COM_PKT_STATE.PKT_STATE_CMD;
                    }
                    else
                        ComPktState = COM_PKT_STATE.PKT_STATE_SYNC;
                    break;
                case COM_PKT_STATE.PKT_STATE_CMD:
                    COM_Buffer[2] = com_data;
                    ComPktState = COM_PKT_STATE.PKT_STATE_DATA;
                    COM_Buf_Index = 0;
                    break;
                case COM_PKT_STATE.PKT_STATE_DATA:
                    // The count is tested after the byte is stored, so at least one data byte is
                    // taken even when the length byte is 2 or less.
                    COM_Buffer[3 + COM_Buf_Index] = com_data;
                    COM_Buf_Index++;
                    if (COM_Buf_Index >= (COM_Buffer[1] - 2))
                    {
                        ComPktState = COM_PKT_STATE.PKT_STATE_CHKSUM;
                    }
                    break;
                case COM_PKT_STATE.PKT_STATE_CHKSUM:
                    // The checksum byte is stored after the data and the XOR covers data and
                    // checksum together, which gives 0 when the checksum equals the XOR of the
                    // data. On a mismatch the state stays PKT_STATE_CHKSUM, so the next byte takes
                    // this slot and is checked again.
                    COM_Buffer[3 + COM_Buf_Index] = com_data;
                    /* 接收完一个包 */
                    if (xorChecksum(COM_Buffer, 3, 3 + COM_Buf_Index) == 0)
                    {
                        COM_Buf_State = 1;
                        ComPktState = COM_PKT_STATE.PKT_STATE_SYNC;
                    }
                    break;
            }
        }



        /// <summary>
        /// Performs the same steps as COM_Pkt_Recv, byte for byte, on the same COM_Buffer,
        /// COM_Buf_Index, COM_Buf_State and ComPktState.
        /// </summary>
        private void COM_Pkt_Model(Byte com_data)
        {
            switch (ComPktState)
            {
                case COM_PKT_STATE.PKT_STATE_SYNC:
                    if (com_data == 0x24)
                    {
                        COM_Buffer[0] = com_data;
                        ComPktState = COM_PKT_STATE.PKT_STATE_LENGTH;
                    }
                    break;

                case COM_PKT_STATE.PKT_STATE_LENGTH:
                    if (com_data < MAX_COM_BUF_LEN)
                    {
                        COM_Buffer[1] = com_data;
                        ComPktState = COM_PKT_STATE.PKT_STATE_CMD;
                    }
                    else
                        ComPktState = COM_PKT_STATE.PKT_STATE_SYNC;
                    break;

                case COM_PKT_STATE.PKT_STATE_CMD:
                    COM_Buffer[2] = com_data;
                    ComPktState = COM_PKT_STATE.PKT_STATE_DATA;
                    COM_Buf_Index = 0;
                    break;

                case COM_PKT_STATE.PKT_STATE_DATA:
                    COM_Buffer[3 + COM_Buf_Index] = com_data;
                    COM_Buf_Index++;
                    if (COM_Buf_Index >= (COM_Buffer[1] - 2))
                    {
                        ComPktState = COM_PKT_STATE.PKT_STATE_CHKSUM;
                    }
                    break;

                case COM_PKT_STATE.PKT_STATE_CHKSUM:
                    COM_Buffer[3 + COM_Buf_Index] = com_data;
                    /* 接收完一个包 */
                    if (xorChecksum(COM_Buffer, 3, 3 + COM_Buf_Index) == 0)
                    {
                        COM_Buf_State = 1;
                        ComPktState = COM_PKT_STATE.PKT_STATE_SYNC;
                    }
                    break;
            }
        }





        /// <summary>
        /// 比较数据
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <param name="length"></param>
        /// <returns>data1里面的数据前length位数据与data2里面的几乎一样返回0，反之返回1</returns>
        public int StrCmp(byte[] data1, byte[] data2, int length)
        {
            // Throws IndexOutOfRangeException if either array is shorter than length; a length of
            // 0 returns 0.
            int i = 0;
            for (i = 0; i < length; i++)
            {
                if (data1[i] != data2[i])
                {
                    break;
                }
            }
            if (i == length)
            {
                return 0;
            }
            else
                return 1;
        }
        /// <summary>
        /// 握手子程序
        /// </summary>
        /// <returns></returns>
        private RESULT_STATE handShake()
        {
            // Runs the handshake through five states. HANDSHAKE1 sends the handshake packet and
            // HANDSHAKE2 waits for a parsed reply. HANDSHAKE3 checks the model string, HANDSHAKE4
            // decodes the version and sends the checkkey packet, and HANDSHAKE5 waits for its ACK.
            // Returns SUCCESS, one of the ILLEAGE codes, or ILLEAGE_HANDSHAKE when the timer
            // clears flagTransmitting first.
            timesForRetry = 3;  /* 超时重发次数 */
            pIdx = 0;           /* 串口下标 */
            flagReadProtocol = false;
            state = STATE.STATE_HANDSHAKE1;
            // One-byte buffer: the waiting states read and parse a single byte per pass.
            byte[] buf = new byte[1];

            while (flagTransmitting)
            {

                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_HANDSHAKE1:
                            headerRead = false;
                            times = 1;
                            // Stopping and restarting the timer restarts its 400 ms interval, so
                            // the first timeout comes a full interval after this send.
                            timer.Stop();
                            Composition_Package(handshake);
                            // Composition_Package sets the length byte to 11 and the command byte
                            // to 0x01 and appends the checksum, so 13 bytes go out.
                            sp.Write(send_data_package, 0, handshake.Length + 1);
                            state = STATE.STATE_HANDSHAKE2;
                            flagRetry = false;
                            timer.Start();
                            break;
                        case STATE.STATE_HANDSHAKE2:

                            /* 等待返回握手信息 */
                            lock (sp)
                            if (sp.IsOpen && sp.BytesToRead > 0)
                            {
                                sp.Read(buf, 0, 1);
                                COM_Pkt_Recv(buf[0]);
                            }

                            // The loop polls here without sleeping, one byte per pass, until
                            // COM_Pkt_Recv marks a packet complete.
                            if (COM_Buf_State != 0)
                            {
                                COM_Buf_State = 0;
                                // handshake[1] + 2 - 1 is 12, the whole array. A packet equal to
                                // handshake is ignored. One that differs but carries handshake's
                                // bytes 4 to 10 sets times to 2 and keeps waiting. Any other
                                // packet is taken as the radio's reply and moves on with
                                // single_comport false.
                                if (StrCmp(COM_Buffer, handshake, handshake[1] + 2 - 1) != 0)
                                {
                                    if ((COM_Buffer[4] == 0x43) && (COM_Buffer[5] == 0x4F) && (COM_Buffer[6] == 0x4E) && (COM_Buffer[7] == 0x4E) &&
                                         (COM_Buffer[8] == 0x45) && (COM_Buffer[9] == 0x43) && (COM_Buffer[10] == 0x54))
                                    {
                                        times = 2;
                                        single_comport = true;
                                        headerRead = false;
                                    }
                                    else
                                    {
                                        single_comport = false;
                                        state = STATE.STATE_HANDSHAKE3;
                                    }
                                }

                            }
                            break;
                        case STATE.STATE_HANDSHAKE3:
                            wF1 = new WriFreq1(sP, dataApp.dataRadioInfo, WRIFREQ_DIR.DIR_READ);
                            // 0 while the MyModel bytes match; it becomes 1 at the first differing
                            // byte, and the M832Z1 bytes are then tried instead.
                            int mismatches = 0;/* 是否需要M830-Z1 */

                            string MyModel = "CALDEVEX-350";
                            string M832Z1 = "M832-Z1";
                            // Starts as the stored Model. In a read it is set to 0 as soon as any
                            // byte matches and is written back to Model, so a read that gets past
                            // this state always leaves Model at 0.
                            int bufForDataModel = bufForData.dataRadioInfo.Model;

                            byte[] modelBytes = System.Text.Encoding.ASCII.GetBytes(MyModel);
                            byte[] M832Z1Bytes = System.Text.Encoding.ASCII.GetBytes(M832Z1);

                            int modelLen = modelBytes.Length;
                            int M832Z1Len = M832Z1Bytes.Length;



                            if (opDir == WRIFREQ_DIR.DIR_READ)
                            {

                                if (mismatches == 0)
                                {
                                    // Each name is compared with COM_Buffer from index 3, the
                                    // first byte after the command byte, one byte per character.
                                    for (int j = 1; j < 1 + modelLen; j++)
                                    {
                                        if (modelBytes[j - 1] == COM_Buffer[2 + j])/*判断接受的机型是否是所选的机型*/
                                        {
                                            bufForDataModel = 0;

                                        }
                                        else
                                        {
                                            mismatches = mismatches + 1;
                                            break;
                                        }
                                    }
                                }

                                if (mismatches == 1)
                                {
                                    for (int j = 1; j < 1 + M832Z1Len; j++)
                                    {
                                        if (M832Z1Bytes[j - 1] == COM_Buffer[2 + j])
                                        {
                                            bufForDataModel = 0;

                                        }
                                        else
                                        {
                                            // Neither name matches the reply, so the read ends
                                            // here.
                                            return RESULT_STATE.ILLEAGE_MODEL;
                                        }
                                    }
                                }

                                bufForData.dataRadioInfo.Model = bufForDataModel;

                                state = STATE.STATE_HANDSHAKE4;
                            }
                            else if (opDir == WRIFREQ_DIR.DIR_WRITE)/* 写频 */
                            {
                                // A write goes on only when the data's Model is 0. Otherwise state
                                // stays HANDSHAKE3, this check repeats on every pass, and the
                                // timer ends the loop when its ticks run out, which returns
                                // ILLEAGE_HANDSHAKE.
                                if (bufForDataModel == 0)
                                {
                                    if (mismatches == 0)
                                    {
                                        for (int j = 1; j < 1 + modelLen; j++)
                                        {
                                            if (modelBytes[j - 1] != COM_Buffer[2 + j])/*判断接受的机型是否是所选的机型*/
                                            {
                                                mismatches = mismatches + 1;
                                                break;
                                            }
                                        }
                                    }

                                    if (mismatches == 1)
                                    {
                                        for (int j = 1; j < 1 + M832Z1Len; j++)
                                        {
                                            if (M832Z1Bytes[j - 1] != COM_Buffer[2 + j])
                                            {
                                                flagTransmitting = false;
                                                return RESULT_STATE.ILLEAGE_MODEL;
                                            }
                                        }
                                    }
                                    state = STATE.STATE_HANDSHAKE4;
                                }
                                else
                                {
                                }
                            }
                            else
                            {
                                /* 其它 */

                            }
                            
                            break;
                        case STATE.STATE_HANDSHAKE4:
                            Thread.Sleep(100);
                            headerRead = false;
                            times = 1;
                            byte[] version = new byte[6];
                            // Copies version_count (5) bytes from COM_Buffer[11] onward.
                            // version[5] stays 0, so explainRadioVersion yields at most 5
                            // characters.
                            for (int i = versionIdx; i < (versionIdx + version_count); i++)
                            {
                                version[i - versionIdx] = COM_Buffer[newVersionIdx++];
                            }
                            explainRadioVersion(version);

                            // radioinfo1 is 1 only under DoIt1. The checkkey arrays then go out
                            // unchanged, and a write calls checkFreqBand without acting on its
                            // result.
                            if (radioinfo1 == 1)
                            {
                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    Composition_Package(checkkey_read);
                                    sp.Write(send_data_package, 0, checkkey_read.Length + 1);
                                }
                                else
                                {
                                    checkFreqBand(bufForReceiveData, appData.dataRadioInfo);
                                    Composition_Package(checkkey_write);
                                    sp.Write(send_data_package, 0, checkkey_write.Length + 1);
                                }
                            }
                            else
                            {
                                // The OptPwd bytes go into checkkey bytes 4 to 9 and the rest of
                                // those six are zeroed: "123" fills bytes 4 to 6 with its ASCII
                                // codes and sets 7 to 9 to 0. A password over 6 bytes throws
                                // IndexOutOfRangeException, which DoIt returns as ILLEGAL_DATA.
                                byte[] bufPassword = Encoding.ASCII.GetBytes(FormSystemInfo.systemInfoDat.OptPwd);
                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    /* 频段读取 */
                                    explainFreqBand(bufForReceiveData);
                                    for (int i = 0; i < bufPassword.Length; i++)
                                    {
                                        checkkey_read[i + 4] = bufPassword[i];
                                    }
                                    for (int i = 0; i < (6 - bufPassword.Length); i++)
                                    {
                                        checkkey_read[bufPassword.Length + i + 4] = 0;
                                    }
                                    // Sends 11 bytes: the 10-byte array plus the checksum.
                                    Composition_Package(checkkey_read);
                                    sp.Write(send_data_package, 0, checkkey_read.Length + 1);
                                }
                                else
                                {
                                    checkFreqBand(bufForReceiveData, appData.dataRadioInfo);
                                    // For a write, the band byte compared by checkFreqBand must
                                    // match the data's FrequencyBand. Otherwise the write is
                                    // refused before the password is sent.
                                    if (FreqBandMismatch == 1)
                                    {
                                        return RESULT_STATE.ILLEAGE_FREDBAND;
                                    }
                                    for (int i = 0; i < bufPassword.Length; i++)
                                    {
                                        checkkey_write[i + 4] = bufPassword[i];
                                    }
                                    for (int i = 0; i < (6 - bufPassword.Length); i++)
                                    {
                                        checkkey_write[bufPassword.Length + i + 4] = 0;
                                    }
                                    Composition_Package(checkkey_write);
                                    sp.Write(send_data_package, 0, checkkey_write.Length + 1);
                                }
                            }
                            // Refilling timesForRetry gives the answer about three ticks before
                            // Timer_Elapsed ends the run, since HANDSHAKE5 is not a state it
                            // resends from.
                            state = STATE.STATE_HANDSHAKE5;
                            timesForRetry = 3;
                            flagRetry = false;
                            timer.Start();
                            break;
                            
                        case STATE.STATE_HANDSHAKE5:
                            /* 等待返回握手信息 */
                            if (sp.IsOpen && sp.BytesToRead > 0)
                            {
                                sp.Read(buf, 0, 1);
                                COM_Pkt_Recv(buf[0]);
                            }
                            if (COM_Buf_State != 0)
                            {
                                COM_Buf_State = 0;
                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    // checkkey_read[1] + 2 - 1 is 10, the whole array. A packet
                                    // equal to it sets single_comport true and the loop keeps
                                    // waiting for another packet.
                                    if (StrCmp(COM_Buffer, checkkey_read, checkkey_read[1] + 2 - 1) == 0)
                                    {
                                        single_comport = true;
                                        break;
                                    }
                                }

                                else
                                {
                                    if (StrCmp(COM_Buffer, checkkey_write, checkkey_write[1] + 2 - 1) == 0)
                                    {
                                        single_comport = true;
                                        break;
                                    }
                                }
                                // Any other complete packet decides the outcome: an ACK at byte 3
                                // accepts the password, anything else ends with ILLEAGE_PWD.
                                if (COM_Buffer[3] == COM_ACK)
                                {
                                    flagRetry = false;
                                    return RESULT_STATE.SUCCESS;
                                }
                                else
                                {
                                    flagTransmitting = false;
                                    return RESULT_STATE.ILLEAGE_PWD;
                                }
                            }
                            break;
                    }
                }
            }
            // Reached when flagTransmitting has been cleared by Timer_Elapsed, after the last port
            // or the last retry, before any state returned a result.
            return RESULT_STATE.ILLEAGE_HANDSHAKE;
        }

        private bool readInfo1()
        {
            return false;
        }


        /// <summary>
        /// 8-byte read of the whole memory. Each request asks for eepAddr, each good reply is
        /// decoded by its address, and eepAddr moves on 8 bytes, jumping from 256 to 512 and from
        /// 768 to 960. After the block at 984 the finish command is sent, and an ACK ends the run
        /// with true. Values go straight into bufForData, so blocks decoded before a failure stay
        /// there.
        /// </summary>
        private bool readInfo()
        {
            // data1 and data2 live across passes because the serial number and the insert text
            // each span two consecutive blocks: 960 with 968, and 976 with 984.
            byte[] data1 = new byte[8];     /* 十个八位数据包数据与字符混合包一 */
            byte[] data2 = new byte[8];     /* 十个八位数据包数据与字符混合包二 */
            // Collects the 24 code blocks from 568 to 752, 8 bytes each, for
            // explainFreqMeasureCode.
            byte[] bufcode = new byte[192];
            int codeIdx = 0;
            byte[] buf = new byte[1];
            state = STATE.STATE_READ1;
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_READ1:
                            headerRead = false;
                            times = 1;
                            // read_cmd's address bytes [4] and [5] were set for eepAddr when the
                            // previous block was accepted.
                            Composition_Package(read_cmd);
                            sp.Write(send_data_package, 0, read_cmd.Length + 1);
                            state = STATE.STATE_READ2;
                            timesForRetry = 3;/* 超时重发次数 */
                            flagRetry = false;
                            break;

                        case STATE.STATE_READ2:
                            // The 40 ms pause between polls gives the reply time to arrive. Each
                            // pass either reads the header or checks whether the whole body is
                            // waiting.
                            Thread.Sleep(40);

                            // The header is read a byte at a time. A byte other than 0x24 is
                            // dropped and the next pass tries again; after 0x24 the length byte
                            // goes to packetPageLen and headerRead is set.
                            if (sp.IsOpen && headerRead == false && sp.BytesToRead > 0)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x24) 
                                {
                                    break;
                                }
                                else
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    packetPageLen = bufForReceiveData[0];
                                    headerRead = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0)
                            {
                                break;
                            }
                            else if (!(sp.IsOpen && headerRead == true))
                            {
                                break;
                            }

                            // With single_comport true, a complete body is read and dropped, times
                            // becomes 2 and headerRead is cleared. Only with single_comport false
                            // is a body checked and decoded. In both cases the body is taken only
                            // when exactly packetPageLen bytes are waiting.
                            if (single_comport == true)
                            {
                                if (sp.BytesToRead == packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerRead = false;
                                }
                            }
                            else if (single_comport == false || times == 2)
                            {
                                if (sp.BytesToRead == packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    pkt_count = packetPageLen - type_count - 1;
                                    chkIdx = (type_count + pkt_count);
                                    // A 14-byte body (command, four bytes, 8 data, checksum) gives
                                    // pkt_count 12 and chkIdx 13, so bytes 1 to 12 are XORed and
                                    // compared with byte 13. A body that fails is not used and no
                                    // new request is sent.
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // Addresses below 256 hold 16 channels of 16 bytes. A
                                        // block with bit 3 clear carries the frequencies, one with
                                        // bit 3 set the tones and status bytes. At eepAddr 24, bit
                                        // 3 is set, so channel 1's settings are decoded and
                                        // numOfChannel moves to 2.
                                        if (eepAddr < 256)
                                        {
                                            for (int i = 0; i < data_count; i++)
                                            {
                                                data1[i] = bufForReceiveData[i + dataIdx];
                                            }
                                            //判断是否为奇数，若为奇数则进入fun2数据解析
                                            if (((eepAddr & 0x0008) == 0x0008))
                                            {
                                                getChannelCFG_HexToStr(numOfChannel++, data1);
                                            }
                                            else
                                            {

                                                // A first byte of 0xFF marks an empty channel and
                                                // leaves its frequencies in bufForData unchanged.
                                                if (data1[0] != 0xff)
                                                    getFreqImf_HexToStr(numOfChannel, data1);

                                            }
                                        }
                                        else if (eepAddr <= 0x2F0)
                                        {
                                            for (int i = 0; i < data_count; i++)
                                            {
                                                data1[i] = bufForReceiveData[i + dataIdx];
                                            }
                                            // After the password and Pd are decoded, a nonzero Pd
                                            // turns a Model of 0 into 2.
                                            if (eepAddr == 512)
                                            {
                                                explainProgramPwd(data1);
                                                if (bufForData.dataSysInfor.Pd != 0)
                                                {
                                                    if (bufForData.dataRadioInfo.Model == 0)
                                                    {
                                                        bufForData.dataRadioInfo.Model = 2;
                                                    }
                                                }
                                            }
                                            else if (eepAddr == 520)
                                            {
                                                if (data1[0] != 0xff)
                                                    explainSystemData1(data1);
                                            }
                                            else if (eepAddr == 528)
                                            {
                                                if (data1[0] != 0xff)
                                                    explainSystemData2(data1);
                                            }
                                            else if (eepAddr == 536)
                                            {
                                                if (data1[0] != 0xff)
                                                    explainSystemData3(data1);
                                            }
                                           
                                            else if (eepAddr == 544)
                                            {
                                                if (data1[0] != 0xff)
                                                    explainSystemData4(data1);
                                            }

                                            /* 时间保存第一个八位 */
                                            else if (eepAddr == 552)
                                            {
                                                if (data1[0] != 0xff)
                                                {
                                                    lastsettime1 = data1;
                                                }
                                                // Last_set_time is rebuilt from the first half here
                                                // and extended with the second half at 560. If a
                                                // half's first byte is 0xFF, the static half already
                                                // held is used instead.
                                                bufForData.dataSysInfor.Last_set_time = explainLastSetTime1(lastsettime1);
                                            }
                                            /* 时间保存第二个八位 */
                                            else if (eepAddr == 560)
                                            {
                                                if (data1[0] != 0xff)
                                                {
                                                    lastsettime2 = data1;
                                                }
                                                bufForData.dataSysInfor.Last_set_time += explainLastSetTime1(lastsettime2);
                                            }
                                            else if (eepAddr >= 568 && eepAddr <= 752)
                                            {
                                                // 24 blocks from 568 to 752 fill the 192-byte
                                                // bufcode. The 16 codes are decoded only when the
                                                // block at 752 arrives.
                                                for (int i = 0; i < data_count; i++)
                                                {
                                                    bufcode[codeIdx++] = data1[i];
                                                }
                                                if (eepAddr == 752)
                                                {
                                                    explainFreqMeasureCode(bufcode, bufForData.dataSysInfor);
                                                }
                                            }
                                        }
                                        else if (eepAddr <= 1024)
                                        {
                                            // The radio info spans two blocks: data1 is filled at
                                            // 960 and decoded with data2 at 968, and the same two
                                            // arrays are reused for 976 and 984.
                                            if (eepAddr == 960)
                                            {
                                                for (int i = 0; i < data_count; i++)
                                                {
                                                    data1[i] = bufForReceiveData[i + dataIdx];
                                                }
                                            }
                                            /* 数据与字符混合包一 */
                                            if (eepAddr == 968)
                                            {
                                                for (int i = 0; i < data_count; i++)
                                                {
                                                    data2[i] = bufForReceiveData[i + dataIdx];
                                                }
                                                explainRadioInfo(data1, data2);
                                            }
                                            if (eepAddr == 976)
                                            {
                                                for (int i = 0; i < data_count; i++)
                                                {
                                                    data1[i] = bufForReceiveData[i + dataIdx];
                                                }
                                            }
                                            /* 数据与字符混合包二 */
                                            else if (eepAddr == 984)
                                            {
                                                for (int i = 0; i < data_count; i++)
                                                {
                                                    data2[i] = bufForReceiveData[i + dataIdx];
                                                }
                                                explainInsertData(data1, data2);
                                            }
                                           
                                            
                                        }
                                        // 984 is the last block; after it comes the finish
                                        // command. Each advance writes the next address into
                                        // read_cmd[4] (high byte) and read_cmd[5] (low byte): 520
                                        // gives 0x02 and 0x08.
                                        if (eepAddr < 984)
                                        {
                                            eepAddr += 8;
                                            if (eepAddr == 256)/* M858 */
                                            {
                                                eepAddr = 512;
                                            }
                                            
                                            else if (eepAddr == 768)/* M858 */
                                            {
                                                eepAddr = 960;
                                            }

                                            read_cmd[4] = (byte)(eepAddr >> 8);
                                            read_cmd[5] = (byte)eepAddr;
                                            totel++;
                                            state = STATE.STATE_READ1;
                                        }
                                        else
                                        {
                                            state = STATE.STATE_READ3;
                                        }
                                        // A good reply refills the retry count, so each block gets
                                        // its own three ticks.
                                        timesForRetry = 3;
                                        flagRetry = false;
                                    }
                                }
                            }
                            break;

                        // Sends read_finish_cmd. Here READ4 parses the reply with COM_Pkt_Recv,
                        // not with the inline reads used for data.
                        case STATE.STATE_READ3:
                            headerRead = false;
                            times = 1;
                            Thread.Sleep(10);
                            Composition_Package(read_finish_cmd);
                            sp.Write(send_data_package, 0, read_finish_cmd.Length + 1);
                            state = STATE.STATE_READ4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;

                        case STATE.STATE_READ4:
                            /* 等待返回写频信息 */
                            if (sp.IsOpen && sp.BytesToRead > 0)
                            {
                                sp.Read(buf, 0, 1);
                                COM_Pkt_Recv(buf[0]);
                            }

                            if (COM_Buf_State != 0)
                            {
                                COM_Buf_State = 0;
                                // An ACK ends the read with true and clears flagTransmitting; any
                                // other complete packet returns false.
                                if (COM_Buffer[3] == COM_ACK)
                                {
                                    flagTransmitting = false;
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // A pass that finds flagRetry set, while Timer_Elapsed is handling a tick,
                    // clears it and does nothing else.
                    flagRetry = false;
                }
            }
            return false;
        }
        /// <summary>
        /// 128-byte read into a 1024-byte image. Each reply's data is copied to readImage at its
        /// address. Channels, settings, codes and radio info are decoded from the image all at
        /// once, and only after the finish command is acknowledged, so a failed run leaves
        /// bufForData as it was.
        /// </summary>
        private bool newReadInfo()
        {
            byte[] readImage = new byte[1024];
            // Bytes asked for per request, written into read_cmd[6]: 128, then 32 from 960 on.
            ushort stepsAddr = 128; /* 每一步读取的字节数*/
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_TYPE1_READ1:
                            Thread.Sleep(20);
                            read_cmd[6] = System.Convert.ToByte(stepsAddr);
                            headerRead = false;
                            times = 1;
                            Composition_Package(read_cmd);
                            sp.Write(send_data_package, 0, read_cmd.Length + 1);
                            state = STATE.STATE_NEW_READ2;
                            // Five timer ticks, about 2 seconds at 400 ms, for a 128-byte reply.
                            timesForRetry = 5;/* 超时重发次数 */
                            flagRetry = false;
                            break;
                        case STATE.STATE_TYPE2_READ1:
                            read_cmd[6] = System.Convert.ToByte(stepsAddr);
                            headerRead = false;
                            times = 1;
                            Composition_Package(read_cmd);
                            sp.Write(send_data_package, 0, read_cmd.Length + 1);
                            state = STATE.STATE_NEW_READ2;
                            timesForRetry = 5;/* 超时重发次数 */
                            flagRetry = false;
                            break;
                        case STATE.STATE_NEW_READ2:
                            Thread.Sleep(40);/*延时40ms解决接受数据超时问题*/
                            /* 等待返回握手信息 */
                            if (sp.IsOpen && headerRead == false && sp.BytesToRead > 0)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x24)
                                {
                                    break;
                                }
                                else
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    packetPageLen = bufForReceiveData[0];
                                    headerRead = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0)
                            {
                                break;
                            }
                            else if (!(sp.IsOpen && headerRead == true))
                            {
                                break;
                            }

                            // Header reading and single_comport handling work as in readInfo's
                            // READ2.
                            if (single_comport == true)
                            {
                                if (sp.BytesToRead == packetPageLen)
                                {
                                    times = 2;
                                    headerRead = false;
                                    sp.Read(bufForReceiveData, 0, packetPageLen);

                                }
                            }
                            else if (single_comport == false || times == 2)
                            {
                                if (sp.BytesToRead == packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);

                                    /* 检查包 */
                                    pkt_count = packetPageLen - type_count - 1;
                                    chkIdx = (type_count + pkt_count);
                                    // For a 128-byte reply packetPageLen is 134 (command, four
                                    // bytes, 128 data, checksum), so pkt_count is 132 and the
                                    // checksum sits at index 133.
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // Each reply's data is stored at its own address in
                                        // readImage, so the decoders below can use absolute
                                        // addresses such as 0x200 and 0x238. bufForReceiveData has
                                        // 206 bytes, enough for a 128-byte reply: 5 bytes before
                                        // the data, the data, then the checksum.
                                        Array.Copy(bufForReceiveData, dataIdx, readImage, eepAddr, stepsAddr);
                                        eepAddr += stepsAddr;
                                        // Reads 128-byte blocks at 0, 128, 512 and 640, then
                                        // 32-byte blocks at 960 and 992, where explainRadioInfo
                                        // finds the serial number and embedded information. 992 +
                                        // 32 = 1024 ends the loop after six reads. Addresses
                                        // 0x100-0x1FF and 0x300-0x3BF are never requested.
                                        if (eepAddr < 1024)
                                        {
                                            if (eepAddr == 256)/* M858 */
                                            {
                                                eepAddr = 512;
                                            }
                                            else if (eepAddr == 768)/* M858 */
                                            {
                                                eepAddr = 960;
                                                // The block at 0x3C0 is 32 bytes long, so the last
                                                // requests ask for 32 bytes instead of 128.
                                                stepsAddr = 32;
                                            }
                                            read_cmd[4] = (byte)(eepAddr >> 8);
                                            read_cmd[5] = (byte)eepAddr;

                                            totel++;
                                            state = STATE.STATE_TYPE1_READ1;
                                        }
                                        else
                                        {
                                            state = STATE.STATE_NEW_READ3; 
                                        }
                                        timesForRetry = 3;
                                        flagRetry = false;
                                    }
                                }
                            }
                            break;

                        // Moves on to STATE_READ4. newReadInfo's READ4 reads the finish reply
                        // inline, like the data replies, not through COM_Pkt_Recv.
                        case STATE.STATE_NEW_READ3:
                            headerRead = false;
                            times = 1;
                            Thread.Sleep(10);
                            Composition_Package(read_finish_cmd);
                            sp.Write(send_data_package, 0, read_finish_cmd.Length + 1);
                            state = STATE.STATE_READ4;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READ4:
                            Thread.Sleep(10);/*延时10ms解决接受数据超时问题*/
                            /* 等待返回握手信息 */
                            if (sp.IsOpen && headerRead == false && sp.BytesToRead > 0)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x24)
                                {
                                    break;
                                }
                                else
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    packetPageLen = bufForReceiveData[0];
                                    headerRead = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0)
                            {
                                break;
                            }
                            else if (!(sp.IsOpen && headerRead == true))
                            {
                                break;
                            }

                            if (single_comport == true)
                            {
                                if (sp.BytesToRead == packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerRead = false;
                                }
                            }
                            else if (single_comport == false || times == 2)
                            {
                                if (sp.BytesToRead == packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);

                                    /* 检查包 */
                                    pkt_count = packetPageLen - type_count - 1;
                                    chkIdx = (type_count + pkt_count);
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // An ACK at body index 1 triggers decoding of readImage:
                                        // channels from 0x000, settings from 0x200, codes from
                                        // 0x238, and serial number and insert text from 0x3E0 and
                                        // 0x3F0.
                                        if (bufForReceiveData[ack_nackIdx] == COM_ACK)
                                        {
                                            getChannelCFG_Large_HexToStr1(readImage);
                                            explainSetData(readImage); 
                                            explainFreqMeasureCode(readImage);
                                            explainRadioInfo(readImage);
                                            flagTransmitting = false;
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                            break;

                        case STATE.STATE_NEW_READ4:

                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }

        private bool writeInfo1()
        {
            return false;
        }

        /// <summary>
        /// 按8字节一包写入
        /// </summary>
        /// <returns></returns>
        private bool writeInfo()
        {
            // 8-byte write of the addresses readInfo reads. WRITE1 builds write_cmd for eepAddr
            // from appData and sends 16 bytes. WRITE2 waits for a COM_Pkt_Recv packet and moves on
            // only on an ACK at byte 3. After 984, eepAddr goes back to 0, and WRITE3 and WRITE4
            // raise progressV, send write_finish_cmd and wait for its ACK.
            int codeIdx = 0;
            byte[] bufcode = new byte[192];
            // Turns the 16 code strings into 192 bytes up front. The code blocks from 568 to 752
            // take 8 of them each, in order, through codeIdx.
            loadDetectcode(appData.dataSysInfor, bufcode);
            byte[] buf = new byte[1];
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_WRITE1:
                            // Each packet waits 40 ms before it is built.
                            Thread.Sleep(40);
                            headerRead = false;
                            times = 1;
                            if (eepAddr >= 0 && eepAddr < 256)
                            {
                                // Second block of a channel. The tones go to bytes 7 to 10 and the
                                // three status words to 11 to 13, while byte 14 keeps 0xFF.
                                // numOfChannel advances here, after the channel's last block.
                                if ((eepAddr & 0x0008) == 0x0008)
                                {
                                    byte[] subAudio = caculateSubAudio(appData.dataChannelInfor[numOfChannel].RxCtsDcs);
                                    write_cmd[7] = subAudio[0];
                                    write_cmd[8] = subAudio[1];
                                    subAudio = caculateSubAudio(appData.dataChannelInfor[numOfChannel].TxCtsDcs);
                                    write_cmd[9] = subAudio[0];
                                    write_cmd[10] = subAudio[1];
                                    // The status bytes are cleared first because write_cmd holds
                                    // 0xFF from the template and the fields are ORed in.
                                    write_cmd[11] = write_cmd[12] = write_cmd[13] = 0x00;
                                    /* 信道数据状态控制字12 */
                                    write_cmd[11] |= (byte)(appData.dataChannelInfor[numOfChannel].PowerMode << 7);
                                    write_cmd[11] |= (byte)(appData.dataChannelInfor[numOfChannel].BandWide << 6);
                                    write_cmd[11] |= 0;
                                    write_cmd[11] |= (byte)(appData.dataChannelInfor[numOfChannel].Test_Code_Type << 2);
                                    write_cmd[11] |= (byte)(appData.dataChannelInfor[numOfChannel].Detected_Code << 1);
                                    write_cmd[11] |= (byte)appData.dataChannelInfor[numOfChannel].JmpFreq;
                                    /* 信道数据状态控制字13 */
                                    write_cmd[12] |= (byte)(appData.dataChannelInfor[numOfChannel].Cepstrum << 7);
                                    write_cmd[12] |= (byte)(appData.dataChannelInfor[numOfChannel].EscapeNet << 6);
                                    write_cmd[12] |= 0;
                                    write_cmd[12] |= (byte)(appData.dataChannelInfor[numOfChannel].BusyLock << 4);
                                    write_cmd[12] |= 0;
                                    /* 信道数据状态控制字14 */
                                    write_cmd[13] |= (byte)appData.dataChannelInfor[numOfChannel].Special_Code;
                                    numOfChannel++;
                                }
                                else
                                {
                                    // An empty RxFreq leaves both frequency fields at 0xFF, which
                                    // readInfo treats as an empty channel. Frequencies are sent in
                                    // Hz, most significant byte first, as caculateFreqForTx
                                    // returns them.
                                    if (appData.dataChannelInfor[numOfChannel].RxFreq != "")
                                    {
                                        byte[] freq = caculateFreqForTx(appData.dataChannelInfor[numOfChannel].RxFreq);
                                        write_cmd[7] = freq[0];
                                        write_cmd[8] = freq[1];
                                        write_cmd[9] = freq[2];
                                        write_cmd[10] = freq[3];
                                        freq = caculateFreqForTx(appData.dataChannelInfor[numOfChannel].TxFreq);
                                        write_cmd[11] = freq[0];
                                        write_cmd[12] = freq[1];
                                        write_cmd[13] = freq[2];
                                        write_cmd[14] = freq[3];
                                    }
                                }
                            }
                            else if (eepAddr >= 512 && eepAddr < 768)
                            {
                                // System blocks. Each load method copies write_template into
                                // write_cmd before filling it.
                                switch (eepAddr)
                                {
                                    case 512:
                                        loadProgramPwd(write_cmd, appData.dataSysInfor);
                                        // Byte 13, block offset 6, is what explainProgramPwd reads
                                        // back as Pd; it is sent as 0.
                                        write_cmd[13] = 0;
                                        break;
                                    case 520:
                                        loadSystemData1(write_cmd, appData.dataSysInfor);
                                        break;
                                    case 528:
                                        loadSystemData2(write_cmd, appData.dataSysInfor);
                                        break;
                                    case 536:
                                        loadSystemData3(write_cmd, appData.dataSysInfor);
                                        break;
                                    case 544:
                                        loadSystemData4(write_cmd, appData.dataSysInfor);
                                        break;
                                    case 552:
                                        // loadLastSetTime stamps the current time into both static
                                        // halves once. 552 sends the first half and 560 the second
                                        // half of that same stamp.
                                        loadLastSetTime();
                                        for (int i = 0; i < 8; i++)
                                        {
                                            write_cmd[bufIndex + i] = lastsettime1[i];
                                        }
                                        break;
                                    case 560:
                                        for (int i = 0; i < 8; i++)
                                        {
                                            write_cmd[bufIndex + i] = lastsettime2[i];
                                        }
                                        break;
                                    // The 24 code blocks from 568 to 752 take the 192 bytes of
                                    // bufcode in order. 760 is not listed, so its packet carries
                                    // the template's 0xFF bytes.
                                    case 568:
                                    case 576:
                                    case 584:
                                    case 592:
                                    case 600:
                                    case 608:
                                    case 616:
                                    case 624:
                                    case 632:
                                    case 640:
                                    case 648:
                                    case 656:
                                    case 664:
                                    case 672:
                                    case 680:
                                    case 688:
                                    case 696:
                                    case 704:
                                    case 712:
                                    case 720:
                                    case 728:
                                    case 736:
                                    case 744:
                                    case 752:
                                        /* 测试码 */
                                        for (int i = 0; i < 8; i++)
                                        {
                                            write_cmd[bufIndex + i] = bufcode[codeIdx++];
                                        }
                                        break;
                                }
                            }
                            else if (eepAddr >= 960 && eepAddr <= 984)
                            {
                                // 960 to 984 send the 32 bytes of DataApplication.data03c0, 8 per
                                // block from offsets 0, 8, 16 and 24.
                                switch (eepAddr)
                                {
                                    case 960:
                                        for (int i = bufIndex; i < write_cmd.Length; i++)
                                        {
                                            write_cmd[i] = DataApplication.data03c0[i - bufIndex];
                                        }
                                        break;
                                    case 968:
                                        for (int i = bufIndex; i < write_cmd.Length; i++)
                                        {
                                            write_cmd[i] = DataApplication.data03c0[8 + i - bufIndex];
                                        }
                                        break;
                                    case 976:
                                        for (int i = bufIndex; i < write_cmd.Length; i++)
                                        {
                                            write_cmd[i] = DataApplication.data03c0[16 + i - bufIndex];
                                        }
                                        break;
                                    case 984:
                                        for (int i = bufIndex; i < write_cmd.Length; i++)
                                        {
                                            write_cmd[i] = DataApplication.data03c0[24 + i - bufIndex];
                                        }
                                        break;
                                }
                            }
                            // The address goes big-endian into bytes 4 and 5: 968 gives 0x03 and
                            // 0xC8.
                            write_cmd[4] = (byte)(eepAddr >> 8);
                            write_cmd[5] = (byte)eepAddr;
                            // Each packet's 8 data bytes are also appended to bufcheckdata1.
                            for (int i = 0; i < 8; i++)
                            {
                                bufcheckdata1[checkarray_offset1++] = write_cmd[bufIndex + i];
                            }
                            Composition_Package(write_cmd);
                            // 16 bytes go out: the 15 of write_cmd plus the checksum.
                            sp.Write(send_data_package, 0, write_cmd.Length + 1);
                            state = STATE.STATE_WRITE2;
                            timesForRetry = 3;
                            flagRetry = false;
                            break;

                        case STATE.STATE_WRITE2:
                            /* 等待返回写频信息 */
                            if (sp.IsOpen && sp.BytesToRead > 0)
                            {
                                sp.Read(buf, 0, 1);
                                COM_Pkt_Recv(buf[0]);
                            }
                            // Only an ACK moves on. A packet with any other byte 3 is dropped and
                            // WRITE2 keeps waiting without resending, until the timer's three
                            // ticks run out and the run returns false.
                            if (COM_Buf_State != 0)
                            {
                                COM_Buf_State = 0;
                                if (COM_Buffer[3] == COM_ACK)
                                {
                                    if (eepAddr < 984)
                                    {
                                        eepAddr += 8;
                                        totel++;
                                        if (eepAddr == 256)
                                        {
                                            eepAddr = 512;
                                        }
                                        else if (eepAddr == 768)
                                        {
                                            eepAddr = 960;
                                        }
                                        // write_cmd is reset from the all-0xFF template
                                        // write_template before the next packet, so fields not
                                        // written for that address stay 0xFF.
                                        for (int i = 0; i < write_template.Length; i++)
                                        {
                                            write_cmd[i] = write_template[i];
                                        }
                                        state = STATE.STATE_WRITE1;
                                    }
                                    else
                                    {
                                        eepAddr = 0;
                                        state = STATE.STATE_WRITE3;
                                    }
                                    timesForRetry = 2;
                                    flagRetry = false;
                                }
                            }
                            break;

                        case STATE.STATE_WRITE3:
                            Thread.Sleep(10);
                            // progressV goes from 96 to 98 on the first pass, and the next pass
                            // sends write_finish_cmd.
                            if (progressV < 98)
                            {
                                progressV += 2;
                                state = STATE.STATE_WRITE3;
                            }
                            else
                            {
                                headerRead = false;
                                times = 1;
                                Composition_Package(write_finish_cmd);
                                sp.Write(send_data_package, 0, write_finish_cmd.Length + 1);
                                state = STATE.STATE_WRITE4;
                            }
                            timesForRetry = 3;
                            flagRetry = false;
                            break;

                        case STATE.STATE_WRITE4:
                            // progressV goes from 98 to 100 on the first pass, then each pass
                            // polls for the finish reply. timesForRetry is not refilled here, so
                            // the reply has the 3 ticks set in WRITE3.
                            if (progressV < 100)
                            {
                                progressV += 2;
                                state = STATE.STATE_WRITE4;
                            }
                            else
                            {
                                Thread.Sleep(10);
                                if (sp.IsOpen && sp.BytesToRead > 0)
                                {
                                    sp.Read(buf, 0, 1);
                                    COM_Pkt_Recv(buf[0]);
                                }
                                if (COM_Buf_State != 0)
                                {
                                    COM_Buf_State = 0;
                                    if (COM_Buffer[3] == COM_ACK)
                                    {
                                        state = STATE.STATE_HANDSHAKE1;
                                        return true;
                                    }
                                    return false;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }

        /// <summary>
        /// 按128字节一包写入
        /// </summary>
        /// <returns></returns>
        private bool newWriteInfo()
        {
            // 128-byte write of bufdata, which DoIt built with convertChnelData before the
            // handshake. Five packets cover 0, 128, 512 and 640 with 128 bytes each and 960 with
            // 32. A reply counts only with a good checksum and an ACK at body index 1, and the
            // finish reply is also read inline.
            byte[] bufcode = new byte[192];
            loadDetectcode(appData.dataSysInfor, bufcode);
            byte stepsAddr = 128; /* 每一步写入的字节数*/
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_WRITE1:
                            Thread.Sleep(40);
                            headerRead = false;
                            times = 1;
                            if (eepAddr >= 0 && eepAddr < 256)
                            {
                                // Copies bufdata[eepAddr] onward, 128 bytes, after the 7 header
                                // bytes. The packet's 135 bytes plus the checksum fill all 136
                                // bytes of send_data_package.
                                Array.Copy(bufdata, eepAddr, new_write_cmd, bufIndex, stepsAddr);
                                new_write_cmd[4] = (byte)(eepAddr >> 8);
                                new_write_cmd[5] = System.Convert.ToByte(eepAddr);
                                Composition_Package(new_write_cmd);
                                sp.Write(send_data_package, 0, new_write_cmd.Length + 1);
                                state = STATE.STATE_WRITE2;
                                timesForRetry = 3;
                                flagRetry = false;
                            }
                            else if (eepAddr >= 512 && eepAddr < 768)
                            {
                                Array.Copy(bufdata, eepAddr, new_write_cmd, bufIndex, stepsAddr);
                                new_write_cmd[4] = (byte)(eepAddr >> 8);
                                new_write_cmd[5] = (byte)eepAddr;
                                Composition_Package(new_write_cmd);
                                sp.Write(send_data_package, 0, new_write_cmd.Length + 1);
                                state = STATE.STATE_WRITE2;
                                timesForRetry = 3;
                                flagRetry = false;
                            }
                            else if (eepAddr >= 960 && eepAddr <= 984)
                            {
                                // The last packet is 39 bytes: the 7 header bytes of write_cmd plus
                                // 32 data bytes. Composition_Package adds the checksum, so 40 bytes
                                // are sent.
                                byte[] lastPacket = new byte[39];
                                // The header bytes come from write_cmd. Composition_Package
                                // replaces its length and command bytes, and the address and count
                                // are set below.
                                for (int i = 0; i < bufIndex; i++)
                                {
                                    lastPacket[i] = write_cmd[i];
                                }
                                // bufdata 960 to 991 hold convertChnelData's copy of
                                // DataApplication.data03c0.
                                Array.Copy(bufdata, eepAddr, lastPacket, bufIndex, 32);
                                lastPacket[4] = (byte)(eepAddr >> 8);
                                lastPacket[5] = (byte)eepAddr;
                                lastPacket[6] = 32;
                                Composition_Package(lastPacket);
                                sp.Write(send_data_package, 0, lastPacket.Length + 1);
                                state = STATE.STATE_WRITE2;
                                timesForRetry = 3;
                                flagRetry = false;
                            }
                            break;

                        case STATE.STATE_WRITE2:
                            /* 等待返回写频信息 */
                            if (sp.IsOpen && headerRead == false && sp.BytesToRead > 0)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x24)
                                {
                                    break;
                                }
                                else
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    packetPageLen = bufForReceiveData[0];
                                    headerRead = true;
                                }
                            }
                            else if (sp.IsOpen && sp.BytesToRead == 0)
                            {
                                break;
                            }
                            else if (!(sp.IsOpen && headerRead == true))
                            {
                                break;
                            }

                            if (single_comport == true)
                            {
                                if (sp.BytesToRead == packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);
                                    times = 2;
                                    headerRead = false;
                                }
                            }
                            else if (single_comport == false || times == 2)
                            {
                                if (sp.BytesToRead == packetPageLen)
                                {
                                    sp.Read(bufForReceiveData, 0, packetPageLen);

                                    /* 检查包 */
                                    pkt_count = packetPageLen - type_count - 1;
                                    chkIdx = (type_count + pkt_count);
                                    if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                    {
                                        // Only the five start addresses are listed. An ACK at
                                        // index 1 moves eepAddr on by 128 with the same jumps as
                                        // reading, and the ACK for 960 ends the data phase.
                                        switch (eepAddr)
                                        {
                                            case 0:
                                            case 128:
                                            case 512:
                                            case 640:
                                            case 960:
                                                if (bufForReceiveData[ack_nackIdx] == COM_ACK)
                                                {
                                                    if (eepAddr < 960)
                                                    {
                                                        eepAddr += stepsAddr;
                                                        totel++;
                                                        if (eepAddr == 256)
                                                        {
                                                            eepAddr = 512;
                                                        }
                                                        else if (eepAddr == 768)
                                                        {
                                                            eepAddr = 960;
                                                        }
                                                        for (int i = 0; i < new_write_template.Length; i++)
                                                        {
                                                            // new_write_cmd is reset from
                                                            // new_write_template, which is never
                                                            // modified.
                                                            new_write_cmd[i] = new_write_template[i];
                                                        }
                                                        state = STATE.STATE_WRITE1;
                                                    }
                                                    else
                                                    {
                                                        eepAddr = 0;
                                                        state = STATE.STATE_WRITE3;
                                                    }
                                                    // The 2 set here is replaced by 3 in the next WRITE1
                                                    // or WRITE3.
                                                    timesForRetry = 2;
                                                    flagRetry = false;
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                            break;

                        case STATE.STATE_WRITE3:
                            Thread.Sleep(10);
                            if (progressV < 98)
                            {
                                progressV += 2;
                                state = STATE.STATE_WRITE3;
                            }
                            else
                            {
                                headerRead = false;
                                times = 1;
                                Composition_Package(write_finish_cmd);
                                sp.Write(send_data_package, 0, write_finish_cmd.Length + 1);
                                state = STATE.STATE_WRITE4;
                            }
                            timesForRetry = 3;
                            flagRetry = false;
                            break;

                        case STATE.STATE_WRITE4:
                            if (progressV < 100)
                            {
                                progressV += 2;
                                state = STATE.STATE_WRITE4;
                            }
                            else
                            {
                                Thread.Sleep(10);
                                if (sp.IsOpen && headerRead == false && sp.BytesToRead > 0)
                                {
                                    sp.Read(bufForReceiveData, 0, 1);
                                    if (bufForReceiveData[0] != 0x24)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        sp.Read(bufForReceiveData, 0, 1);
                                        packetPageLen = bufForReceiveData[0];
                                        headerRead = true;
                                    }
                                }
                                else if (sp.IsOpen && sp.BytesToRead == 0)
                                {
                                    break;
                                }
                                else if (!(sp.IsOpen && headerRead == true))
                                {
                                    break;
                                }

                                if (single_comport == true)
                                {
                                    if (sp.BytesToRead == packetPageLen)
                                    {
                                        sp.Read(bufForReceiveData, 0, packetPageLen);
                                        times = 2;
                                        headerRead = false;
                                    }
                                }
                                else if (single_comport == false || times == 2)
                                {
                                    // The finish reply is taken once at least packetPageLen bytes
                                    // are waiting, not exactly that many as in the other states.
                                    if (sp.BytesToRead >= packetPageLen)
                                    {
                                        sp.Read(bufForReceiveData, 0, packetPageLen);

                                        /* 检查包 */
                                        pkt_count = packetPageLen - type_count - 1;
                                        chkIdx = (type_count + pkt_count);
                                        if (xorChecksum(bufForReceiveData, pktIdx, pkt_count) == bufForReceiveData[chkIdx])
                                        {
                                            if (bufForReceiveData[ack_nackIdx] == COM_ACK)
                                            {
                                                state = STATE.STATE_HANDSHAKE1;
                                                return true;
                                            }
                                            return false;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }

        /// <summary>
        /// 读取此处进入无ack不读取
        /// </summary>
        /// <param name="dat"></param>
        private void getChannelCFG_Large_HexToStr1(byte[] dat)
        {
            // 先解析信道数据 
            int chPos = 0; ;
            // Decodes 16 channels of 16 bytes from image offsets 0 to 255. Bytes 0-3 and 4-7 are
            // the frequencies, 8-9 and 10-11 the tones, and 12 to 14 the status words. Unlike
            // getChannelCFG_HexToStr, it also reads ScanAdd, SqueryMode from byte 13's low nibble
            // and AutoCall, and it does not read Cepstrum or EscapeNet.
            for (int i = 0; i < 16; i++)
            {
                byte[] rxfreq = new byte[] { dat[chPos + i * 16 + 0], dat[chPos + i * 16 + 1], dat[chPos + i * 16 + 2], dat[chPos + i * 16 + 3] };
                byte[] txfreq = new byte[] { dat[chPos + i * 16 + 4], dat[chPos + i * 16 + 5], dat[chPos + i * 16 + 6], dat[chPos + i * 16 + 7] };
                bufForData.dataChannelInfor[i].RxFreq = caculateFreq(rxfreq);
                bufForData.dataChannelInfor[i].TxFreq = caculateFreq(txfreq);
                // Byte 8 holds the tone's high byte, with the DCS flag in bit 7, so it goes to
                // index 1, where getTypeOfSubaudio and the tone decoders expect it.
                byte[] rxcts = new byte[] { dat[chPos + i * 16 + 9], dat[chPos + i * 16 + 8] };
                byte[] txcts = new byte[] { dat[chPos + i * 16 + 11], dat[chPos + i * 16 + 10] };
                byte d12 = dat[chPos + i * 16 + 12];
                byte d13 = dat[chPos + i * 16 + 13];
                byte d14 = dat[chPos + i * 16 + 14];
                if (getTypeOfSubaudio(rxcts[1]) == SUBAUDIO_TYPE.CTCSS)
                {
                    bufForData.dataChannelInfor[i].RxCtsDcs = caculateCTCSS(rxcts);
                }
                else
                {
                    bufForData.dataChannelInfor[i].RxCtsDcs = caculateCDCSS(rxcts);
                }
                if (getTypeOfSubaudio(txcts[1]) == SUBAUDIO_TYPE.CTCSS)
                {
                    bufForData.dataChannelInfor[i].TxCtsDcs = caculateCTCSS(txcts);
                }
                else
                {
                    bufForData.dataChannelInfor[i].TxCtsDcs = caculateCDCSS(txcts);
                }
                /* 信道数据状态控制字12 */
                bufForData.dataChannelInfor[i].PowerMode = (d12 & 0x80) >> 7;
                bufForData.dataChannelInfor[i].BandWide = (d12 & 0x40) >> 6;
                bufForData.dataChannelInfor[i].ScanAdd = (d12 & 0x20) >> 5;
                bufForData.dataChannelInfor[i].Test_Code_Type = (d12 & 0x0C) >> 2;
                bufForData.dataChannelInfor[i].Detected_Code = (d12 & 0x02) >> 1;
                bufForData.dataChannelInfor[i].JmpFreq = (d12 & 0x01);
                /* 信道 扩展字13 */
                bufForData.dataChannelInfor[i].SqueryMode = (d13 & 0x0F);
                /* 信道数据状态控制字14 */
                bufForData.dataChannelInfor[i].Compand = (d14 & 0x80) >> 7;
                bufForData.dataChannelInfor[i].Scram = (d14 & 0x40) >> 6;
                bufForData.dataChannelInfor[i].AutoCall = (d14 & 0x0F);
            }
        }

        /// <summary>
        /// Decodes the system block at 0x200 of the image. The password takes up to 6 bytes and
        /// stops at the first 0xFF or at the zero bytes that loadProgramPwd pads it with.
        /// </summary>
        private void explainSetData(byte[] data)
        {
            /* 功能设置数据包 */
            int pos = 0x200;
            int no = 0;
            int j;
            string passwd = "";

            byte[] bytepasswd = new byte[6];
            for (j = 0; j < 6; j++)
            {
                if (data[pos + j] == 0xFF || data[pos + j] == 0) break;
                bytepasswd[j] = data[pos + j];
            }
            if (j > 0)
                passwd = Encoding.ASCII.GetString(bytepasswd, 0, j);
            else
                passwd = "";

            // no is set to 6 and pre-incremented, so the power-on channel comes from offset 7
            // (0x207). It is stored as channel + 1: a stored 1 gives PowerCh 0.
            no = 6;
            /*编程密码*/
            bufForData.dataSysInfor.ProgramPwd = passwd;
            /*开机信道*/
            bufForData.dataSysInfor.PowerCh = data[pos + ++no] - 1;
            // Offsets 8 to 12 (0x208 to 0x20C) hold the timer and squelch values in the order
            // loadSystemData1 writes them.
            no = 8;
            /* TOT */
            bufForData.dataSysInfor.ToT = data[pos + no++];
            /* TOT预告 */
            bufForData.dataSysInfor.TOTAlarm = data[pos + no++];
            /* TOT结束禁发时间 */
            bufForData.dataSysInfor.TOTKeyAgain = data[pos + no++];
            /* TOT 恢复时间*/
            bufForData.dataSysInfor.ToTResume = data[pos + no++];
            /* 静噪门限 */
            bufForData.dataSysInfor.Sql = data[pos + no++];
            /*模块状态字*/
            no = 16;
            // Offset 16 (0x210) holds Tail in bits 0-2, Voice in bits 5-6 and Beep in bit 7;
            // offset 17 holds Jmp in bits 0-1, as loadSystemData2 packs them.
            bufForData.dataSysInfor.Tail = data[pos + no] & 0x07;
            bufForData.dataSysInfor.Voice = (data[pos + no] & 0x60) >> 5;
            bufForData.dataSysInfor.Beep = (data[pos + no] & 0x80) >> 7;
            bufForData.dataSysInfor.Jmp = (data[pos + ++no] & 0x03);
            // Offsets 26 and 27 (0x21A and 0x21B) are where loadSystemData3 puts Scanmode and
            // PriorCh.
            no = 26;
            /* 扫描方式 首信道 */
            bufForData.dataSysInfor.Scanmode = data[pos + no++];
            bufForData.dataSysInfor.PriorCh = data[pos + no++];
            /*按键功能设置*/
            no = 32;
            /* 按键功能设置单PF1  单按短按  单按长按 PF1 */
            bufForData.dataSysInfor.PF1Short = data[pos + no++];
            bufForData.dataSysInfor.PF1Long = data[pos + no++];
            /* 按键功能设置单PF2  单按短按 单按长按 PF1 */
            bufForData.dataSysInfor.PF2Short = data[pos + no++];
            bufForData.dataSysInfor.PF2Long = data[pos + no++];
            /* 按键功能设置单PF3  单按短按 单按长按 PF1 */
            bufForData.dataSysInfor.PF3Short = data[pos + no++];
            bufForData.dataSysInfor.PF3Long = data[pos + no++];

            /* 最后设置时间 */
            no = 40;
            // The time is the 16 bytes from 0x228 to 0x237, the two 8-byte halves loadLastSetTime
            // writes.
            byte[] timeBytes = new byte[16];
            System.Array.Copy(data, pos + no, timeBytes, 0, timeBytes.Length);
            bufForData.dataSysInfor.Last_set_time = explainLastSetTime2(timeBytes);
        }

        /// <summary>
        /// 序列号，附加信息
        /// </summary>
        /// <param name="data1"></param>
        private void explainRadioInfo(byte[] data1)
        {
            int pos = 0x3E0;
            int no;
            string str = "";

            byte[] buf = new byte[16];
            // Copies printable ASCII (32 to 126) from 0x3E0 until the first other byte or 16
            // bytes; the loop count is the string length, so 0xFF or 0 at the start gives an empty
            // string.
            for (no = 0; no < (16); no++)
            {
                if ((data1[pos + no] < 32) || (data1[pos + no] > 126))
                    break;
                buf[no] = data1[pos + no];
            }
            if (no > 0)
                str = Encoding.ASCII.GetString(buf, 0, no);
            else
                str = "";
            bufForData.dataRadioInfo.SerialNumber = str;

            // The embedded information is read the same way from 0x3F0. buf is reused, but only
            // its first no bytes are decoded.
            pos = 0x3F0;
            for (no = 0; no < (16); no++)
            {
                if ((data1[pos + no] < 32) || (data1[pos + no] > 126))
                    break;
                buf[no] = data1[pos + no];
            }
            if (no > 0)
                str = Encoding.ASCII.GetString(buf, 0, no);
            else
                str = "";
            bufForData.dataRadioInfo.Embeddedinformation = str;
        }

        /// <summary>
        /// Turns each 12-byte code at 0x238 + 12 × i into 24 lowercase hex digits: bytes 0x12 and
        /// 0xAB give "12ab". The count comes from the table's length; 16 entries end at 0x2F7.
        /// </summary>
        private void explainFreqMeasureCode(byte[] data1)
        {
            int pos = 0x238;
            string str = "";
            for (int i = 0; i < bufForData.dataSysInfor.Frequency_Measuring_Code_Table.Length; i++)
            {
                str = "";
                for (int j = 0; j < 12; j++)
                {
                    str += number_Table[(data1[pos + 12 * i + j] & 0xf0) >> 4].ToString();
                    str += number_Table[data1[pos + 12 * i + j] & 0x0f].ToString();
                }
                bufForData.dataSysInfor.Frequency_Measuring_Code_Table[i] = str;
            }
        }

        /// <summary>
        /// Inverse of loadDTMFData1. The first four bytes lose the 1, 5, 1 and 1 added when stored,
        /// and byte 4 holds SideTone in bit 7, RemoteKillType in bit 6 and AutoResponse in bits
        /// 4-5.
        /// </summary>
        private void explainDTMFData1(byte[] data)
        {
            bufForData.dataDtmf.SpeedSendDtmf = data[0] - 1;/*50ms---1000ms+50ms*/
            bufForData.dataDtmf.DtmfPreloadTime = data[1] - 5;/*500ms---5000ms+500ms*/
            bufForData.dataDtmf.FirstWordTime = data[2] - 1;/*3----10s+3*/
            bufForData.dataDtmf.FirstWordDelayTime = data[3] - 1;/*50ms---1000ms+50ms*/

            /* byte4 */
            bufForData.dataDtmf.SideTone = (data[4] & 0x80) >> 7;
            bufForData.dataDtmf.RemoteKillType = (data[4] & 0x40) >> 6;
            bufForData.dataDtmf.AutoResponse = (data[4] & 0x30) >> 4;


            /* byte5,6 */
            bufForData.dataDtmf.CallGroupWord = data[5];
            bufForData.dataDtmf.AutoResetTime = data[6];
        }

        /// <summary>
        /// 字母(A-D)与数字(0-9,*,#)的字串包
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        private string explainDTMFWordData(byte[] data1, byte[] data2)
        {
            /*data1[0]->data2[3]*/
            /*0x00:0,0x01:1,0x02:2,0x03:3,0x04:4,0x05:5,0x06:6,0x07:7,0x08:8,0x09:9,
             * 0x0a:A,0x0b:B,0x0c:C,0x0d:D,0x0E:*,0x0F:#
            0 1 2 3 4 5 6 7 8 9 a b c d * #一定不能出现不存在的字符*/
            int pos = data1[0];
            // data1[0] is the digit count. Up to 7 codes follow in data1[1..7] and the rest start
            // at data2[0]: a count of 9 takes data1[1..7] and data2[0..1], and 0 gives an empty
            // string. A code above 15 throws inside the try, and the characters decoded so far are
            // returned.
            string str = "";

            try
            {
                if (pos > 7)
                {
                    for (int i = 1; i < 8; i++)
                    {
                        str += TABLE_DTMF_WORD[data1[i]].ToString();
                    }
                

                    for (int j = 0; j < (pos + 1 - 8); j++)
                    {
                        str += TABLE_DTMF_WORD[data2[j]].ToString();
                    }
                }
                else if (pos > 0)
                {
                    for (int i = 1; i < (pos + 1); i++)
                    {
                        str += TABLE_DTMF_WORD[data1[i]].ToString();
                    }
                }
                else                    
                    str = "";
            }
            catch { }

            return str;
        }

        /// <summary>
        /// Decodes up to 16 codes, 8 from each array, stopping at the first 0xFF. It reverses
        /// setAutoDialStorage for 0 to 9 and A to D.
        /// </summary>
        private string explainStorageData(byte[] data1, byte[] data2)
        {
            string str = "";
            try
            {
                for (int i = 0; i < 8; i++)
                {
                    if (data1[i] != 0xff)
                    {
                        str += TABLE_DTMF_WORD[data1[i]].ToString();
                    }
                    else
                    {
                        return str;
                    }
                }

                for (int j = 0; j < 8; j++)
                {
                    if (data2[j] != 0xFF)
                    {
                        str += TABLE_DTMF_WORD[data2[j]].ToString();
                    }
                    else
                    {
                        return str;
                    }
                }
            }
            catch { }

            return str;
        }

        /// <summary>
        /// Printable bytes from data1, up to the first other byte, go to buf[0..7], and printable
        /// bytes from data2 go to buf[8..15]. The second part always starts at index 8, so a short
        /// first part leaves zero characters before it. The result has at least 8 characters
        /// because j is at least 8 when the second loop ends.
        /// </summary>
        private void explainInsertData(byte[] data1, byte[] data2)
        {
            int j;
            string str = "";
            byte[] buf = new byte[16];

            for (j = 0; j < 8; j++)             // 16-8
            {
                if ((data1[j] < 32) || (data1[j] > 126))
                {
                    buf[j] = 0;
                    break;
                }
                buf[j] = data1[j];
            }
            for (j = 8; j < 16; j++)
            {
                if ((data2[j - 8] < 32) || (data2[j - 8] > 126))
                    break;
                buf[j] = data2[j - 8];
            }
            if (j > 0)
                str = Encoding.ASCII.GetString(buf, 0, j);
            else
                str = "";
            
                bufForData.dataRadioInfo.Embeddedinformation = str;
        }

        /// <summary>
        /// Keeps the printable ASCII bytes of data up to the first other byte, at most 6.
        /// </summary>
        private void explainRadioVersion(byte[] data)
        {
            int j;
            string str = "";
            byte[] buf = new byte[16];

            for (j = 0; j < (6); j++)
            {
                if ((data[j] < 32) || (data[j] > 126))
                {
                    buf[j] = 0;
                    break;
                }
                buf[j] = data[j];
            }
            if (j > 0)
                str = Encoding.ASCII.GetString(buf, 0, j);
            else
                str = "";

          
            bufForData.dataRadioInfo.SoftwareVersion = str;
        }

        /// <summary>
        /// Takes byte 8 of data as FrequencyBand when it is 0 to 3; any other value leaves
        /// FrequencyBand as it was. The &gt;= 0 test always holds for a byte.
        /// </summary>
        private void explainFreqBand(byte[] data)
        {
            if ((data[FreqRangeByteIndex] >= 0) && (data[FreqRangeByteIndex] < 4))
            {
                bufForData.dataRadioInfo.FrequencyBand = data[FreqRangeByteIndex];
            }
        }

        /// <summary>
        /// As in explainInsertData, the second loop starts at index 8 whatever the first found, so
        /// the result has 8 to 12 characters, with zeros filling any gap.
        /// </summary>
        private void explainRadioInfo(byte[] data1, byte[] data2)
        {
            // The serial number is up to 8 bytes from data1 followed by up to 4 from data2, 12 in
            // all, the same length setSerialNumber allocates.
            int j;
            string str = "";

            byte[] buf = new byte[16];

            for (j = 0; j < 8; j++)             // 16-8
            {
                if ((data1[j] < 32) || (data1[j] > 126))
                    break;
                buf[j] = data1[j];
            }
            for (j = 8; j < 12; j++)
            {
                if ((data2[j - 8] < 32) || (data2[j - 8] > 126)) break;
                buf[j] = data2[j - 8];
            }
            if (j > 0)
                str = Encoding.ASCII.GetString(buf, 0, j);
            else
                str = "";

            bufForData.dataRadioInfo.SerialNumber = str;
        }

        /// <summary>
        /// Always returns 16 characters: the printable bytes up to the first other one, then zero
        /// characters, because GetString decodes all 16 bytes of buf.
        /// </summary>
        private string explainLastSetTime2(byte[] data1)
        {
            /* date3 */
            int j;
            string str = "";
            byte[] buf = new byte[16];

            for (j = 0; j < (16); j++)
            {
                if ((data1[j] < 32) || (data1[j] > 126))
                {
                    buf[j] = 0;
                    break;
                }
                buf[j] = data1[j];
            }
            str = Encoding.ASCII.GetString(buf, 0, 16);
            return str;
        }

        /// <summary>
        /// YYYYMMDDHHmm   time1
        /// YYYYMMDDHHmm   time2
        /// </summary>
        /// <param name="data1"></param>
        /// <returns></returns>
        private string explainLastSetTime1(byte[] data1)
        {
            // Same as explainLastSetTime2 for 8 bytes. Two results joined give the 16-character
            // yyyy-MM-dd HH:mm text that loadLastSetTime writes.
            int j;
            string str = "";
            byte[] buf = new byte[8];

            for (j = 0; j < 8; j++)
            {
                if ((data1[j] < 32) || (data1[j] > 126))
                {
                    buf[j] = 0;
                    break;
                }
                buf[j] = data1[j];
            }
            str = Encoding.ASCII.GetString(buf, 0, 8);
            return str;
        }

        /// <summary>
        /// Same hex decoding for readInfo's 192-byte bufcode, with offsets from 0, always for 16
        /// codes.
        /// </summary>
        private void explainFreqMeasureCode(byte[] code, DataSystemInfo data)
        {
            string str = "";

            for (int i = 0; i < 16; i++)
            {
                str = "";
                for (int j = 0; j < 12; j++)
                {
                    str += number_Table[(code[12 * i + j] & 0xf0) >> 4].ToString();
                    str += number_Table[code[12 * i + j] & 0x0f].ToString();
                }
                data.Frequency_Measuring_Code_Table[i] = str;
            }
        }

        /// <summary>
        /// Inverse of explainFreqMeasureCode. Each string is left-padded with '0' to 24 characters
        /// and read as 12 hex bytes into codebyte[12 × i] onward: "1f" becomes eleven 0x00 bytes
        /// and then 0x1F. A non-hex character makes Convert.ToByte throw.
        /// </summary>
        private void loadDetectcode(DataSystemInfo data, byte[] codebyte)
        {
            byte[] b = new byte[12];
            string str = "";
            for (int i = 0; i < 16; i++)
            {
                str = data.Frequency_Measuring_Code_Table[i].PadLeft(24, '0');
                for (int j = 0; j < str.Length / 2; j++)
                {
                    b[j] = Convert.ToByte(str.Substring(j * 2, 2), 16);
                    codebyte[12 * i + j] = b[j];
                }
            }
        }

        /// <summary>
        /// 位读
        /// </summary>
        /// <param name="dat"></param>
        /// <returns>frequency</returns>
        private string caculateFreq(byte[] dat)
        {
            // Reads four bytes big-endian as Hz and puts a dot after the third digit, which reads
            // as MHz for nine-digit values: 08 F8 72 A0 is 150500000, giving "150.500000". A first
            // byte of 0xFF gives "", and a value with fewer than three digits makes Insert throw,
            // which also gives "".
            uint frequency = 0;
            if (dat[0] != 0xff)
            {
                frequency = dat[0];
                frequency = (frequency << 8) | dat[1];
                frequency = (frequency << 8) | dat[2];
                frequency = (frequency << 8) | dat[3];
                string str;
                try
                {
                    str = frequency.ToString().Insert(3, ".");
                }
                catch
                {
                    str = "";
                }

                return str;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// First 8-byte block of a channel: receive frequency in bytes 0-3, transmit frequency in
        /// bytes 4-7.
        /// </summary>
        private void getFreqImf_HexToStr(int no_ch, byte[] dat)
        {
            byte[] rx_dat = new byte[] { dat[0], dat[1], dat[2], dat[3] };
            byte[] tx_dat = new byte[] { dat[4], dat[5], dat[6], dat[7] };

            bufForData.dataChannelInfor[no_ch].RxFreq = caculateFreq(rx_dat);
            bufForData.dataChannelInfor[no_ch].TxFreq = caculateFreq(tx_dat);
        }

        /// <summary>
        /// 位读
        /// </summary>
        /// <returns>亚音类型</returns>
        private SUBAUDIO_TYPE getTypeOfSubaudio(byte dat)
        {
            // Bit 7 of the tone's high byte marks DCS. 0xFF has it set too, so an unset tone goes
            // to caculateCDCSS, which returns "Off".
            if ((dat & 0x80) == 0x80)
                return SUBAUDIO_TYPE.CDCSS;
            else
                return SUBAUDIO_TYPE.CTCSS;
        }
        /// <summary>
        /// 亚音转换(位读)
        /// </summary>
        /// <param name="dat"></param>
        /// <returns>亚音</returns>
        private string caculateCTCSS(byte[] dat)
        {
            // dat[1] holds the thousands and hundreds digits and dat[0] the tens and units, one
            // per nibble, in tenths of Hz. With dat[1] = 0x08 and dat[0] = 0x85 the value is 885,
            // shown as "88.5"; 1230 is shown as "123.0". Either byte being 0xFF gives "Off".
            uint cts = 0;
            if ((dat[0] != 0xFF) && (dat[1] != 0xFF))
            {
                cts = (uint)(((dat[1] >> 4) & 0x0f) * 1000 + (dat[1] & 0x0f) * 100);
                cts = (uint)(cts + ((dat[0] >> 4) & 0x0f) * 10 + (dat[0] & 0x0f));
                string str;
                if (cts >= 1000)
                    str = (cts.ToString().Insert(3, "."));
                else
                    str = (cts.ToString().Insert(2, "."));
                return str;
            }
            else
            {
                return "Off";
            }
        }

        /// <summary>
        /// The code is three digits: the low nibble of dat[1] and both nibbles of dat[0]. High bits
        /// 0xC0 add "I", anything else "N". dat[1] = 0x80 and dat[0] = 0x23 give "D023N"; 0xC0
        /// would give "D023I".
        /// </summary>
        private string caculateCDCSS(byte[] dat)
        {
            bool invertedPhase = false;
            if (dat[1] != 0xff && dat[0] != 0xff)
            {
                if ((dat[1] & 0xc0) == 0xc0)
                {
                    invertedPhase = true;
                }
                string str;
                ushort dcs = 0;
                dcs = (ushort)((dat[1] & 0xf) * 100 + ((dat[0] >> 4) & 0x0f) * 10 + (dat[0] & 0xf));
                str = dcs.ToString();
                if (str.Length == 2)
                {
                    str = "D0" + str;
                }
                else if (str.Length == 1)
                {
                    str = "D00" + str;
                }
                else
                {
                    str = "D" + str;
                }
                if (invertedPhase)
                {
                    str += "I";
                }
                else
                {
                    str += "N";
                }
                return str;
            }
            else
            {
                return "Off";
            }
        }

        /// <summary>
        /// 信道亚音及状态字解析
        /// </summary>
        /// <param name="no_ch"></param>
        /// <param name="dat">每16个字节一组,含有1个信道参数</param>
        private void getChannelCFG_HexToStr(int no_ch, byte[] dat)
        {
            /*从地址0x000~0x0FF处的数据为信道16组数据(0----15),从0x800--0x810数据是16个信道的数据*/
            byte[] rx_dat = new byte[] { dat[1], dat[0] };
            // dat is a channel's second 8-byte block. Bytes 0-1 are the receive tone and 2-3 the
            // transmit tone, each high byte second in memory and swapped into index 1 here; the
            // status words 12 to 14 sit at offsets 4 to 6.
            byte[] tx_dat = new byte[] { dat[3], dat[2] };
            byte d12 = dat[4];
            byte d13 = dat[5];
            byte d14 = dat[6];
            if (getTypeOfSubaudio(rx_dat[1]) == SUBAUDIO_TYPE.CTCSS)
            {
                bufForData.dataChannelInfor[no_ch].RxCtsDcs = caculateCTCSS(rx_dat);
            }
            else
            {
                bufForData.dataChannelInfor[no_ch].RxCtsDcs = caculateCDCSS(rx_dat);
            }
            if (getTypeOfSubaudio(tx_dat[1]) == SUBAUDIO_TYPE.CTCSS)
            {
                bufForData.dataChannelInfor[no_ch].TxCtsDcs = caculateCTCSS(tx_dat);
            }
            else
            {
                bufForData.dataChannelInfor[no_ch].TxCtsDcs = caculateCDCSS(tx_dat);
            }

            /* 信道数据状态控制字12 */
            bufForData.dataChannelInfor[no_ch].PowerMode = (d12 & 0x80) >> 7;/*1.0w/0.5w=1/0*/
            bufForData.dataChannelInfor[no_ch].BandWide = (d12 & 0x40) >> 6;
            bufForData.dataChannelInfor[no_ch].Test_Code_Type = ((d12 & 0x0C) >> 2);
            bufForData.dataChannelInfor[no_ch].Detected_Code = ((d12 & 0x02) >> 1);
            bufForData.dataChannelInfor[no_ch].JmpFreq = (d12 & 0x01);

            /* 信道数据状态控制字13 */
            bufForData.dataChannelInfor[no_ch].Cepstrum = (d13 & 0x80) >> 7;
            bufForData.dataChannelInfor[no_ch].EscapeNet = (d13 & 0x40) >> 6;

            /* 信道数据状态控制字14 */
            bufForData.dataChannelInfor[no_ch].Compand = (d14 & 0x80) >> 7;
            bufForData.dataChannelInfor[no_ch].Scram = (d14 & 0x40) >> 6;
        }


        /// <summary>
        /// Block 0x208 in the 8-byte read. Only ToT (offset 0), Sql (offset 4) and Save (offset 7)
        /// are taken from the layout loadSystemData1 writes.
        /// </summary>
        private void explainSystemData1(byte[] data)
        {
            /* T.O.T时间 */
            bufForData.dataSysInfor.ToT = data[0];
            /* 静噪门限  */
            bufForData.dataSysInfor.Sql = data[4];
            bufForData.dataSysInfor.Save = (data[7]);
        }

        /// <summary>
        /// Offsets 2 to 7 are read as six scrambler frequencies in steps of 50: a byte of 20 gives
        /// 1000.
        /// </summary>
        private void explainSystemData2(byte[] data)
        {
            /* 模块状态字  */
            /* 提示音 */

            bufForData.dataSysInfor.Beep = (data[0] & 0x80) >> 7;
            /* 语音提示 */
            bufForData.dataSysInfor.Voice = (data[0] & 0x60) >> 5;
            /* 信道间隔音 */
            bufForData.dataSysInfor.Tail = data[0] & 0x07;
            /* 跳信道 */
            bufForData.dataSysInfor.Jmp = data[1] & 0x03;

            /* 加解密频率取值为50的倍数 */
            bufForData.dataSysInfor.ScramFreq1 = data[2] * 50;
            bufForData.dataSysInfor.ScramFreq2 = data[3] * 50;
            bufForData.dataSysInfor.ScramFreq3 = data[4] * 50;
            bufForData.dataSysInfor.ScramFreq4 = data[5] * 50;
            bufForData.dataSysInfor.ScramFreq5 = data[6] * 50;
            bufForData.dataSysInfor.ScramFreq6 = data[7] * 50;
        }

        /// <summary>
        /// Reads offsets 0 and 1 of block 0x218 as ScramFreq7 and ScramFreq8. loadSystemData3
        /// writes Scanmode and PriorCh at offsets 2 and 3, where explainSetData reads them.
        /// </summary>
        private void explainSystemData3(byte[] data)
        {
            /* 加解密频率取值为50的倍数 */
            bufForData.dataSysInfor.ScramFreq7 = data[0] * 50;
            bufForData.dataSysInfor.ScramFreq8 = data[1] * 50;
        }

        /// <summary>
        /// PF key bytes at offsets 0 to 5 of block 0x220, in the order loadSystemData4 writes them.
        /// </summary>
        private void explainSystemData4(byte[] data)
        {
            /* 按键功能设置单PF1 */
            /* 单按短按 */
            bufForData.dataSysInfor.PF1Short = data[0];
            /* 单按长按 */
            bufForData.dataSysInfor.PF1Long = data[1];
            /* 按键功能设置单PF2 */
            /* 单按短按 */
            bufForData.dataSysInfor.PF2Short = data[2];
            /* 单按长按 */
            bufForData.dataSysInfor.PF2Long = data[3];
            /* 按键功能设置单PF3 */
            /* 单按短按 */
            bufForData.dataSysInfor.PF3Short = data[4];
            /* 单按长按 */
            bufForData.dataSysInfor.PF3Long = data[5];
        }
        
        /// <summary>
        /// Up to 6 printable ASCII bytes form the password, which goes to both ProgramPwd and
        /// OptPwd; offset 6 is Pd. A 0 byte, as loadProgramPwd pads with, ends the password.
        /// </summary>
        private void explainProgramPwd(byte[] data)
        {
            /* 编程密码  6位 */
            int i;
            string passwd = "";
            byte[] pwd = new byte[6];
            for (i = 0; i < (6); i++)
            {
                if ((data[i] < 32) || (data[i] > 126))
                    break;
                pwd[i] = data[i];
            }

            if (i > 0)
                passwd = Encoding.ASCII.GetString(pwd, 0, i);
            else
                passwd = "";

            bufForData.dataSysInfor.ProgramPwd = passwd;
            bufForData.dataSysInfor.OptPwd = passwd;
            bufForData.dataSysInfor.Pd = data[6];
        }




        #region 串口读写
        /// <summary>
        /// Closes the port only if it is open; Timer_Elapsed calls this under lock (sp).
        /// </summary>
        private void CloseComPort()
        {
            if (sp.IsOpen)
            {
                sp.Close();
            }
        }
        /// <summary>
        /// 以9600波特率配置并打开串口
        /// </summary>
        /// <param name="pName"></param>
        /// <returns></returns>
        private bool ConfigComPort(string pName)
        {
            // Sets 9600 baud, 8 data bits, no parity, one stop bit, 1024-byte buffers and DTR and
            // RTS on, then opens. If Open throws, it returns false and the settings stay applied.
            this.sp.PortName = pName;
            this.sp.BaudRate = 9600;
            this.sp.DataBits = 8;
            this.sp.Parity = Parity.None;
            this.sp.StopBits = StopBits.One;
            this.sp.WriteBufferSize = 1024;
            this.sp.ReadBufferSize = 1024;
            this.sp.DtrEnable = true;
            this.sp.RtsEnable = true;
            try
            {
                this.sp.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Runs every 400 ms from construction on, taking one from timesForRetry per tick. Before
        /// the count reaches 0, a tick in HANDSHAKE2 sends the loop back to HANDSHAKE1 to resend.
        /// At 0, a tick in HANDSHAKE2 or UPBAUD_RECEPTION moves to the next port; in any other
        /// state it clears flagTransmitting. With a count of 3, each port gets three ticks, about
        /// 1.2 seconds.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The port list is read again on every tick, so pIdx indexes the list as it is at that
            // moment.
            string[] pName = SerialPort.GetPortNames();
            if (flagRetry == false)
            {
                flagRetry = true;
                if (--timesForRetry == 0)
                {
                    if (state == STATE.STATE_HANDSHAKE2
                        || state == STATE.STATE_UPBAUD_RECEPTION)
                    {
                        // The handshake wait reads the port under the same lock, so the close cannot
                        // fall between its IsOpen check and its read.
                        lock (sp) CloseComPort();
                        /* 尝试下一个串口 */
                        pIdx++;
                        if (pIdx < pName.Length)
                        {
                            if (ConfigComPort(pName[pIdx]))
                            {
                                comstate.Invoke(pName[pIdx]);
                                timesForRetry = 3;
                                flagRetry = false;
                                state = STATE.STATE_HANDSHAKE1;
                            }
                            else
                            {
                                // A port that cannot be opened is passed over on the next tick.
                                timesForRetry = 1;
                                flagRetry = false;
                            }
                        }
                        else
                        {
                            // No ports left: the running loop ends with its failure result.
                            flagTransmitting = false;
                        }
                    }
                    else flagTransmitting = false;
                }
                else
                {
                    if (state == STATE.STATE_HANDSHAKE2)/* 从此转换 */
                        state = STATE.STATE_HANDSHAKE1;
                    flagRetry = false;
                }
            }
        }
        /*
         * 此函数实现组建协议数据包 
        */
        #region
        private byte[] ProtocolCreatePacket(long addr, byte[] data, CMDVALUE cmd)
        {
            // Builds the 0x02-led framing: start byte, command, length, the address in four bytes
            // least significant first, data, 0x03, then the XOR of every byte from index 1 up to
            // the checksum. The length counts address, data and end byte, so 8 data bytes give 13
            // and a 17-byte packet. The cast keeps only the low byte of a length over 255.
            System.Collections.Generic.List<byte> lstdata = new System.Collections.Generic.List<byte>();
            lstdata.Add(SyncHeader);
            lstdata.Add((byte)cmd);
            int i = addrLen + data.Length + Enddata.Length;
            lstdata.Add((byte)i);

            lstdata.Add((byte)addr);
            lstdata.Add((byte)(addr >> 8));
            lstdata.Add((byte)(addr >> 16));
            lstdata.Add((byte)(addr >> 24));
            lstdata.AddRange(data);
            lstdata.AddRange(Enddata);
            lstdata.Add(ProtocolComputationalCheckCode(lstdata.ToArray(), cmdIdx, lstdata.Count));
            return lstdata.ToArray();
        }
        #endregion

        #region
        /// <summary>
        /// XORs buf[startoffset] up to but not including buf[endoffset], unlike xorChecksum, whose
        /// end index is included.
        /// </summary>
        private byte ProtocolComputationalCheckCode(byte[] buf, int startoffset, int endoffset)
        {
            byte chksum = 0;
            for (int i = startoffset; i < endoffset; i++)
            {
                chksum ^= buf[i];
            }
            return chksum;
        }
        #endregion
        /// <summary>
        /// 函数作用：计时器重复执行事件处理程序中循环发送X次电台后退出写频
        /// </summary>

        private void TimerInit()
        {
            // AutoReset keeps the timer firing every 400 ms, and Enabled starts it at once, so
            // Timer_Elapsed counts timesForRetry down even before a transfer begins.
            timer = new System.Timers.Timer();
            timer.Interval = 400;   /* 事件之间的时间为400毫秒 */
            timer.Elapsed += new ElapsedEventHandler(this.Timer_Elapsed);
            timer.AutoReset = true;
            timer.Enabled = true;
            /* 定时器超时寄存器 */
        }

        /// <summary>
        /// Sets the number of ticks allowed and makes sure the timer is running.
        /// </summary>
        private void TimerStart(int retrytimes)
        {
            timesForRetry = retrytimes;
            timer.Start();
        }


        #region
        /// <summary>
        /// Reads only when at least len bytes are waiting; otherwise it returns at once and leaves
        /// data as it was.
        /// </summary>
        public void ComPortReadData(byte[] data, int idx, int len)
        {
            if (sp.BytesToRead < len) return;
            sp.Read(data, idx, len);        /* 当串口读取的字节数小于len是会异常 */
        }
        #endregion

        #region
        /// <summary>
        /// Sets the new rate, then closes and reopens the port; the port ends up open even if it
        /// was closed before.
        /// </summary>
        public void ComPortChangeBaudRate(int BaudRate)
        {
            sp.BaudRate = BaudRate;
            if (sp.IsOpen) sp.Close();
            sp.Open();
        }
        #endregion

        #region
        private void ReSetPort()
        {
            //此处必须关闭串口，再设置波特率再打开，否则打开支付的波特率还是之前的协议的波特率，读出的是乱码
            sp.Close();
            // Uses FormCom.BaudRate as it is now, unlike baud_size, which was copied once.
            sp.BaudRate = FormCom.BaudRate;
            sp.Open();
        }
        #endregion

        #region
        /// <summary>
        /// 根据频率值，计算写入的指令的4个字节的值
        /// </summary>
        /// <param name="freq"></param>
        /// <returns></returns>
        private byte[] caculateFreqForTx(string freq)
        {
            // The inverse of caculateFreq: MHz text becomes Hz, big-endian. "150.5" becomes
            // 150500000, which is 0x08 0xF8 0x72 0xA0; "256.02" is rounded to 256020000.
            // double.Parse uses the current culture's decimal separator. Text that does not parse,
            // including "", gives FF FF FF FF, which reads back as an empty channel.
            byte[] ret = new byte[4];
            uint val = 0;
            try
            {
                double frequency = double.Parse(freq);
                val = (uint)Math.Round(frequency * 1000000);//得到一个频率值
                ret[0] = (byte)(val >> 24);
                ret[1] = (byte)(val >> 16);
                ret[2] = (byte)(val >> 8);
                ret[3] = (byte)val;
            }
            catch
            {
                ret[0] = 255;
                ret[1] = 255;
                ret[2] = 255;
                ret[3] = 255;
            }
            return ret;
        }
        /// <summary>
        /// 根据亚音的字符串，计算写入的指令的两个字节的值
        /// </summary>
        /// <param name="strDat"></param>
        /// <returns></returns>
        private byte[] caculateSubAudio(string strDat)
        {
            /* 通过收发亚音转换成Hex,后返回Hex型 */
            byte[] dat = new byte[2];
            //先判断数据的合法性
            if (strDat[0] == 'D' && strDat.Length == 5)//判断是否是DCS
            {
                // DCS text is 'D', three digits and 'N' or 'I'. Each digit fills a nibble, the
                // first in the high byte, which also gets 0x80 for N or 0xC0 otherwise: "D023N"
                // gives 0x80 and 0x23. int.Parse throws on a non-digit, and an empty string
                // already throws at strDat[0].
                int v1 = int.Parse(strDat[1].ToString());
                int v2 = int.Parse(strDat[2].ToString());
                int v3 = int.Parse(strDat[3].ToString());
                int val = (v1 << 8) | (v2 << 4) | v3;
                //true高，false低
                if (strDat[4] == 'N')
                {
                    dat[0] = (byte)((val >> 8) | 0x80);
                    dat[1] = (byte)val;
                }
                else
                {
                    dat[0] = (byte)((val >> 8) | 0xc0);
                    dat[1] = (byte)val;
                }

            }
            else
            {
                if (strDat != "OFF" && strDat != "Off" && strDat != "关")//判断是否是CTCSS
                {
                    //去掉小数点
                    int index = strDat.Length - 2;
                    // CTCSS text must have one digit after the dot. Removing the character at
                    // Length - 2 turns "88.5" into "885", which is stored as 0x08 and 0x85, one
                    // decimal digit per nibble.
                    strDat = strDat.Remove(index, 1);
                    ushort val = ushort.Parse(strDat);
                    byte low = (byte)(val % 10);
                    byte mid = (byte)((val % 100) / 10);
                    byte mid2 = (byte)((val % 1000) / 100);
                    byte high = (byte)(val / 1000);
                    dat[1] = (byte)((mid << 4) | low);
                    dat[0] = (byte)((high << 4) | mid2);
                }
                else
                {
                    // "Off" in any of the three spellings is stored as 0xFF 0xFF, which the
                    // decoders show as "Off".
                    dat[1] = 0xff;
                    dat[0] = 0xff;
                }
            }
            return dat;
        }

        /// <summary>
        /// Starts from an all-0xFF image, so gaps such as 0x100-0x1FF, the 16th byte of each
        /// channel and 0x2F8-0x3BF stay 0xFF. Each channel takes 16 bytes at i × 16, in the layout
        /// getChannelCFG_Large_HexToStr1 decodes. Frequencies come from the data argument and
        /// everything else from appData; DoIt passes appData as data.
        /// </summary>
        private void convertChnelData(ushort eepaddr, DataApplication data)
        {
            for (int i = 0; i < bufdata.Length; i++)
            {
                bufdata[i] = 0xff;
            }
            for (int i = 0; i < 16; i++)
            {
                dataIndex = i * 16;
                byte[] buf1 = caculateFreqForTx(data.dataChannelInfor[i].RxFreq);
                bufdata[dataIndex++] = buf1[0];
                bufdata[dataIndex++] = buf1[1];
                bufdata[dataIndex++] = buf1[2];
                bufdata[dataIndex++] = buf1[3];
                buf1 = caculateFreqForTx(data.dataChannelInfor[i].TxFreq);
                bufdata[dataIndex++] = buf1[0];
                bufdata[dataIndex++] = buf1[1];
                bufdata[dataIndex++] = buf1[2];
                bufdata[dataIndex++] = buf1[3];
                byte[] buf = caculateSubAudio(appData.dataChannelInfor[i].RxCtsDcs);
                bufdata[dataIndex++] = buf[0];
                bufdata[dataIndex++] = buf[1];
                buf = caculateSubAudio(appData.dataChannelInfor[i].TxCtsDcs);
                bufdata[dataIndex++] = buf[0];
                bufdata[dataIndex++] = buf[1];
                // Byte 12 gets the status bits. ScanAdd's bit 5, which the 128-byte reader
                // decodes, is written as 0.
                bufdata[dataIndex] = 0x00;
                bufdata[dataIndex] |= (byte)(appData.dataChannelInfor[i].PowerMode << 7);
                bufdata[dataIndex] |= (byte)(appData.dataChannelInfor[i].BandWide << 6);
                //ChnelCfg.ScanAdd
                bufdata[dataIndex] |= 0;
                bufdata[dataIndex] |= (byte)(appData.dataChannelInfor[i].Test_Code_Type << 2);
                bufdata[dataIndex] |= (byte)(appData.dataChannelInfor[i].Detected_Code << 1);
                bufdata[dataIndex++] |= (byte)(appData.dataChannelInfor[i].JmpFreq);
                // Byte 13: Cepstrum bit 7, EscapeNet bit 6. Byte 14: Compand bit 7, Scram bit 6,
                // AutoCall and Special_Code in the low bits.
                bufdata[dataIndex] = 0x00;
                bufdata[dataIndex] |= (byte)(appData.dataChannelInfor[i].Cepstrum << 7);
                bufdata[dataIndex++] |= (byte)(appData.dataChannelInfor[i].EscapeNet << 6);
                bufdata[dataIndex] = 0x00;
                bufdata[dataIndex] |= (byte)(appData.dataChannelInfor[i].Compand << 7);
                bufdata[dataIndex] |= (byte)(appData.dataChannelInfor[i].Scram << 6);
                bufdata[dataIndex] |= (byte)appData.dataChannelInfor[i].AutoCall;
                bufdata[dataIndex] |= (byte)appData.dataChannelInfor[i].Special_Code;
            }

            /*根据波特率项起始地址*/
            dataIndex = 0x200;
            loadProgramPwd(write_cmd, appData.dataSysInfor);
            dataIndex = 0x208;
            loadSystemData1(write_cmd, appData.dataSysInfor);
            dataIndex = 0x210;
            loadSystemData2(write_cmd, appData.dataSysInfor);
            dataIndex = 0x218;
            loadSystemData3(write_cmd, appData.dataSysInfor);
            dataIndex = 0x220;
            loadSystemData4(write_cmd, appData.dataSysInfor);
            dataIndex = 0x228;
            loadLastSetTime();
            dataIndex = 0x230;
            //设置日期，时间等级
            loadLastSetTime();
            //测试码，16组每组12个字节
            loadDetectcode(appData.dataSysInfor, bufcodedat);

            // 0x238 to 0x2F7 is 192 bytes: the 16 codes of 12 bytes each.
            for (int i = 0x238; i < 0x2F8; i++)
            {
                bufdata[i] = bufcodedat[codedatIdx++];
            }

            // The last 32 bytes newWriteInfo sends come straight from DataApplication.data03c0.
            for (int i = 0x3C0; i < 0x3E0; i++)
            {
                bufdata[i] = DataApplication.data03c0[i - 0x3C0];
            }
        }
        #endregion
        /// <summary>
        /// 装入系统设置数据
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="data"></param>
        #region
        private void loadSystemData1(byte[] buffer, DataSystemInfo data)
        {
            // Each load method copies the 15-byte write_template (7 header bytes, then 8 × 0xFF)
            // into buffer, fills data bytes 7..14, and copies them to bufdata at dataIndex. In the
            // 0x208 block the order is ToT, TOT alarm, TOT key-again, TOT resume, squelch, VOX
            // level, VOX delay + 1, Save.
            for (int i = 0; i < write_template.Length; i++)
            {
                buffer[i] = write_template[i];
            }
            buffer[7] = (byte)data.ToT;
            buffer[8] = (byte)data.TOTAlarm;
            buffer[9] = (byte)data.TOTKeyAgain;
            buffer[10] = (byte)data.ToTResume;
            buffer[11] = (byte)data.Sql;
            buffer[12] = (byte)data.VoxLv;
            buffer[13] = (byte)(data.VoxDelay + 1);
            buffer[14] = (byte)data.Save;
            addBufData(dataIndex, buffer);
        }
        #endregion
        #region
        /// <summary>
        /// Bytes 7 and 8 are written twice and only the second pass counts. Byte 7 = Beep &lt;&lt;
        /// 7 | Voice &lt;&lt; 5 | Tail and byte 8 = Jmp | Testjump &lt;&lt; 2 | Testmode &lt;&lt;
        /// 3, so Beep 1, Voice 1 and Tail 2 give 0xA2. Bytes 9 to 14 keep 0xFF.
        /// </summary>
        private void loadSystemData2(byte[] buffer, DataSystemInfo data)
        {
            for (int i = 0; i < write_template.Length; i++)
            {
                buffer[i] = write_template[i];
            }
            buffer[7] = 0x00;
            buffer[7] |= 0x80;      /* DTMF上电、结束音 */
            buffer[7] |= 0x20;
            buffer[7] |= 0x04;
            buffer[8] = 0x00;
            buffer[8] |= (byte)data.Jmp;   /* 发射时跳信道 */
            buffer[8] |= (byte)(data.Testjump << 2);//电台自检模式
            buffer[8] |= (byte)(data.Testmode << 3);
            buffer[7] = 0x00;
            buffer[7] |= (byte)(data.Beep << 7);      /* 提示音 */
            buffer[7] |= (byte)(data.Voice << 5);      /* 语音提示 */
            buffer[7] |= (byte)(data.Tail);            /* 信道间隔音 */
            buffer[8] = 0x00;
            buffer[8] |= (byte)data.Jmp;   /* 发射时跳信道 */
            buffer[8] |= (byte)(data.Testjump << 2);//电台自检模式
            buffer[8] |= (byte)(data.Testmode << 3);
            addBufData(dataIndex, buffer);
        }
        #endregion
        #region
        /// <summary>
        /// Only bytes 9 and 10 (block offsets 2 and 3) are set; the rest of the block stays 0xFF.
        /// </summary>
        private void loadSystemData3(byte[] buffer, DataSystemInfo data)
        {
            int i;
            for (i = 0; i < write_template.Length; i++)
            {
                buffer[i] = write_template[i];
            }
            /* 按键功能设置扫描方式  首信道 */
            buffer[9] = (byte)data.Scanmode;
            buffer[10] = (byte)data.PriorCh;

            addBufData(dataIndex, buffer);
        }
        #endregion
        #region
        /// <summary>
        /// The PF keys go to bytes 7 to 12, short then long for each key, and bytes 13 and 14 are
        /// set to 0xFF.
        /// </summary>
        private void loadSystemData4(byte[] buffer, DataSystemInfo data)
        {
            for (int i = 0; i < write_template.Length; i++)
            {
                buffer[i] = write_template[i];
            }
            /* 按键功能设置单PF1  单按短按  单按长按 PF1 */
            buffer[7] = (byte)data.PF1Short;
            buffer[8] = (byte)data.PF1Long;
            /* 按键功能设置单PF2  单按短按 单按长按 PF1 */
            buffer[9] = (byte)data.PF2Short;
            buffer[10] = (byte)data.PF2Long;
            /* 按键功能设置单PF3  单按短按 单按长按 PF1 */
            buffer[11] = (byte)data.PF3Short;
            buffer[12] = (byte)data.PF3Long;
            buffer[13] = 0xff;
            buffer[14] = 0xff;
            addBufData(dataIndex, buffer);
        }
        #endregion
        /// <summary>
        /// 编程密码和开机信道
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="data"></param>
        #region
        private void loadProgramPwd(byte[] buffer, DataSystemInfo data)
        {
            // Bytes 7 to 12 are zeroed and the ASCII password is copied from byte 7, so "1234" is
            // followed by two 0 bytes. Passwords of up to 6 bytes fit. Byte 13 keeps the
            // template's 0xFF and byte 14 is PowerCh + 1.
            byte[] buf;

            for (int i = 0; i < write_template.Length; i++)
            {
                buffer[i] = write_template[i];
            }
            buf = Encoding.ASCII.GetBytes(data.ProgramPwd);
            buffer[7] = 0;
            buffer[8] = 0;
            buffer[9] = 0;
            buffer[10] = 0;
            buffer[11] = 0;
            buffer[12] = 0;
            for (int i = 0; i < buf.Length; i++)
            {
                buffer[bufIndex + i] = buf[i];
            }
                buffer[14] = (byte)(data.PowerCh + 1);
            addBufData(dataIndex, buffer);
        }
        #endregion
        /// <summary>
        /// YYYYMMDDHHmm
        /// </summary>

        #region
        private void loadLastSetTime()/*保存时间*/
        {
            // Formats the clock as yyyy-MM-dd HH:mm, 16 ASCII characters, and splits them into two
            // 8-byte halves kept in the static lastsettime fields. It writes into bufdata only
            // when dataIndex is 0x228 (first half) or 0x230 (second half).
            string time1 = "";
            byte[] buf1 = new byte[8];
            byte[] buf2 = new byte[8];

            time1 = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            byte[] buf = Encoding.ASCII.GetBytes(time1);
            for (int i = 0; i < 8; i++)
            {
                buf1[i] = buf[i];
                buf2[i] = buf[i + 8];
            }
            lastsettime1 = buf1;
            lastsettime2 = buf2;
            if (dataIndex == 0x228)
            {
                for (int i = 0; i < buf1.Length; i++)
                {
                    bufdata[dataIndex + i] = buf1[i];
                }
            }
            else if (dataIndex == 0x230)
            {
                for (int i = 0; i < buf2.Length; i++)
                {
                    bufdata[dataIndex + i] = buf2[i];
                }
            }
        }
        #endregion


        #region
        /// <summary>
        /// "1a2b" is padded to "00001a2b" and gives 0x00, 0x00, 0x1A, 0x2B.
        /// </summary>
        private byte[] loadFreqMeasureCode(string data)
        {
            byte[] buf = new byte[4];
            string str = data.PadLeft(8, '0');
            for (int i = 0; i < str.Length / 2; i++)
            {
                buf[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
            }
            return buf;
        }
        #endregion
        /// <summary>
        /// MDC1200及DTMF参数包一
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="data"></param>
        #region
        private void loadDTMFData1(byte[] buffer, DataDTMF data)
        {
            /* byte1 */         //10  ~ 100      50ms/bit
            buffer[7] = (byte)(data.SpeedSendDtmf + 1);
            /* byte2 */         //5   ~ 50       500ms/bit
            buffer[8] = (byte)(data.DtmfPreloadTime + 5);
            /* byte3 */         //1   ~ 10s      1s/bit
            buffer[9] = (byte)(data.FirstWordTime + 1);
            /* byte4 */         // 1  ~ 20      50ms/bit
            buffer[10] = (byte)(data.FirstWordDelayTime + 1);
            /* byte5 */
            buffer[11] = 0;
            // SideTone goes to bit 7, RemoteKillType to bit 6 and AutoResponse to bits 4-5, the
            // layout explainDTMFData1 reads back. Unlike the system load methods, this one neither
            // starts from write_template nor copies into bufdata.
            buffer[11] |= (byte)(data.SideTone << 7);/*侧音允许 3*/
            buffer[11] |= (byte)(data.RemoteKillType << 6);
            buffer[11] |= (byte)(data.AutoResponse << 4);
            /* byte6 */
            buffer[12] = (byte)data.CallGroupWord;
            /* byte7 */
            buffer[13] = (byte)data.AutoResetTime;/* 停止发射自动恢复接收时间 */
            /* byte8 */
            buffer[14] = 0xff;
        }
        #endregion
        /// <summary>
        /// 字母(A-D)与数字(0-9,*,#)的字串包
        /// </summary>
        /// <param name="str"></param>
        #region
        private byte[] setDTMFWord2Hex(string str)
        {
            // Byte 0 holds the digit count and each character follows as a code: 0-9 as 0-9, A-D
            // as 10-13, * as 14, # as 15. Any other character leaves 0xFF. "12*#" gives 04 01 02
            // 0E 0F followed by 0xFF; at most 10 characters fit.
            byte[] buf = new byte[11] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff
                ,0xff, 0xff, 0xff};
            buf[0] = (byte)(str.Length);
            /* 字符(ASCII)转换成HEX */

            byte[] buf1 = Encoding.ASCII.GetBytes(str);

            for (int i = 0; i < str.Length; i++)
            {
                if ((buf1[i] >= 0x30) && (buf1[i] <= 0x39))
                {
                    buf[i + 1] = (byte)(buf1[i] - 0x30);        /* 数字0～9 */

                }
                else if ((buf1[i] >= 0x41) && (buf1[i] <= 0x44))
                {
                    buf[i + 1] = (byte)(buf1[i] - 0x41 + 10); /* A~D */
                }
                else if ((buf1[i]) == 0x2a)
                {
                    buf[i + 1] = 0x0E;                      /* * */
                }
                else if ((buf1[i]) == 0x23)
                {
                    buf[i + 1] = 0x0F;                              /* # */
                }
            }

            return buf;
        }
        #endregion
        #region
        /// <summary>
        /// Digits become 0 to 9, and every other character c becomes c - 'A' + 10, so A to D give
        /// 10 to 13. Unused places stay 0xFF, where explainStorageData stops; at most 16 characters
        /// fit.
        /// </summary>
        private byte[] setAutoDialStorage(string str)
        {
            byte[] buf = new byte[16] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,
                0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
            /* 字符(ASCII)转换成HEX */

            byte[] buf1 = Encoding.ASCII.GetBytes(str);

            for (int i = 0; i < str.Length; i++)
            {
                if ((buf1[i] >= 0x30) && (buf1[i] <= 0x39))
                {
                    buf[i] = (byte)(buf1[i] - 0x30);  /* 数字0～9 */

                }
                else
                {
                    buf[i] = (byte)(buf1[i] - 0x41 + 10); /* A~D */
                }
            }

            return buf;
        }
        #endregion
        #region
        /// <summary>
        /// 此处把写频的数据写入cps中
        /// </summary>
        /// <param name="eepAddr"></param>
        /// <param name="buf"></param>
        /// 

        private void addBufData(int eepAddr, byte[] buf)
        {
            // Copies buf from index 7 to its end into bufdata at eepAddr, so a 15-byte write_cmd
            // gives 8 bytes. Here eepAddr is a bufdata offset and hides the field of the same
            // name.
            for (int i = 0; i < buf.Length - bufIndex; i++)
            {
                bufdata[eepAddr + i] = buf[bufIndex + i];
            }


        }
        #endregion
        /// <summary>
        /// 装入插入语
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        #region
        private byte[] setInsertData(DataRadioInfo data)
        {
            // Embedded information as ASCII in a zero-filled 16-byte array; text of up to 16 bytes
            // fits.
            byte[] buf = new byte[16];
            byte[] buf1 = Encoding.ASCII.GetBytes(data.Embeddedinformation);
            for (int i = 0; i < buf1.Length; i++)
            {
                buf[i] = buf1[i];
            }
            return buf;
        }
        #endregion
        /// <summary>
        /// 装入序列号
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        #region
        private byte[] setSerialNumber(DataRadioInfo data)
        {
            // Serial number as ASCII in a zero-filled 12-byte array, the length
            // explainRadioInfo(data1, data2) reads back.
            byte[] buf = new byte[12];
            byte[] buf1 = Encoding.ASCII.GetBytes(data.SerialNumber);
            for (int i = 0; i < buf1.Length; i++)
            {
                buf[i] = buf1[i];
            }
            return buf;
        }
        #endregion
        #region
        private void checkFreqBand(byte[] buffer, DataRadioInfo data)
        {
            // Compares byte FreqRangeByteIndex (8) of the given buffer with the selected band. It
            // only ever sets FreqBandMismatch to 1, on a mismatch.
            if (buffer[FreqRangeByteIndex] != (byte)data.FrequencyBand)
            {
                FreqBandMismatch = 1;
            }

        }
        #endregion
        #region
        private void Composition_Package(byte[] data)
        {
            // Copies data into send_data_package, then sets byte 1 to data.Length - 1 and byte 2
            // to 0x01 whatever data held, and stores the XOR of bytes 3 to data.Length - 1 at
            // index data.Length. For the 7-byte read_cmd the length byte is 6, the checksum covers
            // bytes 3 to 6 and sits at index 7, and the caller sends 8 bytes.
            int i = (data.Length + 1);
            byte chk = 0;
            for (int j = 0; j < data.Length; j++)
            {
                send_data_package[j] = data[j];
            }
            send_data_package[1] = (byte)(i - 2); /*整个包长*/
            send_data_package[2] = 0x01;
            for (int j = 0; j < (i - 4); j++)
                chk = (byte)(chk ^ send_data_package[3 + j]);
            send_data_package[i - 1] = chk;             /* check */
        }
        #endregion


        #region
        private void Composition_BaudPackage(byte[] data)
        {
            // Copies data and replaces its last byte with the XOR of bytes 1 to Length - 1. baud's
            // last byte is 0, so for that 10-byte array the result is the XOR of bytes 1 to 8.
            int i = (data.Length);
            byte chk = 0;
            for (int j = 0; j < data.Length; j++)
            {
                send_data_package[j] = data[j];
            }
            for (int j = 0; j < (i - 1); j++)
                chk = (byte)(chk ^ send_data_package[1 + j]);
            send_data_package[i - 1] = chk;             /* check */
        }
        #endregion
    }
}
