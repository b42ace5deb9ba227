// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIAtlas): plain state, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    protected virtual void Awake() { }
    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { }
    protected virtual void OnInit() { }
    protected virtual void OnStart() { }
    // Nothing is drawn, so no frame update calls this.
    protected virtual void OnUpdate() { }

    protected void Start()
    {
        OnInit();
        OnStart();
    }
}

public class UIWidget : UIRect
{
    public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols);

    public OnPostFillCallback onPostFill;
    // Nothing is drawn, so no render queue changes and this is never called.
    public Action<int> onRenderQueueChanged;

    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] int mDepth;
    [SerializeField] Color mColor = Color.white;
    Texture mMainTexture;
    Material mMaterial;
    Shader mShader;

    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }

    public virtual Texture mainTexture { get { return mMainTexture; } set { mMainTexture = value; } }
    public virtual Material material { get { return mMaterial; } set { mMaterial = value; } }
    public virtual Shader shader { get { return mShader; } set { mShader = value; } }

    public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols) { }

    // Sizes are kept as set.
    public virtual void MakePixelPerfect() { }
}

public abstract class UIBasicSprite : UIWidget
{
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] bool mEncoding = true;
    [SerializeField] bool mApplyGradient;
    [SerializeField] Color mGradientTop = Color.white;
    [SerializeField] Color mGradientBottom = Color.white;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
    public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
    public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
    public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
    public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }

    // Text is not laid out, so the size stays as set.
    public void AssumeNaturalSize() { }

    // Text is not laid out, so the position cannot pick a link: the first [url=...] link of the
    // text is the answer, or null when it has none.
    public string GetUrlAtPosition(Vector2 localPos) { return GetUrlAtPosition(new Vector3(localPos.x, localPos.y, 0f)); }

    public string GetUrlAtPosition(Vector3 worldPos)
    {
        int i = mText.IndexOf("[url=", StringComparison.Ordinal);
        if (i < 0) return null;
        int end = mText.IndexOf(']', i);
        if (end < 0) return null;
        return mText.Substring(i + 5, end - i - 5);
    }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;
    public int borderLeft;
    public int borderRight;
    public int borderTop;
    public int borderBottom;
    public int paddingLeft;
    public int paddingRight;
    public int paddingTop;
    public int paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value; } }
}

public class UISprite : UIBasicSprite
{
    UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    // The atlas entry of spriteName; missing art is a blank placeholder of the widget's size
    // with no borders or padding.
    public UISpriteData GetAtlasSprite()
    {
        if (mAtlas != null)
        {
            foreach (UISpriteData sd in mAtlas.spriteList)
                if (sd != null && sd.name == mSpriteName) return sd;
        }
        return new UISpriteData { name = mSpriteName, width = width, height = height };
    }
}

public class UITexture : UIBasicSprite
{
    float[] mPolygon;

    // Modified NGUI: the texture is drawn as a polygon of these values (kept only).
    public void SetPolygon(float[] values) { mPolygon = values; }
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] Vector2 mClipOffset;
    [SerializeField] float mClipHeight;

    public float alpha { get { return mAlpha; } set { mAlpha = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    // The clip height set by SetRect; a panel that does not clip is the screen's height.
    public float height { get { return mClipHeight > 0f ? mClipHeight : Screen.height; } }

    // Only the height is read back.
    public void SetRect(float x, float y, float width, float height)
    {
        mClipHeight = height;
    }
}
