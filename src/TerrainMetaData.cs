using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TerrainMetaData : ScriptableObject
{
    /// <summary>
    /// Dictionaries are not serialized by Unity, so the entries persist through texValues instead.
    /// </summary>
    public Dictionary<string, TextureEntry> textures = new Dictionary<string, TextureEntry>();
        public int atlasSize = 1024;
        public int tileSize = 256;
        public Texture2D lookupTexture;

    [SerializeField]
        //used for storing the textures
        List<TextureEntry> texValues;

        //restore the array of lists to the dictionary.
        void OnEnable()
        {
            // Loading entries into textures with Add throws on duplicate names if OnEnable runs
            // twice on a filled dictionary.
            hideFlags = HideFlags.NotEditable;
            if (texValues != null)
            {
                foreach (TextureEntry e in texValues)
                {
                    textures.Add(e.name, e);
                }
            }
        }

        //used for serializing to player, to store the data into a player-readable form
        public void PreSerialize()
        {
        //convert the texture dictionary into an array of texture entries list for fast storage into disk.
            texValues = new List<TextureEntry>();

            if (textures != null)
            {
                foreach (KeyValuePair<string, TextureEntry> e in textures)
                {
                    texValues.Add(e.Value);
                }
            }
        }
}
