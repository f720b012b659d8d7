using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace c4.world.entities
{
    /// <summary>
    /// One map tile of a route package: either an image or a single colour code (-1 for none),
    /// its road points and its enrichments. roadpoint stays null for a tile without roads.
    /// </summary>
    [ProtoContract]
    public class STileDTO
    {
        [ProtoMember(1)]
        public int tx;
        [ProtoMember(2)]
        public int ty;
        [ProtoMember(3), DefaultValue(-1)]
        public int imageSingleColorCode = -1;
        [ProtoMember(4)]
        public byte[] image;
        [ProtoMember(5)]
        public List<RoutePointDTO> roadpoint;
        [ProtoMember(6)]
        public List<EnrichmentDTO> enrichment = new List<EnrichmentDTO>();

        /// <summary>
        /// A road point in map coordinates and the points it connects to.
        /// </summary>
        [ProtoContract]
        public class RoutePointDTO
        {
            [ProtoMember(1)]
            public int x;
            [ProtoMember(2)]
            public int z;
            [ProtoMember(3)]
            public List<RouteConnectionDTO> connection = new List<RouteConnectionDTO>();
        }

        [ProtoContract]
        public class RouteConnectionDTO
        {
            [ProtoMember(1)]
            public int x;
            [ProtoMember(2)]
            public int z;
            [ProtoMember(3)]
            public string elemText;
        }

        /// <summary>
        /// A scenery object: pool prefab name, absolute position and rotation in degrees.
        /// </summary>
        [ProtoContract]
        public class EnrichmentDTO
        {
            [ProtoMember(1)]
            public string type;
            [ProtoMember(2)]
            public float x;
            [ProtoMember(3)]
            public float y;
            [ProtoMember(4)]
            public float z;
            [ProtoMember(5)]
            public float rotation;
        }
    }
}
