namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Type of WriFreq's protocol field, which nothing reads or sets.
    /// </summary>
    class ComProtocol
    {
    }
}
