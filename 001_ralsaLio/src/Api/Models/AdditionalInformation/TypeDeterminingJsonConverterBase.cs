/*
 * Provides a base for Newtonsoft.Json converters that pick the concrete type from the content of
 * the JSON object. ReadJson buffers the object, asks the subclass's Create for an empty instance,
 * and then lets the serializer fill it in. CanWrite is false, so writing falls back to default
 * serialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace ralsaLio.Api.Models.AdditionalInformation
{
    public abstract class TypeDeterminingJsonConverterBase<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jObject);

        public override bool CanConvert(Type objectType) => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Any token other than an object start, including JSON null, yields null.
            if (reader.TokenType != JsonToken.StartObject)
            {
                return null;
            }

            var jObject = JObject.Load(reader);
            var item = Create(objectType, jObject);
            if (item == null)
            {
                return null;
            }

            // Populate reads from the buffered JObject because the original reader has already
            // moved past it.
            serializer.Populate(jObject.CreateReader(), item);
            return item;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotImplementedException();
    }
}
