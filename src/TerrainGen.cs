/*
 * Turns compressed tile images into terrain textures and materials. Init4GameScene loads the atlas
 * and creates the ShaderBuilder, and Start allocates the shared buffers, so both must run before
 * CreateMaterials or CreateSingleColorMaterial. CreateMaterials unzips a tile, reads a
 * terrain-type bitmask from its last four bytes, lets ShaderBuilder choose the terrain blender,
 * the water blender or both, and gives each material the decoded texture. Single-color materials
 * skip the image and are cached per color code until the next Init4GameScene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;


public class AtlasEntry
{
    public Texture2D atlasTex;
    public int count;

    public AtlasEntry(Texture2D tex, int cnt)
    {
        atlasTex = tex;
        count = cnt;
    }
}


/// <summary>
/// Holds the atlas, the lookup textures and the shaders, plus a bitmask set by SetImageData that
/// the next CreateShader call reads, so the mask must be set first.
/// </summary>
public class ShaderBuilder
{
    public Texture2D terrainAtlas;
    public Texture2D lookupTex;
    public Texture2D wlookupTex;
    private int bitData;
    public Shader terrainBlender;
    public Shader waterBlender;
    public Shader basicShader;
    private int tileSize;

    public ShaderBuilder(Texture2D _terrainAtlas, Texture2D _lookupTex, Texture2D _wlookupTex)
    {
        lookupTex = _lookupTex;
        terrainAtlas = _terrainAtlas;
        wlookupTex = _wlookupTex;
    }

    public void Clean()
    {
        terrainAtlas = null;
        lookupTex = null;
        wlookupTex = null;
    }

    /// <summary>
    /// Reads the last four bytes as a big-endian int: trailing bytes 00 00 00 14 give 20, with bits
    /// 2 and 4 set.
    /// </summary>
    public int SetImageData(byte[] imageData)
    {
        bitData = 0;
        bitData |= (int)imageData[imageData.Length - 1];
        bitData |= (int)(imageData[imageData.Length - 2]) << 8;
        bitData |= (int)(imageData[imageData.Length - 3]) << 16;
        bitData |= (int)(imageData[imageData.Length - 4]) << 24;
        return bitData;
    }

    public int SetImageData(byte colorCode)
    {
        // Sets one bit per color code: code 3 gives 8.
        bitData = 1 << colorCode;
        return bitData;
    }

    public Material[] CreateShader()
    {
        //return list of materials array
        List<Material> ml = new List<Material>();

        // With the debug flag set, the mask is ignored and one basic material results.
        if (TASingleton<DebugManager>.Instance.disableTextureBlender)
        {
            //use a basic shader if blender is disable
            Material mat = new Material(basicShader);
            mat.mainTexture = terrainAtlas;
            //add material to list
            ml.Add(mat);
        }
        else
        {
            //check if it contains a terrain type other than just WATER
            //this determine if we should use terrain blender shader or water shader
            bool isWater = (bitData == (1 << (int)ColorCode.WATER) || bitData == (1 << (int)ColorCode.TRANSITION));
            if (!isWater)
            {
                Material mat = new Material(terrainBlender);
                mat.SetTexture("_AtlasTex", terrainAtlas);
                mat.SetTexture("_TerrainLookup", lookupTex);
                mat.SetFloat("_RandomSeed", UnityEngine.Random.Range(0.0f, 1.0f));
                mat.SetFloat("_TileAtlasRatio", 0.75f);
                ml.Add(mat);
            }

            // By mask: grass only gives [terrain], water only gives [water], grass plus water
            // gives [terrain, water], and zero gives [terrain].
            if (((1 << (int)ColorCode.WATER) & bitData) == (1 << (int)ColorCode.WATER)
                || ((1 << (int)ColorCode.TRANSITION) & bitData) == (1 << (int)ColorCode.TRANSITION)) //water, transition
            {
                Material mat = new Material(waterBlender);
                mat.SetTexture("_AtlasTex", terrainAtlas);
                mat.SetTexture("_TerrainLookup", wlookupTex);
                mat.SetFloat("_TileAtlasRatio", 1.5f);
                mat.SetFloat("_GroundBlend", 1.0f);
                mat.SetFloat("_WaterBlend", UnityEngine.Random.Range(0.35f, 0.45f));
                ml.Add(mat);
            }
        }
        return ml.ToArray();
    }
}


/// <summary>
/// Awake keeps the first instance alive across scene loads and destroys any later copy, so the
/// caches and buffers last the whole session.
/// </summary>
public class TerrainGen : TASingleton<TerrainGen>
{
    public bool extensiveDebug;
    public int tileSize = 256;
    public Mesh tileMesh;
    public Shader terrainShader;
    public Shader waterShader;
    public string terrainAtlas;
    public string terrainAtlas_snow;
    public Texture2D lookupTex;
    public Texture2D wlookupTex;
    public bool useSnowTexture;

    /// <summary>
    /// Fill color per color code for single-color tiles. A code with no entry throws
    /// KeyNotFoundException when its texture is built.
    /// </summary>
    private static readonly Dictionary<byte, Color32> COLOR_CODES_TO_PIXEL =
        new Dictionary<byte, Color32>
    {
        // This is the only place to define which type in color map maps to which pixel data
        {(byte)ColorCode.ROAD, new Color32(0x7F, 0x78, 0x78, 0xFF)},
        {(byte)ColorCode.GRASS, new Color32(0x00, 0x80, 0x00, 0xFF)},
        {(byte)ColorCode.WATER, new Color32(0x2B, 0x74, 0x9E, 0xFF)},
        {(byte)ColorCode.TRANSITION, new Color32(0x16, 0x3A, 0x4F, 0xFF)},
        {(byte)ColorCode.ALLEY, new Color32(0xB9, 0x7C, 0x57, 0xFF)}
    };
    
    private ShaderBuilder shaderBuilder;
    private Dictionary<byte, Texture2D> singleColorTextures = new Dictionary<byte, Texture2D>();
    private Dictionary<byte, Material> singleColorMaterials = new Dictionary<byte, Material>();

    //Temp texture used for texture creation
    private Texture2D tempTexture;

    //Temp buffer used for texture creation
    private byte[] imageBuffer;
    private Color32[] pixelBuffer;

    protected static bool created = false;

    void Awake()
    {

        if (!created)
        {
            DontDestroyOnLoad(gameObject);
            created = true;
        }
        else
        {
            Destroy(gameObject);
        }

    }

    void Start()
    {
        tempTexture = new Texture2D(tileSize, tileSize, TextureFormat.RGB24, false);
        // Three bytes per pixel plus the four mask bytes: tileSize 256 gives 196608 + 4 = 196612
        // bytes.
        imageBuffer = new byte[tileSize * tileSize * 3 + 4];

        pixelBuffer = new Color32[tileSize * tileSize];
        // default(Color) is all zeros, so alpha stays 0, because CreateTexture overwrites only r,
        // g and b.
        for (int i = 0; i < pixelBuffer.Length; i++)
            pixelBuffer[i] = default(Color);
    }

    private Texture2D rgb_texture;

    public void SetSnowTerrain()
    {
        useSnowTexture = true;
    }

    public void SetNormalTerrain()
    {
        useSnowTexture = false;
    }
    /// <summary>
    /// Chooses the snow or normal atlas from useSnowTexture, so SetSnowTerrain or SetNormalTerrain
    /// must be called before this.
    /// </summary>
    public void Init4GameScene()
    {
        Texture2D terrainAtlasTexture;
        if (useSnowTexture)
        {
            terrainAtlasTexture = Resources.Load<Texture2D>("TerrainAtlas/" + terrainAtlas_snow);
        }
        else
        {
            terrainAtlasTexture = Resources.Load<Texture2D>("TerrainAtlas/" + terrainAtlas);
        }
            

        if (shaderBuilder == null)
        {
            shaderBuilder = new ShaderBuilder(terrainAtlasTexture, lookupTex, wlookupTex);
            shaderBuilder.terrainBlender = terrainShader;
            shaderBuilder.waterBlender = waterShader;
            shaderBuilder.basicShader = Shader.Find("Mobile/Diffuse");
        }
        else
        {
            // Later calls replace only the atlas; the shaders and lookup textures from the first
            // call stay.
            shaderBuilder.terrainAtlas = terrainAtlasTexture;
        }

        // Clearing both caches rebuilds single-color materials against the new atlas.
        singleColorTextures.Clear();
        singleColorMaterials.Clear();
    }

    public void RunAfterRestartGameScene()
    {
        Init4GameScene();
    }

    private Texture2D CreateSingleColorTexture(byte colorCode)
    {
        Texture2D singleColorTexture = null;
        if (!singleColorTextures.TryGetValue(colorCode, out singleColorTexture))
        {
            //if this color code not yet in dictionaly, create it
            Color32 color = COLOR_CODES_TO_PIXEL[colorCode];
            singleColorTexture = new Texture2D(tileSize, tileSize, TextureFormat.ARGB32, false);
            singleColorTexture.filterMode = FilterMode.Bilinear;
            singleColorTexture.anisoLevel = 9;
            singleColorTexture.wrapMode = TextureWrapMode.Repeat;

            for (int i = 0; i < tileSize; i++)
            {
                for (int j = 0; j < tileSize; j++)
                {
                    singleColorTexture.SetPixel(i, j, color);
                }
            }
            singleColorTexture.Apply();
            //cache the created color terrain to so dont have to recreate it again
            singleColorTextures.Add(colorCode, singleColorTexture);
        }
        return singleColorTexture;
    }

    private Texture2D CreateTexture(byte[] image)
    {
        //create a new RGB texture 
        rgb_texture = new Texture2D(tileSize, tileSize, TextureFormat.ARGB32, false);
        rgb_texture.filterMode = FilterMode.Bilinear;
        rgb_texture.wrapMode = TextureWrapMode.Repeat;
        int j = 0;

        // Reads exactly pixelBuffer.Length triplets, so the four trailing mask bytes are never
        // treated as pixels.
        for (int i = 0; i < pixelBuffer.Length; i++)
        {
            pixelBuffer[i].r = image[j++];
            pixelBuffer[i].g = image[j++];
            pixelBuffer[i].b = image[j++];
        }
        rgb_texture.SetPixels32(pixelBuffer);
        rgb_texture.Apply();
        return rgb_texture;
    }

    public Material CreateSingleColorMaterial(byte colorCode)
    {
        // The mask is set before the cache check, so it always matches the last code requested.
        shaderBuilder.SetImageData(colorCode);
        Material mat;
        if (!singleColorMaterials.TryGetValue(colorCode, out mat))
        {
            var mats = shaderBuilder.CreateShader();
            // A one-bit mask always yields exactly one material: the water blender for the water
            // or transition code, otherwise the terrain blender or the debug basic one.
            mat = mats[0];
            mat.mainTexture = CreateSingleColorTexture(colorCode);
            singleColorMaterials.Add(colorCode, mat);
        }

        return mat;
    }

    public Material[] CreateMaterials(byte[] image)
    {
            // We have to decompress everytime since we don't know how many 
            // color values are there before we even start decompressing
        using (var byteStream = new MemoryStream(image))
        {
            ZipFile decompressor = new ZipFile(byteStream);
            
            // The archive must hold an entry named "data"; a single Read fills imageBuffer up to
            // its length.
            ZipEntry fileEntry = decompressor.GetEntry("data");

            var fileStream = decompressor.GetInputStream(fileEntry);
            fileStream.Read(imageBuffer, 0, imageBuffer.Length);
            fileStream.Close();
        }
        //set the image data for the shader builder
        shaderBuilder.SetImageData(imageBuffer);
        Texture2D tex = CreateTexture(imageBuffer);
        //create the material and get the new shader always overwrite the previous shader
        var mats = shaderBuilder.CreateShader();
        //foreach mats create the material associated with it.
        foreach (var mat in mats)
        {
            // All materials share one texture; they differ only in lookup texture and parameters.
            mat.mainTexture = tex;
        }
			     
        return mats;
    }
}
