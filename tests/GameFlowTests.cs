/*
 * Plays the game end to end on a scene from Scene.Build, and every test begins with Play, then
 * drives the game only through collision messages and frames. Bump sends the dummy two
 * OnCollisionEnter2D messages, one against an obstacle and one against a spare bumper collider,
 * and Smash repeats Bump until an obstacle's health is gone. Level reads the obstacles back as
 * children of the obstacle manager, and Diamonds keeps those without a BasePie. The tests count
 * the game's events to check wins, deaths and rebuilt levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ObstacleTests;

// The game loads, builds, wins and loses levels, on the example's scene.
public class GameFlowTests {
    /// <summary>
    /// Set by Play, which each test calls first.
    /// </summary>
    Scene s;
    Collider2D bumper;

    // The scene, and 2.5 s for the game to build the level and pop it in.
    void Play() {
        Engine.Reset();
        s = Scene.Build();
        bumper = new GameObject("Bumper").AddComponent<Collider2D>();
        Frames(50);
    }

    List<ObstacleProperties> Level() {
        return FxKit.Children(s.obstacleManager.gameObject).Select(g => g.GetComponent<ObstacleProperties>()).ToList();
    }

    List<ObstacleProperties> Diamonds() { return Level().Where(o => o.GetComponent<BasePie>() == null).ToList(); }

    // A collision with the obstacle, then one with the bumper so the next one counts at once.
    void Bump(ObstacleProperties op) {
        // The collision carries the obstacle's collider and its position as contact point.
        s.dummy.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(op.collider2D, op.transform.position));
        s.dummy.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(bumper, Vector2.zero));
    }

    void Smash(IEnumerable<ObstacleProperties> obstacles) {
        foreach (ObstacleProperties op in obstacles) {
            while (op.health > 0) {
                Bump(op);
            }
        }
    }

    [Fact]
    public void Game_BuildsTheLevelAndAClearedLevelWinsOnceThenTheNextIsBuilt() {
        Play();
        int started = 0, won = 0;
        s.game.GameStarted += (o, e) => started++;
        s.game.GameWon += (o, e) => won++;
        List<ObstacleProperties> level = Level();
        Assert.Contains(level, o => o.GetComponent<PieGraph>() != null);
        Assert.Contains(level, o => o.GetComponent<PieChart>() != null);
        // A fresh level uses from two up to the manager's colours count, none white.
        Assert.InRange(level.Select(o => o.color).Distinct().Count(), 2, s.obstacleManager.colors);
        Assert.DoesNotContain(level, o => o.color == Color.white);
        Assert.Equal(0, s.obstacleManager.PercentComplete);
        Assert.Equal(s.ship.startVelocity, s.ship.Velocity);

        List<ObstacleProperties> half = Diamonds().Take(level.Count / 2).ToList();
        Smash(half);
        Frames(1);
        // Completion is the smashed share of the starting obstacles, so 5 of 10 reads 0.5; the
        // ship has gained at least 1 but not passed endVelocity.
        Assert.Equal(half.Count / (float)level.Count, s.obstacleManager.PercentComplete, 4);
        Assert.InRange(s.ship.Velocity, s.ship.startVelocity + 1, s.ship.endVelocity);

        // Up to 100 rounds of bumping all that remains, four frames each, until the level is empty
        // and counted as won once.
        for (int round = 0; round < 100 && Level().Count > 0; round++) {
            Level().ForEach(Bump);
            Frames(4);
        }
        Assert.Empty(Level());
        Assert.Equal(1, won);
        int lives = Game.Health;
        // A floor hit after the win costs no life, and the next level is announced on the console
        // within 60 frames.
        Hit(s.dummy, s.floor);
        Assert.Equal(lives, Game.Health);
        Assert.Equal(0, started);
        Assert.Contains("Level 2:", FxKit.Logged(() => Frames(60)));
        Assert.Equal(1, started);
        Assert.Equal(1, won);
        Assert.NotEmpty(Level());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Game_LosingEveryLifeIsGameOverNotAWinAndTheLevelIsPlayedAgain() {
        Play();
        int started = 0, won = 0, over = 0, died = 0;
        s.game.GameStarted += (o, e) => started++;
        s.game.GameWon += (o, e) => won++;
        s.game.GameOver += (o, e) => over++;
        s.game.PlayerDied += (o, e) => died++;
        int lives = Game.Health;

        // Each floor hit costs a life and raises PlayerDied; one more at zero raises GameOver once
        // and no win.
        Hit(s.dummy, s.floor);
        Assert.Equal(1, died);
        Assert.Equal(lives - 1, Game.Health);
        for (int i = 0; i < 10 && Game.Health > 0; i++) {
            Hit(s.dummy, s.floor);
        }
        Assert.Equal(lives, died);
        Hit(s.dummy, s.floor);
        Assert.Equal(0, Game.Health);
        Assert.Equal(1, over);
        // After 45 frames the level is cleared but not rebuilt; by 65 it is rebuilt with lives
        // full.
        Frames(45);
        Assert.Empty(Level());
        Assert.Equal(0, started);
        Frames(20);
        Assert.Equal(1, started);
        Assert.Equal(lives, Game.Health);
        Assert.NotEmpty(Level());
        Assert.Equal(0, won);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ObstacleManager_ClearsOnceOnlyFactsRemain() {
        Play();
        int won = 0;
        s.game.GameWon += (o, e) => won++;
        // A chart that goes first leaves the count of the others right.
        Level().First(o => o.GetComponent<BasePie>() != null).PopOut(true, true);
        Frames(30);
        List<ObstacleProperties> diamonds = Diamonds();
        // All diamonds but one win nothing; the last brings the single win.
        Smash(diamonds.Skip(1));
        Frames(1);
        Assert.Equal(0, won);
        Smash(diamonds.Take(1));
        Frames(1);
        Assert.Equal(1, won);
    }
}
