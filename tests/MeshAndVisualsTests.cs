// Issue 7: the track mesh generator, run on a race's track as the editor runs it, and the visual
// components. These are in none of the boot, menu or race scenes' jobs, so the components' test
// builds a small scene through the Host holding only the objects and serialised fields they read
// (the host's part, as the editor's serialisation).
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using GameHost;
using Rewired;
using SGP;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VFX;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using Xunit.Abstractions;

public class MeshAndVisualsTests : IDisposable
{
    readonly ITestOutputHelper output;
    readonly Action<LogType, string> previousLog = Host.Log;
    readonly List<string> errors = new List<string>();

    public MeshAndVisualsTests(ITestOutputHelper output)
    {
        this.output = output;
        Host.Reset();
        TickingMachine.ClearMachine();
        Host.Log = (type, message) => { if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) errors.Add(message); };
    }

    public void Dispose()
    {
        Host.Reset();
        Host.Log = previousLog;
    }

    static void Scene(Action build)
    {
        Host.RegisterScene(0, "Tests/Visuals", build);
        Host.Start(0);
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

        var source = Kit.Obj("RoadTemplate");
        source.AddComponent<MeshFilter>().sharedMesh = Slab();
        source.AddComponent<MeshRenderer>();

        var road = Kit.Add<CurveBasedMeshGenerator>("Asphalt Road", site);
        var zone = Kit.Add<CurveBasedMeshGenerator>("BoostZone", site);
        var fields = new Dictionary<string, object> { ["createElement"] = true, ["curve"] = curve, ["RoadWidth"] = 3f, ["sourceGO"] = source, ["sourceMaterial"] = roadMaterial, ["asphaltMaterial"] = asphalt };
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

    // SGP.TickingMachine raises its ticks only once the boot scene's manager confirms a race load,
    // which this scene has not: the host raises Tick where TickingMachine.Update would.
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Host.Step();
            TickingMachine.Tick?.Invoke(Time.deltaTime);
        }
    }

    static T At<T>(string name, float z, Transform parent = null) where T : Component
    {
        var c = Kit.Add<T>(name, parent);
        c.transform.localPosition = new Vector3(0, 0, z);
        return c;
    }

    static GameObject Trigger(string name, float z)
    {
        var box = At<BoxCollider>(name, z);
        box.isTrigger = true;
        box.size = new Vector3(10, 10, 10);
        return box.gameObject;
    }

    // Particles that stay where they are born unless an attractor moves them.
    static ParticleSystem Still(ParticleSystem ps)
    {
        var main = ps.main;
        main.playOnAwake = false;
        main.startSpeed = 0f;
        return ps;
    }

    static float Distance(ParticleSystem ps, int i, Vector3 to)
    {
        var all = new ParticleSystem.Particle[2];
        ps.GetParticles(all);
        return (all[i].position - to).magnitude;
    }

    [Fact]
    public void VisualComponents_ChangeTheirObjectsAsTheirCodeSays()
    {
        SoundsController sounds = null;
        CarController car = null;
        Transform body = null, fan = null, sign = null, pivot = null, view = null;
        GameObject headLights = null, banner = null, lodExtras = null;
        TrailRenderer[] trails = null;
        ParticleSystem speedLines = null, linear = null, move = null, spherical = null, self = null;
        CollisionNeonsController neons = null;
        ConfettiTrigger confetti = null;
        CinemachineVirtualCamera zoneCam = null, trapCam = null;
        Light farLamp = null, nearLamp = null;
        Camera mainCamera = null;
        ColorPaleteScript palette = null, paletteCopy = null;
        Text title = null, shadow = null;
        MeshFilter dome = null;
        VisualEffect sparks = null;
        SimpleCameraController editorCamera = null;
        FreeFlyCamera rig = null;
        GameObject[] cams = null;
        var slab = Slab();
        var target = new Vector3(0, 10, 0);
        Scene(() =>
        {
            var trackLogic = Kit.Obj("TrackLogic");
            trackLogic.AddComponent<GameState>();
            sounds = trackLogic.AddComponent<SoundsController>();
            mainCamera = Kit.Add<Camera>("Main Camera");
            mainCamera.tag = "MainCamera";

            // A player's car with only what the effects read: its driving is the race's job, so
            // CarController and CarColorsController stay disabled (Awake only).
            var rb = Kit.Add<Rigidbody>("PlayerCar");
            rb.useGravity = false;
            car = rb.gameObject.AddComponent<CarController>();
            car.enabled = false;
            Kit.Set(car, "MassCenter", Kit.Obj("MassCenter", car.transform).transform);
            Kit.Set(car, "m_WheelEffects", new WheelEffects[0]);
            Kit.Set(car, "headLights", headLights = Kit.Obj("HeadLights", car.transform, false));
            var colors = car.gameObject.AddComponent<CarColorsController>();
            colors.enabled = false;
            colors.CurrentColNr = 2;
            var caroseria = Kit.Add<BoxCollider>("caroseria", car.transform);
            caroseria.size = new Vector3(2, 1, 4);
            caroseria.tag = "Player";
            caroseria.gameObject.AddComponent<ICollider>();
            body = caroseria.transform;
            var trailsFx = Kit.Add<TrailsFxControler>("BrakeTrails", car.transform);
            trails = new[] { Kit.Add<TrailRenderer>("TrailL", trailsFx.transform), Kit.Add<TrailRenderer>("TrailR", trailsFx.transform) };
            pivot = Kit.Obj("SpeedLinesPivot", car.transform).transform;
            speedLines = Still(Kit.Add<ParticleSystem>("SpeedLines", pivot));
            speedLines.gameObject.AddComponent<SpeedLinesFxControler>();
            neons = Kit.Add<CollisionNeonsController>("Neons", car.transform);
            foreach (float z in new[] { 2f, 0.5f, -2f })
            {
                At<Animator>("Neon", z, neons.transform).gameObject.AddComponent<NeonInstance>();
            }

            // Along the road: a tunnel, the finish confetti, a camera zone and a camera trap.
            Trigger("Tunnel", 100).AddComponent<TunnelFx>();
            confetti = Trigger("Finish", 200).AddComponent<ConfettiTrigger>();
            confetti.ParticleTab = new[] { Still(Kit.Add<ParticleSystem>("ConfettiL")), Still(Kit.Add<ParticleSystem>("ConfettiR")) };
            var zone = Trigger("CameraZone", 300).AddComponent<CameraSwitchTrigger>();
            zone.MyCamera = zoneCam = Kit.Add<CinemachineVirtualCamera>("ZoneCam");
            zone.GOtoOn = banner = Kit.Obj("ZoneBanner", null, false);
            zone.CarTag = "Player";
            zone.LookAtCar = zone.FollowCar = true;
            var trap = Trigger("TrapCam", 400);
            trapCam = trap.AddComponent<CinemachineVirtualCamera>();
            trap.AddComponent<CameraFollowTrap>();

            var billboard = At<MeshRenderer>("Billboard", 50);
            billboard.gameObject.AddComponent<MeshFilter>().sharedMesh = slab;
            var lod = billboard.gameObject.AddComponent<DisableOnFarLod>();
            Kit.Set(lod, "thingToHide", lodExtras = Kit.Obj("BillboardLights"));
            Kit.Set(lod, "Mesh", billboard);
            farLamp = At<Light>("FarLamp", 500);
            farLamp.gameObject.AddComponent<DistanceOff>();
            nearLamp = At<Light>("NearLamp", 100);
            nearLamp.gameObject.AddComponent<DistanceOff>();

            palette = Kit.Add<ColorPaleteScript>("ColorPalete");
            Kit.Set(palette, "colorsTab", new Color32[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255) });
            paletteCopy = Kit.Add<ColorPaleteScript>("ColorPalete (next scene)");
            title = Kit.Add<Text>("LapTitle");
            title.text = "LAP 2/3";
            title.color = new Color(1f, 1f, 1f, 0.4f);
            title.rectTransform.localScale = Vector3.one * 1.25f;
            shadow = Kit.Add<Text>("LapTitleShadow");
            shadow.transform.localPosition = new Vector3(10, 10, 0);
            var maker = shadow.gameObject.AddComponent<TextShadowMaker>();
            Kit.Set(maker, "TextToShadow", title);
            Kit.Set(maker, "ShadowColor", Color.black);
            Kit.Set(maker, "y", -3f);

            dome = Kit.Add<MeshFilter>("SkyDome");
            dome.sharedMesh = slab;
            dome.gameObject.AddComponent<MeshCollider>();
            dome.gameObject.AddComponent<ReverseNormals>();
            var timeScale = Kit.Add<VisualEffectTimeScale>("Sparks");
            timeScale.SimulationTimeScale = 0.25f;
            sparks = timeScale.GetComponent<VisualEffect>();
            var spin = Kit.Add<Spin>("Fan");
            spin.localAxis = Vector3.up;
            fan = spin.transform;
            var signRotation = Kit.Add<rotation>("Sign");
            signRotation.yRotation = 1f;
            sign = signRotation.transform;

            var attractor = Kit.Obj("AttractorTarget").transform;
            attractor.position = target;
            var a1 = Kit.Add<particleAttractorLinear>("Linear");
            var a2 = Kit.Add<particleAttractorMove>("Move");
            var a3 = Kit.Add<particleAttractorSpherical>("Spherical");
            a1.target = a2.target = a3.target = attractor;
            linear = Still(a1.GetComponent<ParticleSystem>());
            move = Still(a2.GetComponent<ParticleSystem>());
            spherical = Still(a3.GetComponent<ParticleSystem>());
            self = Still(Kit.Add<particleAttractorSelf>("Self").GetComponent<ParticleSystem>());

            editorCamera = Kit.Add<SimpleCameraController>("EditorCamera");
            view = Kit.Obj("GameplayView").transform;
            view.SetPositionAndRotation(new Vector3(0, 20, -30), Quaternion.Euler(0, 180, 0));
            rig = Kit.Add<FreeFlyCamera>("PhotoModeRig");
            rig.transform.SetPositionAndRotation(view.position, view.rotation);
            rig.gameObject.AddComponent<Camera>();
            rig.GameplayCameraTransform = view;
            Kit.Set(rig, "RB", rig.gameObject.AddComponent<Rigidbody>());
            cams = new[] { Kit.Obj("CamA"), Kit.Obj("CamB", null, false), Kit.Obj("CamC", null, false) };
            Kit.Set(Kit.Add<CameraSwitherScript>("CameraSwitcher"), "CamTab", cams);
        });

        // Awake: the camera zone starts off, neons take the car's colour, the shadow its offset.
        Assert.True(!zoneCam.enabled && sparks.playRate == 0.25f && shadow.transform.localPosition == new Vector3(12, 7, 0));
        Assert.All(neons.GetComponentsInChildren<NeonInstance>(), n => Assert.True(n.CompareTag("Neon") && n.CurrentColor == 2));
        foreach (var ps in new[] { linear, move, spherical, self })
        {
            ps.transform.position = new Vector3(10, 0, 0);
            ps.Emit(1);
        }
        self.transform.position = new Vector3(0, 0, 10);
        self.Emit(1); // pulled toward by the first

        LevelParameters.UseWindEffect = true;
        Frames(15);
        Assert.Empty(errors);
        Assert.Equal(90f, fan.localEulerAngles.y, 2);
        Assert.InRange(sign.localEulerAngles.y, 13f, 16f);
        float d0 = (new Vector3(10, 0, 0) - target).magnitude;
        Assert.Equal(d0 * Mathf.Pow(1f - 5f / 60f, 15), Distance(linear, 0, target), 2);
        Assert.Equal(d0 - 15 * 5f / 60f, Distance(move, 0, target), 3);
        Assert.InRange(Distance(spherical, 0, target), 0f, d0 - 1f);
        Assert.InRange(Distance(self, 0, new Vector3(0, 0, 10)), 0f, 10f);
        Assert.Equal(0f, Distance(self, 1, new Vector3(0, 0, 10)), 4);
        Assert.True(paletteCopy == null && ColorPaleteScript.instance == palette && ColorPaleteScript.GetColor(1).g == 255);
        Assert.True(shadow.text == "LAP 2/3" && shadow.color == new Color(0, 0, 0, 0.4f) && shadow.rectTransform.localScale == title.rectTransform.localScale);
        // The sky dome's own copy of the mesh is turned inside out (normals and winding), the asset kept.
        Assert.True(dome.sharedMesh != slab && dome.sharedMesh.normals[0] == -slab.normals[0] && slab.normals[0].y > 0.99f);
        Assert.Equal(new[] { 2, 0, 3 }, dome.sharedMesh.triangles.Take(3));
        Assert.Same(dome.sharedMesh, dome.GetComponent<MeshCollider>().sharedMesh);
        Assert.False(trails[0].enabled || trails[1].enabled || speedLines.isEmitting);
        Assert.Equal(21, speedLines.gameObject.layer);

        // Brake trails follow the car's braking; speed lines its speed and the pause.
        car.IsBraking = true;
        Frames(1);
        Assert.True(trails[0].enabled && trails[1].enabled);
        car.IsBraking = false;
        Frames(1);
        Assert.False(trails[0].enabled || trails[1].enabled);
        Kit.Set(car, "velocityMagnitude", 40f); // the speed the car measures in Move: 100.8 km/h
        car.M_Rigidbody.velocity = new Vector3(10, 0, 10);
        Frames(1);
        Assert.True(speedLines.isEmitting);
        Assert.Equal(1f + Mathf.Lerp(70f, 200f, 0.504f), speedLines.emission.rateOverTimeMultiplier, 2);
        Assert.Equal(45f, pivot.eulerAngles.y, 2);
        TickingMachine.SetPause(true);
        Assert.False(speedLines.isEmitting);
        TickingMachine.SetPause(false);
        Assert.True(speedLines.isEmitting);
        Kit.Set(car, "velocityMagnitude", 0f);
        car.M_Rigidbody.velocity = Vector3.zero;
        Frames(1);
        Assert.False(speedLines.isEmitting);

        // A hit breaks the two neons nearest to it, a big one detaches them, a new colour mends all.
        var strips = neons.GetComponentsInChildren<NeonInstance>();
        var hit = strips[0].transform.position + new Vector3(0, 0, 0.5f);
        neons.SetHit(hit, 0.1f);
        Assert.Equal(new[] { true, true, false }, strips.Select(s => s.BlinkingAnim.GetBool("IsBlinking")));
        neons.SetHit(hit, 5f);
        Assert.Equal(new[] { true, true, false }, strips.Select(s => s.BlinkingAnim.GetBool("IsDetached")));
        neons.ColorUpdate(4);
        Assert.All(strips, s => Assert.True(!s.BlinkingAnim.GetBool("IsBlinking") && !s.BlinkingAnim.GetBool("IsDetached") && s.BlinkingAnim.GetInteger("CurrentColor") == 4));

        // The car's body through the triggers along the road.
        car.transform.position = new Vector3(0, 0, 100);
        Frames(3);
        Assert.True(headLights.activeSelf && sounds.PlayersInTunnels == 1);
        car.transform.position = new Vector3(0, 0, 200);
        Frames(3);
        Assert.True(!headLights.activeSelf && sounds.PlayersInTunnels == 0);
        Assert.True(confetti.ParticleTab.All(p => p.isPlaying));
        car.transform.position = new Vector3(0, 0, 300);
        Frames(3);
        Assert.True(zoneCam.enabled && banner.activeSelf && zoneCam.m_LookAt == body && zoneCam.m_Follow == body);
        car.transform.position = new Vector3(0, 0, 400);
        Frames(3);
        Assert.Equal(15, trapCam.Priority);
        Host.Run(10f);
        Assert.Equal(9, trapCam.Priority);

        // Once a second: the billboard's extras follow whether a camera sees it, the lamps the
        // distance to the main camera.
        TickingMachine.OneHzTick(Time.deltaTime);
        Assert.True(lodExtras.activeSelf && nearLamp.enabled && !farLamp.enabled);
        mainCamera.transform.rotation = Quaternion.Euler(0, 180, 0);
        TickingMachine.OneHzTick(Time.deltaTime);
        Assert.False(lodExtras.activeSelf);

        // The editor's fly camera: D held half a second moves it right, eased over positionLerpTime.
        Host.PressKey(KeyCode.D);
        Frames(30);
        Host.ReleaseKey(KeyCode.D);
        float eased = 1f - Mathf.Exp(Mathf.Log(0.01f) / editorCamera.positionLerpTime / 60f);
        Assert.Equal(30 * eased / 60f * Mathf.Pow(2f, editorCamera.boost), editorCamera.transform.position.x, 2);

        // The photo rig while it may not move (quit question up): it holds still; switched off, it
        // hands the mouse back and returns to the gameplay view.
        GameObject.Find("TrackLogic").GetComponent<GameState>().CarsList = new List<GameState.CarInfo> { new GameState.CarInfo { CarOwner = 0, Car = car } };
        rig.Init();
        var rigBody = rig.GetComponent<Rigidbody>();
        rigBody.velocity = new Vector3(3, 0, 0);
        rig.transform.position += Vector3.up;
        Frames(1);
        Assert.Equal(Vector3.zero, rigBody.velocity);
        rig.gameObject.SetActive(false);
        Assert.False(ReInput.players.GetPlayer(0).controllers.hasMouse);
        Assert.Equal(view.position, rig.transform.position);

        // CameraSwitch cycles the cameras, one active at a time, wrapping after the last.
        var seen = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            RewiredHost.SetButton(0, "CameraSwitch", true);
            Frames(1);
            RewiredHost.SetButton(0, "CameraSwitch", false);
            Frames(1);
            seen.Add(string.Join(",", cams.Where(c => c.activeSelf).Select(c => c.name)));
        }
        Assert.Equal(new[] { "CamB", "CamC", "CamA" }, seen);
        Assert.Empty(errors);
    }
}
