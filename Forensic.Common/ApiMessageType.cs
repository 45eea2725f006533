/*
 * String constants naming the message kinds carried in an ApiResult.
 */
namespace Forensic.Common
{

    public static class ApiMessageType
    {
        public const string ERROR = "ERROR";
        public const string INFO = "INFO";
        public const string NONE = "";
    }
}
