using System;
using System.IO;
using ProtoBuf.Meta;

namespace c4.world.entities
{
    /// <summary>
    /// Reads the route package messages with protobuf-net's runtime model of the DTO classes.
    /// </summary>
    public class WorldProtosSerializer
    {
        public object Deserialize(Stream source, object value, Type type)
        {
            return RuntimeTypeModel.Default.Deserialize(source, value, type);
        }
    }
}
