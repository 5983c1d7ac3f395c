// Issue 7: the track mesh generator, run on a race's track as the editor runs it. The visual
// components run in the example's scenes: TrackAndMenuPiecesTests.
using System;
using System.Collections.Generic;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MeshAndVisualsTests
{
    readonly ITestOutputHelper output;

    public MeshAndVisualsTests(ITestOutputHelper output)
    {
        this.output = output;
    }

    // A template piece as a modeller would ship it: a 10 x 10 slab, 1 deep, top face up, bottom
    // face down, u across and v along z.
    static Mesh Slab()
    {
        var v = new List<Vector3>();
        foreach (float y in new[] { 0f, -1f })
            foreach (float z in new[] { -5f, 5f })
                foreach (float x in new[] { -5f, 5f })
                    v.Add(new Vector3(x, y, z));
        var mesh = new Mesh
        {
            vertices = v.ToArray(),
            uv = v.Select(p => new Vector2((p.x + 5f) / 10f, (p.z + 5f) / 10f)).ToArray(),
            triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 7, 6, 4, 5, 7 },
        };
        mesh.RecalculateNormals();
        return mesh;
    }

    // The empty element the generator copies: MeshFilter, MeshRenderer, MeshCollider (+ a sprite and
    // the boost zones' layer for a zone).
    static GameObject Element(string name, bool sprite)
    {
        var go = Kit.Obj(name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        go.AddComponent<MeshCollider>();
        if (sprite)
        {
            go.layer = Prefabs.NitroZoneLayer;
            Kit.Add<SpriteRenderer>("Glow", go.transform).sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        }
        Host.MakePrefab(go);
        return go;
    }

    [Fact]
    public void CurveBasedMeshGenerator_BuildsTheRoadAlongTheCurveAndTheBoostZoneThatBoostsACar()
    {
        // In a race: the generators stand on the start straight ahead of the grid, the slab's top
        // level with the ground; the curve runs along the straight (+x), then turns away.
        using var g = TestGame.Race("TimeAttackMode 1 0");
        var car = GameObject.Find("TrackLogic").GetComponent<GameState>().CarsList[0].Car;
        var site = Kit.Obj("Generated").transform;
        site.position = TrackScenes.Centre + new Vector3(0, -0.75f, -60);
        var asphalt = new PhysicMaterial();
        var roadMaterial = new Material(Shader.Find("Road"));
        var controlPoints = new[] { new Vector3(0, 0, 0), new Vector3(30, 0, 0), new Vector3(60, 0, -30), new Vector3(60, 0, -60) };
        var curve = Kit.Add<GeneratorCurve>("Curve", site);
        foreach (var p in controlPoints)
        {
            Kit.Obj("Point", curve.transform).transform.localPosition = p;
        }
        Kit.Set(curve, "updateMode", true);
        Kit.Set(curve, "CurveResolution", 4);
        curve.Points = curve.transform.GetAllChildren(); // the editor's OnValidate fills and saves this list

        // The template stands where the modeller left it, turned and scaled; its material fills the
        // generator's.
        var source = Kit.Obj("RoadTemplate");
        source.transform.position = new Vector3(40, 3, -20);
        source.transform.rotation = Quaternion.Euler(0, 30, 0);
        source.transform.localScale = Vector3.one * 2;
        source.AddComponent<MeshFilter>().sharedMesh = Slab();
        source.AddComponent<MeshRenderer>().sharedMaterial = roadMaterial;

        var road = Kit.Add<CurveBasedMeshGenerator>("Asphalt Road", site);
        var zone = Kit.Add<CurveBasedMeshGenerator>("BoostZone", site);
        var fields = new Dictionary<string, object> { ["createElement"] = true, ["curve"] = curve, ["RoadWidth"] = 3f, ["sourceGO"] = source, ["asphaltMaterial"] = asphalt };
        foreach (var f in fields) { Kit.Set(road, f.Key, f.Value); Kit.Set(zone, f.Key, f.Value); }
        Kit.Set(road, "imTrackElement", true);
        Kit.Set(road, "EmptyGeneratorElement", Element("RoadElement", false));
        Kit.Set(zone, "imZoneElement", true);
        Kit.Set(zone, "fromPoint", 2);
        Kit.Set(zone, "toPoint", 6);
        Kit.Set(zone, "EmptyGeneratorElement", Element("ZoneElement", true));
        g.Do("wait 0.1");
        Assert.Empty(g.Errors);

        // The Catmull-Rom curve passes through every control point: 4 samples a segment, the last
        // segment stretched to reach its end.
        var c = curve.CurveCoordinates;
        Assert.Equal(12, curve.PointsToMake);
        for (int i = 0; i < 4; i++)
        {
            Assert.True((c[Math.Min(4 * i, 11)] - controlPoints[i]).magnitude < 1e-3f, "control point " + i);
        }

        // The road: one copy of the 8-vertex template per curve segment, its ends on the curve.
        Assert.Equal(1, road.transform.childCount);
        var element = road.transform.GetChild(0).gameObject;
        var mesh = element.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] v = mesh.vertices, n = mesh.normals;
        Vector2[] uv = mesh.uv;
        int[] tris = mesh.triangles;
        float length = 0f;
        for (int i = 0; i + 1 < c.Length; i++) length += (c[i + 1] - c[i]).magnitude;
        output.WriteLine($"curve: {c.Length} samples, {length:F2} m long");
        output.WriteLine($"road mesh: {v.Length} vertices, {tris.Length / 3} triangles, {n.Length} normals, {uv.Length} UVs, bounds {mesh.bounds.size}");
        Assert.True(v.Length == 11 * 8 && tris.Length == 11 * 4 * 3 && n.Length == v.Length && uv.Length == v.Length);
        for (int s = 0; s < 11; s++)
        {
            int b = s * 8;
            // Template vertices 0,1 (top, begin) sit across curve point s, 2,3 across point s+1:
            // 10 wide times RoadWidth / 2, level, 0.75 above the curve (the slab's top).
            for (int end = 0; end < 2; end++)
            {
                Vector3 left = v[b + 2 * end], right = v[b + 2 * end + 1], mid = (left + right) * 0.5f;
                Assert.Equal(15f, (right - left).magnitude, 3);
                Assert.True((mid - (c[s + end] + Vector3.up * 0.75f)).magnitude < 1e-3f, $"segment {s} end {end}");
                Assert.Equal(0f, Vector3.Dot((right - left).normalized, (c[s + 1] - c[s]).normalized) * (1 - end), 3);
            }
            // The end of one copy meets the start of the next: the road has no gaps.
            if (s < 10)
            {
                Assert.True((v[b + 2] - v[b + 8]).magnitude < 1e-3f && (v[b + 3] - v[b + 9]).magnitude < 1e-3f, "gap after segment " + s);
            }
            Assert.True(n[b].y > 0.99f && n[b + 4].y < -0.99f, "top faces up, bottom down");
            Assert.Equal(new Vector2(1f, 1f / 12f), uv[b + 3]);
        }
        var collider = element.GetComponent<MeshCollider>();
        Assert.True(collider.sharedMesh == mesh && collider.material == asphalt && element.isStatic);
        Assert.Same(roadMaterial, element.GetComponent<MeshRenderer>().sharedMaterial);

        // The boost zone: segments 2..5 only, v in metres along the curve.
        var zoneMesh = zone.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
        Vector3[] zv = zoneMesh.vertices;
        Vector2[] zuv = zoneMesh.uv;
        output.WriteLine($"zone mesh: {zv.Length} vertices, {zoneMesh.triangles.Length / 3} triangles, {zuv.Length} UVs, bounds {zoneMesh.bounds.size}");
        Assert.Equal(4 * 8, zv.Length);
        float zoneV = 0f, zoneLength = 0f;
        for (int s = 0; s < 4; s++)
        {
            zoneV += zuv[s * 8 + 3].y;
            zoneLength += (c[s + 3] - c[s + 2]).magnitude;
        }
        Assert.Equal(zoneLength, zoneV, 3);

        // A car driven onto the zone (its colour, the palette's first, is the car's on the grid)
        // is boosted before it reaches the track's own colour collectible and zone.
        for (int i = 0; i < 50 && !car.IsCarUsingNitro; i++)
        {
            g.Do("drive 0.1");
        }
        Assert.True(car.IsCarUsingNitro);
        Assert.Equal(0, car.ColorController.CurrentColNr);
    }

    [Fact]
    public void CurveBasedMeshGenerator_InUpdateModeTakesAFlatTemplateWithMidVerticesOnATurnedSiteAndFreesItsOldMesh()
    {
        // A flat 10 x 10 plate with a row of vertices 2 from its front edge, on a curve and generator
        // under a moved and turned site, rebuilt every frame.
        using var g = new TestGame();
        var site = Kit.Obj("Generated").transform;
        site.position = new Vector3(100, 5, 50);
        site.rotation = Quaternion.Euler(0, 90, 0);
        var curve = Kit.Add<GeneratorCurve>("Curve", site);
        foreach (var p in new[] { new Vector3(0, 0, 0), new Vector3(30, 0, 0), new Vector3(60, 0, -30) })
        {
            Kit.Obj("Point", curve.transform).transform.localPosition = p;
        }
        Kit.Set(curve, "updateMode", true);
        Kit.Set(curve, "CurveResolution", 4);
        curve.Points = curve.transform.GetAllChildren();
        var v = new List<Vector3>();
        foreach (float z in new[] { -5f, -3f, 5f })
            foreach (float x in new[] { -5f, 5f })
                v.Add(new Vector3(x, 0, z));
        var plate = new Mesh { vertices = v.ToArray(), uv = v.Select(p => new Vector2(p.x, p.z)).ToArray(), triangles = new[] { 0, 2, 3, 0, 3, 1, 2, 4, 5, 2, 5, 3 } };
        plate.RecalculateNormals();
        var source = Kit.Obj("PlateTemplate");
        source.AddComponent<MeshFilter>().sharedMesh = plate;
        source.AddComponent<MeshRenderer>();
        var road = Kit.Add<CurveBasedMeshGenerator>("Road", site);
        var fields = new Dictionary<string, object> { ["updateMode"] = true, ["imTrackElement"] = true, ["curve"] = curve, ["RoadWidth"] = 3f, ["sourceGO"] = source, ["EmptyGeneratorElement"] = Element("RoadElement", false) };
        foreach (var f in fields) Kit.Set(road, f.Key, f.Value);
        g.Do("wait 0.02");
        var first = road.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
        g.Do("wait 0.02");
        Assert.Empty(g.Errors);

        // The mid row joins the nearer (front) edge: each copy has its front four vertices across
        // curve point s and its back two across point s + 1, level, 15 wide, square to the curve.
        var c = curve.CurveCoordinates;
        var mesh = road.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
        var mv = mesh.vertices;
        Assert.Equal(7 * 6, mv.Length);
        for (int s = 0; s < 7; s++)
        {
            for (int pair = 0; pair < 3; pair++)
            {
                Vector3 left = mv[s * 6 + 2 * pair], right = mv[s * 6 + 2 * pair + 1];
                Vector3 point = c[s + (pair == 2 ? 1 : 0)], ahead = c[s + 1] - c[s];
                Assert.True(((left + right) * 0.5f - point).magnitude < 1e-3f, $"segment {s} row {pair}");
                Assert.Equal(15f, (right - left).magnitude, 3);
                Assert.Equal(0f, (right - left).y, 3);
                Assert.Equal(0f, Vector3.Dot((right - left).normalized, ahead.normalized) * (pair == 2 ? 0 : 1), 3);
            }
        }
        // The mesh of the frame before is destroyed with its element.
        Assert.True(first == null && mesh != null);
    }
}
