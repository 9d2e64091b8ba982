/*
 * Runs one long scenario on the scene Scene.Build creates, driven through Input's mouse, buttons
 * and keys: docking under the mouse, charging and launching, pulling toward the cursor, nitro,
 * slow time, following the dummy, and ending the game with Space. The steps share one scene, so
 * each one depends on the state the one before leaves.
 */
using UnityEngine;
using Xunit;
using static ObstacleTests;

// The mothership, the ship, the cursor and the target, driven by mouse and keys, on the
// example's scene.
public class ShipTests {
    [Fact]
    public void Mothership_FollowsTheMouseThenLaunchesPullsBoostsAndDocksTheShip() {
        Engine.Reset();
        Scene s = Scene.Build();
        SpaceShip ship = s.ship;
        Rigidbody2D body = s.dummy.rigidbody2D;
        var rock = new GameObject("Rock");
        rock.transform.position = new Vector3(10, -3, 0);
        rock.transform.localScale = new Vector3(2, 2, 1);
        // The rock lies under the mouse's x, so the target must snap to the bottom of its bounds.
        Collider2D ahead = rock.AddComponent<Collider2D>();

        Input.SetMouse(new Vector3(10, 0, 0));
        Frames(2);
        Assert.Equal(10, s.mothership.transform.position.x);
        Assert.InRange(s.cursor.transform.position.x, 1, 9.9f);
        // While docked, the dummy rides 4 units above the mothership with its collider off and the
        // energy hidden.
        Assert.Equal(s.mothership.transform.position + Vector3.up * 4, s.dummy.transform.position);
        Assert.False(s.dummy.collider2D.enabled);
        Assert.False(s.energy.gameObject.activeSelf);
        Assert.Equal(10, s.target.transform.position.x, 3);
        Assert.Equal(ahead.bounds.min.y, s.target.transform.position.y, 3);

        // Holding button 0 charges and drains energy; releasing it launches the ship above the
        // dock at exactly ship.Velocity.
        Input.SetButton(0, true);
        Frames(2);
        float charged = s.energy.Current;
        Assert.True(charged < 1);
        Input.SetButton(0, false);
        Frames(5);
        Assert.True(s.dummy.collider2D.enabled);
        Assert.True(s.energy.gameObject.activeSelf);
        Assert.True(s.dummy.transform.position.y > s.mothership.transform.position.y + 4);
        Assert.Equal(ship.Velocity, body.velocity.magnitude, 2);

        // With the mouse far to the left, pulling turns the velocity negative in x but keeps the
        // same speed.
        Input.SetMouse(new Vector3(-40, 0, 0));
        Input.SetButton(0, true);
        SpriteRenderer beam = s.cursor.puller.pullSprite.GetComponent<SpriteRenderer>();
        Frames(4);
        float faint = beam.color.a;
        Frames(4);
        Assert.True(beam.color.a > faint);
        Assert.True(body.velocity.x < 0);
        Assert.Equal(ship.Velocity, body.velocity.magnitude, 2);
        Assert.True(s.energy.Current < charged);
        // Button 1 engages nitro, which lifts the speed above ship.Velocity.
        Input.SetButton(1, true);
        Frames(8);
        Assert.True(ship.IsNitro());
        Assert.True(body.velocity.magnitude > ship.Velocity);
        Input.SetButton(0, false);
        Input.SetButton(1, false);

        Input.SetKey(KeyCode.DownArrow, true);
        Frames(3);
        float slow = Time.timeScale;
        Assert.True(slow < 1);
        Input.SetKey(KeyCode.DownArrow, false);
        Frames(3);
        // Holding the down arrow lowers timeScale, and letting go brings it back up toward 1.
        Assert.InRange(Time.timeScale, slow + 0.01f, 1);

        // Where the aim rays meet nothing, the ship still follows its dummy.
        s.dummy.transform.position = new Vector3(1000, 20, 0);
        body.velocity = new Vector2(50, 0);
        Frames(15);
        Assert.InRange(Vector3.Distance(ship.spaceShip.transform.position, s.dummy.transform.position), 0, 10);

        int over = 0;
        s.game.GameOver += (o, e) => over++;
        // Update sees the press and the next physics step acts on it, once.
        Input.SetKey(KeyCode.Space, true);
        Frames(2);
        // GameOver fires once and Health ends at 0.
        Assert.Equal(1, over);
        Assert.Equal(0, Game.Health);
        Assert.False(s.dummy.collider2D.enabled);
        Assert.Empty(Engine.Exceptions);
    }
}
