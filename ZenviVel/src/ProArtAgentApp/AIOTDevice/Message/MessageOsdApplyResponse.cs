/*
 * Turns an OSD apply response into an outgoing message, copying the failure details only when the
 * result is not zero. Also defines a holder for four untyped response values.
 */
using ZenviVel.ProArtAgentApp.AIOTDevice.APIORM;

namespace ZenviVel.ProArtAgentApp.AIOTDevice.Message
{
    public class MessageOsdApplyResponse : AbstractMessage
    {
        public string id { get; set; }
        public int result { get; set; }
        public string? reason { set;get; }=null;
        public int? handleCode { set; get; } = null;

        public MessageOsdApplyResponse (OsdApplyResponse response): base("osdApplyResponse")
        {
            // Result 0 means success; reason and handleCode stay null, so serialization omits them
            // and only id and result are sent.
            if (response.result == 0)
            {
                // success
                this.id = response.id;
                this.result = 0;
                this.reason = null;
                this.handleCode = null;
            }
            else
            {
                // failed
                this.id = response.id;
                this.result = response.result;
                this.reason = response.reason;
                this.handleCode = response.handelCode;
            }
        }
    }

    class MessageResponseContent
    {
        /// <summary>
        /// Stores the four values as given; each is typed object, so a value of any type may be
        /// passed.
        /// </summary>
        public MessageResponseContent(object _value, object _statusCode, object _status, object _desiredVersion)
        {
            value = _value;
            statusCode = _statusCode;
            status = _status;
            desiredVersion = _desiredVersion;
        }

        public object value { get; set; }
        public object statusCode { get; set; }
        public object status { get; set; }
        public object desiredVersion { get; set; }
    }

}
