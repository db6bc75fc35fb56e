/*
 * Gives the RTP_Mode field of GALBEVEX_Param its client or server role.
 */
namespace PC8824
{
    public enum RTP_MODE
    {
        CLIENT,
        SERVER
    }
}
