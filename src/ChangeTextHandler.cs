namespace CPS_NoneDisplay
{
    /// <summary>
    /// Callback taking an int; the value is passed through as given.
    /// </summary>
    public delegate void ChangeTextHandler(int value);
}
