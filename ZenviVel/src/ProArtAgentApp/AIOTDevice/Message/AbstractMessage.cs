/*
 * Base class for outgoing device messages. The constructor stamps the action name and the current
 * time, and both methods serialize every public property to JSON, leaving out null ones.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace ZenviVel.ProArtAgentApp.AIOTDevice.Message
{
    public class AbstractMessage
    {
        public long timestamp { get; set; }
        public string action { get; set; }
        protected AbstractMessage(string action)
        {
            // Unix milliseconds at construction, so a message built early carries that earlier
            // time.
            this.timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            this.action = action;
        }

        public string toJsonString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public string toJsonStringForLog()
        {
            JObject json = JObject.FromObject(this, JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            // Masks only the userToken property, so log output hides the token while the message
            // that is sent keeps it.
            if (json["userToken"] != null)
            {
                json["userToken"] = "***";
            }
            return json.ToString(Formatting.None);
        }
    }
}
