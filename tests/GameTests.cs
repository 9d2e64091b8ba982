/*
 * Drives the game's components frame by frame through Engine.Frame and checks what they report:
 * the maps the startup script logs, pickups feeding score, energy and lives, how coin spawning
 * rounds points, the multiplier cap, and the score display animating and then resetting. Each test
 * starts from Engine.Reset, directly or through Stage.Managers, so objects from earlier tests
 * don't carry over. Spawned coins and jump texts are found as children of the Dump object through
 * the statically imported ObstacleTests helpers, so the assertions read the scene rather than
 * internal counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static ObstacleTests;

// The startup script, pickups and the score.
public class GameTests {
    // Records each line the game logs, so a multi-line map stays one entry.
    internal class LogRecorder : StringWriter {
        public readonly List<string> Lines = new List<string>();
        /// <summary>
        /// Only WriteLine(string) is overridden, so a message whose string holds several newlines
        /// is stored as one entry, which the map filter below depends on.
        /// </summary>
        public override void WriteLine(string value) { Lines.Add(value); }
    }

    [Fact]
    public void StartupScript_LogsTheDutchMapBeforeAndAfterRemovingADiamond() {
        Engine.Reset();
        new GameObject("Startup").AddComponent<StartupScript>();
        var log = new LogRecorder();
        TextWriter stdout = Console.Out;
        // Output is redirected only for the single frame, and the finally block restores it even
        // if the frame throws, so later tests still write to the real console.
        Console.SetOut(log);
        try {
            Engine.Frame(0.02f);
        } finally {
            Console.SetOut(stdout);
        }
        Assert.Empty(Engine.Exceptions);
        // A map is a multi-line entry made only of '#', '-', spaces, CR and LF; single-line
        // messages and lines with any other character are dropped.
        List<string> maps = log.Lines.Where(l => l.Contains('\n') && l.All(c => "#- \r\n".Contains(c))).ToList();
        Assert.Equal(2, maps.Count);
        Assert.Equal(maps[0].Length, maps[1].Length);
        // Both maps have the same size, and the later one has fewer '#' cells, so removing the
        // diamond cleared at least one of them.
        Assert.True(maps[1].Count(c => c == '#') < maps[0].Count(c => c == '#'));
    }

    /// <summary>
    /// The Mothership behaviour is disabled so it stays put; the returned collider is what pickups
    /// are told they touched.
    /// </summary>
    static Collider2D Mothership() {
        var go = new GameObject("Mothership");
        Off(go.AddComponent<Mothership>());
        return go.AddComponent<Collider2D>();
    }

    static GameObject Pickup(string name) {
        var go = new GameObject(name);
        go.AddComponent<Collider2D>();
        return go;
    }

    static string Text(GameObject go) { return go.GetComponent<TextMesh>().text; }

    /// <summary>
    /// Collects the text of every JumpText under the Dump, in the Dump's child order.
    /// </summary>
    static List<string> JumpTexts() { return Dumped<JumpText>().Select(j => Text(j.gameObject)).ToList(); }

    [Fact]
    public void Pickups_CoinsEnergyAndLifeReachScoreEnergyAndLives() {
        Stage.Managers();
        Score score = Stage.Score();
        Energy energy = Off(new GameObject("Energy").AddComponent<Energy>());
        energy.indicator = Off(energy.gameObject.AddComponent<EnergyIndicator>());
        Collider2D hull = Mothership();
        // How the 40 points split into coins depends on CoinManager.coinTypes, so the expected
        // total is read back with CoinTotal after a frame rather than assumed to be 40.
        CoinManager.get().SpawnCoins(40, Vector3.zero);
        GameObject energyDrop = Pickup("EnergyDrop"), lifeDrop = Pickup("LifeDrop");
        energyDrop.AddComponent<EnergyDrop>().collectEffect = GameObject.Prefab("Collected");
        lifeDrop.AddComponent<LifeDrop>().collectEffect = GameObject.Prefab("Collected");
        Frames(1);
        int total = CoinTotal(), lives = Game.Health;
        // Spends half the energy first so the energy drop's gain has room to show.
        energy.Consume(0.5f);
        float before = energy.Current;

        foreach (Coin coin in Dumped<Coin>()) {
            coin.gameObject.SendMessage("OnTriggerEnter2D", hull);
        }
        energyDrop.SendMessage("OnTriggerEnter2D", hull);
        lifeDrop.SendMessage("OnTriggerEnter2D", hull);
        Frames(1);
        Assert.Empty(Dumped<Coin>());
        // Destroyed objects compare equal to null, so this checks that both drops removed
        // themselves on pickup.
        Assert.True(energyDrop == null && lifeDrop == null);
        Assert.Equal(string.Format("{0:n0}", total), Text(score.goTextPoints));
        // Only all-digit jump texts are coin payouts, which leaves out the "Energy" and "+1UP"
        // texts checked below.
        Assert.Equal(total, JumpTexts().Where(t => t.All(char.IsDigit)).Sum(int.Parse));
        Assert.Equal(before + 0.4f, energy.Current, 4);
        Assert.Equal(lives + 1, Game.Health);
        Assert.Equal("x" + Game.Health, Text(score.lifeCounter));
        Assert.Contains("Energy", JumpTexts());
        Assert.Contains("+1UP", JumpTexts());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SpawnCoins_PaysThePointsRoundedToTheSmallestCoin() {
        Stage.Managers();
        // Pairs of (points requested, value expected). The expected values fit rounding to the
        // nearest 5: 2 pays 0, 3 pays 5, 22 pays 20, 23 pays 25, and a negative request pays
        // nothing.
        var cases = new[] { (2, 0), (3, 5), (22, 20), (23, 25), (500, 500), (-7, 0) };
        for (int i = 0; i < cases.Length; i++) {
            // Each case spawns at its own x so its coins can be grouped by position afterwards.
            CoinManager.get().SpawnCoins(cases[i].Item1, new Vector3(i, 0, 0));
        }
        Frames(1);
        for (int i = 0; i < cases.Length; i++) {
            Assert.Equal(cases[i].Item2, Dumped<Coin>().Where(c => c.transform.position.x == i).Sum(c => c.coinValue));
        }
        Assert.All(Dumped<Coin>(), c => Assert.Contains(c.coinValue, CoinManager.get().coinTypes));
    }

    [Fact]
    public void Coin_PaysItsValueTimesTheMultiplierCappedAtTheMaximum() {
        Stage.Managers();
        Score score = Stage.Score();
        Collider2D hull = Mothership();
        // Six increments with Stage's maxMultiplier of 4 overshoot the cap, and the label must
        // still read "4x".
        for (int i = 0; i < score.maxMultiplier + 2; i++) {
            score.IncreaseMultiplier();
        }
        CoinManager.get().SpawnCoins(50, Vector3.zero);
        Frames(1);
        Coin coin = Dumped<Coin>().First();
        coin.gameObject.SendMessage("OnTriggerEnter2D", hull);
        Frames(1);
        int paid = coin.coinValue * score.maxMultiplier;
        Assert.Equal(score.maxMultiplier + "x", Text(score.goTextMultiplier));
        Assert.Equal(paid.ToString(), JumpTexts().Single());
        Assert.Equal(string.Format("{0:n0}", paid), Text(score.goTextPoints));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Score_ConvergesOnThePointsAndResetsWhenALevelStarts() {
        Stage.Managers();
        Score score = Stage.Score();
        Renderer points = score.goTextPoints.renderer;
        Frames(1);
        int hiddenOrder = points.sortingOrder;
        Assert.Equal("1x", Text(score.goTextMultiplier));
        Assert.Equal("x" + Game.Health, Text(score.lifeCounter));

        score.IncreaseMultiplier();
        // The returned amount already includes the 2x multiplier and is what the label must reach.
        int paid = score.AddPoints(100);
        Engine.Frame(0.01f);
        float shown = float.Parse(Text(score.goTextPoints));
        // After 0.01 s the number is still counting up, strictly between 0 and the amount paid,
        // and the label has moved above its resting sorting order.
        Assert.InRange(shown, 1, paid - 1);
        Assert.True(points.sortingOrder > hiddenOrder);
        Frames(5);
        Assert.Equal(string.Format("{0:n0}", paid), Text(score.goTextPoints));
        Assert.Equal("2x", Text(score.goTextMultiplier));

        // StartGame must bring the points back to 0, the multiplier to 1x and the label to its
        // original sorting order.
        Game.get().StartGame();
        Frames(5);
        Assert.Equal("0", Text(score.goTextPoints));
        Assert.Equal("1x", Text(score.goTextMultiplier));
        Assert.Equal(hiddenOrder, points.sortingOrder);
        Assert.Empty(Engine.Exceptions);
    }
}
