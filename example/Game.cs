// Starts Climb Your Hill, doing Unity's part as host: builds scene 0 with the game's own scripts,
// then takes the player's mouse commands from standard input, one a line, and runs frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build sets these three fields on every load of scene 0, so after a reload they name the new
/// scene's objects, and a reference kept from before the reload still points at the old ones.
/// </summary>
public static class Game {
	public static GrowthEngine engine;
	public static UIScript ui;
	public static CameraScript cameraScript;

	/// <summary>
	/// The scene is built before any command is read, and commands then run one line at a time
	/// until ReadLine returns null at the end of input.
	/// </summary>
	public static void Main () {
		Load();
		for (string line; (line = Console.ReadLine()) != null; )
			Command(line);
	}

	/// <summary>
	/// Registration must come first, because Engine.Load looks the builder up by scene number;
	/// later loads of scene 0 also rebuild through Build.
	/// </summary>
	public static void Load () {
		Engine.Register(0, Build);
		Engine.Load(0);
	}

	/// <summary>
	/// Each GameObject made here joins the scene at once, but no Awake is sent until Build returns,
	/// so all the wiring below is in place before any script wakes.
	/// </summary>
	static void Build () {
		var view = new GameObject("Main Camera");
		view.AddComponent<Camera>();
		view.transform.position = new Vector3(0, 8, -15);
		cameraScript = view.AddComponent<CameraScript>();
		cameraScript.rotationSpeed = 10;

		var hill = new GameObject("Hill");
		cameraScript.target = hill;
		engine = hill.AddComponent<GrowthEngine>();
		engine.length = engine.width = engine.height = 10;
		engine.maxSize = 10;
		engine.growStepTime = 0.5f;
		engine.CrushTime = 2;
		// Taking the crystal out of the scene keeps it from updating and from Crystals; the
		// components added next still land on it.
		engine.crystalPrefab = Engine.Prefab(new GameObject("Crystal"));
		engine.crystalPrefab.AddComponent<Renderer>();
		engine.crystalPrefab.AddComponent<Collider>();
		engine.crystalPrefab.AddComponent<AudioSource>();
		Fill(engine.crystalPrefab.AddComponent<CrystalScript>());

		var canvas = new GameObject("UI");
		canvas.AddComponent<AudioSource>();
		ui = canvas.AddComponent<UIScript>();
		Fill(ui);
		ui.cameraBlocker.AddComponent<Collider>();
		ui.blackOverlay.color = Color.black;
		ui.goldText.text = "0";
		ui.motivationalSpeeches = new[] { new AudioClip { name = "motivationalSpeech1" }, new AudioClip { name = "motivationalSpeech2" } };
		ui.fadeInTime = 1;
		ui.hotspot = new Vector2(16, 16);
		ui.engine = engine;
		engine.ui = ui;
		ui.resetButton.onClick = engine.CrushnReset;
		// Until a point command, only the blocker lies under the mouse, so clicks reach it while
		// it is active and reach nothing once it is hidden.
		Engine.pointed = new[] { ui.cameraBlocker };
	}

	// Gives each field of art, sound or UI a blank placeholder named after the field.
	static void Fill (MonoBehaviour script) {
		foreach (var field in script.GetType().GetFields()) {
			var type = field.FieldType;
			if (type == typeof(GameObject)) {
				field.SetValue(script, new GameObject(field.Name));
			} else if (type.Namespace == typeof(Image).Namespace) {
				field.SetValue(script, new GameObject(field.Name).AddComponent(type));
			} else if (type == typeof(Material) || type == typeof(Texture2D) || type == typeof(AudioClip)) {
				var blank = (UnityEngine.Object)Activator.CreateInstance(type);
				blank.name = field.Name;
				field.SetValue(script, blank);
			}
		}
	}

	public static IEnumerable<CrystalScript> Crystals () {
		// The query runs anew at each enumeration, over every scene object, inactive ones
		// included.
		return Engine.objects.Select(g => g.GetComponent<CrystalScript>()).Where(c => c != null);
	}

	static CrystalScript Cell (int x, int y, int z) {
		return Crystals().FirstOrDefault(c => c.x == x && c.y == y && c.z == z);
	}

	public static void Command (string line) {
		// Every word after the first must parse as an invariant-culture float, or nothing runs:
		// 'wait 1.5' gives [1.5], while 'wait soon' prints the not-a-number line.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
		if (numbers.Any(float.IsNaN)) {
			Console.WriteLine("not a number: " + line);
			return;
		}
		switch (words.FirstOrDefault()) {
		case null:
			break;
		case "wait" when numbers.Length == 1:
			// The seconds are rounded to whole frames, so 1.5 seconds at the 0.02 step is 75
			// frames.
			Engine.Run(numbers[0]);
			break;
		case "left" when numbers.Length == 0:
			// The press is cleared at the end of the frame that follows, so a click lasts exactly
			// one frame.
			Engine.Press(0);
			Engine.Frame();
			break;
		case "right" when numbers.Length == 0:
			Engine.Press(1);
			Engine.Frame();
			break;
		case "point" when numbers.Length == 3:
			var crystal = Cell((int)numbers[0], (int)numbers[1], (int)numbers[2]);
			if (crystal == null) {
				Console.WriteLine("no such cell: " + line);
				return;
			}
			// The blocker stays first, so while it is active it takes the hover and the clicks
			// ahead of the crystal.
			Engine.pointed = new[] { ui.cameraBlocker, crystal.gameObject };
			Engine.Frame();
			break;
		case "reset" when numbers.Length == 0:
			// No frame runs here; what the reset starts shows only once a wait runs frames.
			ui.resetButton.Click();
			break;
		case "show" when numbers.Length == 0:
			Show();
			break;
		default:
			Console.WriteLine("commands: wait S, left, right, point X Y Z, reset, show");
			break;
		}
	}

	// Prints the crystals that are drawn, layer by layer, then the HUD.
	static void Show () {
		var drawn = Crystals().Where(c => c.GetComponent<Renderer>().enabled);
		foreach (var layer in drawn.GroupBy(c => c.z).OrderBy(l => l.Key))
			Console.WriteLine($"z {layer.Key}: " + string.Join(", ", layer.OrderBy(c => c.x).ThenBy(c => c.y).Select(c => $"{c.x} {c.y} {c.GetComponent<Renderer>().material.name}")));
		var showing = new[] {
			(ui.blackOverlay.gameObject, $"overlay {ui.blackOverlay.color.a:0.00}"), (ui.cameraBlocker, "blocker"),
			(ui.flashPanel.gameObject, $"flash {ui.flashPanel.color.a:0.00}"), (ui.resetButton.gameObject, "reset"), (ui.winScreen, "win")
		}.Where(s => s.Item1.activeSelf).Select(s => s.Item2);
		Console.WriteLine($"blue {ui.blueText.text}, pink {ui.pinkText.text}, red {ui.redText.text}, gold {ui.goldText.text}, next {engine.nextSeedType}, "
			+ $"hints {ui.leftMouse.color.a:0.00} {ui.rightMouse.color.a:0.00}, camera {cameraScript.transform.position}; " + string.Join(", ", showing));
	}
}
