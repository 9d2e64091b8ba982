/*
 * Draws a circular graph as one mesh in the XY plane. BuildGraph maps the x samples to angles over
 * a full turn and the y samples to radii between the centre disc and size. It then adds background
 * rings, one slice per pair of neighbouring samples, a centre disc and a divider wedge. Each piece
 * passes through AddSubmesh as its own submesh, so the material array must follow the same order.
 * Init must run first, since it sets the vertex density and the components that SetMesh writes to.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public abstract class BasePie : MonoBehaviour {
  
  protected enum GraphMaterial {
    Background1, Background2, Slice1, Slice2, Center, Divider, Inactive
  }

  public int totalVerticesEdge = 50;
  private float precision;
  public float size;
  public float centerRelativeSize = .2f;
  public float lineThickness = .5f;
  public int circularInnerLines;
  public float convergeSpeed = 5f;


  protected MeshFilter mf;
  protected MeshRenderer mr;
  protected ObstacleProperties op;

  protected abstract void OnDestroyed(object sender, EventArgs e);
  protected abstract void OnHit(object sender, EventArgs e);

  protected void Init() {

    precision = totalVerticesEdge / 360f;

    mf = gameObject.GetComponent<MeshFilter>();
    mr = gameObject.GetComponent<MeshRenderer>();

    op = gameObject.GetComponent<ObstacleProperties>();

    op.Hit += OnHit;
    op.Destroyed += OnDestroyed;

    mr.sortingLayerName = "facts";
  }


  protected void BuildGraph(List<float> x, List<float> y, Func<GraphMaterial, Material> materialCreator, float yMaxFallback = 0) {
    Mesh m = new Mesh();

    int bins = y.Count;
    int circularLines = circularInnerLines;


    float yMax = x.Count <= 2 ? yMaxFallback : y.Max();
    float yMin = y.Min();
    float yChange = yMax - yMin;
    // A non-zero minimum is lowered by a tenth of the range so the smallest sample still reaches
    // past the centre disc: y = {2, 4, 6} gives yMin 1.6 and yChange 4.4.
    if (yMin != 0) {
      yMin -= yChange*.1f;
      yChange = yMax - yMin;
    }
    if (yChange == 0) {
      yMin--;
      yMax++;
      yChange = 2; 
    }
    float xMax = x.Max();
    float xMin = x.Min();
    float xChange = xMax - xMin;

    float innerR = size * centerRelativeSize;

    // The small term keeps the division finite when all x are equal; otherwise xMin maps to 0
    // degrees and xMax to 360.
    float angleChange = 360 / (xChange + .00001f);
    float ySizeChange = (size - innerR) / (yChange + .00001f);

    // Holds one material per submesh in creation order: circularLines + 1 rings, bins - 1 slices,
    // the centre and the divider.
    Material[] mats = new Material[bins + circularLines + 2];

    if (bins < 2) {
      mats = new Material[] { materialCreator(GraphMaterial.Inactive) };
      GeneratePie(m, 0, 360, size);
    }
    else {
      // background circle
      for (int k = circularLines; k >= 0; k--) {
        GeneratePie(m, 0, 360, ((k + 1) * size) / (circularLines + 1));
        if (k % 2 == 0) {
          mats[k] = materialCreator(GraphMaterial.Background1);
        }
        else {
          mats[k] = materialCreator(GraphMaterial.Background2);
        }
      }

      // main circle
      float previousYSize = innerR + (y[0] - yMin) * ySizeChange;
      for (int k = 1; k < bins; k++) {
        float previousX = (x[k - 1] - xMin) * angleChange;
        float currentX = (x[k] - xMin) * angleChange;
        float currentYSize = innerR + (y[k] - yMin) * ySizeChange;

        // Each slice covers the angles between neighbouring samples, and its radius moves linearly
        // from one sample's value to the next.
        GeneratePie(m, previousX, currentX, previousYSize, currentYSize);

        if (k % 2 == 0) {
          mats[k + circularLines] = materialCreator(GraphMaterial.Slice1);
        }
        else {
          mats[k + circularLines] = materialCreator(GraphMaterial.Slice2);
        }

        previousYSize = currentYSize;
      }

      // inner circle
      GeneratePie(m, 0, 360, size * centerRelativeSize);
      mats[bins + circularLines] = materialCreator(GraphMaterial.Center);

      // divider line
      int lastIndex = bins - 1;
      float finalAnglePos = (x[lastIndex] - xMin) * angleChange;
      float finalMagPos = size;
      GenerateLine(m, finalAnglePos, finalMagPos);
      mats[1 + circularLines + bins] = materialCreator(GraphMaterial.Divider);
    }

    SetMesh(m, mats);
  }
  /// <summary>
  /// Turns a clockwise angle in degrees measured from +Y into radians measured from +X: 0 gives π/2
  /// (up) and 90 gives 0 (right).
  /// </summary>
  protected float fix(float angle) {
    return (-angle + 90) * Mathf.Deg2Rad;
  }


  protected Mesh GeneratePie(Mesh m, float angleStart, float angleEnd, float sizeStart) {
    return GeneratePie(m, angleStart, angleEnd, sizeStart, sizeStart);
  }

  protected Mesh GeneratePie(Mesh m, float angleStart, float angleEnd, float sizeStart, float sizeEnd) {
    if (float.IsNaN(angleStart)) { return m; }

    float anglChange = Mathf.Max(0, angleEnd - angleStart);

    float sizeChange = sizeEnd - sizeStart;

    // A span shorter than half a vertex step rounds to zero segments, so the piece adds two
    // vertices and no triangles (under 3.6 degrees with 50 edge vertices).
    int vertCount = (int)Mathf.Round(precision * anglChange);
    float anglDiff = anglChange / vertCount;
    float sizeDiff = sizeChange / vertCount;

    // From here vertCount counts rim points, and the arrays add the centre at index 0; a full turn
    // with 50 segments has 51 rim points, 52 vertices and 50 triangles.
    vertCount += 1;

    Vector3[] ver = new Vector3[vertCount + 1];
    Vector2[] uvs = new Vector2[vertCount + 1];
    int[] tri = new int[(vertCount - 1) * 3];

    ver[0] = Vector3.zero;
    uvs[0] = Vector2.zero;
    ver[1] = Deg2Vector(angleStart) * sizeStart;
    uvs[1] = Vector2.zero;

    for (int k = 1; k < vertCount; k++) {
      float nextSize = sizeStart + k * sizeDiff;
      float nextAngle = fix(angleStart + k * anglDiff);
      ver[k + 1] = Rad2Vector(nextAngle) * nextSize;
      tri[k * 3 - 3] = 0;
      tri[k * 3 - 2] = k;
      tri[k * 3 - 1] = k + 1;
    }

    return AddSubmesh(m, ver, tri, uvs);
  }

  protected Mesh GenerateLine(Mesh m, float angle, float size) {

    int vertCount = 5;

    angle = fix(angle);

    // The three inner corners lie on a square of half-side lineThickness around the centre, turned
    // 45 degrees past the line; the two far corners sit half as far from farPos; three triangles
    // fan out from vertex 0.
    Quaternion q = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg + 45);
    Quaternion q2 = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);


    Vector3 farPos = Rad2Vector(angle) * size;

    Vector3[] ver = new Vector3[vertCount];
    Vector2[] uv = new Vector2[vertCount];
    int[] tri = new int[9];

    ver[0] = q * new Vector3(-lineThickness, lineThickness);
    ver[1] = q * new Vector3(lineThickness, lineThickness);
    ver[2] = farPos + q2 * new Vector3(lineThickness * .5f, lineThickness * .5f);
    ver[3] = farPos + q2 * new Vector3(lineThickness * .5f, -lineThickness * .5f);
    ver[4] = q * new Vector3(-lineThickness, -lineThickness);

    tri[0] = 0;
    tri[1] = 1;
    tri[2] = 2;
    tri[3] = 0;
    tri[4] = 2;
    tri[5] = 3;
    tri[6] = 0;
    tri[7] = 3;
    tri[8] = 4;

    return AddSubmesh(m, ver, tri, uv);
  }

  protected Mesh AddSubmesh(Mesh m, Vector3[] ver, int[] tri, Vector2[] uvs) {
    Vector3[] originalVertices = m.vertices;
    Vector2[] originalUVs = m.uv;
    int vertexOffset = originalVertices.Length;
    for (int triOffset = 0; triOffset < tri.Length; triOffset++) {
      tri[triOffset] += vertexOffset;
    }

    // An empty mesh already has one submesh, so the first piece takes submesh 0 and each later
    // piece gets a new one.
    if (m.vertices.Length != 0) {
      m.subMeshCount += 1;
    }

    int lastMesh = m.subMeshCount - 1;

    // The vertices are set before the triangles so the shifted indices are in range, and the UVs
    // are merged to the same length.
    m.vertices = Merge(originalVertices, ver);
    m.SetTriangles(tri, lastMesh);
    m.uv = Merge(originalUVs, uvs);

    return m;
  }

  protected void SetMesh(Mesh m, Material[] materials) {
    m.RecalculateNormals();
    m.RecalculateBounds();
    m.Optimize();
    // The mesh of the previous build goes with it.
    Destroy(mf.mesh);
    mf.mesh = m;
    mr.materials = materials;
  }

  protected Vector3 Deg2Vector(float angle) {
    angle = fix(angle);
    return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);
  }


  protected Vector3 Rad2Vector(float angle) {
    return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);
  }

  protected T[] Merge<T>(T[] a1, T[] a2) {
    T[] joinedArray = new T[a1.Length + a2.Length];
    a1.CopyTo(joinedArray, 0);
    a2.CopyTo(joinedArray, a1.Length);
    return joinedArray;
  }
}
