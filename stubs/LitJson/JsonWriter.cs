// Stand-in for LitJson (the LitJSON library): only the members the game calls, handing on to System.Text.Json.
using System.IO;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    public class JsonWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly Utf8JsonWriter writer;

        public JsonWriter()
        {
            writer = new Utf8JsonWriter(stream);
        }

        public void WriteObjectStart()
        {
            writer.WriteStartObject();
        }

        public void WriteObjectEnd()
        {
            writer.WriteEndObject();
        }

        public void WriteArrayStart()
        {
            writer.WriteStartArray();
        }

        public void WriteArrayEnd()
        {
            writer.WriteEndArray();
        }

        public void WritePropertyName(string name)
        {
            writer.WritePropertyName(name);
        }

        public void Write(string value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else
            {
                writer.WriteStringValue(value);
            }
        }

        public void Write(int value)
        {
            writer.WriteNumberValue(value);
        }

        public void Write(long value)
        {
            writer.WriteNumberValue(value);
        }

        public void Write(bool value)
        {
            writer.WriteBooleanValue(value);
        }

        // The JSON text written so far.
        public override string ToString()
        {
            writer.Flush();
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
