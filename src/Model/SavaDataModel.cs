namespace PC8824.Model
{
    /// <summary>
    /// The saved page of key labels (appsettingsN.json).
    /// </summary>
    public class SavaDataModel
    {
        public DssContent DssContent { get; set; } = new DssContent();
    }
}
