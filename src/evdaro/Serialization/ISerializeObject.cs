/*
 * Turns an object into an object array and back again.
 */
namespace evdaro.Serialization
{
    public interface ISerializeObject { object[] Serialize(object target); object Deserialize(object[] data); }
}
