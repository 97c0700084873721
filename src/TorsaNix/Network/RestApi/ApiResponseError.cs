using System;

namespace TorsaNix.Network.RestApi 
{
    /// <summary>
    /// Will receive all error from api
    /// </summary>
    [Serializable]
    public class ApiResponseError : WebError
    {
        /// <summary>
        /// Snake-case names must match the API's JSON keys for the fields to be filled.
        /// </summary>
        public string error_description;
        public string error_code;
    }
}
