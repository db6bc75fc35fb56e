namespace PC8824.Model
{
    /// <summary>
    /// One message of the PBX protocol, sent and received as {"evt":"...","info":"..."}.
    /// </summary>
    public class MessageModel
    {
        public string evt { get; set; }
        public string info { get; set; }
    }
}
