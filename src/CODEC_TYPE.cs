namespace PC8824
{
    /// <summary>
    /// RTP payload types of the standard audio profile.
    /// </summary>
    public enum CODEC_TYPE
    {
        PCMU = 0,
        GSM = 3,
        G723 = 4,
        PCMA = 8,
        G722 = 9,
        G728 = 15,
        G729 = 18
    }
}
