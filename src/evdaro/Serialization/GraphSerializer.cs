using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace evdaro.Serialization
{
	/// <summary>
	/// Writes an object graph to a stream and reads it back: public fields and read/write properties of
	/// any class with a parameterless constructor, arrays, lists and dictionaries. An object referenced
	/// more than once is written once and comes back shared; members and classes marked DoNotSerialize are skipped.
	/// </summary>
	public static class GraphSerializer
	{
		/// <summary>
		/// Each item starts with one of these tag bytes.
		/// </summary>
		const byte NullItem = 0, SeenItem = 1, NewItem = 2;

		public static void Serialize(object item, Stream stream)
		{
			var writer = new BinaryWriter(stream);
			Write(writer, item, new Dictionary<object, int>(new SameObject()));
			writer.Flush();
		}

		public static T Deserialize<T>(Stream stream)
		{
			return (T)Read(new BinaryReader(stream), new List<object>());
		}

		static void Write(BinaryWriter w, object item, Dictionary<object, int> seen)
		{
			if (item == null) { w.Write(NullItem); return; }
			var type = item.GetType();
			// Only reference types other than string get ids. Strings and value types are always
			// written in full and come back unshared.
			if (!type.IsValueType && type != typeof(string))
			{
				if (seen.TryGetValue(item, out int id)) { w.Write(SeenItem); w.Write(id); return; }
				// Ids follow the order of first visit. Read must add objects to its list in the
				// same order, which is why it registers arrays and objects before their children.
				seen.Add(item, seen.Count);
			}
			w.Write(NewItem);
			// Reading resolves this name and throws if the type is gone, so renaming a type or
			// assembly breaks existing files.
			w.Write(type.AssemblyQualifiedName);
			if (type.IsEnum) w.Write(Convert.ToInt64(item));
			else if (item is TimeSpan span) w.Write(span.Ticks);
			else if (item is DateTime date) w.Write(date.ToBinary());
			else if (item is Guid guid) w.Write(guid.ToByteArray());
			else if (type.IsPrimitive || item is string || item is decimal)
				typeof(BinaryWriter).GetMethod("Write", new[] { type }).Invoke(w, new[] { item });
			else if (item is Array array) { w.Write(array.Length); foreach (var e in array) Write(w, e, seen); }
			else if (item is IDictionary dict) { w.Write(dict.Count); foreach (DictionaryEntry e in dict) { Write(w, e.Key, seen); Write(w, e.Value, seen); } }
			else if (item is IList list) { w.Write(list.Count); foreach (var e in list) Write(w, e, seen); }
			else
			{
				var members = Members(type);
				w.Write(members.Count);
				foreach (var m in members)
				{
					w.Write(m.Name);
					// Each member is written with its name. Read matches members by name, so order
					// does not matter and unknown names are skipped.
					Write(w, m is FieldInfo f ? f.GetValue(item) : ((PropertyInfo)m).GetValue(item, null), seen);
				}
			}
		}

		static object Read(BinaryReader r, List<object> seen)
		{
			byte kind = r.ReadByte();
			if (kind == NullItem) return null;
			if (kind == SeenItem) return seen[r.ReadInt32()];
			var type = Type.GetType(r.ReadString(), true);
			if (type.IsEnum) return Enum.ToObject(type, r.ReadInt64());
			if (type == typeof(TimeSpan)) return new TimeSpan(r.ReadInt64());
			if (type == typeof(DateTime)) return DateTime.FromBinary(r.ReadInt64());
			if (type == typeof(Guid)) return new Guid(r.ReadBytes(16));
			if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
				return typeof(BinaryReader).GetMethod("Read" + type.Name).Invoke(r, null);
			// Write puts a count before every array, collection and member list, so this read is
			// shared by all of them.
			int count = r.ReadInt32();
			if (type.IsArray)
			{
				var array = Array.CreateInstance(type.GetElementType(), count);
				// The array is registered before its elements so that references back to it
				// resolve.
				seen.Add(array);
				for (int i = 0; i < count; i++) array.SetValue(Read(r, seen), i);
				return array;
			}
			var item = Activator.CreateInstance(type);
			// Value types are not registered, matching Write, which never gives them ids.
			if (!type.IsValueType) seen.Add(item);
			if (item is IDictionary dict)
				for (int i = 0; i < count; i++) { var key = Read(r, seen); dict[key] = Read(r, seen); }
			else if (item is IList list)
				for (int i = 0; i < count; i++) list.Add(Read(r, seen));
			else
			{
				var members = Members(type).ToDictionary(m => m.Name);
				for (int i = 0; i < count; i++)
				{
					string name = r.ReadString();
					var value = Read(r, seen);
					// The value is read even for an unknown name, to keep the stream position in
					// step.
					if (!members.TryGetValue(name, out var m)) continue;
					if (m is FieldInfo f) f.SetValue(item, value);
					else ((PropertyInfo)m).SetValue(item, value, null);
				}
			}
			return item;
		}

		/// <summary>public fields and read/write properties, less those marked DoNotSerialize or of a type marked so</summary>
		static List<MemberInfo> Members(Type type)
		{
			// Read-only fields, indexers and properties without a public setter are left out.
			return type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsInitOnly && Serialized(f, f.FieldType)).Cast<MemberInfo>()
				.Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null && Serialized(p, p.PropertyType)))
				.ToList();
		}

		static bool Serialized(MemberInfo member, Type type)
		{
			return !member.IsDefined(typeof(DoNotSerialize), true) && !type.IsDefined(typeof(DoNotSerialize), true);
		}

		/// <summary>
		/// Compares by reference, so distinct objects with an overridden Equals are still kept
		/// apart.
		/// </summary>
		class SameObject : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}
	}
}
