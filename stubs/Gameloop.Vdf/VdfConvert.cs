using System.Text;
using Gameloop.Vdf.Linq;
using ValveKeyValue;

namespace Gameloop.Vdf
{
    /// <summary>
    /// Parses KeyValues text with ValveKeyValue and copies its tree into these tokens.
    /// </summary>
    public static class VdfConvert
    {
        /// <summary>
        /// Parses a text KeyValues document into its root property.
        /// </summary>
        public static VProperty Deserialize(string value)
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(value));
            return ToProperty(KVSerializer.Create(KVSerializationFormat.KeyValues1Text).Deserialize(stream));
        }

        private static VProperty ToProperty(KVObject kv)
        {
            VToken value = kv.Value.ValueType == KVValueType.Collection
                ? new VObject(kv.Children.Select(ToProperty))
                : new VValue(kv.Value.ToString(null));
            return new VProperty(kv.Name, value);
        }
    }
}
