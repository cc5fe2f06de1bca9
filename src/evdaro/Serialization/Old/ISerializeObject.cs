/*
 * Same array serialization contract, declared separately under the Old namespace.
 */
namespace evdaro.Serialization.Old
{
    public interface ISerializeObject { object[] Serialize(object target); object Deserialize(object[] data); }
}
