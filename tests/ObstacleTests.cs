/*
 * Tests how obstacles react to the ship's dummy: damage and sprite changes, coins and effects per
 * hit and per destroy, nitro dealing double damage, an indestructible wall that costs a life, and
 * popping in and out around a lifetime. It also holds the helpers the other test classes import
 * with using static. Frames advances the engine, Dumped finds what was spawned under the Dump, Off
 * disables a behaviour, and Ship and Obstacle build wired components. Tests build objects, run one
 * frame so Start methods run, then deliver collisions through SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Hitting obstacles; helpers the other game tests share.
public class ObstacleTests {
    /// <summary>
    /// With the default step, Frames(3) advances 0.15 s.
    /// </summary>
    internal static void Frames(int count, float delta = 0.05f) {
        for (int i = 0; i < count; i++) {
            Engine.Frame(delta);
        }
    }

    internal static List<GameObject> Dumped() {
        // Needs Dump.get(), which is set once Stage.Managers has run its frame.
        return FxKit.Children(Dump.get().gameObject);
    }

    internal static List<T> Dumped<T>() {
        // Children without a T give null from GetComponent and are filtered out.
        return Dumped().Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();
    }

    /// <summary>
    /// Only coins still lying in the Dump are counted; collected coins leave it.
    /// </summary>
    internal static int CoinTotal() { return Dumped<Coin>().Sum(c => c.coinValue); }

    /// <summary>
    /// Returns the same behaviour so a call can disable and assign it in one expression.
    /// </summary>
    internal static T Off<T>(T behaviour) where T : Behaviour {
        behaviour.enabled = false;
        return behaviour;
    }

    // A ship whose behaviours do not run (Attach and GoNitro work), with Game.ship set to it.
    internal static SpaceShipDummy Ship() {
        var go = new GameObject("Ship");
        SpaceShip ship = Off(go.AddComponent<SpaceShip>());
        ship.thruster1 = Off(go.AddComponent<Thruster>());
        ship.thruster2 = Off(go.AddComponent<Thruster>());
        ship.nitro = Off(go.AddComponent<Nitro>());
        ship.nitroEngageSpeed = 10;
        ship.cursor = Off(new GameObject("Cursor").AddComponent<Cursor>());
        ship.cursor.energy = Off(new GameObject("Energy").AddComponent<Energy>());
        ship.cursor.puller = Off(new GameObject("Puller").AddComponent<Puller>());
        var dummy = new GameObject("Dummy");
        dummy.AddComponent<Rigidbody2D>();
        dummy.AddComponent<Collider2D>();
        ship.dummy = dummy.AddComponent<SpaceShipDummy>();
        ship.dummy.spaceShip = ship;
        // Game.get() needs a Game to exist already, so Stage.Score must run before Ship.
        Game.get().ship = ship;
        return ship.dummy;
    }

    // An obstacle with the lists the engine would deserialize empty.
    internal static ObstacleProperties Obstacle(int health) {
        var go = new GameObject("Rock");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Collider2D>();
        ObstacleProperties op = go.AddComponent<ObstacleProperties>();
        op.health = health;
        op.drops = new List<GameObject>();
        op.hitSounds = new List<AudioClip>();
        op.destorySounds = new List<AudioClip>();
        op.popupSounds = new List<AudioClip>();
        op.popoutSounds = new List<AudioClip>();
        op.spritesDamage0 = new List<Sprite>();
        op.spritesDamage1 = new List<Sprite>();
        op.spritesDamage2 = new List<Sprite>();
        op.spritesDamage3 = new List<Sprite>();
        return op;
    }

    // The collision the physics engine would report, then frames past the dummy's 0.1 s cooldown.
    internal static void Hit(SpaceShipDummy dummy, ObstacleProperties op) {
        // The contact point is the obstacle's own position.
        dummy.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(op.collider2D, op.transform.position));
        Frames(3);
    }

    [Fact]
    public void SpaceShipDummy_HitsDamageThenDestroyAnObstacleWithRewards() {
        Stage.Managers();
        Score score = Stage.Score();
        Game.get().StartGame();
        SpaceShipDummy dummy = Ship();
        ObstacleProperties rock = Obstacle(2);
        rock.pointsForHit = 10;
        rock.pointsForDestroy = 25;
        rock.destroyIncreasesMultiplier = true;
        rock.color = Color.red;
        rock.spritesDamage0.Add(new Sprite("whole"));
        rock.spritesDamage1.Add(new Sprite("cracked"));
        rock.hitEffect = GameObject.Prefab("HitEffect");
        rock.destroyEffect = GameObject.Prefab("DestroyEffect");
        rock.destroyEffect.AddComponent<ParticleSystem>();
        rock.drops.Add(GameObject.Prefab("Drop"));
        // With dropChance 1 the test expects the drop on every destroy.
        rock.dropChance = 1;
        int spawned = 0, hits = 0, destroyed = 0;
        rock.Spawned += (s, e) => spawned++;
        rock.Hit += (s, e) => hits++;
        rock.Destroyed += (s, e) => destroyed++;
        Frames(1);
        Assert.Equal(1, spawned);
        Assert.Equal("whole", rock.GetComponent<SpriteRenderer>().sprite.name);

        Hit(dummy, rock);
        // The first hit takes health from 2 to 1, swaps to the damage-1 sprite and pays
        // pointsForHit, which is 10 coins.
        Assert.Equal(1, rock.health);
        Assert.Equal(1, hits);
        Assert.Equal("cracked", rock.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(rock.pointsForHit, CoinTotal());
        Assert.Contains(Dumped(), g => g.name == "HitEffect(Clone)");

        // The color is read before the hit that destroys the rock.
        Color color = rock.color;
        Hit(dummy, rock);
        Assert.True(rock == null);
        Assert.Equal(1, destroyed);
        // The destroying hit raises Destroyed but not Hit, so the total of 35 is 10 for the first
        // hit plus 25 for the destroy.
        Assert.Equal(1, hits);
        Assert.Equal(rock.pointsForHit + rock.pointsForDestroy, CoinTotal());
        // With destroyIncreasesMultiplier set, destroying the rock raises the multiplier from 1x
        // to 2x.
        Assert.Equal("2x", score.goTextMultiplier.GetComponent<TextMesh>().text);
        Assert.Equal(color, Dumped<ParticleSystem>().Single().startColor);
        Assert.Contains(Dumped(), g => g.name == "Drop(Clone)");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HandleHit_NitroDealsTwoDamageButPaysOnlyTheHealthTaken() {
        Stage.Managers();
        Stage.Score();
        SpaceShipDummy dummy = Ship();
        ObstacleProperties rock = Obstacle(3);
        rock.pointsForHit = 10;
        Frames(1);
        // After both calls the ship must report IsNitro.
        dummy.spaceShip.GoNitro();
        dummy.spaceShip.GoNitro();
        Assert.True(dummy.spaceShip.IsNitro());

        Hit(dummy, rock);
        Assert.Equal(1, rock.health);
        // Nitro takes health from 3 to 1 and pays for the two points of health taken, 2 × 10.
        Assert.Equal(2 * rock.pointsForHit, CoinTotal());
        Hit(dummy, rock);
        Assert.Equal(0, rock.health);
        Assert.True(rock == null);
        // The second hit destroys the rock, and the destroy pays pointsForDestroy, left at 0 here,
        // so the total stays at 20.
        Assert.Equal(2 * rock.pointsForHit, CoinTotal());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HandleHit_IndestructibleKillerKeepsItsHealthAndCostsALife() {
        Stage.Managers();
        Score score = Stage.Score();
        Game.get().StartGame();
        SpaceShipDummy dummy = Ship();
        ObstacleProperties wall = Obstacle(5);
        wall.indistructable = true;
        wall.hitKillsPlayer = true;
        int died = 0;
        Game.get().PlayerDied += (s, e) => died++;
        Frames(1);
        int lives = Game.Health;

        Hit(dummy, wall);
        // An indestructible wall keeps its health of 5 and stays in the scene. The kill still
        // costs a life, updates the label and disables the dummy's collider.
        Assert.Equal(5, wall.health);
        Assert.True(wall != null);
        Assert.Equal(1, died);
        Assert.Equal(lives - 1, Game.Health);
        Assert.Equal("x" + Game.Health, score.lifeCounter.GetComponent<TextMesh>().text);
        Assert.False(dummy.collider2D.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ObstacleProperties_PopsInThenPopsOutWhenItsLifetimeEnds() {
        Stage.Managers();
        ObstacleProperties rock = Obstacle(1);
        rock.popupAnimated = true;
        rock.hasLifetime = true;
        rock.minLifeTime = rock.maxLifeTime = 3;
        Vector3 size = rock.transform.localScale = new Vector3(2, 2, 1);
        int spawned = 0, destroyed = 0;
        rock.Spawned += (s, e) => spawned++;
        rock.Destroyed += (s, e) => destroyed++;
        Frames(1);
        // One frame in, the pop-up animation starts from scale 0 and Spawned has not fired yet.
        Assert.Equal(0, rock.transform.localScale.x, 3);
        Assert.Equal(0, spawned);

        // By 2.2 s the pop-in has finished: Spawned fired once and the 2 by 2 scale is back.
        Frames(43);
        Assert.Equal(1, spawned);
        Assert.Equal(size.x, rock.transform.localScale.x, 3);
        Assert.Equal(0, destroyed);
        // After 80 frames, 4 s in all, the 3 s lifetime and the pop-out are over and the rock is
        // gone.
        Frames(36);
        Assert.Equal(1, destroyed);
        Assert.True(rock == null);
        Assert.Empty(Engine.Exceptions);
    }
}
