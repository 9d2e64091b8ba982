// The example doing the engine's part: the game's scene, built in code as the scene file would hold it.
using System.Collections.Generic;
using UnityEngine;

// A 60x25-cell level of 2x2-unit cells (x -60..60, y 0..50) within walls, ceiling and floor, the
// mothership below at y -10. Scene objects are built inactive and activated in order at the end,
// so Awake sees their fields as after loading a scene file.
public class Scene {
	/// <summary>
	/// Handles to the built objects, filled in by Build, so the driver can reach components without
	/// searching.
	/// </summary>
	public Camera camera;
	public CameraManager cameraManager;
	public Dump dump;
	public SoundManager soundManager;
	public Score score;
	public CoinManager coinManager;
	public JumpTextManager jumpTextManager;
	public Cursor cursor;
	public Energy energy;
	public Mothership mothership;
	public SpaceShip ship;
	public SpaceShipDummy dummy;
	public Target target;
	public ObstacleManager obstacleManager;
	/// <summary>
	/// Left wall, right wall and ceiling. The floor is kept apart because it is set to kill the
	/// player.
	/// </summary>
	public List<ObstacleProperties> walls = new List<ObstacleProperties>();
	public ObstacleProperties floor;
	public Game game;
	public StartupScript startup;

	/// <summary>
	/// Every top-level object made by Root, in creation order. Build activates them in this order
	/// at its end, so their Awake calls run in the same order.
	/// </summary>
	readonly List<GameObject> roots = new List<GameObject>();
	/// <summary>
	/// Field initialisers, so these lists exist before Build's body runs. Every obstacle made by
	/// Obstacle shares the same lists.
	/// </summary>
	readonly List<AudioClip> hitClips = Clips(.3f, "hit1", "hit2"), breakClips = Clips(.5f, "break"),
		popClips = Clips(.2f, "pop"), pickClips = Clips(.4f, "coin1", "coin2");
	readonly Material chartMaterial = new Material("chart"), frameMaterial = new Material("text frame");
	/// <summary>
	/// Set at the start of Build because Obstacle reads flash and sparks, and Label reads
	/// textFrame. Building the effect prefabs later would leave those references null.
	/// </summary>
	GameObject flash, sparks, textFrame;

	public static Scene Build() {
		var s = new Scene();

		// Effect prefabs.
		s.flash = Sprited(Prefab("Flash"));
		Flash fl = s.flash.AddComponent<Flash>();
		fl.minSize = .8f;
		fl.maxSize = 1.5f;
		s.sparks = Prefab("Sparks");
		s.sparks.AddComponent<ParticleSystem>();
		s.sparks.AddComponent<RandomParticleColors>();
		// Sparks remove themselves after 0.5 to 1 time units, and Boom after 1 to 1.5.
		RemoveAfter(s.sparks, .5f, 1);
		GameObject boom = Prefab("Boom");
		boom.AddComponent<ParticleSystem>();
		boom.AddComponent<RandomParticleColors>();
		RemoveAfter(boom, 1, 1.5f);
		// Children are made before their components, under the inactive prefab.
		Sprited(Child(boom, "Fire")).AddComponent<FireScaler>();
		Sprited(Child(boom, "Flash")).AddComponent<Flash>().maxSize = 2;
		GameObject explosion = Sprited(Prefab("Explosion"));
		explosion.AddComponent<Explosion>();
		GameObject explosions = Prefab("Explosions");
		explosions.AddComponent<Explosions>().explosionsPrefab = explosion;
		explosions.AddComponent<RemoveAtOnce>();
		GameObject smoke = Prefab("Smoke");
		smoke.AddComponent<ParticleSystem>();
		s.textFrame = Prefab("TextFrame");
		s.textFrame.AddComponent<MeshFilter>();
		s.textFrame.AddComponent<MeshRenderer>();
		s.textFrame.AddComponent<TextFrame>();

		// Pickups fall (the stand-in has no gravity, so they get a falling velocity) and expire.
		GameObject coin = s.Pickup("Coin", 1, 20);
		Coin c = coin.AddComponent<Coin>();
		c.collectEffect = s.sparks;
		c.sounds = s.pickClips;
		GameObject energyDrop = s.Pickup("EnergyDrop", 8, 12);
		EnergyDrop ed = energyDrop.AddComponent<EnergyDrop>();
		ed.collectEffect = s.sparks;
		ed.sounds = s.pickClips;
		GameObject lifeDrop = s.Pickup("LifeDrop", 8, 12);
		LifeDrop ld = lifeDrop.AddComponent<LifeDrop>();
		ld.collectEffect = s.sparks;
		ld.sounds = s.pickClips;

		// Centred on the level in x and halfway up it, with z -50 placing it in front of the
		// scene.
		GameObject cam = s.Root("Main Camera", 0, 20, -50);
		s.camera = cam.AddComponent<Camera>();
		s.cameraManager = cam.AddComponent<CameraManager>();
		s.cameraManager.baseStrength = .05f;
		s.cameraManager.flash = Sprited(Child(cam, "CameraFlash")).AddComponent<CameraFlash>();

		s.dump = s.Root("Dump").AddComponent<Dump>();
		s.soundManager = s.Root("SoundManager").AddComponent<SoundManager>();

		// Top-left, above the level, whose top edge is y 50.
		GameObject sc = Sprited(s.Root("Score", -55, 55));
		s.score = sc.AddComponent<Score>();
		s.score.maxMultiplier = 8;
		s.score.goTextPoints = Text(sc, "Points", 0, 0);
		s.score.goTextMultiplier = Text(sc, "Multiplier", 12, 0);
		s.score.lifeCounter = Text(sc, "Lives", 18, 0);

		s.coinManager = s.Root("CoinManager").AddComponent<CoinManager>();
		s.coinManager.coin = coin;
		GameObject jumpText = Prefab("JumpText");
		jumpText.AddComponent<TextMesh>();
		jumpText.AddComponent<JumpText>();
		jumpText.AddComponent<Jumper>();
		s.jumpTextManager = s.Root("JumpTextManager").AddComponent<JumpTextManager>();
		s.jumpTextManager.jumpText = jumpText;

		// The cursor follows the mouse with the energy meter and the pull beam.
		GameObject cur = Sprited(s.Root("Cursor", 0, 0, -2));
		s.cursor = cur.AddComponent<Cursor>();
		// The fifth argument of Child is a uniform scale, so the energy meter is twice the
		// cursor's size, not placed at depth 2.
		GameObject en = Sprited(Child(cur, "Energy", 0, 0, 2));
		// The cursor and the scene hold the same Energy component.
		s.energy = s.cursor.energy = en.AddComponent<Energy>();
		s.energy.indicator = Sprited(Child(en, "EnergyIndicator")).AddComponent<EnergyIndicator>();
		s.energy.electricity = Sprited(Child(en, "Electricity")).AddComponent<Electricity>();
		s.energy.electricity.sprites = Sprites("bolt1", "bolt2", "bolt3");
		GameObject pl = Child(cur, "Puller");
		Puller puller = s.cursor.puller = pl.AddComponent<Puller>();
		puller.energy = s.energy;
		// The beam sprite sits 3.5 units along the puller's local x.
		puller.pullSprite = Sprited(Child(pl, "Beam", 3.5f, 0));

		GameObject ms = Sprited(s.Root("Mothership", 0, -10));
		ms.transform.localScale = new Vector3(8, 1.5f, 1);
		// Program reads the bounds of this collider to find what touches the mothership.
		ms.AddComponent<Collider2D>();
		s.mothership = ms.AddComponent<Mothership>();
		s.mothership.cursor = s.cursor;

		// The ship: the drawn body follows the physics dummy.
		GameObject sh = s.Root("SpaceShip");
		sh.AddComponent<AudioSource>().clip = new AudioClip("engine", 60);
		// The mothership and the scene hold the same SpaceShip component. The ship's mothership
		// field, set below, takes the GameObject rather than the component.
		s.ship = s.mothership.ship = sh.AddComponent<SpaceShip>();
		GameObject body = Sprited(Child(sh, "Ship"));
		s.ship.spaceShip = body;
		s.ship.mothership = ms;
		s.ship.cursor = s.cursor;
		s.ship.shipCabin = Sprited(Child(body, "Cabin", .3f, 0, .5f));
		GameObject ni = Sprited(Child(body, "Nitro", -1.2f, 0));
		ni.AddComponent<AudioSource>().clip = new AudioClip("nitro", 60);
		s.ship.nitro = ni.AddComponent<Nitro>();
		s.ship.thruster1 = MakeThruster(body, "Thruster1", .3f, smoke);
		s.ship.thruster2 = MakeThruster(body, "Thruster2", -.3f, smoke);
		s.ship.startDirection = new Vector2(.3f, 1);
		s.ship.bulletSize = 1;
		s.ship.steerForce = 3;
		s.ship.nitroEngageSpeed = 2;
		s.ship.nitroSpeed = .5f;
		s.ship.startVelocity = 30;
		s.ship.endVelocity = 50;
		// Matches the level's half-width; the level spans x -60..60.
		s.ship.worldSize = 60;
		puller.ship = body.transform;
		// Placed four units above the mothership at y -10. Program moves it when it reports a
		// strike.
		GameObject du = s.Root("ShipDummy", 0, -6);
		du.AddComponent<Rigidbody2D>();
		du.AddComponent<Collider2D>();
		// Ship and dummy reference each other in both directions.
		s.dummy = s.ship.dummy = du.AddComponent<SpaceShipDummy>();
		s.dummy.spaceShip = s.ship;
		GameObject tg = s.Root("Target");
		s.target = s.ship.target = tg.AddComponent<Target>();
		s.target.target = Sprited(Child(tg, "Crosshair"));
		s.target.laser = Child(tg, "Laser");
		Sprited(Child(s.target.laser, "Beam", .5f, 0));
		s.target.laserSource = body;

		// Obstacle prefabs: the diamond and the two fact charts (3 cells round, 12 units wide).
		GameObject diamond = Sprited(Prefab("Diamond", 2));
		diamond.AddComponent<Collider2D>();
		ObstacleProperties d = s.Obstacle(diamond);
		d.pointsForHit = 5;
		d.pointsForDestroy = 10;
		d.hitShake = .3f;
		d.hitCameraShake = .2f;
		d.destroyCameraShake = .5f;
		d.destroyIncreasesMultiplier = true;
		// Replaces the empty drops list that Obstacle gave. Any value set after Obstacle overrides
		// its default.
		d.drops = new List<GameObject> { energyDrop, lifeDrop };
		d.dropChance = .05f;
		d.destroyEffect = boom;
		d.popupAnimated = true;
		d.spritesDamage0 = Sprites("diamond a", "diamond b");
		d.spritesDamage1 = Sprites("diamond a1", "diamond b1");
		d.spritesDamage2 = Sprites("diamond a2", "diamond b2");
		d.spritesDamage3 = Sprites("diamond a3", "diamond b3");

		// Chart makes scale-10 prefabs, so the fractional label offsets below are in the chart's
		// local units.
		GameObject graph = s.Chart("PieGraph");
		PieGraph pg = graph.AddComponent<PieGraph>();
		pg.size = .5f;
		pg.circularInnerLines = 2;
		pg.baseMaterial = s.chartMaterial;
		pg.colorDivider = Color.black;
		pg.fullEffect = explosions;
		pg.pointsOnFull = 250;
		pg.categoryText = s.Label(graph, "Category", 0, .8f);
		pg.titleText = s.Label(graph, "Title", 0, .7f);
		pg.unitText = s.Label(graph, "Unit", 0, .6f);
		pg.rangeText = s.Label(graph, "Range", 0, -.65f);
		pg.minText = s.Label(graph, "Min", .7f, -.3f);
		pg.maxText = s.Label(graph, "Max", .7f, .3f);
		pg.minTextSprite = Sprited(Child(graph, "MinMark", .55f, -.3f, .05f));
		pg.maxTextSprite = Sprited(Child(graph, "MaxMark", .55f, .3f, .05f));

		GameObject chart = s.Chart("PieChart");
		PieChart pc = chart.AddComponent<PieChart>();
		pc.size = .5f;
		pc.baseMaterial = s.chartMaterial;
		pc.fullEffect = explosions;
		pc.pointsOnFull = 250;
		// The out arguments fill in the key and value text objects for each indicator.
		pc.meIndicator = s.Indicator(chart, "Me", 0, .45f, out pc.meKey, out pc.meValue);
		pc.minIndicator = s.Indicator(chart, "Min", .45f, 0, out pc.minKey, out pc.minValue);
		pc.maxIndicator = s.Indicator(chart, "Max", -.45f, 0, out pc.maxKey, out pc.maxValue);
		pc.categoryText = s.Label(chart, "Category", 0, .8f);
		pc.yearText = s.Label(chart, "Year", 0, .7f);
		pc.unitText = s.Label(chart, "Unit", 0, -.65f);

		GameObject om = s.Root("ObstacleManager");
		s.obstacleManager = om.AddComponent<ObstacleManager>();
		// Centre (0, 25) with size (120, 50) gives x -60..60 and y 0..50.
		s.obstacleManager.levelBounds = new Bounds(new Vector3(0, 25, 0), new Vector3(120, 50, 0));
		s.obstacleManager.objectsParent = om.transform;
		s.obstacleManager.normalObstacle = diamond;
		s.obstacleManager.numFactObject = graph;
		s.obstacleManager.minMaxFactObject = chart;

		// Walls span their position plus or minus half their scale. The left wall covers x
		// -68..-64 and the ceiling y 54..58, both outside the area Program scans. The floor covers
		// y -18..-14, below the mothership.
		s.walls.Add(s.Wall("LeftWall", -66, 20, 4, 80));
		s.walls.Add(s.Wall("RightWall", 66, 20, 4, 80));
		s.walls.Add(s.Wall("Ceiling", 0, 56, 136, 4));
		s.floor = s.Wall("Floor", 0, -16, 136, 4);
		s.floor.hitKillsPlayer = true;
		s.floor.hitResetsMultiplier = true;

		s.game = s.Root("Game").AddComponent<Game>();
		// Game's Awake records this as the health restored after a game over.
		s.game.health = 3;
		s.game.ship = s.ship;
		s.game.levelsAsset = "levels";
		s.game.nextLevelDelay = 3;
		s.startup = s.Root("StartupScript").AddComponent<StartupScript>();

		// The scene loads: every object wakes, in order.
		foreach (GameObject root in s.roots) {
			root.SetActive(true);
		}
		return s;
	}

	/// <summary>
	/// Made inactive before any component is added, so nothing under it wakes until Build's final
	/// loop.
	/// </summary>
	GameObject Root(string name, float x = 0, float y = 0, float z = 0) {
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = new Vector3(x, y, z);
		roots.Add(go);
		return go;
	}

	/// <summary>
	/// Scales only x and y; z stays 1.
	/// </summary>
	static GameObject Prefab(string name, float scale = 1) {
		GameObject go = GameObject.Prefab(name);
		go.transform.localScale = new Vector3(scale, scale, 1);
		return go;
	}

	// Parented before it gets components: under a prefab or an inactive root it stays asleep.
	static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float scale = 1) {
		// The fifth argument is a uniform x and y scale. The local z position is always 0.
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		go.transform.localScale = new Vector3(scale, scale, 1);
		return go;
	}

	static GameObject Sprited(GameObject go) {
		// Each sprite is named after its object.
		go.AddComponent<SpriteRenderer>().sprite = new Sprite(go.name);
		return go;
	}

	static GameObject Text(GameObject parent, string name, float x, float y, float scale = 1) {
		GameObject go = Child(parent, name, x, y, scale);
		go.AddComponent<TextMesh>().characterSize = .5f;
		return go;
	}

	/// <summary>
	/// Label text defaults to one tenth scale. It needs textFrame, so it can only be used after
	/// Build sets that.
	/// </summary>
	GameObject Label(GameObject parent, string name, float x, float y, float scale = .1f) {
		GameObject go = Text(parent, name, x, y, scale);
		FloatingText ft = go.AddComponent<FloatingText>();
		ft.textFrame = textFrame;
		ft.material = frameMaterial;
		ft.color = Color.white;
		return go;
	}

	/// <summary>
	/// The key sits one local unit above the indicator and the value one unit below.
	/// </summary>
	GameObject Indicator(GameObject chart, string name, float x, float y, out GameObject key, out GameObject value) {
		GameObject go = Sprited(Child(chart, name + "Indicator", x, y, .1f));
		key = Label(go, name + "Key", 0, 1, 1);
		value = Label(go, name + "Value", 0, -1, 1);
		return go;
	}

	static void RemoveAfter(GameObject go, float min, float max) {
		RemoveTimer t = go.AddComponent<RemoveTimer>();
		t.minLifetime = min;
		t.maxLifetime = max;
	}

	static List<AudioClip> Clips(float length, params string[] names) {
		return new List<AudioClip>(System.Array.ConvertAll(names, n => new AudioClip(n, length)));
	}

	static List<Sprite> Sprites(params string[] names) {
		return new List<Sprite>(System.Array.ConvertAll(names, n => new Sprite(n)));
	}

	static Thruster MakeThruster(GameObject body, string name, float y, GameObject smoke) {
		// Placed behind the body at local x -0.8. The second flame sits further back at 0.7 scale.
		GameObject go = Child(body, name, -.8f, y);
		Thruster t = go.AddComponent<Thruster>();
		t.fire1 = Sprited(Child(go, "Fire1")).transform;
		t.fire2 = Sprited(Child(go, "Fire2", -.3f, 0, .7f)).transform;
		t.smokePrefab = smoke;
		return t;
	}

	GameObject Pickup(string name, float scale, float fall) {
		GameObject go = Sprited(Prefab(name, scale));
		go.AddComponent<Collider2D>();
		// Velocity points straight down; for a coin that is (0, -20).
		go.AddComponent<Rigidbody2D>().velocity = new Vector2(0, -fall);
		RemoveAfter(go, 5, 6);
		return go;
	}

	ObstacleProperties Obstacle(GameObject go) {
		// Defaults shared by diamonds, charts and walls, which their callers then override.
		ObstacleProperties op = go.AddComponent<ObstacleProperties>();
		op.drops = new List<GameObject>();
		op.hitSounds = hitClips;
		op.destorySounds = breakClips;
		op.popupSounds = popClips;
		op.popoutSounds = popClips;
		// All four damage lists start as one shared empty list. Callers replace them by
		// assignment, as the diamond does.
		op.spritesDamage0 = op.spritesDamage1 = op.spritesDamage2 = op.spritesDamage3 = Sprites();
		op.hitEffect = flash;
		op.wonHitEffect = sparks;
		op.hitEffectScale = 1;
		op.destroyEffectScale = 1;
		return op;
	}

	GameObject Chart(string name) {
		GameObject go = Prefab(name, 10);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Collider2D>();
		ObstacleProperties op = Obstacle(go);
		op.indistructable = true;
		op.popupAnimated = true;
		op.hitShake = .1f;
		op.hitCameraShake = .3f;
		return go;
	}

	/// <summary>
	/// Unlike diamonds and charts, which are prefabs, a wall is a root, so it goes live with the
	/// scene.
	/// </summary>
	ObstacleProperties Wall(string name, float x, float y, float width, float height) {
		GameObject go = Sprited(Root(name, x, y));
		go.transform.localScale = new Vector3(width, height, 1);
		go.AddComponent<Collider2D>();
		ObstacleProperties op = Obstacle(go);
		op.indistructable = true;
		op.hitCameraShake = .2f;
		return op;
	}
}
