/*
 * VObject looks up a child key ignoring case; the other tokens give null.
 */
namespace Gameloop.Vdf.Linq
{
    public abstract class VToken
    {
        /// <summary>
        /// The value of a child property; null where there is none.
        /// </summary>
        public virtual VToken? this[string key] => null;
    }

    public class VValue(string value) : VToken
    {
        public override string ToString() => value;
    }

    public class VProperty(string key, VToken value) : VToken
    {
        public string Key { get; } = key;

        public VToken Value { get; } = value;
    }

    public class VObject(IEnumerable<VProperty> children) : VToken
    {
        private readonly List<VProperty> Properties = children.ToList();

        public IEnumerable<VToken> Children() => Properties;

        public override VToken? this[string key] =>
            Properties.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase))?.Value;
    }
}
