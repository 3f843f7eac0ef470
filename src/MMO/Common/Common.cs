/*
 * Types shared by the client and the servers: operation results, the handler every operation
 * reply is given to, item states and login results.
 */
namespace MMO.Common
{
    public enum EOpRet
    {
        eOR_OK = 0,
        Success = eOR_OK
    }

    /// <summary>What an operation's callback receives: the operation with its parsed reply.</summary>
    public interface IOperationHandler
    {
        byte Code { get; }
    }

    public enum EItemStates
    {
        None = 0,
        Actual = 1,
        Exploded = 2
    }

    public enum ELoginType
    {
        eLoginResultType_Succes = 0,
        eLoginResultType_IvalidLogin = 1,
        eLoginResultType_LoginFault = 2
    }

    public enum EGamePlatfrom
    {
        eGP_None = 0,
        eGP_Ganes_API = 1,
        eGP_GameCenter = 2
    }
}
