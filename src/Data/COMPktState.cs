/*
 * Declares enums for packet parse stages, protocol states and types, result codes, read and write
 * steps and transfer direction, plus two delegates that pass a port name.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order: sync, length, command, data, then
    /// checksum.
    /// </summary>
    public enum COM_PKT_STATE
	{
        PKT_STATE_SYNC,
        PKT_STATE_LENGTH,
        PKT_STATE_CMD,
        PKT_STATE_DATA,
        PKT_STATE_CHKSUM
    }
    internal enum PROTOCOL_STATE
    {
        PROTOCOL_STATE1,
        PROTOCOL_STATE2,
        PROTOCOL_STATE3
    }
    internal enum PROTOCOL_TYPE
    {
        TYPE1,
        TYPE2
    }
    public enum RESULT_STATE
    {
        SUCCESS,
        ILLEGAL_DATA,
        ILLEAGE_MODEL,
        ILLEAGE_PWD,
        FAIL,
        ILLEAGE_FREDBAND,
        ILLEAGE_HANDSHAKE,
        CHECK_ERROR
    }
    /// <summary>
    /// Callback receiving a STATE value together with the name of the port it applies to.
    /// </summary>
    public delegate void RWState(STATE state, string portname);
    /// <summary>
    /// Implicit values run from 0 for STATE_HANDSHAKE1 to 34 for STATE_CHECK4, so inserting a
    /// member shifts every later value.
    /// </summary>
    public enum STATE
    {
        STATE_HANDSHAKE1,
        STATE_HANDSHAKE2,
        STATE_HANDSHAKE3,
        STATE_HANDSHAKE4,
        STATE_HANDSHAKE5,
        STATE_NEW_HANDSHAKE4,
        STATE_NEW_HANDSHAKE5,
        STATE_READ1,
        STATE_READ2,
        STATE_READ3,
        STATE_READ4,
        STATE_READR1,
        STATE_READR2,
        STATE_READR3,
        STATE_READR4,
        STATE_NEW_READ1,
        STATE_NEW_READ2,
        STATE_NEW_READ3,
        STATE_NEW_READ4,
        STATE_TYPE1_READ1,
        STATE_TYPE2_READ1,
        STATE_UPBAUD_SEND,
        STATE_UPBAUD_RECEPTION,
        STATE_WRITE1,
        STATE_WRITE2,
        STATE_WRITE3,
        STATE_WRITE4,
        STATE_NEW_WRITE1,
        STATE_NEW_WRITE2,
        STATE_NEW_WRITE3,
        STATE_NEW_WRITE4,
        STATE_CHECK1,
        STATE_CHECK2,
        STATE_CHECK3,
        STATE_CHECK4
    }
    internal enum SUBAUDIO_TYPE
    {
        CTCSS,
        CDCSS
    }
    public enum WRIFREQ_DIR
    {
        DIR_READ,
        DIR_WRITE
    }
    /// <summary>
    /// Callback that receives only a port name.
    /// </summary>
    public delegate void comState(string portname);
}
