using System;
using System.IO;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Impeller
{
    /// <summary>
    /// Encapsulates a model and some streams for serialization/deserialization
    /// </summary>
    public class ImpellerSerializationContext : IDisposable
    {
        /// <summary>
        /// The model that will be used for serialization/deserialization
        /// </summary>
        static readonly RuntimeTypeModel Model;
        
        /// <summary>
        /// The current data source/dest.
        /// </summary>
        public Maybe<Stream> Stream;
        
        
        
        /// <summary>
        /// Create a new serialization context from a data source dest.
        /// </summary>
        public ImpellerSerializationContext(Stream stream = null)
        {
            // A null stream leaves Stream without a value, so Write and Read need one assigned
            // before use.
            if (stream != null)
                Stream = stream;
        }
        
        /// <summary>
        /// The context owns its stream and disposes it, so callers must not use the stream after
        /// disposing the context.
        /// </summary>
        public void Dispose()
        {
            if (Stream.HasValue)
                Stream.Value.Dispose();
        }

        /// <summary>
        /// Statically configure our model.
        /// </summary>
        static ImpellerSerializationContext()
        {
            // Runs once before any static member is used, so every Clone and serialization sees
            // these surrogates.
            Model = RuntimeTypeModel.Create();
            AddTypeSurrogateToTypeModel<Vector2, Vector2Surrogate>();
            AddTypeSurrogateToTypeModel<Vector3, Vector3Surrogate>();
            AddTypeSurrogateToTypeModel<Vector4, Vector4Surrogate>();
            AddTypeSurrogateToTypeModel<Rectangle, RectangleSurrogate>();
            AddTypeSurrogateToTypeModel<Matrix4, Matrix4Surrogate>();
            AddTypeSurrogateToTypeModel<Index2, Index2Surrogate>();
        }

        #region Type configuration

        /// <summary>
        /// Clone the target object, creating a deep copy.
        /// </summary>
        public static T Clone<T>(T obj)
        {
            // Deep copy goes through the same model, so surrogate-mapped fields are copied as
            // well.
            return (T) Model.DeepClone(obj);
        }

        /// <summary>
        /// Indicate that a particular type has subtypes which should be a part of its type.
        /// </summary>
        /// <typeparam name="TParentType">The base type</typeparam>
        /// <typeparam name="TSubType">A derived type</typeparam>
        /// <param name="tag">Used by protobuf - an id for the sub type</param>
        public static void AddSubTypeToTypeModel<TParentType, TSubType>(int tag)
        {
            // Call before TParentType is first serialized or cloned. The tag must be unique among
            // the parent's subtypes and must not clash with its own member numbers.
            Model[typeof (TParentType)].AddSubType(tag, typeof (TSubType));
        }

        /// <summary>
        /// Add a surrogate type for a Maybe value
        /// </summary>
        public static void AddMaybeSurrogateToTypeModel<T>()
        {
            // The surrogate is added with default behaviour so its ProtoContract members are read.
            // The real type is added bare and redirected through the surrogate's conversion
            // operators.
            Model.Add(typeof (MaybeSurrogate<T>), true);
            Model.Add(typeof (Maybe<T>), false).SetSurrogate(typeof (MaybeSurrogate<T>));
        }

        /// <summary>
        /// Add a surrogate type for a Union with 2 options
        /// </summary>
        public static void AddUnion2SurrogateToTypeModel<A, B>()
        {
            Model.Add(typeof (Union2Surrogate<A, B>), true);
            Model.Add(typeof (Union2<A, B>), false).SetSurrogate(typeof (Union2Surrogate<A, B>));
        }

        /// <summary>
        /// Add a surrogate type for a regular C# type that needs serialization
        /// </summary>
        public static void AddTypeSurrogateToTypeModel<TActualType, TSurrogateType>()
        {
            // Same pattern as the Maybe and Union2 helpers. Register a type before it is first
            // serialized.
            Model.Add(typeof (TSurrogateType), true);
            Model.Add(typeof (TActualType), false).SetSurrogate(typeof (TSurrogateType));
        }

        #endregion

        /// <summary>
        /// Write the given object to a stream.
        /// </summary>
        public void Write<T>(T obj)
        {
            // Each object gets a 4-byte length prefix and no field tag. Several objects can then
            // be written back to back and read one at a time.
            Model.SerializeWithLengthPrefix(Stream.Value, obj, typeof (T), PrefixStyle.Fixed32, 0);
        }

        /// <summary>
        /// Read an object from a stream.
        /// </summary>
        public T Read<T>()
        {
            // Reads one prefixed object, so objects must be read in the order and types they were
            // written.
            return (T) Model.DeserializeWithLengthPrefix(Stream.Value, null, typeof (T), PrefixStyle.Fixed32, 0);
        }

        /// <summary>
        /// Load an object from an array of bytes.
        /// </summary>
        public static T DeserializeFromBytes<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var sctx = new ImpellerSerializationContext(stream))
            {
                stream.Position = 0;
                return sctx.Read<T>();
            }
        }

        /// <summary>
        /// Serialize an object to an array of bytes.
        /// </summary>
        public static byte[] SerializeToBytes<T>(T message)
        {
            using (var stream = new MemoryStream())
            using (var sctx = new ImpellerSerializationContext(stream))
            {
                sctx.Write(message);
                // The bytes include the 4-byte prefix: a 10-byte message gives 14 bytes. Read them
                // back with DeserializeFromBytes, not a plain deserialize.
                return stream.ToArray();
            }
        }
    }
}
