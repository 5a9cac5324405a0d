/*
 * Runs one cell of a 3D crystal-growth puzzle: it shows or hides itself by crystal type, turns a
 * mouse click on a White seed into a Blue, Pink or Red crystal, and, when the engine dequeues it,
 * places its next crystals through the engine. The engine owns every cell and calls Grow on queued
 * cells in first-in, first-out order. Grow reads `id` as a growth stage (and, for Pink and Red, a
 * direction). Each new crystal is created through GrowCrystalAt with the id it will have when its
 * own turn comes, so a whole shape grows one cell per engine step.
 */
using UnityEngine;

/// <summary>
/// None is an empty, hidden cell. Blue, Pink and Red are growing crystals. White is a seed that can
/// be clicked. A Goal cell counts toward the goal total when a crystal grows into it.
/// </summary>
public enum CrystalType { None, Blue, Pink, Red, White, Goal }

public class CrystalScript : MonoBehaviour {

	public Material blueMat;
	public Material pinkMat;
	public Material redMat;
	public Material whiteMat;
	public Material goalMat;
	public AudioClip b1;
	public AudioClip b2;
	public AudioClip b3;
	public AudioClip b4;
	public AudioClip b5;
	public AudioClip p1;
	public AudioClip p2;
	public AudioClip p3;
	public AudioClip p4;
	public AudioClip p5;
	public AudioClip p6;
	public AudioClip r1;
	public AudioClip r2;
	public AudioClip r3;
	public AudioClip r4;
	public AudioClip nope;
	public AudioClip tapBlue;
	public AudioClip tapPink;
	public AudioClip tapRed;


	/// <summary>
	/// These are indices into the engine's voxel array, set once when the engine builds the grid.
	/// Every growth offset below is added to them, and the engine drops any result outside the
	/// grid.
	/// </summary>
	public int x;
	public int y;
	public int z;
	public GrowthEngine engine;

	private CrystalType _type;
	private Renderer _rend;
	private Collider _col;
	private AudioSource _audio;
	/// <summary>
	/// This is set true only by the Blue, Pink and Red setter branches. GrowBlue clears it after
	/// its early stages, so a later Grow on that cell is logged as an error.
	/// </summary>
	private bool _canGrow;

	/// <summary>
	/// Holds the growth stage that Grow decodes. The value -1 marks a crystal that the engine never
	/// enqueues, so it is static.
	/// </summary>
	public int id = -1;

	public CrystalType Type {
		get {
			return _type;
		}
		// None hides the cell and disables its collider, so it can neither be seen nor clicked.
		// Every other type shows the cell and swaps its material.
		set {
			_type = value;
			switch (_type) {
			case CrystalType.None:
				_rend.enabled = false;
				_col.enabled = false;
				break;
			case CrystalType.Blue:
				_rend.enabled = true;
				_col.enabled = true;
				_canGrow = true;
				_rend.material = blueMat;
				break;
			case CrystalType.Pink:
				_rend.enabled = true;
				_col.enabled = true;
				_canGrow = true;
				_rend.material = pinkMat;
				break;
			case CrystalType.Red:
				_rend.enabled = true;
				_col.enabled = true;
				_canGrow = true;
				_rend.material = redMat;
				break;
			case CrystalType.White:
				_rend.enabled = true;
				_col.enabled = true;
				_rend.material = whiteMat;
				break;
			case CrystalType.Goal:
				_rend.enabled = true;
				_col.enabled = true;
				_rend.material = goalMat;
				break;
			}
		}
	}

	// Use this for initialization
	void Awake () {
		_rend = GetComponent<Renderer> ();
		_col = GetComponent<Collider> ();
		_audio = GetComponent<AudioSource> ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only a White seed reacts to a click. If the stock for the current seed type is left, the
	/// seed becomes that type with stage 0 and is queued. If none is left, the click plays the
	/// refusal sound and flashes the panel.
	/// </summary>
	void OnMouseDown () {
		if (Type == CrystalType.White) {
			// PopNextCrystal returns the current seed type without advancing it; changing the type
			// is left to CycleCrystal.
			CrystalType next = engine.PopNextCrystal();
			switch (next) {
			case CrystalType.Blue:
				if (engine.ui.blueLeft > 0) {
					Type = next;
					id = 0;
					// AddGrowthCrystal also takes the cell out of the engine's white set. That set
					// being empty is one of the engine's end-of-round conditions.
					engine.AddGrowthCrystal(this);
					--engine.ui.blueLeft;
				} else {
					_audio.PlayOneShot(nope);
					engine.ui.FlashPanel();
				}
				break;
			case CrystalType.Pink:
				if (engine.ui.pinkLeft > 0) {
					Type = next;
					id = 0;
					engine.AddGrowthCrystal(this);
					--engine.ui.pinkLeft;
				} else {
					_audio.PlayOneShot(nope);
					engine.ui.FlashPanel();
				}
				break;
			case CrystalType.Red:
				if (engine.ui.redLeft > 0) {
					Type = next;
					id = 0;
					engine.AddGrowthCrystal(this);
					--engine.ui.redLeft;
				} else {
					_audio.PlayOneShot(nope);
					engine.ui.FlashPanel();
				}
				break;
			}
		} else {
			// A click on a crystal that is not a seed only plays that colour's tap sound. None
			// cells have their collider off and receive no clicks.
			switch (Type) {
			case CrystalType.Blue:
				_audio.PlayOneShot (tapBlue);
				break;
			case CrystalType.Pink:
				_audio.PlayOneShot(tapPink);
				break;
			case CrystalType.Red:
				_audio.PlayOneShot(tapRed);
				break;
			}
		}
	}

	void OnMouseEnter () {
		if (Type == CrystalType.White)
			engine.ui.cursorClosed = false;
	}

	/// <summary>
	/// Any exit closes the cursor again, while entering a cell opens it only when that cell is a
	/// White seed.
	/// </summary>
	void OnMouseExit () {
		engine.ui.cursorClosed = true;
	}

	/// <summary>
	/// Called by the engine once per dequeued cell. It dispatches on colour, and a Goal cell does
	/// nothing.
	/// </summary>
	public void Grow() {
		if (!_canGrow) {
			Debug.LogError(this);
		} else {
			switch (Type) {
			case CrystalType.None:
				Debug.LogError (this);
				break;
			case CrystalType.Blue:
				GrowBlue();
				break;
			case CrystalType.Pink:
				GrowPink();
				break;
			case CrystalType.Red:
				GrowRed();
				break;
			case CrystalType.White:
				Debug.LogError(this);
				break;
			case CrystalType.Goal:
				break;
			}
		}
	}

	/// <summary>
	/// The stage is read straight from id. Stages 0 and 1 stack two cells straight up. Stage 2
	/// branches to the four diagonal cells one level higher, all at stage 3.
	/// </summary>
	void GrowBlue() {
		CrystalScript temp;
		switch (id) {
		case 0:
			_audio.PlayOneShot(b1);
			engine.GrowCrystalAt(x, y, z + 1, Type, 1);
			_canGrow = false;
			break;
		case 1:
			_audio.PlayOneShot(b2);
			engine.GrowCrystalAt(x, y, z + 1, Type, 2);
			_canGrow = false;
			break;
		case 2:
			_audio.PlayOneShot(b3);
			engine.GrowCrystalAt(x - 1, y - 1, z + 1, Type, 3);
			engine.GrowCrystalAt(x - 1, y + 1, z + 1, Type, 3);
			engine.GrowCrystalAt(x + 1, y - 1, z + 1, Type, 3);
			engine.GrowCrystalAt(x + 1, y + 1, z + 1, Type, 3);
			_canGrow = false;
			break;
		// For each occupied diagonal cell below, this grows the opposite diagonal cell above,
		// continuing that line outward. For example, a crystal placed from (4,4,1) onto (5,5,2)
		// finds (4,4,1) filled and grows (6,6,3).
		case 3:
			_audio.PlayOneShot(b4);
			temp = engine.CrystalAt (x-1, y-1, z-1);
			if (temp != null) {
				engine.GrowCrystalAt (x+1, y+1, z+1, Type, 4);
			}
			temp = engine.CrystalAt (x-1, y+1, z-1);
			if (temp != null) {
				engine.GrowCrystalAt (x+1, y-1, z+1, Type, 4);
			}
			temp = engine.CrystalAt (x+1, y-1, z-1);
			if (temp != null) {
				engine.GrowCrystalAt (x-1, y+1, z+1, Type, 4);
			}
			temp = engine.CrystalAt (x+1, y+1, z-1);
			if (temp != null) {
				engine.GrowCrystalAt (x-1, y-1, z+1, Type, 4);
			}
			_canGrow = false;
			break;
		// The last stage repeats the stage-3 pattern but plants White seeds with id -1. Those
		// seeds are not queued and wait for a click.
		case 4:
			_audio.PlayOneShot(b5);
			temp = engine.CrystalAt (x-1, y-1, z-1);
			if (temp != null) {
				engine.GrowCrystalAt (x+1, y+1, z+1, CrystalType.White, -1);
			} 
			temp = engine.CrystalAt (x-1, y+1, z-1);
			if (temp != null) {
				engine.GrowCrystalAt (x+1, y-1, z+1, CrystalType.White, -1);
			} 
			temp = engine.CrystalAt (x+1, y-1, z-1);
			if (temp != null) {
				engine.GrowCrystalAt (x-1, y+1, z+1, CrystalType.White, -1);
			} 
			temp = engine.CrystalAt (x+1, y+1, z-1);
			if (temp != null) {
				engine.GrowCrystalAt (x-1, y-1, z+1, CrystalType.White, -1);
			}
			break;
		default:
			Debug.LogError(this);
			break;
		}
	}

	/// <summary>
	/// Here id = t*6 + step. The value t (0 to 3) picks the travel direction: +x, +y, -x or -y. The
	/// step (0 to 5) picks the move. For example, id 20 gives t = 3 and step 2.
	/// </summary>
	void GrowPink() {
		CrystalScript temp;
		int t = id / 6;
		int a;
		int b;
		int c;
		int up = z + 1;
		int down = z - 1;
		bool swap = false;
		// a is the next coordinate along the travel axis. b and c are the two sides across it.
		// swap puts a in the y slot when the travel is along y.
		switch(t) {
		case 0:
			a = x + 1;
			b = y + 1;
			c = y - 1;
			swap = false;
			break;
		case 1:
			a = y + 1;
			b = x - 1;
			c = x + 1;
			swap = true;
			break;
		case 2:
			a = x - 1;
			b = y - 1;
			c = y + 1;
			swap = false;
			break;
		case 3:
			a = y - 1;
			b = x + 1;
			c = x - 1;
			swap = true;
			break;
		default:
			Debug.LogError(this);
			a = b = c = 0;
			break;
		}
		switch (id % 6) {
		// Step 0 is the seed. Random.Range chooses which diagonal below is checked first. The
		// first occupied one sends growth to the opposite diagonal above, with the matching
		// direction's step 1 id (1, 7, 13 or 19).
		case 0:
			_audio.PlayOneShot(p1);
			switch (Random.Range(0, 4)) {
			case 0:
				temp = engine.CrystalAt(x-1, y-1, z-1);
				if (temp == null) {
					temp = engine.CrystalAt(x-1, y+1, z-1);
					if (temp == null) {
						temp = engine.CrystalAt(x+1, y-1, z-1);
						if (temp == null) {
							temp = engine.CrystalAt(x+1, y+1, z-1);
							// If none of the first three cells checked is occupied, the fourth
							// direction is used whether or not its cell is filled. A seed on the
							// bottom layer always ends up here.
							engine.GrowCrystalAt(x-1, y-1, up, Type, 19);
						} else {
							engine.GrowCrystalAt(x-1, y+1, up, Type, 13);
						}
					} else {
						engine.GrowCrystalAt(x+1, y-1, up, Type, 1);
					}
				} else {
					engine.GrowCrystalAt(x+1, y+1, up, Type, 7);
				}
				break;
			case 1:
				temp = engine.CrystalAt(x-1, y+1, z-1);
				if (temp == null) {
					temp = engine.CrystalAt(x+1, y-1, z-1);
					if (temp == null) {
						temp = engine.CrystalAt(x+1, y+1, z-1);
						if (temp == null) {
							temp = engine.CrystalAt(x-1, y-1, z-1);
							engine.GrowCrystalAt(x+1, y+1, up, Type, 7);
						} else {
							engine.GrowCrystalAt(x-1, y-1, up, Type, 19);
						}
					} else {
						engine.GrowCrystalAt(x-1, y+1, up, Type, 13);
					}
				} else {
					engine.GrowCrystalAt(x+1, y-1, up, Type, 1);
				}
				break;
			case 2:
				temp = engine.CrystalAt(x+1, y-1, z-1);
				if (temp == null) {
					temp = engine.CrystalAt(x+1, y+1, z-1);
					if (temp == null) {
						temp = engine.CrystalAt(x-1, y-1, z-1);
						if (temp == null) {
							temp = engine.CrystalAt(x-1, y+1, z-1);
							engine.GrowCrystalAt(x+1, y-1, up, Type, 1);
						} else {
							engine.GrowCrystalAt(x+1, y+1, up, Type, 7);
						}
					} else {
						engine.GrowCrystalAt(x-1, y-1, up, Type, 19);
					}
				} else {
					engine.GrowCrystalAt(x-1, y+1, up, Type, 13);
				}
				break;
			default:
				temp = engine.CrystalAt(x+1, y+1, z-1);
				if (temp == null) {
					temp = engine.CrystalAt(x-1, y-1, z-1);
					if (temp == null) {
						temp = engine.CrystalAt(x-1, y+1, z-1);
						if (temp == null) {
							temp = engine.CrystalAt(x+1, y-1, z-1);
							engine.GrowCrystalAt(x-1, y+1, up, Type, 13);
						} else {
							engine.GrowCrystalAt(x+1, y-1, up, Type, 1);
						}
					} else {
						engine.GrowCrystalAt(x+1, y+1, up, Type, 7);
					}
				} else {
					engine.GrowCrystalAt(x-1, y-1, up, Type, 19);
				}
				break;
			}
			break;
		// Steps 1 to 4 each move one cell along the travel axis while alternating up, down, down,
		// up and switching side from b to c. Each passes on the next step id in the same
		// direction.
		case 1:
			_audio.PlayOneShot(p2);
			if (swap)
				engine.GrowCrystalAt(b, a, up, Type, t*6+2);
			else
				engine.GrowCrystalAt(a, b, up, Type, t*6+2);
			break;
		case 2:
			_audio.PlayOneShot(p3);
			if (swap)
				engine.GrowCrystalAt(b, a, down, Type, t*6+3);
			else
				engine.GrowCrystalAt(a, b, down, Type, t*6+3);
			break;
		case 3:
			_audio.PlayOneShot(p4);
			if (swap)
				engine.GrowCrystalAt(c, a, down, Type, t*6+4);
			else
				engine.GrowCrystalAt(a, c, down, Type, t*6+4);
			break;
		case 4:
			_audio.PlayOneShot(p5);
			if (swap)
				engine.GrowCrystalAt(c, a, up, Type, t*6+5);
			else
				engine.GrowCrystalAt(a, c, up, Type, t*6+5);
			break;
		// After five moves the zigzag ends by planting a White seed, which is not queued.
		case 5:
			_audio.PlayOneShot(p6);
			if (swap)
				engine.GrowCrystalAt(b, a, up, CrystalType.White, -1);
			else
				engine.GrowCrystalAt(a, b, up, CrystalType.White, -1);
			break;
		default:
			Debug.LogError(this);
			break;
		}
	}

	/// <summary>
	/// Here id = t*4 + step. The value t (0 to 5) names one of the six face directions: +x, +y, +z,
	/// -x, -y or -z.
	/// </summary>
	void GrowRed() {
		int t = id / 4;
		switch (id % 4) {
		// The seed fires an arm in each of the six directions at that direction's step 1 id. For
		// example, 9 means t = 2, the +z direction.
		case 0:
			_audio.PlayOneShot(r1);
			engine.GrowCrystalAt(x+1, y, z, Type, 1);
			engine.GrowCrystalAt(x, y+1, z, Type, 5);
			engine.GrowCrystalAt(x, y, z+1, Type, 9);
			engine.GrowCrystalAt(x-1, y, z, Type, 13);
			engine.GrowCrystalAt(x, y-1, z, Type, 17);
			engine.GrowCrystalAt(x, y, z-1, Type, 21);
			break;
		// Each arm extends one cell in its own direction. For example, id 9 grows (x, y, z+1) with
		// id 10, and id 10 then grows with id 11.
		case 1:
			_audio.PlayOneShot(r2);
			switch (t) {
			case 0: engine.GrowCrystalAt(x+1, y, z, Type, t*4+2); break;
			case 1: engine.GrowCrystalAt(x, y+1, z, Type, t*4+2); break;
			case 2: engine.GrowCrystalAt(x, y, z+1, Type, t*4+2); break;
			case 3: engine.GrowCrystalAt(x-1, y, z, Type, t*4+2); break;
			case 4: engine.GrowCrystalAt(x, y-1, z, Type, t*4+2); break;
			case 5: engine.GrowCrystalAt(x, y, z-1, Type, t*4+2); break;
			}
			break;
		case 2:
			_audio.PlayOneShot(r3);
			switch (t) {
			case 0: engine.GrowCrystalAt(x+1, y, z, Type, t*4+3); break;
			case 1: engine.GrowCrystalAt(x, y+1, z, Type, t*4+3); break;
			case 2: engine.GrowCrystalAt(x, y, z+1, Type, t*4+3); break;
			case 3: engine.GrowCrystalAt(x-1, y, z, Type, t*4+3); break;
			case 4: engine.GrowCrystalAt(x, y-1, z, Type, t*4+3); break;
			case 5: engine.GrowCrystalAt(x, y, z-1, Type, t*4+3); break;
			}
			break;
		// The arm tip fills its six face neighbours with static red (id -1) that is never queued.
		// Occupied or out-of-range cells are skipped by the engine.
		case 3:
			_audio.PlayOneShot(r4);
			engine.GrowCrystalAt(x+1, y, z, Type, -1);
			engine.GrowCrystalAt(x, y+1, z, Type, -1);
			engine.GrowCrystalAt(x, y, z+1, Type, -1);
			engine.GrowCrystalAt(x-1, y, z, Type, -1);
			engine.GrowCrystalAt(x, y-1, z, Type, -1);
			engine.GrowCrystalAt(x, y, z-1, Type, -1);
			break;
		default:
			Debug.LogError(this);
			break;
		}
	}
}
