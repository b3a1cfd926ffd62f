/*
 * Declares byte-sized command code values and four protocol result outcomes.
 */
namespace CPS_NoneDisplay.Data
{
   
    internal enum CMDVALUE
    {
        ERASURE = 255,
        BAUDRATE = 170,
        WRITE = 187,
        READ = 204
    }
    public enum ProtocolResult
    {
        SUCCESS,
        FAIL,
        COMERROR,
        PWDERROR
    }
}
