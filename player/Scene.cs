using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;

// The host's part, as Unity does it: loads the scene (cameras, light, the GameController object with its prefabs and
// assets), then runs frames and the player's commands. The program and the tests both go through here.
public static class Scene
{
	static Vector2 Finger;

	// A fresh game: engine, the game's static fields, then the scene; GameController's Awake runs at the end.
	public static void Load()
	{
		Host.Reset();
		ResetStatics();

		GameObject cam = new GameObject("Main Camera");
		Camera c = cam.AddComponent<Camera>();
		c.fieldOfView = 60f;
		c.cullingMask = 1 | (1 << 9);
		GameObject cam2d = new GameObject("Main Camera2D");
		c = cam2d.AddComponent<Camera>();
		c.orthographic = true;
		c.cullingMask = 1 << 8;
		new GameObject("MainLight").AddComponent<Light>().type = LightType.Directional;

		// what Resources.Load gives: the sky sphere (its material's _BlendTex is scrolled) and the challenge wheel
		Prefab("SkySphereLevel0", true);
		GameObject roue = Prefab("SelectRouePrefab", false);
		Child(roue, "rouetourne");
		Child(roue, "bras");
		Child(roue, "pointe");

		GameObject go = new GameObject("GameController");
		go.SetActive(false);
		go.AddComponent<AudioSource>();
		GameController gc = go.AddComponent<GameController>();
		foreach (FieldInfo f in typeof(GameController).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(Texture2D)) f.SetValue(gc, Named(f.Name == "DefaultIcontex0" ? new Texture2D(96, 96) : new Texture2D(4, 4), f.Name));
			if (f.FieldType == typeof(Material)) f.SetValue(gc, Named(new Material(Shader.Find("Diffuse")), f.Name));
			if (f.FieldType == typeof(Shader)) f.SetValue(gc, Shader.Find(f.Name));
			if (f.FieldType == typeof(AudioClip)) f.SetValue(gc, Named(new AudioClip(), f.Name));
			if (f.FieldType == typeof(TextAsset)) f.SetValue(gc, Named(new TextAsset(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", f.Name + ".bytes"))), f.Name));
		}
		Prefabs(gc);
		go.SetActive(true);
	}

	// Every static field of the game back to its initial value, as in a new process.
	static void ResetStatics()
	{
		foreach (Type t in typeof(GameController).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer == null) continue;
			// TypeInitializer.Invoke does not run a static constructor twice: call it from IL
			DynamicMethod init = new DynamicMethod("init", null, Type.EmptyTypes, t.Module, true);
			ILGenerator il = init.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			init.Invoke(null, null);
		}
	}

	static T Named<T>(T o, string name) where T : UnityEngine.Object
	{
		o.name = name;
		return o;
	}

	// A prefab: an asset out of the scene (registered, so Resources.Load finds it too), with a Renderer when the scripts
	// use its material.
	static GameObject Prefab(string name, bool renderer)
	{
		GameObject p = new GameObject(name);
		Host.Register(name, p);
		if (renderer) Render(p);
		return p;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	static GameObject Render(GameObject g)
	{
		g.AddComponent<MeshRenderer>().material = Named(new Material(Shader.Find("Diffuse")), g.name);
		return g;
	}

	static GameObject Lit(GameObject g)
	{
		g.AddComponent<Light>();
		return g;
	}

	// The prefabs of GameController's public fields: each with the script it is used with and the named children the
	// scripts look up (GameController.GetChild), serialized fields as the prefab has them.
	static void Prefabs(GameController gc)
	{
		gc.AudioSourcePrefab = Prefab("AudioSourcePrefab", false);
		gc.AudioSourcePrefab.AddComponent<AudioSource>();

		gc.PointLightPrefab = Prefab("PointLightPrefab", false);
		gc.PointLightPrefab.AddComponent<Light>();
		gc.PointLightPrefab.AddComponent<PointLightScript>();

		gc.TablePrefab = Prefab("TablePrefab", true);

		gc.BoiteAllumettePrefab = Prefab("BoiteAllumettePrefab", false);
		Render(Child(gc.BoiteAllumettePrefab, "etiquette"));
		Child(gc.BoiteAllumettePrefab, "boite");
		gc.BoiteAllumettePrefab.AddComponent<BoiteAllumetteScript>();

		gc.AllumetteInTheBoxPrefab = Prefab("AllumetteInTheBoxPrefab", false);
		Render(Child(gc.AllumetteInTheBoxPrefab, "Souffre"));
		gc.AllumetteInTheBoxPrefab.AddComponent<AllumetteInTheBoxScript>();

		gc.AllumetteBonusPrefab = Prefab("AllumetteBonusPrefab", false);
		Render(Child(gc.AllumetteBonusPrefab, "Souffre"));
		gc.AllumetteBonusPrefab.AddComponent<AllumetteBonusScript>();

		gc.AllumetteStarterPrefab = Prefab("AllumetteStarterPrefab", false);
		Child(gc.AllumetteStarterPrefab, "TheFame").AddComponent<TheFlameStarterScript>();
		Render(Child(gc.AllumetteStarterPrefab, "Souffre"));
		gc.AllumetteStarterPrefab.AddComponent<AllumetteStarterScript>();

		gc.VentiloPrefab = Prefab("VentiloPrefab", false);
		Child(gc.VentiloPrefab, "elice");
		gc.VentiloPrefab.AddComponent<VentiloScript>();

		gc.FireWorkCollectPrefab = FireWork("FireWorkCollectPrefab", 0, new Color(1f, 0.8f, 0.3f, 1f));
		gc.FireWorkPerfectPrefab = FireWork("FireWorkPerfectPrefab", 1, new Color(0.3f, 1f, 0.3f, 1f));
		gc.FireWorkCongratPrefab = FireWork("FireWorkCongratPrefab", 2, new Color(1f, 0.5f, 1f, 1f));
		gc.FireWorkRainbowPrefab = FireWork("FireWorkRainbowPrefab", 1, new Color(1f, 1f, 1f, 1f));
		gc.FireWorkTrainPrefab = FireWork("FireWorkTrainPrefab", 0, new Color(1f, 0.5f, 0f, 1f));

		gc.ExplosionPrefab = Prefab("ExplosionPrefab", false);
		gc.ExplosionPrefab.AddComponent<ParticleSystem>();
		gc.ExplosionPrefab.AddComponent<MyExplosionScript>();

		gc.LevelFlamePrefab = Prefab("LevelFlamePrefab", false);
		gc.LevelFlamePrefab.AddComponent<EllipsoidParticleEmitter>();
		gc.LevelFlamePrefab.AddComponent<ParticleAnimator>();
		gc.LevelFlamePrefab.AddComponent<LevelFlameScript>();

		gc.TitlePrefab = Prefab("TitlePrefab", false);
		Lit(Child(gc.TitlePrefab, "light"));
		Lit(Child(gc.TitlePrefab, "light2"));
		gc.TitlePrefab.AddComponent<TitleScript>();

		// the hands turn their parent: hour, minute, second
		gc.ClockPrefab = Prefab("ClockPrefab", false);
		string[] hands = { "Heure", "Minute", "Seconde" };
		for (int h = 0; h < 3; h++)
		{
			GameObject hand = Child(Child(gc.ClockPrefab, hands[h] + "Axe"), hands[h]);
			Render(Child(hand, "Souffre"));
			AllumetteClockScript s = hand.AddComponent<AllumetteClockScript>();
			s.HandType = h;
			s.Type = h + 1;
			s.TheColorType = h * 2;
		}

		gc.TheFlamePrefab = Prefab("TheFlamePrefab", false);

		gc.AllumetteBasePrefab = Allumette("AllumetteBasePrefab", 1);
		gc.AllumetteMediumPrefab = Allumette("AllumetteMediumPrefab", 2);
		gc.AllumetteLongPrefab = Allumette("AllumetteLongPrefab", 3);

		gc.RocketBasePrefab = Allumette("RocketBasePrefab", 4, "FuseeDummy", "ParticuleEngine");

		gc.CoffreBasePrefab = Allumette("CoffreBasePrefab", 5, "basecoffre", "porte", "TNT");

		gc.WheelBasePrefab = Allumette("WheelBasePrefab", 6);
		GameObject wheel = Child(Child(gc.WheelBasePrefab, "FerrisWheel"), "WheelRot");
		for (int i = 0; i < 4; i++)     // the cabins round the wheel stay upright as it turns
		{
			GameObject cabin = Child(wheel, "Cabin" + i);
			cabin.transform.localPosition = Quaternion.Euler(0f, 0f, 90f * i) * Vector3.up;
			cabin.AddComponent<CabinScript>();
		}
		Lit(Child(gc.WheelBasePrefab, "PointLight")).SetActive(false);

		gc.RoueBasePrefab = Allumette("RoueBasePrefab", 7, "rouetourne", "bras", "pointe");
		Render(Child(gc.RoueBasePrefab, "ampoule"));
		Render(Child(gc.RoueBasePrefab, "ampoule2"));
		Lit(Child(gc.RoueBasePrefab, "mainlight1")).SetActive(false);

		gc.TrainBasePrefab = Allumette("TrainBasePrefab", 8, "Train", "Wagon", "Wagon2", "Roue1", "Roue2", "Etoile1", "Etoile2", "Etoile3", "Etoile4");
		Render(Child(gc.TrainBasePrefab, "Charbon"));
		Child(gc.TrainBasePrefab, "Smoke").AddComponent<ParticleEmitter>();
		Lit(Child(gc.TrainBasePrefab, "Light"));
	}

	static GameObject FireWork(string name, int sound, Color light)
	{
		GameObject p = Prefab(name, false);
		p.AddComponent<ParticleSystem>();
		MyFireWorkScript s = p.AddComponent<MyFireWorkScript>();
		s.TypeStartSound = sound;
		s.ColorLight = light;
		return p;
	}

	// A match (Type 1-3: wood with a head "Souffre") or a special object (Type 4-8: four fuse parts, a "Base" and its parts).
	static GameObject Allumette(string name, int type, params string[] parts)
	{
		GameObject p = Prefab(name, false);
		if (type < 4) Render(Child(p, "Souffre"));
		else
		{
			foreach (string m in new string[] { "MecheDroite", "MecheCentraleDroite", "MecheCentraleGauche", "MecheGauche", "Base" }) Render(Child(p, m));
			foreach (string m in parts) Child(p, m);
		}
		p.AddComponent<AllumetteScript>().Type = type;
		return p;
	}

	// ---- frames and commands

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Host.QuitRequested; i++) Host.Frame();
	}

	// The game's 800x1280 layout (origin top-left) in Unity pixels (origin bottom-left).
	static Vector2 Pixels(float x, float y)
	{
		return new Vector2(x * Screen.width / 800f, Screen.height - y * Screen.height / 1280f);
	}

	static void Down(float x, float y)
	{
		Finger = Pixels(x, y);
		Input.SetTouches(new Touch(0, Finger, TouchPhase.Began));
		Frames(1);
		Input.SetTouches(new Touch(0, Finger, TouchPhase.Stationary));
	}

	static void Up()
	{
		Input.SetTouches(new Touch(0, Finger, TouchPhase.Ended));
		Frames(1);
		Input.SetTouches();
	}

	// GameScript's phase (90 restore ... 100 title, 101 level intro, 0 level ...), or -1 while GameController boots.
	public static int Phase
	{
		get
		{
			object boot = typeof(GameController).GetField("ThePhaseGame", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			if ((GameController.PHASE_GAME)boot == GameController.PHASE_GAME.PHASE_boot) return -1;
			return (int)typeof(GameScript).GetField("GamePhase", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}
	}

	static string State()
	{
		StringBuilder s = new StringBuilder("phase " + Phase + "\n");
		object option = GameController.DataOption;
		foreach (FieldInfo f in typeof(GameController.OptionS).GetFields())
		{
			object v = f.GetValue(option);
			if (v is byte[]) v = Convert.ToHexString((byte[])v);
			else if (v is Array) v = string.Join(";", (object[])((Array)v).Cast<object>().ToArray()).Replace(" ", "");
			else if (v is IFormattable) v = ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
			s.Append(f.Name).Append('=').Append(v).Append(' ');
		}
		return s.ToString().TrimEnd();
	}

	// One command line (`#` starts a comment); false once the game is to end (quit, or the game called Application.Quit).
	public static bool Run(string line)
	{
		int hash = line.IndexOf('#');
		if (hash >= 0) line = line.Substring(0, hash);
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return !Host.QuitRequested;
		switch (w[0])
		{
			case "frames": Frames(int.Parse(w[1])); break;
			case "tap": Down(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)); Frames(2); Up(); Frames(2); break;
			case "down": Down(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)); break;
			case "up": Up(); break;
			case "back": Input.SetKey(KeyCode.Escape, true); Frames(2); Input.SetKey(KeyCode.Escape, false); break;
			case "shake":
				Vector3 rest = Input.acceleration;
				for (int i = 0; i < int.Parse(w[1]); i++) { Input.acceleration = rest + new Vector3((i & 1) == 0 ? 1.5f : -1.5f, 0f, 0f); Frames(1); }
				Input.acceleration = rest;
				break;
			case "pause": Host.Pause(true); break;
			case "resume": Host.Pause(false); break;
			case "cloud": GooglePlayDownloader.SavedGamesChoice = w[1] == "save" ? 3 : w[1] == "load" ? 2 : 0; break;
			case "state": Console.WriteLine(State()); break;
			case "quit": return false;
			default: Console.Error.WriteLine("unknown command: " + line.Trim()); break;
		}
		return !Host.QuitRequested;
	}
}
