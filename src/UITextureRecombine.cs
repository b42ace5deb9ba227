/*
 * Draws a 1334×750 image that is stored as pieces inside a 1024×1024 texture, as an NGUI widget
 * that hands the drawing to its own MeshFilter and MeshRenderer. The first read of meshRenderer
 * sets up the material and shader, turns off shadows, motion vectors and probes, and builds the
 * mesh once through Recombine. Awake forces that first read. After that, texture, colour, render
 * queue and widget size go from the widget to the shared material and the transform scale. Shader,
 * material and renderer are all created or fetched lazily, so reading any of them can set up the
 * others.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Rendering = UnityEngine.Rendering;

[ExecuteInEditMode, RequireComponent(typeof(MeshFilter)), RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("NGUI/UI/NGUI TextureRecombine")]
public class UITextureRecombine : UIWidget
{
    [HideInInspector, SerializeField]
    private Material mMaterial;
    [HideInInspector, SerializeField]
    private Texture mMainTexture;
    [HideInInspector, SerializeField]
    private Shader mShader;
    [HideInInspector, SerializeField]
    private MeshFilter mMeshFilter;
    [HideInInspector, SerializeField]
    private MeshRenderer mMeshRenderer;
    /// <summary>
    /// Reference size that Recombine lays out in. OnFill and MakePixelPerfect divide the widget
    /// size by it to get the transform scale.
    /// </summary>
    private int BaseW = 1334;
    private int BaseH = 750;

    MeshFilter meshFilter
    {
        get
        {
            if (mMeshFilter == null)
            {
                mMeshFilter = GetComponent<MeshFilter>();
            }
            return mMeshFilter;
        }
        set
        {
            mMeshFilter = value;
        }
    }

    MeshRenderer meshRenderer
    {
        get
        {
            // The setup runs only when the cached renderer is null, which is normally once.
            // Through it, the material, shader and generated mesh come into being on first use.
            if (mMeshRenderer == null)
            {
                mMeshRenderer = GetComponent<MeshRenderer>();

                mMeshRenderer.sharedMaterial = material;
                mMeshRenderer.sharedMaterial.shader = shader;

                mMeshRenderer.shadowCastingMode = Rendering.ShadowCastingMode.Off;
                mMeshRenderer.receiveShadows = false;
                mMeshRenderer.motionVectors = false;
                mMeshRenderer.lightProbeUsage = Rendering.LightProbeUsage.Off;
				mMeshRenderer.reflectionProbeUsage = Rendering.ReflectionProbeUsage.Off;
                Recombine();
            }
            return mMeshRenderer;
        }
        set
        {
            mMeshRenderer = value;
        }
    }

    public override Material material
    {
        get
        {
            // A material that is not serialized is created from the shader property, so the shader
            // is looked up first.
            if (mMaterial == null)
            {
                mMaterial = new Material(shader);
            }
            return mMaterial;
        }
        set
        {
            mMaterial = value;
        }
    }

    public override Shader shader
    {
        get
        {
            if (mShader == null)
            {
                mShader = Shader.Find("Unlit/UITextureRecombine");
            }
            return mShader;
        }
        set
        {
            mShader = value;
        }
    }

    public override Texture mainTexture
    {
        get
        {
            return mMainTexture;
        }
        set
        {
            mMainTexture = value;
            // The renderer's shared material is what actually draws, so the texture has to be
            // copied onto it as well as stored.
            meshRenderer.sharedMaterial.mainTexture = mMainTexture;
        }
    }

    protected override void Awake()
    {
        // Reading meshRenderer here runs the one-time setup before base.Awake. The stored texture
        // then comes from the material rather than the other way round.
        mMainTexture = meshRenderer.sharedMaterial.mainTexture;

        // Render queue changes from NGUI are copied onto the shared material, and the shader is
        // assigned again each time.
        onRenderQueueChanged = OnRQChanged;

        base.Awake();
    }

    void OnRQChanged(int rq)
    {
        meshRenderer.sharedMaterial.renderQueue = rq;
        meshRenderer.sharedMaterial.shader = shader;
    }

    protected override void OnInit()
    {
        base.OnInit();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols)
    {
        // NGUI's buffers get only a placeholder quad whose vertex colours have alpha 0. The
        // visible image comes from the mesh built in Recombine.
        verts.Add(new Vector3(1f, 0f, 1f));
        verts.Add(new Vector3(1f, 0f, -1f));
        verts.Add(new Vector3(-1f, 0f, 1f));
        verts.Add(new Vector3(-1f, 0f, -1f));

        uvs.Add(new Vector2(1f, 1f));
        uvs.Add(new Vector2(1f, 0f));
        uvs.Add(new Vector2(0f, 1f));
        uvs.Add(new Vector2(0f, 0f));
		cols.Add((Color)new Color32(255, 255, 255, 0));
		cols.Add((Color)new Color32(255, 255, 255, 0));
		cols.Add((Color)new Color32(255, 255, 255, 0));
		cols.Add((Color)new Color32(255, 255, 255, 0));

        base.OnFill(verts, uvs, cols);

        if (onPostFill != null)
            onPostFill(this, verts.size, verts, uvs, cols);

        // The widget colour tints the material, and the size becomes a scale against the base
        // size. For example, width 667 and height 375 give a scale of (0.5, 0.5, 1).
        meshRenderer.sharedMaterial.color = this.color;
        transform.localScale = new Vector3((float)width / (float)BaseW, (float)height / (float)BaseH, 1);
    }

    public override void MakePixelPerfect()
    {
        // This resets the size to the base, which makes the scale exactly (1, 1, 1).
        width = BaseW;
        height = BaseH;
        transform.localScale = new Vector3((float)width / (float)BaseW, (float)height / (float)BaseH, 1);
    }

    void Recombine()
    {
        // Texels are converted to UVs by dividing by 1024, the texture side. The offsets move the
        // 1334×750 layout so its centre sits at the origin.
        float sizeInv = 1f / 1024;
        float posOffsetX = -667;
        float posOffsetY = -375;

        // There are four quads of four vertices each. Three 310-wide strips at x 1024–1334 cover y
        // 476–750, 202–476 and 0–202, and one 1024×750 quad covers the rest.
        Vector3[] verts = new Vector3[]{
            new Vector3(1024 + posOffsetX, 476 + posOffsetY), new Vector3(1334 + posOffsetX, 476 + posOffsetY), new Vector3(1024 + posOffsetX, 750 + posOffsetY), new Vector3(1334 + posOffsetX, 750 + posOffsetY),
            new Vector3(1024 + posOffsetX, 202 + posOffsetY), new Vector3(1334 + posOffsetX, 202 + posOffsetY),new Vector3(1024 + posOffsetX, 476 + posOffsetY), new Vector3(1334 + posOffsetX, 476 + posOffsetY),
            new Vector3(1024 + posOffsetX, 0  + posOffsetY), new Vector3(1334 + posOffsetX, 0 + posOffsetY),new Vector3(1024 + posOffsetX, 202 + posOffsetY), new Vector3(1334 + posOffsetX, 202 + posOffsetY),
            new Vector3(0 + posOffsetX, 0 + posOffsetY), new Vector3(1024 + posOffsetX, 0 + posOffsetY),new Vector3(0 + posOffsetX, 750 + posOffsetY), new Vector3(1024 + posOffsetX, 750 + posOffsetY)};
        // The left quad samples the top 750 rows (v 274/1024 to 1). The strips sit side by side
        // along the bottom at u 0–310, 310–620 and 620–930, with heights 274, 274 and 202, which
        // add up to 750.
        Vector2[] uvs = new Vector2[] {
    		new Vector3(0, 0), new Vector3(310 * sizeInv, 0), new Vector3(0, 274 * sizeInv), new Vector3(310 * sizeInv, 274 * sizeInv),
            new Vector3(310 * sizeInv, 0), new Vector3(620 * sizeInv, 0), new Vector3(310 * sizeInv, 274 * sizeInv), new Vector3(620 * sizeInv, 274 * sizeInv),
            new Vector3(620 * sizeInv, 0), new Vector3(930 * sizeInv, 0), new Vector3(620 * sizeInv, 202 * sizeInv), new Vector3(930 * sizeInv, 202 * sizeInv),
            new Vector3(0, 274 * sizeInv), new Vector3(1024 * sizeInv, 274 * sizeInv), new Vector3(0, 1024 * sizeInv), new Vector3(1024 * sizeInv, 1024 * sizeInv)};

        // Each quad uses two triangles over its own four vertices, so quad k uses indices 4k to
        // 4k+3.
        int[] triangles = new int[]
        {
            0, 2, 1, 1, 2, 3,
            4, 6, 5, 5, 6, 7,
            9, 8, 10, 9, 10, 11,
            13, 12, 14, 13, 14, 15
        };

        // Every call creates a new Mesh and assigns it through meshFilter.mesh.
        Mesh mesh = new Mesh();
        meshFilter.mesh = mesh;
        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.triangles = triangles;
    }

}
