// The example doing the engine's part: starts the game on the stand-in, runs frames with scripted input and reports the collisions physics would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The stand-in detects no collisions, so this reports them: the ship striking an obstacle (carried
// there, it bounces off) and pickups touching the mothership.
static class Program {
	/// <summary>
	/// The scene built once at the start of Main. Every helper reads its objects from here, so it
	/// must exist before any Run, Strike or Catch.
	/// </summary>
	static Scene s;
	/// <summary>
	/// built is set by ObstacleManager.Built, and Main clears it before each wait for a new level.
	/// won and over are set by GameWon and GameOver and are never cleared. chase decides whether
	/// Catch steers the mouse under falling pickups.
	/// </summary>
	static bool built, won, over, chase;
	/// <summary>
	/// Colliders found on the mothership's line after the previous frame. Catch compares against
	/// this list, so a pickup is counted and messaged once when it first touches, not on every
	/// frame it stays.
	/// </summary>
	static List<Collider2D> touching = new List<Collider2D>();
	static int coins, energyDrops, lifeDrops;

	static void Main() {
		var clock = System.Diagnostics.Stopwatch.StartNew();
		s = Scene.Build();
		// Subscribed before any frame is run, so the first build is not missed.
		s.obstacleManager.Built += (o, e) => built = true;
		s.game.GameWon += (o, e) => won = true;
		s.game.GameOver += (o, e) => over = true;

		// Waits at most 600 frames, which is 10 s at the fixed 1/60 s step. If the level is never
		// built, the script carries on anyway.
		Until(() => built, 600);
		Status("level built");

		Input.SetMouse(new Vector3(10, -10));
		Input.SetButton(0, true);
		Run(20);
		Input.SetButton(0, false);
		Run(20);
		Status("mouse moved, button released: ship launched");

		chase = true;
		// Only non-chart obstacles, at most 12, in the bottom-up order Obstacles returns. After
		// each one the ship is sent back to strike the mothership.
		foreach (ObstacleProperties o in Obstacles().Where(o => !IsChart(o)).Take(12)) {
			Strike(o);
			Run(8);
			Strike(s.mothership);
			Run(8);
		}
		Run(120);
		Status("ship struck 12 obstacles, bouncing off the mothership in between");

		// With chase off, Catch leaves the mouse where it is set below.
		chase = false;
		Input.SetMouse(new Vector3(-40, 30));
		Input.SetButton(0, true);
		Run(45);
		Status("left button held: pulling");
		// Button 1 is pressed while button 0 is still held.
		Input.SetButton(1, true);
		Run(20);
		foreach (ObstacleProperties o in Obstacles().Where(o => !IsChart(o)).Take(6)) {
			Strike(o);
			Run(4);
		}
		Status("both buttons held: nitro " + (s.ship.IsNitro() ? "on" : "off") + ", struck 6");
		Input.SetButton(0, false);
		Input.SetButton(1, false);

		chase = true;
		// The list is taken once. Strikes may destroy charts, so later passes rely on Strike
		// ignoring null, and the report below filters nulls out.
		List<ObstacleProperties> charts = Obstacles().Where(IsChart).ToList();
		for (int i = 0; i < 5; i++) {
			foreach (ObstacleProperties c in charts) {
				Strike(c);
				Run(4);
			}
		}
		Run(200);
		foreach (ObstacleProperties c in charts.Where(c => c != null)) {
			Console.WriteLine("  chart shows: " + Shown(c));
		}
		Status("charts struck 5 times each");

		// Each pass rescans, so destroyed obstacles drop out. It stops after 40 passes or once
		// GameWon has fired.
		for (int i = 0; i < 40 && !won; i++) {
			foreach (ObstacleProperties o in Obstacles()) {
				Strike(o);
				Run(6);
			}
			Run(30);
		}
		Status("level cleared");
		// Cleared so that Until waits for the next Built event, not the one already seen.
		built = false;
		Until(() => built, 600);
		Run(60);
		Status("next level built");

		for (int i = 0; i < 60 && !over; i++) {
			Input.SetButton(0, true);
			Run(2);
			Input.SetButton(0, false);
			Run(2);
			// Scene sets the floor to kill the player on a hit, so each round should cost a life.
			// The loop stops at GameOver or after 60 rounds.
			Strike(s.floor);
			Run(10);
		}
		Status("ship launched and hit the floor until game over");
		built = false;
		Until(() => built, 600);
		Run(60);
		Status("level played again");

		Console.WriteLine("Engine.Exceptions: " + Engine.Exceptions.Count + ", run time " + clock.Elapsed.TotalSeconds.ToString("F1") + " s");
	}

	static void Run(int frames) {
		for (int i = 0; i < frames; i++) {
			// A fixed step of 1/60 s, so 60 frames make one simulated second.
			Engine.Frame(1 / 60f);
			Catch();
		}
	}

	static void Until(Func<bool> done, int maxFrames) {
		// done is checked before each frame, so a condition that is already true runs no frames.
		for (int i = 0; i < maxFrames && !done(); i++) {
			Run(1);
		}
	}

	// The ship strikes from the side it is on and bounces off, while its collider is on.
	static void Strike(Component obstacle) {
		if (obstacle == null || !s.dummy.collider2D.enabled) {
			return;
		}
		Collider2D c = obstacle.GetComponent<Collider2D>();
		Vector3 at = c.transform.position;
		Bounds b = c.bounds;
		Rigidbody2D body = s.dummy.rigidbody2D;
		// +1 when the dummy is above the obstacle's centre, otherwise -1, including when they are
		// level.
		float side = s.dummy.transform.position.y > at.y ? 1 : -1;
		// Obstacle at (10, 20) with bounds y 19..21 and the dummy at y 30: side 1, point (10, 21),
		// and the dummy moves to (10, 21.5).
		var point = new Vector2(at.x, side > 0 ? b.max.y : b.min.y);
		s.dummy.transform.position = point + new Vector2(0, side * .5f);
		// Vertical speed is turned to point away from the obstacle and keeps its size; horizontal
		// speed is kept. Example: (3, -8) above the obstacle becomes (3, 8).
		body.velocity = new Vector2(body.velocity.x, side * Mathf.Abs(body.velocity.y));
		// Sent after the move, so the handler sees the ship at the contact.
		s.dummy.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(c, point));
	}

	// After each frame the player (when chasing) moves under the next falling pickup, and physics
	// reports what has just come to touch the mothership.
	static void Catch() {
		Collider2D ms = s.mothership.collider2D;
		Bounds b = ms.bounds;
		float y = ms.transform.position.y;
		if (chase) {
			// Scans x -70..70 three units above the mothership's top and takes the first pickup in
			// LinecastAll's order. The mouse goes to that pickup's x at the mothership's height.
			Collider2D next = Cast(-70, 70, b.max.y + 3).FirstOrDefault(IsPickup);
			if (next != null) {
				Input.SetMouse(new Vector3(next.transform.position.x, y));
			}
		}
		// A line at the mothership's centre height across its width, with the mothership itself
		// excluded.
		List<Collider2D> now = Cast(b.min.x, b.max.x, y).Where(c => c != ms).ToList();
		foreach (Collider2D c in now.Except(touching)) {
			coins += c.GetComponent<Coin>() != null ? 1 : 0;
			energyDrops += c.GetComponent<EnergyDrop>() != null ? 1 : 0;
			lifeDrops += c.GetComponent<LifeDrop>() != null ? 1 : 0;
			c.gameObject.SendMessage("OnTriggerEnter2D", ms);
		}
		touching = now;
	}

	static IEnumerable<Collider2D> Cast(float x0, float x1, float y) {
		return Physics2D.LinecastAll(new Vector2(x0, y), new Vector2(x1, y)).Select(h => h.collider);
	}

	static bool IsPickup(Collider2D c) {
		return c.GetComponent<Coin>() != null || c.GetComponent<EnergyDrop>() != null || c.GetComponent<LifeDrop>() != null;
	}

	static bool IsChart(ObstacleProperties o) {
		return o.GetComponent<BasePie>() != null;
	}

	// The obstacles in the level's area, row by row from the bottom, as physics finds them.
	static List<ObstacleProperties> Obstacles() {
		// Horizontal lines one unit apart, 2 units beyond the bounds on every side. For bounds y
		// 0..50 that is 55 lines, from -2 to 52.
		Bounds level = s.obstacleManager.levelBounds;
		var found = new List<ObstacleProperties>();
		for (float y = level.min.y - 2; y <= level.max.y + 2; y++) {
			foreach (Collider2D c in Cast(level.min.x - 2, level.max.x + 2, y)) {
				ObstacleProperties o = c.GetComponent<ObstacleProperties>();
				// An obstacle crossing several lines is listed once, at its lowest line.
				if (o != null && !found.Contains(o)) {
					found.Add(o);
				}
			}
		}
		return found;
	}

	static string T(GameObject text) {
		return text.GetComponent<TextMesh>().text;
	}

	static string Shown(ObstacleProperties chart) {
		// A chart without PieChart is taken to have PieGraph.
		PieChart pc = chart.GetComponent<PieChart>();
		if (pc != null) {
			return T(pc.categoryText) + " " + T(pc.yearText) + ": " + T(pc.meKey) + " " + T(pc.meValue) + " (min " + T(pc.minKey) + " "
				+ T(pc.minValue) + ", max " + T(pc.maxKey) + " " + T(pc.maxValue) + ")";
		}
		PieGraph pg = chart.GetComponent<PieGraph>();
		return T(pg.categoryText) + " " + T(pg.titleText) + " " + T(pg.rangeText) + ": " + T(pg.minText) + " to " + T(pg.maxText);
	}

	static void Status(string phase) {
		// Each Status does a full Obstacles scan to count what is left.
		Console.WriteLine("== " + phase + ": won " + Game.IsWon + ", health " + Game.Health + " (shows " + T(s.score.lifeCounter)
			+ "), points " + T(s.score.goTextPoints) + ", multiplier " + T(s.score.goTextMultiplier) + ", energy "
			+ s.energy.Current.ToString("F2") + ", obstacles left " + Obstacles().Count + " ("
			+ (s.obstacleManager.PercentComplete * 100).ToString("F0") + "% done), caught " + coins + " coins, "
			+ energyDrops + " energy, " + lifeDrops + " life");
	}
}
