using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace DalraNor.Ipc
{
    /// <summary>
    /// Envelope for one pipe message; the implicit string conversion gives the JSON line that
    /// SendMessage writes.
    /// </summary>
    public class Message
    {
        public enum Target
        {
            render,
            main,
        }

        public enum Channel
        {
            eval,
        }

        public enum Action
        {
            exit,
        }

        /// <summary>
        /// Enums are written by name, so renaming a member changes the wire format.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Target target;

        [JsonConverter(typeof(StringEnumConverter))]
        public Channel? channel;
        public string key;

        [JsonConverter(typeof(StringEnumConverter))]
        public Action? action;
        /// <summary>
        /// Defaults to empty, so args serializes as [] rather than null.
        /// </summary>
        public object[] args = new object[]{ };

        public static implicit operator string(Message message)
        {
            return JsonConvert.SerializeObject(message);
        }
    }
}
