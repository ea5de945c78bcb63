/*
 * Lists server error kinds, numbered 0, 1 and 99.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;

namespace WebServerModule
{
    public enum ServerErrorType
    {
        /// <summary>
        /// Zero is the enum's default value.
        /// </summary>
        None,
        ConnectionFailed,
        UnExpectedExeption = 99
    }
}
