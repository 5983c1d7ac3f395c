// Issue 12 item 5: the track, camera rig, HUD and menu pieces as the example's scenes place them,
// seen through the player loop: a race driven down the start straight, and the menu walked.
using System.Linq;
using Cinemachine;
using GameHost;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.VFX;
using Xunit;
using static TestGame;

public class TrackAndMenuPiecesTests
{
    static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    // The mean distance of a particle system's particles from a point.
    static float Spread(string name, Vector3 from)
    {
        var ps = Find<ParticleSystem>(name);
        var all = new ParticleSystem.Particle[ps.particleCount];
        ps.GetParticles(all);
        return all.Average(p => (p.position - from).magnitude);
    }

    [Fact]
    public void TrackPiecesRigAndHudDoTheirWorkAsThePlayerDrivesDownTheStartStraight()
    {
        using var g = Race("TimeAttackMode 1 0");
        var car = Driving.PlayerCar(0);
        var sounds = Find<SoundsController>("TrackLogic");
        var headLights = car.transform.Find("HeadLights").gameObject;
        var lamp = Find<Light>("StreetLamp");
        var billboardLights = GameObject.Find("BillboardLights");
        var trap = Find<CinemachineVirtualCamera>("FollowTrap");
        var crate = Find<Rigidbody>("Crate");
        var home = crate.position;
        var mixer = Find<MixerColorCollectible>("MixerCollectible");
        var zone = Find<CameraSwitchTrigger>("CameraZone");
        var fan = GameObject.Find("Fan").transform;
        void DriveTo(float x)
        {
            for (int i = 0; i < 200 && car.transform.position.x < TrackScenes.Centre.x + x; i++)
            {
                g.Do("drive 0.1");
            }
        }

        // At the line: the far lamp is out, the billboard seen, the dust slowed, the fan turning a
        // quarter in a quarter second; the glow's particles drawn into the collectibles.
        float angle = fan.localEulerAngles.y;
        g.Do("wait 0.25");
        Assert.Equal(90f, Mathf.DeltaAngle(angle, fan.localEulerAngles.y), 1);
        angle = fan.localEulerAngles.y;
        for (int i = 0; i < 5; i++)
        {
            Host.Step(0.05f); // 20 frames a second
        }
        Assert.Equal(90f, Mathf.DeltaAngle(angle, fan.localEulerAngles.y), 1);
        Assert.True(!lamp.enabled && billboardLights.activeSelf && Find<VisualEffect>("TunnelDust").playRate == 0.3f);
        var collectible = GameObject.Find("ColorCollectible").transform.position;
        Assert.True(Spread("GlowLinear", collectible) < 0.5f && Spread("GlowMove", collectible) < 1f && Spread("Swirl", mixer.transform.position) < 0.5f);
        Assert.InRange(Spread("Trail", mixer.transform.position), 0f, 3.5f); // 5 m as they fly apart

        // The HUD's speed and its shadow; confetti at the line; headlights and the tunnel sound
        // inside the tunnel only.
        DriveTo(20);
        var speed = Kit.Get<Text>(car.Hud, "speedText");
        var shadow = Find<Text>("SpeedShadow");
        Assert.True(speed.text != "0" && shadow.text == speed.text && shadow.color == new Color(0, 0, 0, speed.color.a));
        Assert.Equal(speed.transform.localPosition + new Vector3(2, 2, 0), shadow.transform.localPosition);
        Assert.True(Find<ConfettiTrigger>("StartFinishLine").ParticleTab.All(p => p.isPlaying));
        Assert.False(headLights.activeSelf);
        DriveTo(125);
        Assert.True(headLights.activeSelf && sounds.PlayersInTunnels == 1);
        DriveTo(150);
        Assert.True(!headLights.activeSelf && sounds.PlayersInTunnels == 0 && trap.Priority == 9);

        // The crate flies off the car, through the camera's trap; the mixer lit in its colour keeps
        // it; the camera zone aims its camera at the car and lights its screen.
        DriveTo(230);
        Assert.True(crate.velocity.x > 10f && trap.Priority == 15);
        Assert.True(mixer.IsWorking && Find<Light>("MixerCollectible").color == ColorPaleteScript.GetColor(5) && car.ColorController.CurrentColNr == 2);
        var body = car.transform.Find("caroseria");
        Assert.True(zone.MyCamera.enabled && zone.MyCamera.m_LookAt == body && zone.MyCamera.m_Follow == body && zone.GOtoOn.activeSelf);
        Assert.True(lamp.enabled && !billboardLights.activeSelf);

        // 200 m away the crate is put back; the trap has let go after its 10 s.
        g.Do("wait 18");
        Assert.Equal(home, crate.position);
        Assert.Equal(9, trap.Priority);

        // ScreenShake (no script calls it) rocks the arm while its time runs, then rests it; the
        // rig turned off mid-shake rests it too and shakes again when on.
        var shake = GameObject.Find("PlayerCamera(Clone)").GetComponent<ScreenShake>();
        var arm = Kit.Get<Transform>(shake, "ElementToShake");
        shake.PlayShake(1f, 0.5f, true, true);
        g.Do("wait 0.2");
        Assert.NotEqual(Quaternion.identity, arm.localRotation);
        g.Do("wait 0.5");
        Assert.Equal(Quaternion.identity, arm.localRotation);
        shake.PlayShake(1f, 0.5f, true, true);
        g.Do("wait 0.2");
        shake.gameObject.SetActive(false);
        shake.gameObject.SetActive(true);
        Assert.Equal(Quaternion.identity, arm.localRotation);
        shake.PlayShake(1f, 0.5f, true, true);
        g.Do("wait 0.2");
        Assert.NotEqual(Quaternion.identity, arm.localRotation);
        Assert.Empty(g.Errors);
    }

    [Fact]
    public void MenuPiecesShowTheCityMapPulseTheCarArrowsAndSkipTheGreyedButton()
    {
        using var g = new TestGame();
        g.RunToStartPanel();
        var marker = GameObject.Find("CityMapMarker");
        Assert.All(marker.GetComponentsInChildren<MeshRenderer>(), r => Assert.EndsWith("Locked", r.sharedMaterial.name));
        Assert.False(marker.GetComponentInChildren<ParticleSystem>().isPlaying);

        // A click on the car select's right arrow shows the next car and pulses the arrow.
        g.Do("press Submit", "wait 1", "click ButtonQuickRace", "wait 1", "click ButtonCar", "wait 1");
        Assert.Equal("Polonez", Show("CarNames")[0]);
        var arrow = g.Menu.carSelectRightArrow.GetComponent<Text>();
        g.Do("click CarArrowRight", "wait 0.1");
        Assert.True(arrow.color.a < 0.5f && arrow.transform.localScale.x < 0.9f);
        Assert.Equal("Syrena", Show("CarNames")[0]);
        g.Do("wait 0.5");
        Assert.True(arrow.color.a == 1f && arrow.transform.localScale == Vector3.one);

        // Down from the challenge's start button lands on the greyed car button and is passed back.
        g.Do("press Cancel", "wait 1", "press Cancel", "wait 1", "click ButtonChallenges", "wait 0.5", "press Submit", "wait 0.5");
        Assert.Equal("ButtonPlayChallenge", EventSystem.current.currentSelectedGameObject.name);
        g.Do("hold Vertical -1", "wait 0.05");
        Assert.Equal("ButtonChallengeCar", EventSystem.current.currentSelectedGameObject.name);
        g.Do("release Vertical", "wait 0.3");
        Assert.Equal("ButtonPlayChallenge", EventSystem.current.currentSelectedGameObject.name);
        // Left or right on it, with no neighbour either side, leaves it where it is.
        EventSystem.current.SetSelectedGameObject(GameObject.Find("ButtonChallengeCar"));
        g.Do("press Horizontal", "wait 0.3");
        Assert.Equal("ButtonChallengeCar", EventSystem.current.currentSelectedGameObject.name);
        Assert.Empty(g.Errors);
    }
}
