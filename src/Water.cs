/*
 * Keeps a row of spring columns for a water surface mesh. ReadMesh measures the mesh and must run
 * before SpawnWater, which sizes the position, velocity and acceleration arrays and sets each
 * column's x and rest height in mesh units. SlightWave pushes one column chosen with
 * BasicFunc.Random, Splash only adds the score to the energy bar, and UpdateMeshes copies the
 * column heights into the mesh's vertices.
 */
using UnityEngine;

public class Water : MonoBehaviour
{

    public TelbeLia.EnergyBar energyBar;

    private const float springconstant = 0.01f;
    private const float damping = 0.05f;
    private const float spread = 0.03f;
    private const float z = -1f;
    public GameObject trigger;
    private float[] xpositions;
    private float[] ypositions;
    private float[] velocities;
    private float[] accelerations;
    public GameObject splash;

    private float baseheight;
    private float riseHeight;
    private const float pixelPerEnergy = 5.3f;
    private const float gameWidth = 640;
    private float left;

    private float bottom;//底部y
    private Mesh mesh;
    private float meshLengthPerPixel;
    private float meshLeft;
    private float meshBottom;
    private int springCount;

    // Use this for initialization
    void Start()
    {
    }

    void ReadMesh()
    {
        mesh = GetComponent<MeshFilter>().mesh;
        var vs = mesh.vertices;
        // The width is the first vertex x minus the last vertex x, divided by the 640-unit game
        // width to give mesh units per game pixel.
        float meshWidth = vs[0].x - vs[vs.Length - 1].x;
        meshLengthPerPixel = meshWidth / gameWidth;
        // Vertices come in pairs, so 22 vertices give 10 springs and, in SpawnWater, 11 columns;
        // vertex 1's z is taken as the bottom level.
        springCount = vs.Length / 2 - 1;
        meshBottom = vs[1].z;
        meshLeft = vs[vs.Length - 1].x;
    }

    public float RiseHeight
    {
        get
        {
            return riseHeight;
        }
        set
        {
            //convert energy into y;
            float height = value * pixelPerEnergy;
            riseHeight = height;
        }
    }

    public void Splash(float xpos, float velocity, int score)
    {
        energyBar.addEnergy(score);
    }

    public void SlightWave(float speed)
    {
        int mul = BasicFunc.Random(xpositions.Length);
        // Lerp with t = 1 returns speed itself, so the chosen column's velocity grows by exactly
        // speed.
        float weight = Mathf.Lerp(velocities[mul], speed, 1);
        velocities[mul] += weight;
    }

    public void SpawnWater(float Left, float Width, float Top, float Bottom)
    {
        int edgecount = springCount + 1;
        xpositions = new float[edgecount];
        ypositions = new float[edgecount];
        velocities = new float[edgecount];
        accelerations = new float[edgecount];
        baseheight = Top;
        bottom = Bottom;
        left = Left;

        for (int i = 0; i < edgecount; i++)
        {
            ypositions[i] = Top * meshLengthPerPixel + meshBottom;
            // Columns are spaced evenly across Width from Left, then scaled to mesh units and
            // offset by the mesh's left edge; e.g. Width 640 and 10 springs put column 3 at 192
            // pixels right of Left.
            xpositions[i] = Left * meshLengthPerPixel + Width * i / springCount * meshLengthPerPixel + meshLeft;

            accelerations[i] = 0;
            velocities[i] = 0;
        }
    }

    void UpdateMeshes()
    {
        Vector3[] vertices = mesh.vertices;

        for (int i = 0; i < vertices.Length; i++)
        {
            // Vertex 1 and the even vertices above 0 keep their values, so only vertex 0 and the
            // odd vertices from 3 up get a new height.
            if (i == 1)
                continue;

            if (i % 2 == 0 && i > 0)
                continue;

            // Columns are counted from the end of the vertex array: with 22 vertices, vertex 21
            // maps to column 0 and vertex 0 to column 10.
            int springIndex = Mathf.CeilToInt((vertices.Length - i) / 2.0f) - 1;

            vertices[i] = new Vector3(vertices[i].x, 0, ypositions[springIndex]);

        }

        mesh.vertices = vertices;

        // Bounds are recomputed so they enclose the moved vertices.
        mesh.RecalculateBounds();
    }
}
