using System.Collections.Generic;
using ProtoBuf;

namespace c4.world.entities
{
    /// <summary>
    /// The protobuf message of a route package file: the route and the map tiles along it.
    /// </summary>
    [ProtoContract]
    public class RoutePackageDTO
    {
        [ProtoMember(1)]
        public List<STileDTO> stile = new List<STileDTO>();
        [ProtoMember(2)]
        public RouteDTO route;
    }
}
