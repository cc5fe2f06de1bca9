namespace evdaro.Serialization
{
	using System;
	/// <summary>
	/// Objects tagged with this attribute will not be serialized.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
	public class DoNotSerialize : Attribute { }

	/// <summary>
	/// Objects tagged with this attribute will not be check-summed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class DoNotChecksum : Attribute { }

	/// <summary>
	/// Properties with this annotation will used as a compiler hint
	/// to distinguish objects of the same type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class SerializerId : Attribute { }

	/// <summary>
	/// Works together with SerializerAttribute to distinguish seriaziable members
	/// depending on their type, when this atribute is set on a class in an assembly,
	/// setting a SerializerAttribute on a member of that same type somewhere else in that same
	/// assemlby will make the compiler treat this type as the SerializerAttribute.
	/// For Example a float to a string for greater precision
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CreateUsingEvent : Attribute { }

	/// <summary>
	/// Works together with the CreateUsingEvent Attribute to distinguish seriaziable members
	/// depending on their type, when the CreateUsingEvent atribute is set on a class in an assembly,
	/// setting a SerializerAttribute on a member of that same type somewhere else in that same
	/// assemlby will make the compiler treat this type as the SerializerAttribute.
	/// For Example a float to a string for greater precision - how simple!
	/// </summary>
	[AttributeUsage(AttributeTargets.Class,AllowMultiple = true)]
	public class SerializerAttribute : Attribute {
		/// <summary>
		/// Internal, so only code in this assembly can read which type an instance names; it is set
		/// once in the constructor and stored without a null check.
		/// </summary>
		internal Type serializesType;
		/// <summary>
		/// AllowMultiple lets one class carry several of these attributes, each naming one handled
		/// type.
		/// </summary>
		public SerializerAttribute(Type serializesType) {
			this.serializesType = serializesType;
		}
	}
}
