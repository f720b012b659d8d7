using System.Collections.Generic;
using ProtoBuf;

namespace c4.world.entities
{
    /// <summary>
    /// A route of a route package; name is a RouteEnum member name.
    /// </summary>
    [ProtoContract]
    public class RouteDTO
    {
        [ProtoMember(1)]
        public string name;
        [ProtoMember(2)]
        public string displayName;
        [ProtoMember(3)]
        public double lon;
        [ProtoMember(4)]
        public double lat;
        [ProtoMember(5)]
        public List<NavigationPointDTO> point = new List<NavigationPointDTO>();
        [ProtoMember(6)]
        public List<RouteStageDTO> stage = new List<RouteStageDTO>();

        [ProtoContract]
        public class RouteStageDTO
        {
            [ProtoMember(1)]
            public int stageId;
            [ProtoMember(2)]
            public int startPointId;
            [ProtoMember(3)]
            public int endPointId;
            [ProtoMember(4)]
            public string targetDisplayName;
            [ProtoMember(5)]
            public string startDisplayName;
        }

        /// <summary>
        /// A route point in world units; linked is a comma list of the ids it leads to.
        /// </summary>
        [ProtoContract]
        public class NavigationPointDTO
        {
            [ProtoMember(1)]
            public int id;
            [ProtoMember(2)]
            public bool junction;
            [ProtoMember(3)]
            public float locx;
            [ProtoMember(4)]
            public float locy;
            [ProtoMember(5)]
            public float locz;
            [ProtoMember(6)]
            public string linked;
        }
    }
}
