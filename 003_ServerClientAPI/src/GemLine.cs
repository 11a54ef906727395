/*
 * Builds a mesh with one textured quad per registered line segment, with a width that pulses to
 * the music beat and a texture that scrolls from frame to frame. Callers call BeginPoint to reset,
 * SetPoint once per segment and EndPoint to build the mesh and advance the scroll. The mesh is
 * created in Start, so BeginPoint before Start throws. GetMesh exposes the mesh so another
 * renderer can show it.
 */
using UnityEngine;
using System;

public class GemLine : MonoBehaviour
{
    private float uOffset; // uOffset分だけテクスチャをずらす
    private Mesh mesh;
    private MeshFilter meshFilter;

    private const int point_max = 256;
    Vector3[] vertices = new Vector3[point_max];
    Vector2[] uv = new Vector2[point_max];
    /// <summary>
    /// Starts at 256 / 4 * 6 = 384 entries. buildMesh resizes all three arrays to the exact segment
    /// count anyway.
    /// </summary>
    int[] triangles = new int[point_max / 4 * 6]; // 3角形のリスト
    private int point_count;
    Vector2 edge = new Vector2();
    public float lineWidth = 1.0f;
    public float lineWidthBeat = 0.1f;
    public float lineConnectR = 0.1f;
    public float uOffsetSpeed = 0.01f;    // uOffsetの増量、アニメの速さ
    public float uOffsetDistRate = 0.1f;    // uOffsetの増量、距離と増量の比

    Vector3[] posList = new Vector3[point_max];


    // Use this for initialization
    void Start()
    {
        mesh = new Mesh();
        meshFilter = (MeshFilter)GetComponent("MeshFilter");
    }

    public void BeginPoint()
    {
        point_count = 0;
        mesh.Clear();
    }

    //lineを登録
    public void SetPoint(Vector3 src, Vector3 dst)
    {
        //point_max越えてたらreturn
        if (point_count + 2 >= point_max) return;
        posList[point_count++] = src;
        posList[point_count++] = dst;
    }

    // 終了処理
    public void EndPoint()
    {
        buildMesh();
        // uOffset量変更
        uOffset += uOffsetSpeed;
        // Keeps the offset within 0 to 1: 0.995 + 0.01 = 1.005 wraps to 0.005.
        if (uOffset > 1.0f) uOffset -= 1;
    }

    public Mesh GetMesh()
    {
        return mesh;
    }

    void buildMesh()
    {
        // With no points the mesh stays as BeginPoint cleared it.
        if (point_count <= 0) return;

        // Base width plus the beat pulse: 1.0 + 0.1 × a tempo rate of 0.5 gives 1.05 on each side
        // of the line.
        float currentLineWidth = lineWidth + lineWidthBeat * SingletonMonoBehaviour<SoundManager>.Instance.GetTempoRate(SoundManager.TEMPO_TYPE.BEAT);

        int quadIdx = point_count / 2;
        // The arrays are resized to exactly four vertices and six indices per segment, because the
        // whole array is handed to the mesh.
        Array.Resize(ref vertices, quadIdx * 4);
        Array.Resize(ref uv, quadIdx * 4);
        Array.Resize(ref triangles, quadIdx * 6);

        float u = 1.0f - uOffset;
        for (int i = 0; i < quadIdx; i++)
        {
            int pi = 2 * i;
            int i4 = 4 * i;

            // The segment direction, scaled to lineConnectR, pulls both ends inward, so each quad
            // is 2 × lineConnectR shorter than its segment. z is dropped here.
            Vector2 lv = posList[pi + 1] - posList[pi];
            float l = lv.magnitude;
            lv.Normalize();
            lv *= lineConnectR;
            // u advances by the drawn length: a segment of length 2 with R 0.1 and rate 0.1 adds
            // (2 − 0.2) × 0.1 = 0.18.
            float nextU = u + (l - 2 * lineConnectR) * uOffsetDistRate;
            float lx = lv.x;
            float ly = lv.y;

            // (−dy, dx) is perpendicular to the segment. Scaled by the width, it puts the quad's
            // long sides at ± width from the centre line.
            edge.Set(-(posList[i * 2 + 1].y - posList[i * 2].y), posList[i * 2 + 1].x - posList[i * 2].x);
            edge.Normalize();
            float ex = edge.x * currentLineWidth;
            float ey = edge.y * currentLineWidth;
            vertices[i4 + 0].Set(posList[pi + 0].x + ex + lx, posList[pi + 0].y + ey + ly, 0);
            vertices[i4 + 1].Set(posList[pi + 0].x - ex + lx, posList[pi + 0].y - ey + ly, 0);
            vertices[i4 + 2].Set(posList[pi + 1].x - ex - lx, posList[pi + 1].y - ey - ly, 0);
            vertices[i4 + 3].Set(posList[pi + 1].x + ex - lx, posList[pi + 1].y + ey - ly, 0);

            // テクスチャ座標
            uv[i4 + 0].Set(u, 0);
            uv[i4 + 1].Set(u, 1);
            uv[i4 + 2].Set(nextU, 1);
            uv[i4 + 3].Set(nextU, 0);
            // Carrying u forward keeps the texture continuous from one segment into the next.
            u = nextU;
        }


        for (var i = 0; i < quadIdx; i++)
        {
            int i4 = 4 * i;
            int i6 = 6 * i;

            // Each quad uses two triangles, 0-1-2 and 2-3-0, over its own four vertices.
            triangles[i6 + 0] = i4 + 0;
            triangles[i6 + 1] = i4 + 1;
            triangles[i6 + 2] = i4 + 2;
            triangles[i6 + 3] = i4 + 2;
            triangles[i6 + 4] = i4 + 3;
            triangles[i6 + 5] = i4 + 0;
        }
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0);

        meshFilter.sharedMesh = mesh;
        meshFilter.sharedMesh.name = "SimpleMeshGem";
    }

    // Update is called once per frame
    void Update()
    {
    }
}
