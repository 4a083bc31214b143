/*
 * Describes one JSON message for the pipe: which side it targets, an optional channel or action, a
 * key and free-form arguments. Enum fields are written by name, and the implicit string conversion
 * lets a Message go straight into SendMessage.
 */
using System;
using Newtonsoft.Json;

namespace DalraNor.Utils
{
    public class Message
    {
        public enum Target
        {
            render, main,
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Target target;

        public enum Channel
        {
            eval
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Channel? channel;

        public string key;

        public enum Action
        {
            exit
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Action? action;

        public object[] args;

        public Message()
        {
            target = Target.render;
        }

        public static implicit operator string(Message message)
        {
            return JsonConvert.SerializeObject(message);
        }
    }
}
