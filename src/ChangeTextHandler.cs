namespace CPS_NoneDisplay
{
    /// <summary>
    /// Callback taking an int, despite the parameter name str; the value is passed through as
    /// given.
    /// </summary>
    public delegate void ChangeTextHandler(int str);
}
