/*
 * Maps a playlist's name, visibility, collaboration flag and description to the JSON keys "name",
 * "public", "collaborative" and "description" through Newtonsoft.Json attributes, so those keys
 * are used when serialising and deserialising.
 */
using Newtonsoft.Json;

namespace APICommon.ThirdPartyAPI.Spotify
{
    public class PlaylistModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("public")]
        public bool IsPublic { get; set; }
        [JsonProperty("collaborative")]
        public bool IsCollaborative { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
