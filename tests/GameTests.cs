// The jobs of Climb Your Hill, each played through the scene that the game's start builds, then the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Game and the engine keep their state in static fields, which is why the assembly runs these
/// tests one at a time.
/// </summary>
public class GameTests {
	readonly StringWriter _output = new StringWriter();

	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from a fresh load with
	/// output captured from the load on. That is why the intro's sound is already in the first
	/// Heard.
	/// </summary>
	public GameTests () {
		System.Console.SetOut(_output);
		Game.Load();
	}

	static UIScript ui => Game.ui;
	static GrowthEngine engine => Game.engine;

	static List<CrystalScript> Cells (CrystalType type) {
		return Game.Crystals().Where(c => c.Type == type).ToList();
	}

	// Loads the game anew until its random goal lies at the bottom, outside the cells that a test grows in.
	static void LoadClear () {
		// Each load places the goal at random, so the loop may run any number of times. It reads
		// only the first goal, which the start test shows is the only one.
		while (Cells(CrystalType.Goal)[0].z > 0)
			Game.Load();
	}

	/// <summary>
	/// A left and a right click end the intro, and three seconds (150 frames) let the fade-in run
	/// out, as the intro test checks.
	/// </summary>
	static void EndIntro () {
		Game.Command("left");
		Game.Command("right");
		Game.Command("wait 3");
	}

	// Makes a white crystal at the cell, as blue and pink ends do, and clicks it with the next seed.
	static void Plant (int x, int y, int z) {
		// The crystal must exist before point, or point finds no cell. Point runs one frame to
		// move the hover onto it, and left runs the next frame, which delivers the click.
		engine.GrowCrystalAt(x, y, z, CrystalType.White, -1);
		Game.Command($"point {x} {y} {z}");
		Game.Command("left");
	}

	string Heard () {
		var heard = _output.ToString();
		_output.GetStringBuilder().Clear();
		return heard;
	}

	[Fact]
	public void StartShowsTheHillCountersAndIntro () {
		var whites = Cells(CrystalType.White);
		Assert.Contains(whites.Count, new[] { 1, 4, 8 });
		Assert.All(whites, c => Assert.Equal(0, c.z));
		Assert.Single(Cells(CrystalType.Goal));
		Assert.Equal(new[] { "5", "7", "3", "0" }, new[] { ui.blueText.text, ui.pinkText.text, ui.redText.text, ui.goldText.text });
		Assert.True(ui.blackOverlay.gameObject.activeSelf && ui.cameraBlocker.activeSelf);
		Assert.False(ui.winScreen.activeSelf || ui.flashPanel.gameObject.activeSelf || ui.resetButton.gameObject.activeSelf);
	}

	[Fact]
	public void IntroEndsAfterALeftAndARightClick () {
		Assert.Contains("sound introTone", Heard());
		Game.Command("left");
		Game.Command("wait 2");
		Assert.True(ui.cameraBlocker.activeSelf);
		Assert.Equal(CrystalType.Red, engine.nextSeedType);
		Game.Command("right");
		Assert.Equal(CrystalType.Blue, engine.nextSeedType);
		Game.Command("wait 1.5");
		Assert.InRange(ui.blackOverlay.color.a, 0.2f, 0.8f);
		Game.Command("wait 1.5");
		Assert.False(ui.blackOverlay.gameObject.activeSelf || ui.cameraBlocker.activeSelf);
	}

	[Fact]
	public void RightClicksChooseTheSeedAndTheCursorFollows () {
		EndIntro();
		Heard();
		Game.Command("right");
		Game.Command("right");
		Assert.Equal(CrystalType.Red, engine.nextSeedType);
		// From blue, two right clicks give pink and then red, and each prints that colour's closed
		// cursor.
		Assert.Equal("cursor pinkClosedCursor\ncursor redClosedCursor\n", Heard());
		var white = Cells(CrystalType.White)[0];
		Game.Command($"point {white.x} {white.y} {white.z}");
		Assert.Equal("cursor redOpenCursor\n", Heard());
		Game.Command("point 9 9 9");
		Assert.Equal("cursor redClosedCursor\n", Heard());
	}

	[Fact]
	public void PlantingUsesUpSeedsThenFlashesNope () {
		EndIntro();
		Game.Command("right");
		Game.Command("right");
		// x runs from 1 to 3, planting at 2, 4 and 6 on the top layer and using all three red
		// seeds the start gives; the fourth plant, at 8, finds none left.
		for (int x = 1; x <= 3; ++x)
			Plant(2 * x, 0, 9);
		Assert.Equal(CrystalType.Red, engine.CrystalAt(2, 0, 9).Type);
		Assert.Equal("0", ui.redText.text);
		Heard();
		Plant(8, 0, 9);
		Assert.Equal(CrystalType.White, engine.CrystalAt(8, 0, 9).Type);
		Assert.Contains("sound nope", Heard());
		Assert.True(ui.flashPanel.gameObject.activeSelf);
		Game.Command("wait 1.1");
		Assert.False(ui.flashPanel.gameObject.activeSelf);
	}

	[Fact]
	public void TappingAGrownCrystalPlaysItsColour () {
		EndIntro();
		foreach (var type in new[] { CrystalType.Blue, CrystalType.Pink, CrystalType.Red }) {
			// Using the enum value as x keeps the three cells apart, and the sound heard is 'tap'
			// plus the colour's name.
			engine.GrowCrystalAt((int)type, 0, 9, type, -1);
			Game.Command($"point {(int)type} 0 9");
			Heard();
			Game.Command("left");
			Assert.Equal($"sound tap{type}\n", Heard());
		}
	}

	[Fact]
	public void SeedsGrowStepByStepInTheirOwnPatterns () {
		LoadClear();
		EndIntro();
		Plant(5, 5, 2);
		Assert.NotNull(engine.CrystalAt(5, 5, 3));
		Assert.Null(engine.CrystalAt(5, 5, 4));
		Game.Command("wait 0.5");
		// One cell above the seed appears at once, and the next after one half-second growth step.
		Assert.Equal(CrystalType.Blue, engine.CrystalAt(5, 5, 4).Type);
		Game.Command("wait 6");
		// Six seconds later growth has stopped at 11 blue crystals; they spread sideways at z 5
		// and end as white crystals at the four corners of z 7.
		Assert.Equal(11, Cells(CrystalType.Blue).Count);
		foreach (var (x, y) in new[] { (4, 4), (6, 6) })
			Assert.Equal(CrystalType.Blue, engine.CrystalAt(x, y, 5).Type);
		foreach (var (x, y) in new[] { (2, 2), (2, 8), (8, 2), (8, 8) })
			Assert.Equal(CrystalType.White, engine.CrystalAt(x, y, 7).Type);

		Game.Command("right");
		engine.GrowCrystalAt(0, 0, 1, CrystalType.Red, -1);
		Plant(1, 1, 2);
		Game.Command("wait 3");
		var pink = Cells(CrystalType.Pink).Select(c => (c.x, c.y, c.z));
		Assert.Equal(new[] { (0, 4, 3), (1, 1, 2), (1, 3, 4), (1, 5, 2), (2, 2, 3), (2, 6, 3) }, pink.OrderBy(c => c));
		Assert.Equal(CrystalType.White, engine.CrystalAt(1, 7, 4).Type);

		Game.Command("right");
		Plant(5, 5, 8);
		Game.Command("wait 12");
		var red = Cells(CrystalType.Red);
		// Red growth leaves the blue crystal at 5 5 4 as it was, and two more seconds add no red
		// crystal.
		Assert.Equal(CrystalType.Blue, engine.CrystalAt(5, 5, 4).Type);
		Assert.Contains(red, c => c.x == 9 && c.y == 5 && c.z == 8);
		Assert.DoesNotContain(red, c => c.x == 6 && c.y == 6 && c.z == 8);
		Game.Command("wait 2");
		Assert.Equal(red.Count, Cells(CrystalType.Red).Count);
	}

	[Fact]
	public void GrowingIntoTheGoalCountsIt () {
		LoadClear();
		EndIntro();
		// The goal sits right above the blue seed at 5 5 1, so the first growth step reaches it,
		// turns it blue and adds one gold.
		engine.GrowCrystalAt(5, 5, 2, CrystalType.Goal, -1);
		Heard();
		Plant(5, 5, 1);
		Assert.Equal(CrystalType.Blue, engine.CrystalAt(5, 5, 2).Type);
		Assert.Equal("1", ui.goldText.text);
		Assert.Contains("sound goalTone", Heard());
	}

	[Fact]
	public void ResetCrushesTheHillIntoANewRound () {
		// Reload until there is a single white cell, the only place a seed can be planted.
		while (Cells(CrystalType.White).Count != 1)
			Game.Load();
		var white = Cells(CrystalType.White)[0];
		EndIntro();
		Game.Command("right");
		Game.Command("right");
		Plant(white.x, white.y, white.z);
		Game.Command("wait 8");
		Assert.True(ui.resetButton.gameObject.activeSelf);
		Game.Command("reset");
		// One second into the crush the hill is squashed and the camera stops. After two more
		// seconds the camera turns again, and the new round has two goals and the starting seed
		// counts.
		Game.Command("wait 1");
		Assert.InRange(engine.transform.localScale.y, 0, 0.9f);
		Assert.False(Game.cameraScript.Rotating);
		Assert.Contains("sound crushTone", Heard());
		Game.Command("wait 2");
		Assert.True(Game.cameraScript.Rotating);
		Assert.Contains("sound motivationalSpeech", Heard());
		Assert.Empty(Cells(CrystalType.Red));
		Assert.Equal(2, Cells(CrystalType.Goal).Count);
		Assert.All(Cells(CrystalType.White), c => Assert.Equal(0, c.z));
		Assert.Equal(new[] { "5", "7", "3" }, new[] { ui.blueText.text, ui.pinkText.text, ui.redText.text });
		Assert.False(ui.resetButton.gameObject.activeSelf);
	}

	[Fact]
	public void ThreeGoalsWinAndSevenClicksStartAgain () {
		LoadClear();
		EndIntro();
		foreach (var (x, y, z) in new[] { (5, 5, 2), (5, 5, 3), (4, 4, 4) })
			engine.GrowCrystalAt(x, y, z, CrystalType.Goal, -1);
		Plant(5, 5, 1);
		Game.Command("wait 1.2");
		Assert.Equal("3", ui.goldText.text);
		Assert.True(ui.winScreen.activeSelf);
		Assert.False(Game.cameraScript.Rotating);
		var won = ui;
		// Six left clicks leave the scene as it is. The seventh click, a right one, reloads it, so
		// Game.ui is a new object with gold back at 0.
		for (int i = 0; i < 6; ++i)
			Game.Command("left");
		Assert.Same(won, ui);
		Game.Command("right");
		Assert.NotSame(won, ui);
		Assert.Equal("0", ui.goldText.text);
		Assert.False(ui.winScreen.activeSelf);
	}

	[Fact]
	public void CameraOrbitsTheHillWhileRotating () {
		var start = Game.cameraScript.transform.position;
		Game.Command("wait 1");
		var moved = Game.cameraScript.transform.position;
		// The precision argument counts decimal places: x moves while the squared distance from
		// the vertical axis through the origin stays the same, so the camera circles the hill.
		Assert.NotEqual(start.x, moved.x, 2);
		Assert.Equal(start.x * start.x + start.z * start.z, moved.x * moved.x + moved.z * moved.z, 2);
		Game.cameraScript.Rotating = false;
		Game.Command("wait 1");
		// Vector3 equality compares the three floats exactly, so once Rotating is false not even a
		// tiny drift passes.
		Assert.Equal(moved, Game.cameraScript.transform.position);
	}

	[Fact]
	public void CycleCrystalGoesBluePinkRedAndLeavesOthers () {
		var order = new List<CrystalType>();
		for (int i = 0; i < 3; ++i) {
			engine.CycleCrystal();
			order.Add(engine.nextSeedType);
		}
		Assert.Equal(new[] { CrystalType.Blue, CrystalType.Pink, CrystalType.Red }, order);
		engine.nextSeedType = CrystalType.White;
		engine.CycleCrystal();
		Assert.Equal(CrystalType.White, engine.nextSeedType);
	}

	[Fact]
	public void CellsOutsideTheHillAreEmptyAndTakenCellsStay () {
		// These are the cells one step past each face of the 0 to 9 grid, and none of them takes a
		// crystal.
		foreach (var (x, y, z) in new[] { (-1, 0, 0), (0, -1, 0), (0, 0, -1), (10, 0, 0), (0, 10, 0), (0, 0, 10) }) {
			engine.GrowCrystalAt(x, y, z, CrystalType.Blue, 0);
			Assert.Null(engine.CrystalAt(x, y, z));
		}
		engine.GrowCrystalAt(9, 9, 9, CrystalType.White, -1);
		// A second grow on a taken cell keeps the first crystal, and a second of frames doesn't
		// change it.
		engine.GrowCrystalAt(9, 9, 9, CrystalType.Red, 0);
		Assert.Equal(CrystalType.White, engine.CrystalAt(9, 9, 9).Type);
		Game.Command("wait 1");
		Assert.Equal(CrystalType.White, engine.CrystalAt(9, 9, 9).Type);
	}

	[Fact]
	public void ResetShowsOnlyWhenGrowthIsOverAndAllSeedsAreUsed () {
		EndIntro();
		Plant(9, 9, 9);
		// The counts are set directly so that a single blue seed is left. Reset must then wait
		// both for that seed to be used and for growth to end.
		ui.pinkLeft = ui.redLeft = 0;
		ui.blueLeft = 1;
		Game.Command("wait 3");
		Assert.False(ui.resetButton.gameObject.activeSelf);
		Plant(0, 9, 8);
		Assert.Equal("0", ui.blueText.text);
		Game.Command("wait 0.1");
		Assert.False(ui.resetButton.gameObject.activeSelf);
		Game.Command("wait 3");
		Assert.True(ui.resetButton.gameObject.activeSelf && ui.resetButton.enabled);
	}

	[Fact]
	public void PlantingAColourWithNoneLeftSaysNope () {
		EndIntro();
		// With every count at zero, each pass plants the current colour, is refused, then
		// right-clicks to the next colour, so all three are tried.
		ui.blueLeft = ui.pinkLeft = ui.redLeft = 0;
		for (int x = 0; x < 3; ++x) {
			Heard();
			Plant(x, 0, 9);
			Assert.Equal(CrystalType.White, engine.CrystalAt(x, 0, 9).Type);
			Assert.Contains("sound nope", Heard());
			Game.Command("right");
		}
		Assert.Equal(new[] { "0", "0", "0" }, new[] { ui.blueText.text, ui.pinkText.text, ui.redText.text });
	}
}
