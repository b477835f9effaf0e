using UnityEngine;

public struct SPRSpriteFile
{
    public ushort numSprites; //The number of sprites in the sprite file
    public uint textureWidth;  //The width of the target texture
    public uint textureHeight; //The height of the target texture
    public uint numTextures;    //The number of textures to be layered on top of each other targetTexture[numTextures]
}
