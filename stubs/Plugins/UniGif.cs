// Stand-in for UniGif: the decoded GIF frame type.
using UnityEngine;

public static class UniGif
{
    public class GifTexture
    {
        public Texture2D texture2d;
    }
}
