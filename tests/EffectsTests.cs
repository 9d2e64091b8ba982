// Energy, texts, effects, sound and the text list, with the test doing the engine's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static ObstacleTests;

/// <summary>
/// Marks the copies of a prefab: each copy adds its object to Made when it wakes.
/// </summary>
class FxSpy : MonoBehaviour {
    /// <summary>
    /// Shared by every FxSpy copy; it holds only the copies woken since the latest Prefab call, in
    /// the order they woke.
    /// </summary>
    public static readonly List<GameObject> Made = new List<GameObject>();

    void Awake() { Made.Add(gameObject); }

    /// <summary>A fresh spied prefab; earlier copies are forgotten.</summary>
    public static GameObject Prefab(params Type[] components) {
        // Emptied first so counts such as the six fireballs checked later include no copies from
        // an earlier test.
        Made.Clear();
        GameObject prefab = GameObject.Prefab("Spied");
        foreach (Type t in components) {
            // The types arrive only as Type values, so AddComponent<T> is closed over each by
            // reflection and invoked on the prefab, in the order given and before FxSpy.
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(prefab, null);
        }
        prefab.AddComponent<FxSpy>();
        return prefab;
    }
}

/// <summary>
/// Builders for test objects and a console capture, also used by GameFlowTests.
/// </summary>
static class FxKit {
    /// <summary>
    /// The loop has no bound: it asks for child 0, 1, 2 and so on until GetChild throws
    /// ArgumentOutOfRangeException, its only exit, so a childless object gives an empty list and
    /// the list keeps child-index order.
    /// </summary>
    public static List<GameObject> Children(GameObject go) {
        var list = new List<GameObject>();
        try {
            for (int i = 0; ; i++) {
                list.Add(go.transform.GetChild(i).gameObject);
            }
        }
        catch (ArgumentOutOfRangeException) {
            return list;
        }
    }

    /// <summary>A text (TextMesh, MeshRenderer) with a FloatingText over a TextFrame prefab.</summary>
    public static GameObject Text(string name, GameObject parent = null) {
        var go = new GameObject(name);
        // The object's name doubles as its displayed text.
        go.AddComponent<TextMesh>().text = name;
        FloatingText floating = go.AddComponent<FloatingText>();
        floating.material = new Material("frame");
        // The frame prefab carries the MeshFilter, MeshRenderer and TextFrame whose mesh, sorting
        // order and colour the floating text test reads back.
        floating.textFrame = GameObject.Prefab("TextFrame");
        floating.textFrame.AddComponent<MeshFilter>();
        floating.textFrame.AddComponent<MeshRenderer>();
        floating.textFrame.AddComponent<TextFrame>();
        if (parent != null) {
            go.transform.parent = parent.transform;
        }
        return go;
    }

    public static GameObject Sprite(string name) {
        var go = new GameObject(name);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// Adds T beside the SpriteRenderer and returns it, so Alpha can later read the same object's
    /// sprite colour.
    /// </summary>
    public static T Sprite<T>(string name) where T : Component { return Sprite(name).AddComponent<T>(); }

    /// <summary>
    /// Works for any component, a bare Transform included, whose object carries a SpriteRenderer;
    /// only the alpha channel is returned.
    /// </summary>
    public static float Alpha(Component c) { return c.GetComponent<SpriteRenderer>().color.a; }

    /// <summary>
    /// Swaps Console.Out for a StringWriter while act runs; finally restores the old writer even
    /// when act throws, and then the exception passes on and no log is returned.
    /// </summary>
    public static string Logged(Action act) {
        TextWriter old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try {
            act();
        }
        finally {
            Console.SetOut(old);
        }
        return log.ToString();
    }
}

public class EffectsTests {
    /// <summary>
    /// Resets the engine, then builds an Energy with a ring indicator and an Electricity of three
    /// sprites; the tests expect sprites[0] shown only while energy is being used.
    /// </summary>
    static Energy Meter() {
        Engine.Reset();
        Energy energy = new GameObject("Energy").AddComponent<Energy>();
        energy.indicator = FxKit.Sprite<EnergyIndicator>("Ring");
        energy.electricity = FxKit.Sprite<Electricity>("Sparks");
        energy.electricity.sprites = new List<Sprite> { new Sprite("e0"), new Sprite("e1"), new Sprite("e2") };
        return energy;
    }

    static Sprite Spark(Energy energy) { return energy.electricity.GetComponent<SpriteRenderer>().sprite; }

    [Fact]
    public void EnergyDrivesMeterPulseAndElectricity() {
        Energy energy = Meter();
        Engine.Frame(0.05f);
        Assert.NotEqual(energy.electricity.sprites[0], Spark(energy));
        for (int i = 0; i < 4; i++) {
            energy.Use();
            Engine.Frame(0.05f);
        }
        // Each Use is followed by one 0.05 s frame, and the expected drain is use per second over
        // those frames: 4 × 0.05 × use, so with use at 1 the meter would read 0.8.
        Assert.Equal(1 - 4 * 0.05f * energy.use, energy.Current, 4);
        // The meter's own x scale maps Current linearly from minSize at 0 to maxSize at 1.
        Assert.Equal(energy.minSize + (energy.maxSize - energy.minSize) * energy.Current, energy.transform.localScale.x, 4);
        Assert.Equal(energy.electricity.sprites[0], Spark(energy));
        // Paused, the ring finishes its pulse and stays hidden.
        Frames(10, 0.05f);
        Assert.Equal(Vector3.zero, energy.indicator.transform.localScale);
        // Consume acts without a frame: the next assertion sees Current exactly 0.2 lower.
        energy.Consume(0.2f);
        Assert.Equal(0.7f, energy.Current, 4);
        // Fifty idle frames (2.5 s) let recharge begin and the ring show again.
        Frames(50, 0.05f);
        Assert.True(energy.Current > 0.7f);
        Assert.True(energy.indicator.transform.localScale.x > 0);
        // Add clamps at 1, and back at full the next frame leaves sprites[0] again.
        energy.Add(1);
        Assert.Equal(1f, energy.Current);
        Engine.Frame(0.05f);
        Assert.NotEqual(energy.electricity.sprites[0], Spark(energy));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnergyRechargesOnlyAfterItsDelayAndUpToFull() {
        Energy energy = Meter();
        Engine.Frame(0.5f);
        // Asking 5 of a full meter empties it to 0, not below, and Available turns false.
        energy.Consume(5);
        Assert.False(energy.Available());
        Frames(4, 0.5f);
        Assert.Equal(0f, energy.Current);
        // A further draw at zero keeps Current at 0 and holds recharge off for another 2 s, so the
        // delay counts from the latest Consume; 3 s after it the meter is Available.
        energy.Consume(0.1f);
        Frames(4, 0.5f);
        Assert.Equal(0f, energy.Current);
        Frames(2, 0.5f);
        Assert.True(energy.Available());
        // Fifteen more seconds fill it to exactly 1, not past it.
        Frames(30, 0.5f);
        Assert.Equal(1f, energy.Current);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FloatingTextFramesFollowTheirTextAndJumpTextsRiseAndFade() {
        Stage.Managers();
        GameObject text = FxKit.Text("Groningen");
        text.GetComponent<FloatingText>().color = new Color(0.2f, 0.4f, 0.8f);
        Frames(2, 0.05f);
        // The frame is built within two frames as a child of the Dump object, not of the text.
        TextFrame frame = FxKit.Children(Dump.get().gameObject).Select(g => g.GetComponent<TextFrame>()).Single(t => t != null);
        // One sorting step below the text, so the frame draws behind it.
        Assert.Equal(text.renderer.sortingOrder - 1, frame.renderer.sortingOrder);
        Assert.Equal(text.GetComponent<FloatingText>().color, frame.renderer.material.color);
        Mesh mesh = frame.GetComponent<MeshFilter>().mesh;
        Bounds box = text.renderer.bounds;
        // The first eight vertices must enclose the text's bounds on both axes, with 18 triangle
        // index entries pointing at them.
        Vector3[] corners = mesh.vertices.Take(8).ToArray();
        Assert.True(corners.Min(v => v.x) < box.min.x && corners.Max(v => v.x) > box.max.x);
        Assert.True(corners.Min(v => v.y) < box.min.y && corners.Max(v => v.y) > box.max.y);
        Assert.Equal(18, mesh.triangles.Count(i => i < 8));

        text.SetActive(false);
        // Changed while inactive; during that frame the frame holds no mesh.
        text.GetComponent<TextMesh>().text = "Groningen, Drenthe";
        Engine.Frame(0.05f);
        Assert.Null(frame.GetComponent<MeshFilter>().mesh);
        text.SetActive(true);
        Engine.Frame(0.05f);
        // Reactivated, the frame gets a wider mesh for the longer string, and the old Mesh
        // compares equal to null through Unity's overloaded equality, so it was destroyed.
        Assert.True(frame.GetComponent<MeshFilter>().mesh.vertices.Max(v => v.x) > corners.Max(v => v.x));
        Assert.True(mesh == null);
        // Destroying the text takes its frame with it within two frames.
        UnityEngine.Object.Destroy(text);
        Frames(2, 0.05f);
        Assert.True(frame == null);

        JumpTextManager.get().Spawn(new Vector3(3, 4, 0), "+50", Color.red, 1f);
        JumpText jump = FxKit.Children(Dump.get().gameObject).Select(g => g.GetComponent<JumpText>()).Single(t => t != null);
        var heights = new List<float>();
        var alphas = new List<float>();
        // Samples height and alpha after each frame, stopping at 40 or once the jump text is gone.
        for (int i = 0; i < 40 && jump != null; i++) {
            Engine.Frame(0.05f);
            heights.Add(jump.transform.position.y);
            alphas.Add(jump.GetComponent<TextMesh>().color.a);
        }
        // Gone within 24 frames (1.2 s), with height never falling and ending higher, alpha never
        // rising and ending below 0.5.
        Assert.True(jump == null && heights.Count < 25);
        Assert.Equal(heights.OrderBy(h => h), heights);
        Assert.True(heights.Last() > heights[0]);
        Assert.Equal(alphas.OrderByDescending(a => a), alphas);
        Assert.True(alphas.Last() < 0.5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ExplosionsFlashAndShakeTheCameraAndBurnOut() {
        Stage.Managers();
        CameraManager cam = CameraManager.get();
        cam.baseStrength = 0.01f;
        Vector3 home = cam.transform.position;
        var blast = new GameObject("Blast");
        blast.transform.position = new Vector3(10, 0, 0);
        Explosions explosions = blast.AddComponent<Explosions>();
        // Every fireball the explosion spawns wakes an FxSpy and so lands in FxSpy.Made.
        explosions.explosionsPrefab = FxSpy.Prefab(typeof(SpriteRenderer), typeof(Explosion));
        explosions.spawnCount = 6;
        // One 0.02 s frame spawns all six within a unit of the blast at (10, 0, 0), the 1.001
        // bound allowing for rounding, and shakes the camera over 0.5 away.
        Engine.Frame(0.02f);
        List<GameObject> fireballs = FxSpy.Made.ToList();
        Assert.Equal(6, fireballs.Count);
        Assert.All(fireballs, f => Assert.True(Vector3.Distance(f.transform.position, blast.transform.position) <= 1.001f));
        Assert.True(Vector3.Distance(cam.transform.position, home) > 0.5f);
        var flash = new List<float>();
        var seen = new HashSet<GameObject>();
        // Sixty frames of 0.02 s make 1.2 s; flash alpha is sampled before each frame, and seen
        // gathers each fireball that was visible with a nonzero scale at some sample.
        for (int i = 0; i < 60; i++) {
            flash.Add(FxKit.Alpha(cam.flash));
            seen.UnionWith(fireballs.Where(f => f != null && FxKit.Alpha(f.transform) > 0 && f.transform.localScale.x > 0));
            Engine.Frame(0.02f);
        }
        Assert.Equal(fireballs.Count, seen.Count);
        Assert.All(fireballs, f => Assert.True(f == null));
        // The flash starts above 0.5 and is still fading but nonzero at sample 25 (0.5 s); it ends
        // at 0 with the camera back within 0.001 of home.
        Assert.True(flash[0] > 0.5f && flash[0] > flash[25] && flash[25] > 0);
        Assert.Equal(0f, FxKit.Alpha(cam.flash));
        Assert.True(Vector3.Distance(cam.transform.position, home) < 0.001f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ShortLivedEffectsColourAndRemoveThemselves() {
        Engine.Reset();
        Flash flash = FxKit.Sprite<Flash>("Flash");
        flash.minSize = 2;
        flash.maxSize = 3;
        RemoveAtOnce atOnce = new GameObject("AtOnce").AddComponent<RemoveAtOnce>();
        RemoveTimer timer = new GameObject("Timer").AddComponent<RemoveTimer>();
        timer.minLifetime = 0.5f;
        timer.maxLifetime = 1f;
        var sparks = new GameObject("Sparks");
        ParticleSystem particles = sparks.AddComponent<ParticleSystem>();
        RandomParticleColors colours = sparks.AddComponent<RandomParticleColors>();
        // After one 0.01 s frame RemoveAtOnce has destroyed its object, and the flash's size lies
        // between 2 × 0.7 = 1.4 and maxSize 3 with a partial alpha.
        Engine.Frame(0.01f);
        Assert.True(atOnce == null);
        Assert.InRange(flash.transform.localScale.x, 2 * 0.7f, 3);
        Assert.InRange(FxKit.Alpha(flash), 0.01f, 0.99f);
        Assert.False(colours.set);

        // At 0.07 s in, the flash is gone but the timer, below its 0.5 s minLifetime, remains.
        particles.Emit(20);
        Engine.Frame(0.06f);
        Assert.True(flash == null && timer != null);
        var drawn = new ParticleSystem.Particle[40];
        // The buffer holds 40, yet exactly the 20 emitted come back, none with startColor and not
        // all in one colour.
        Assert.Equal(20, particles.GetParticles(drawn));
        Assert.True(colours.set);
        Assert.DoesNotContain(particles.startColor, drawn.Take(20).Select(p => p.color));
        Assert.True(drawn.Take(20).Select(p => p.color).Distinct().Count() > 1);
        // At 0.47 s the timer is still under minLifetime; at 1.07 s it is past maxLifetime 1 and
        // gone.
        Frames(4, 0.1f);
        Assert.True(timer != null);
        Frames(6, 0.1f);
        Assert.True(timer == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThrusterFlamesAndNitroFollowTheirState() {
        Engine.Reset();
        Thruster thruster = new GameObject("Thruster").AddComponent<Thruster>();
        thruster.fire1 = new GameObject("Fire1").transform;
        thruster.fire2 = new GameObject("Fire2").transform;
        thruster.fire1.localScale = thruster.fire2.localScale = new Vector3(1, 2, 1);
        thruster.smokePrefab = GameObject.Prefab("Smoke");
        ParticleSystem smoke = thruster.smokePrefab.AddComponent<ParticleSystem>();
        FireScaler fire = new GameObject("Fire").AddComponent<FireScaler>();
        Nitro nitro = FxKit.Sprite<Nitro>("Nitro");
        Engine.Frame(0.05f);
        Assert.Single(FxKit.Children(thruster.gameObject));

        // Over 1.5 s of NoPower fire1 shrinks to almost nothing and the smoke stops at rate 0,
        // while the FireScaler flickers within y scale 1 to 1.3.
        thruster.NoPower();
        var flame = new List<float>();
        for (int i = 0; i < 30; i++) {
            Engine.Frame(0.05f);
            flame.Add(fire.transform.localScale.y);
        }
        Assert.True(thruster.fire1.localScale.y < 0.001f && !thruster.smokeSystem.enableEmission);
        Assert.Equal(0f, thruster.smokeSystem.emissionRate);
        Assert.All(flame, y => Assert.InRange(y, 1, 1.3f));
        Assert.True(flame.Distinct().Count() > 1);
        Assert.Equal(0f, FxKit.Alpha(nitro));

        thruster.ExtremePower();
        nitro.UsingNitro();
        Frames(30, 0.05f);
        // From the base y scale of 2, fire2 lands between 2 × 0.7 × 1.3 = 1.82 and 2 × 1.3 × 1.3 =
        // 3.38.
        Assert.InRange(thruster.fire2.localScale.y, 2 * 0.7f * 1.3f, 2 * 1.3f * 1.3f);
        Assert.True(thruster.smokeSystem.enableEmission);
        // The smoke's start size and lifetime become 1.3 times the prefab's, which keeps its own
        // values as the reference.
        Assert.Equal(smoke.startSize * 1.3f, thruster.smokeSystem.startSize, 4);
        Assert.Equal(smoke.startLifetime * 1.3f, thruster.smokeSystem.startLifetime, 4);
        Assert.Equal(1f, FxKit.Alpha(nitro));
        // Checked by magnitude, so a mirrored sprite also passes.
        Assert.InRange(Math.Abs(nitro.transform.localScale.y), 0.9f, 1.1f);
        nitro.NoNitro();
        Frames(10, 0.05f);
        Assert.Equal(0f, FxKit.Alpha(nitro));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TargetSpinsAimsItsLaserAndFadesInAfterAJump() {
        Engine.Reset();
        Target target = new GameObject("Target").AddComponent<Target>();
        target.target = FxKit.Sprite("Reticle");
        target.laser = new GameObject("Laser");
        FxKit.Sprite("Beam").transform.parent = target.laser.transform;
        target.laserSource = new GameObject("Source");
        // The source sits at (-6, 8) and the target at the origin, 10 units apart.
        target.laserSource.transform.position = new Vector3(-6, 8, 0);
        Engine.Frame(0.1f);
        // One 0.1 s frame spins the reticle by rotationSpeed × 0.1 degrees, turns the laser to
        // atan2(8, -6), about 126.87°, and stretches it to 10 / distanceScalar.
        Assert.Equal(target.rotationSpeed * 0.1f, target.target.transform.eulerAngles.z, 3);
        Assert.Equal(Math.Atan2(8, -6) * 180 / Math.PI, target.laser.transform.eulerAngles.z, 2);
        Assert.Equal(10 / target.distanceScalar, target.laser.transform.localScale.x, 4);

        target.Reposition(new Vector3(20, 0, 0));
        float first = FxKit.Alpha(target.target.transform);
        Assert.InRange(first, 0.01f, 0.9f);
        // Four moves of 0.1 bring the alpha to full, the beam sprite sharing the reticle's alpha.
        for (int i = 1; i < 5; i++) {
            target.Reposition(new Vector3(20 + i * 0.1f, 0, 0));
        }
        Assert.True(FxKit.Alpha(target.target.transform) >= 0.999f);
        Assert.Equal(FxKit.Alpha(target.target.transform), FxKit.Alpha(target.laser.transform.GetChild(0)));
        // A jump of about 40 units restarts the fade at the same alpha as the 20-unit one, so the
        // start value does not depend on jump length.
        target.Reposition(new Vector3(-20, 0, 0));
        Assert.Equal(first, FxKit.Alpha(target.target.transform));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SoundManagerPlaysPitchedRandomClipsAndFinishedSoundsGo() {
        Stage.Managers();
        var clips = new List<AudioClip> { new AudioClip("a", 0.5f), new AudioClip("b", 0.5f) };
        for (int i = 0; i < 30; i++) {
            SoundManager.get().PlayPitchyRandom(clips);
        }
        List<AudioSource> sounds = FxKit.Children(SoundManager.get().gameObject).Select(g => g.GetComponent<AudioSource>()).ToList();
        Assert.Equal(30, sounds.Count);
        // Pitches vary within 0.9 to 1.1 and both clips get picked; ordering the distinct clips by
        // name lines them up with the list, "a" before "b".
        Assert.All(sounds, s => Assert.InRange(s.pitch, 0.9f, 1.1f));
        Assert.Equal(clips, sounds.Select(s => s.clip).Distinct().OrderBy(c => c.name));
        Assert.True(sounds.Select(s => s.pitch).Distinct().Count() > 1);
        // At 0.3 s every source plays; at 0.6 s, past the 0.5 s clips, every one is destroyed.
        Engine.Frame(0.3f);
        Assert.All(sounds, s => Assert.True(s != null && s.isPlaying));
        Engine.Frame(0.3f);
        Assert.All(sounds, s => Assert.True(s == null));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SoundManagerSkipsAClipAlreadyPlayedWithinItsThreshold() {
        Stage.Managers();
        SoundManager sound = SoundManager.get();
        AudioClip a = new AudioClip("a", 5), b = new AudioClip("b", 5);
        // After the first play of a, each flagged call adds nothing: the pitched replay, the
        // random pick from b and a, and the empty list.
        sound.Play(a, true);
        sound.PlayPitchy(a, true);
        sound.PlayRandom(new List<AudioClip> { b, a }, true);
        sound.PlayPitchyRandom(new List<AudioClip>(), true);
        Assert.Single(FxKit.Children(sound.gameObject));
        // Without the flag a plays again regardless.
        sound.Play(a);
        Assert.Equal(2, FxKit.Children(sound.gameObject).Count);
        // Once isPlayingThreshold has passed, a flagged play of a is accepted.
        Engine.Frame(sound.isPlayingThreshold + 0.01f);
        sound.PlayPitchyRandom(new List<AudioClip> { a }, true);
        Assert.Equal(3, FxKit.Children(sound.gameObject).Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TextListLaysOutClickableTextsScrollsAndLogsClicks() {
        Stage.Managers();
        GameObject item = GameObject.Prefab("Item");
        item.AddComponent<TextMesh>();
        item.AddComponent<Collider2D>();
        item.AddComponent<Clicker>();
        item.AddComponent<ClickDetector>();
        TExtjes list = new GameObject("List").AddComponent<TExtjes>();
        // textdinen is the prefab each entry of textjes is built from.
        list.textdinen = item;
        list.textjes = new List<string> { "een", "twee", "drie" };
        string hover = FxKit.Logged(() => Engine.Frame(0.1f));
        List<GameObject> texts = FxKit.Children(list.gameObject);
        Assert.Equal(list.textjes, texts.Select(t => t.GetComponent<TextMesh>().text));
        // Texts go down in list order, 6 units apart.
        Assert.Equal(new[] { 0f, -6f, -12f }, texts.Select(t => t.transform.position.y));
        Assert.All(texts, t => Assert.Same(list, t.GetComponent<Clicker>().link));
        Assert.Contains("CUSTOM HOVER", hover);

        // With the mouse far below, 0.5 s logs no hover and moves the list to y = -5, 1 unit per
        // 0.1 s frame; far above, two frames bring it back to -3.
        Input.SetMouse(new Vector3(0, -30, 0));
        string away = FxKit.Logged(() => Frames(5, 0.1f));
        Assert.DoesNotContain("CUSTOM HOVER", away);
        Assert.Equal(-5f, list.transform.position.y, 3);
        Input.SetMouse(new Vector3(0, 30, 0));
        Frames(2, 0.1f);
        Assert.Equal(-3f, list.transform.position.y, 3);

        string clicks = FxKit.Logged(() => {
            texts[1].SendMessage("OnMouseOver");
            texts[1].SendMessage("OnMouseUpAsButton");
        });
        Assert.Contains("clicker", clicks);
        Assert.Contains("hovert", clicks);
        Assert.Contains("clicked the text", clicks);
        Assert.Empty(Engine.Exceptions);
    }
}
