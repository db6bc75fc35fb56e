namespace PC8824.Model
{
    /// <summary>
    /// The kinds of ExitAppWindow.
    /// </summary>
    public enum MessageBoxInfo
    {
        ExitWindow,
        ReconnectWindow,
        FileNotFindWindow,
        EmptyWindow,
        LineTokenWindow
    }
}
