/*
 * The start screen's login steps and the error it shows after a failed game-services session.
 */
namespace UI
{
    public enum ELoginState
    {
        TO_GC,
        TO_GP,
        TO_RC,
        SUCCESS
    }

    public enum EError
    {
        NO_ERROR,
        GC_DISCONNECT,
        PG_DISCONNECT
    }
}
