using UnityEngine;

public struct SPRSpriteFile
{
    public ushort numSprites; //The number of sprites in the sprite file
    public uint textureWidth;  //The width of the target texture
    public uint textureHeight; //The height of the target texture
    public uint numTextures;    //The number of textures to be layered on top of each other targetTexture[numTextures]
}

/// <summary>
/// One sprite record. The renderer offsets the quad by -referencePixel.x and +referencePixel.y from
/// the position, with y pointing up and size scaled by width and height.
/// </summary>
public struct SPRSpriteInfo
{
    public int textureIndex;       //Index of the texture the sprite sits in
    public uint flags;
    public Vector2 startUV;        //Top-left UV
    public Vector2 endUV;          //Bottom-right UV
    public int width;              //Width in virtual pixels
    public int height;             //Height in virtual pixels
    public Vector2 referencePixel; //Pivot, from the top-left

    public SPRSpriteInfo(int textureIndex, uint flags, Vector2 startUV, Vector2 endUV, int width, int height, Vector2 referencePixel)
    {
        this.textureIndex = textureIndex;
        this.flags = flags;
        this.startUV = startUV;
        this.endUV = endUV;
        this.width = width;
        this.height = height;
        this.referencePixel = referencePixel;
    }
}

/// <summary>
/// UV bounds and size of one texture.
/// </summary>
public struct SCRTextureFile
{
    public Vector2 minUV;
    public Vector2 maxUV;
    public uint textureWidth;
    public uint textureHeight;
}
