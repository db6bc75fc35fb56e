namespace PC8824.Model
{
    /// <summary>
    /// The buttons of the login window. Connect comes first: a null command parameter becomes the
    /// default value, so Enter connects.
    /// </summary>
    public enum LoginButtonType
    {
        Connect,
        Disconnect,
        Clear,
        Exit
    }
}
