/*
 * Collects rope segments between pairs of transforms into a static and a dynamic list, then bakes
 * each list into a single mesh on its own child object made from the prefab. Calls must come in
 * order: RegisterStart sets up both objects and empties the lists, AddRope fills them, and
 * RegisterEnd builds the static mesh once and sets isReady. After that, LateUpdate rebuilds the
 * dynamic mesh every frame while it is visible. Visibility depends on CameraMovement.LOD and on
 * the terrain slider value.
 */
using System;
using UnityEngine;

[Serializable]
public class RopesBuilder : MonoBehaviour
{
    public GameObject ropePrefab;

    public GameObject readyRopesDynamic;
    public GameObject readyRopesStatic;

    public bool isReady;

    public Rope[] ropesStatic;
    public Rope[] ropesDynamic;

    public RopesBuilder()
    {
    }

    public virtual void Awake() => isReady = false;

    public virtual void RegisterStart()
    {
        isReady = false;

        // The objects are created only when missing, so calling RegisterStart again reuses them
        // and leaves their meshes in place.
        if (!readyRopesDynamic) readyRopesDynamic = (GameObject) Instantiate(ropePrefab, transform.position, Quaternion.identity);
        if (!readyRopesStatic) readyRopesStatic = (GameObject) Instantiate(ropePrefab, transform.position, Quaternion.identity);
        readyRopesDynamic.name = "x";
        readyRopesStatic.name = "x";
        readyRopesDynamic.transform.parent = transform;
        readyRopesStatic.transform.parent = transform;

        // Ropes added before this call are dropped.
        ropesStatic = null;
        ropesDynamic = null;
    }

    public virtual void RegisterEnd()
    {
        isReady = true;
        // Static ropes are meshed only here. Dynamic ropes are meshed in LateUpdate.
        Compute(ropesStatic, readyRopesStatic);
    }

    public virtual void LateUpdate()
    {
        if (isReady)
        {
            // When LOD returns true, both meshes are hidden and no rebuild happens.
            if (CameraMovement.LOD(transform.position))
            {
                readyRopesDynamic.renderer.enabled = false;
                readyRopesStatic.renderer.enabled = false;
                return;
            }

            var lod = MUI_data.GetFloat(eSlider.mapTerrain);
                
            // With a slider value of 0.4, the static mesh shows while the dynamic one stays hidden
            // and is not rebuilt. Above 0.5, both show and the dynamic mesh is rebuilt.
            readyRopesStatic.renderer.enabled = lod > 0.25f;
            readyRopesDynamic.renderer.enabled = lod > 0.5f;
            if (lod <= 0.5f) return;
            Compute(ropesDynamic, readyRopesDynamic);
        }
    }

    public virtual void AddRope(Transform from, Transform to, float width, bool @dynamic)
    {
        // A rope from a transform to itself is ignored, and its renderer stays on.
        if (from == to) return;

        from.renderer.enabled = false;
        to.renderer.enabled = false;

        var ropes = (@dynamic) ? ropesDynamic : ropesStatic;

        // The array grows by one on each call, copying every earlier rope, so insertion order is
        // kept and the new rope goes last.
        if (ropes == null)
        {
            ropes = new Rope[1];
        }
        else
        {
            var klon = ropes;
            ropes = new Rope[klon.Length + 1];
            for (var i = 0; i < klon.Length; i++)
                ropes[i] = klon[i];
        }
        var rope = new Rope();
        rope.init(from, to, width);
        ropes[ropes.Length - 1] = rope;

        if (@dynamic)
            ropesDynamic = ropes;
        else
            ropesStatic = ropes;
    }

    private void Compute(Rope[] ropes, GameObject go)
    {
        // A null list returns early and leaves the mesh as it was.
        if (ropes == null) return;

        var ropeCount = ropes.Length;
        var vertices = new Vector3[ropeCount * 6];
        var triangles = new int[ropeCount * 12];
        var uv = new Vector2[ropeCount * 6];

        for (var i = 0; i < ropeCount; i++)
        {
            ropes[i].UpdatePos(transform.position);

            var dif = ropes[i].from - ropes[i].to;

            // Crossing dif with dif plus the x axis is the same as crossing dif with x. It becomes
            // zero when dif lies along x, for example (2,0,0), so -z is tried next. If both ends
            // meet, point stays zero.
            var point = Vector3.Cross(dif, dif + new Vector3(1, 0, 0)).normalized * ropes[i].width;
            if (point == Vector3.zero)
                point = Vector3.Cross(dif, dif + new Vector3(0, 0, -1)).normalized * ropes[i].width;

            // point2 is perpendicular to both dif and point and has length width, so the two
            // strips meet at right angles along the rope.
            var point2 = Vector3.Cross(point, dif).normalized * ropes[i].width;

            var int1 = i * 6;
            vertices[int1] = ropes[i].from;
            vertices[int1 + 1] = ropes[i].from + point;
            vertices[int1 + 2] = ropes[i].from + point2;
            vertices[int1 + 3] = ropes[i].to;
            vertices[int1 + 4] = ropes[i].to + point;
            vertices[int1 + 5] = ropes[i].to + point2;

            // U runs from 0 to the rope length, so a rope 3 units long gets U from 0 to 3.
            var dis = Vector3.Magnitude(ropes[i].from - ropes[i].to);
        
            uv[int1] = new Vector2(0, 0);
            uv[int1 + 1] = new Vector2(0, 1);
            uv[int1 + 2] = new Vector2(0, 1);
        
            uv[int1 + 3] = new Vector2(dis, 0);
            uv[int1 + 4] = new Vector2(dis, 1);
            uv[int1 + 5] = new Vector2(dis, 1);

            // The four triangles form two quads: from, from+point, to+point, to; and from, to,
            // to+point2, from+point2.
            var t = i * 12;
            triangles[t] = int1;
            triangles[t + 1] = int1 + 1;
            triangles[t + 2] = int1 + 4;
            triangles[t + 3] = int1;
            triangles[t + 4] = int1 + 4;
            triangles[t + 5] = int1 + 3;
            triangles[t + 6] = int1;
            triangles[t + 7] = int1 + 3;
            triangles[t + 8] = int1 + 2;
            triangles[t + 9] = int1 + 2;
            triangles[t + 10] = int1 + 3;
            triangles[t + 11] = int1 + 5;
        }

        // The mesh is detached while it is rewritten and then assigned back.
        var cubeMesh = ((MeshFilter) go.GetComponent(typeof(MeshFilter))).mesh;
        ((MeshFilter) go.GetComponent(typeof(MeshFilter))).mesh = null;
        cubeMesh.Clear();
        cubeMesh.vertices = vertices;
        cubeMesh.triangles = triangles;
        cubeMesh.uv = uv;
        cubeMesh.RecalculateNormals();
        ((MeshFilter) go.GetComponent(typeof(MeshFilter))).mesh = cubeMesh;
        // Rotation is reset to identity so the object does not rotate the vertices.
        go.transform.rotation = Quaternion.identity;
    }

    public virtual void Main()
    {
    }
}
