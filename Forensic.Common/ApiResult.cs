/*
 * Carries a message kind and message text back from an API call, and the generic subclass adds a
 * typed payload. The message defaults to an empty string when not given.
 */
using System;

namespace Forensic.Common
{
    public class ApiResult
    {
        public ApiResult(string apiMessageType, string message = "")
        {
            ApiMessageType = apiMessageType;
            Message = message;
        }
        public string ApiMessageType { get; set; }
        public string Message { get; set; }
    }

    public class ApiResult<T> : ApiResult
    {
        /// <summary>
        /// The payload is stored in Object, while the kind and message go to the base class.
        /// </summary>
        public ApiResult(string apiMessageType, T data, string message = "")
            : base(apiMessageType, message)
        { Object = data; }
        public T Object { get; set; }
    }
}
