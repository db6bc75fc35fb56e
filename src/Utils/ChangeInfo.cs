namespace PC8824.Utils
{
    /// <summary>
    /// The program's one ChangeService, created by App.
    /// </summary>
    public static class ChangeInfo
    {
        public static ChangeService Service { get; set; }
    }
}
