using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace evdaro.Communication
{
    /// <summary>
    /// Serializes objects for a stream, each followed by Communication.Delimiter, and gives back the
    /// objects complete so far from received bytes; a partial object is kept for the next call.
    /// </summary>
    public abstract class StreamSerializationProcessor
    {
        protected CommunicationSettings settings;
        /// <summary>
        /// Holds the bytes of an object whose delimiter has not arrived yet. They are kept across
        /// calls to GetClassesFromBytes.
        /// </summary>
        private List<byte> buffer = new List<byte>();

        /// <summary>
        /// Raised when received bytes cannot be deserialized.
        /// </summary>
        public event EventHandler<DeserializationExceptionEventArgs> DeserializationException;

        protected StreamSerializationProcessor(CommunicationSettings settings)
        {
            this.settings = settings;
        }

        protected abstract byte[] Serialize(object obj);

        protected abstract object Deserialize(byte[] bytes);

        public byte[] GetSerializedObject(object obj)
        {
            byte[] bytes = Serialize(obj);
            // Example: 10 serialized bytes and a 2-byte delimiter give 12 bytes, with the
            // delimiter at indexes 10 and 11.
            byte[] framed = new byte[bytes.Length + Communication.Delimiter.Length];
            bytes.CopyTo(framed, 0);
            Communication.Delimiter.CopyTo(framed, bytes.Length);
            return framed;
        }

        /// <summary>
        /// Reads only the first length bytes. Each complete delimiter closes one object, and the
        /// bytes after the last delimiter wait for the next call. An object's own bytes must not
        /// contain the delimiter, or it is cut there.
        /// </summary>
        public IEnumerable<object> GetClassesFromBytes(byte[] bytes, int length)
        {
            List<object> objects = new List<object>();
            byte[] end = Communication.Delimiter;

            for (int i = 0; i < length; i++)
            {
                buffer.Add(bytes[i]);

                if (!LineDecoder.EndsWith(buffer, end, buffer.Count))
                    continue;

                // The delimiter is stripped. A delimiter arriving alone gives an empty array to
                // Deserialize.
                byte[] data = buffer.GetRange(0, buffer.Count - end.Length).ToArray();
                // Cleared before deserializing, so a failing object does not stay in the buffer.
                buffer.Clear();

                try
                {
                    objects.Add(Deserialize(data));
                }
                catch (Exception e)
                {
                    // Raised on the calling thread. The bad object is skipped and decoding goes on
                    // with the next one.
                    DeserializationException?.Invoke(this, new DeserializationExceptionEventArgs { Exception = e });
                }
            }

            return objects;
        }
    }

    /// <summary>
    /// .Net objects through the BinaryFormatter.
    /// </summary>
    public class BinaryStreamSerializationProcessor : StreamSerializationProcessor
    {
        private BinaryFormatter formatter = new BinaryFormatter { Binder = new ProgramTypesBinder() };

        public BinaryStreamSerializationProcessor(CommunicationSettings settings) : base(settings) { }

        protected override byte[] Serialize(object obj)
        {
            MemoryStream ms = new MemoryStream();
            formatter.Serialize(ms, obj);
            return ms.ToArray();
        }

        protected override object Deserialize(byte[] bytes)
        {
            return formatter.Deserialize(new MemoryStream(bytes));
        }
    }

    /// <summary>
    /// .Net objects as Json with their type names, so that the receiver rebuilds the same type.
    /// </summary>
    public class JsonStreamSerializationProcessor : StreamSerializationProcessor
    {
        /// <summary>
        /// TypeNameHandling.All writes type names into the Json, and the binder limits which of
        /// them may be created on receipt.
        /// </summary>
        private JsonSerializerSettings jsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new ProgramTypesBinder() };

        public JsonStreamSerializationProcessor(CommunicationSettings settings) : base(settings) { }

        protected override byte[] Serialize(object obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj, jsonSettings));
        }

        protected override object Deserialize(byte[] bytes)
        {
            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), jsonSettings);
        }
    }

    /// <summary>
    /// Lets the BinaryFormatter and Json.NET build from received data only the program's own types and
    /// mscorlib's primitives, strings and generic collections (also as arrays and generic arguments);
    /// any other type named by the data is refused with a SerializationException.
    /// </summary>
    public class ProgramTypesBinder : SerializationBinder, ISerializationBinder
    {
        private static readonly DefaultSerializationBinder resolver = new DefaultSerializationBinder();

        public override Type BindToType(string assemblyName, string typeName)
        {
            // The name is resolved first and then checked.
            Type type = resolver.BindToType(assemblyName, typeName);
            if (!IsAllowed(type))
                throw new SerializationException("Type not allowed: " + type.AssemblyQualifiedName);
            return type;
        }

        void ISerializationBinder.BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            resolver.BindToName(serializedType, out assemblyName, out typeName);
        }

        private static bool IsAllowed(Type type)
        {
            // Arrays are judged by their element type, e.g. int[][] via int[] to int.
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            // Closed generics need both the definition and every argument allowed, e.g.
            // List<Dictionary<string, T>> passes only if T passes.
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return IsAllowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);
            if (type.Assembly == typeof(ProgramTypesBinder).Assembly)
                return true;
            // Nullable<> is compared as the open definition, because the check above passes the
            // definition here.
            return type.Assembly == typeof(object).Assembly && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Nullable<>) || type.Namespace == "System.Collections.Generic");
        }
    }
}
