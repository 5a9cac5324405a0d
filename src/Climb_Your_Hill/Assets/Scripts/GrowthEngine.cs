/*
 * Owns a length × width × height grid of pre-made crystal cells and drives growth. Clicked seeds
 * and newly grown cells enter one FIFO queue, and Update grows one of them per growStepTime. Each
 * Grow may enqueue more cells through GrowCrystalAt, so growth spreads breadth-first. A round
 * starts with seeds on the bottom layer and random goals. When the queue is empty and no seeds or
 * no stock remain, the reset button appears. Crush then flattens and clears the grid and starts a
 * new round with one more goal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrowthEngine : MonoBehaviour {

	public GameObject crystalPrefab;
	public int length;
	public int width;
	public int height;
	public float maxSize = 1;
	public Vector3 origin;
	public UIScript ui;
	public CrystalType nextSeedType;
	public float growStepTime;
	public float CrushTime;

	private float _nextGrowTime;

	private int _numGolds = 1;
	/// <summary>
	/// Indexed as [x, y, z], where z is the vertical layer. InitVoxelSpace fills every slot, so
	/// lookups inside the bounds are never null.
	/// </summary>
	private CrystalScript[,,] _voxelSpace;
	private HashSet<CrystalScript> _whiteSet;
	private HashSet<CrystalScript> _goalSet;
	private Queue<CrystalScript> _crystals;
	/// <summary>
	/// Set when a cell is dequeued and cleared in LateUpdate, so at most one cell grows per frame.
	/// </summary>
	private bool _hasPoppedThisFrame;

	// Use this for initialization
	void Awake () {
		// Seeding from the current time makes each run's start layouts, goals and pink choices
		// differ.
		Random.seed = (int) System.DateTime.Now.ToBinary ();
		_voxelSpace = new CrystalScript[length, width, height];
		_whiteSet = new HashSet<CrystalScript> ();
		_goalSet = new HashSet<CrystalScript> ();
		_crystals = new Queue<CrystalScript> ();
		// Centres the grid on x and z. For example, a length of 10 gives -4.5, so cells sit from
		// -4.5 to 4.5.
		origin = new Vector3 (-(length - 1) / 2.0f, 0, -(width - 1) / 2.0f);
		InitVoxelSpace ();
		int max = height;
		if (length > max)
			max = length;
		if (width > max)
			max = width;
		// Shrinks the grid so its largest side fits maxSize. For example, max 10 with maxSize 1
		// gives a scale of 0.1, and the grid is then raised by 0.05.
		if (max > maxSize) {
			float scale = maxSize / max;
			transform.localScale = new Vector3(scale, scale, scale);
			Vector3 temp = transform.position;
			temp.y += scale/2;
			transform.position = temp;
		}
		CreateStartPoints ();
		CreateGoalPoints (_numGolds);
		nextSeedType = CrystalType.Red;
		_nextGrowTime = -1f;
	}
	
	// Update is called once per frame
	void Update () {
		// The first growth happens at once because _nextGrowTime starts at -1. After that, each
		// dequeue pushes the next one growStepTime later.
		if (_crystals.Count > 0 && Time.time > _nextGrowTime && !_hasPoppedThisFrame) {
			_nextGrowTime = Time.time + growStepTime;
			_hasPoppedThisFrame = true;
			CrystalScript temp = _crystals.Dequeue ();
			temp.Grow();
		} else if (_crystals.Count == 0) {
			// The round is over only once the queue has drained and either no clickable seed
			// remains or every stock count is zero.
			if (_whiteSet.Count == 0 || 
			    (ui.redLeft == 0 && ui.pinkLeft == 0 && ui.blueLeft == 0)) {
				ui.resetButton.gameObject.SetActive(true);
				ui.resetButton.enabled = true;
			}
		}
	}

	void LateUpdate () {
		_hasPoppedThisFrame = false;
	}

	void InitVoxelSpace() {
		for (int x = 0; x < length; ++x) {
			for (int y = 0; y < width; ++y) {
				for (int z = 0; z < height; ++z) {
					Vector3 pos = origin;
					pos.x += x;
					// Grid z becomes world height and grid y becomes world depth, because Unity's
					// y axis points up.
					pos.y += z;
					pos.z += y;
					GameObject g = Instantiate(crystalPrefab);
					g.transform.SetParent(transform);
					g.transform.localPosition = pos;
					g.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
					CrystalScript script = g.GetComponent<CrystalScript>();
					script.Type = CrystalType.None;
					script.engine = this;
					script.x = x;
					script.y = y;
					script.z = z;
					_voxelSpace[x, y, z] = script;
				}
			}
		}
	}

	public void CrushnReset () {
		StartCoroutine (Crush ());
	}

	/// <summary>
	/// Coroutine started by CrushnReset. It freezes the camera and disables the button for the
	/// whole animation, then rebuilds the round.
	/// </summary>
	IEnumerator Crush () {
		ui.resetButton.enabled = false;
		Camera.main.GetComponent<CameraScript>().Rotating = false;

		ui.CrushTone ();


		float endTime = Time.time + CrushTime;
		float initalScale = transform.localScale.y;
		while (Time.time < endTime) {
			// Quadratic easing: at half of CrushTime, pos is 0.25, so the height is still 75% of
			// its start.
			float pos = 1.0f - (endTime - Time.time) / CrushTime;
			pos = pos * pos;
			Vector3 scale = transform.localScale;
			scale.y = Mathf.Lerp(initalScale, 0, pos);
			transform.localScale = scale;
			yield return null;
		}
		// Setting None hides every cell. Restoring the scale afterwards leaves the grid ready for
		// the new round.
		foreach (CrystalScript crystal in _voxelSpace) {
			crystal.Type = CrystalType.None;
		}
		Vector3 newscale = transform.localScale;
		newscale.y = initalScale;
		transform.localScale = newscale;
		yield return new WaitForSeconds(.5f);
		ui.resetButton.gameObject.SetActive (false);
		Camera.main.GetComponent<CameraScript>().Rotating = true;
		CreateStartPoints ();
		CreateGoalPoints(_numGolds);
		ui.Motivate ();
	}

	/// <summary>
	/// Clears the seed set and places 1, 4 or 8 White seeds on layer 0 at fractions of the grid.
	/// For example, layout 1 on a 10 × 10 grid uses (3,3), (6,3), (3,6) and (6,6). When rounding
	/// makes two positions equal, the second call does nothing.
	/// </summary>
	void CreateStartPoints () {
		_whiteSet.Clear ();
		switch (Random.Range(0, 3)) {
		case 0:
			GrowCrystalAt(length/2, width/2, 0, CrystalType.White, -1);
			break;
		case 1:
			GrowCrystalAt(length/3, width/3, 0, CrystalType.White, -1);
			GrowCrystalAt((2*length)/3, width/3, 0, CrystalType.White, -1);
			GrowCrystalAt(length/3, (2*width)/3, 0, CrystalType.White, -1);
			GrowCrystalAt((2*length)/3, (2*width)/3, 0, CrystalType.White, -1);
			break;
		case 2:
			GrowCrystalAt(length/5, (2*width)/5, 0, CrystalType.White, -1);
			GrowCrystalAt(length/5, (3*width)/5, 0, CrystalType.White, -1);
			GrowCrystalAt((4*length)/5, (2*width)/5, 0, CrystalType.White, -1);
			GrowCrystalAt((4*length)/5, (3*width)/5, 0, CrystalType.White, -1);
			GrowCrystalAt((2*length)/5, width/5, 0, CrystalType.White, -1);
			GrowCrystalAt((3*length)/5, width/5, 0, CrystalType.White, -1);
			GrowCrystalAt((2*length)/5, (4*width)/5, 0, CrystalType.White, -1);
			GrowCrystalAt((3*length)/5, (4*width)/5, 0, CrystalType.White, -1);
			break;
		default:
			Debug.LogError(this);
			break;
		}
		// The stock is reset to the same counts every round.
		ui.redLeft = 3;
		ui.pinkLeft = 7;
		ui.blueLeft = 5;
	}

	/// <summary>
	/// Picks random cells until it draws a None cell, so at least one empty cell must exist for
	/// each goal.
	/// </summary>
	void CreateGoalPoints (int numPoints) {
		_goalSet.Clear ();
		for (int i = 0; i < numPoints; ++i) {
			int x = Random.Range(0, length);
			int y = Random.Range(0, width);
			int z = Random.Range(0, height);
			while (_voxelSpace[x,y,z].Type != CrystalType.None) {
				x = Random.Range(0, length);
				y = Random.Range(0, width);
				z = Random.Range(0, height);
			}
			GrowCrystalAt(x, y, z, CrystalType.Goal, -1);
		}
		// Each round gets one more goal than the last: the first round has 1 and the round after a
		// crush has 2.
		_numGolds++;
	}

	/// <summary>
	/// A clicked seed must leave the white set here, or the end-of-round check would still count
	/// it.
	/// </summary>
	public void AddGrowthCrystal(CrystalScript crystal) {
		_whiteSet.Remove (crystal);
		_crystals.Enqueue (crystal);
	}

	/// <summary>
	/// Fills an empty or Goal cell and ignores out-of-range or occupied ones, so no crystal is ever
	/// overwritten. Growing into a Goal counts it and plays the goal tone. The value c_id &gt;= 0
	/// queues the cell for a later Grow, while -1 leaves it static.
	/// </summary>
	public void GrowCrystalAt(int x, int y, int z, CrystalType type, int c_id) {
		if (x < 0 || y < 0 || z < 0 || x >= length || y >= width || z >= height)
			return;
		if (_voxelSpace[x,y,z].Type != CrystalType.None && _voxelSpace[x,y,z].Type != CrystalType.Goal)
			return;
		if (_voxelSpace[x,y,z].Type == CrystalType.Goal) {
			_goalSet.Remove(_voxelSpace[x,y,z]);
			++ui.goalCount;
			ui.GoalTone();
		}
		_voxelSpace [x, y, z].Type = type;
		_voxelSpace [x, y, z].id = c_id;
		if (c_id >= 0)
			AddGrowthCrystal(_voxelSpace[x, y, z]);
		if (type == CrystalType.White)
			_whiteSet.Add (_voxelSpace [x, y, z]);
		if (type == CrystalType.Goal)
			_goalSet.Add (_voxelSpace [x, y, z]);
	}

	/// <summary>
	/// Returns the selected seed type without changing it.
	/// </summary>
	public CrystalType PopNextCrystal() {
		return nextSeedType;
	}

	/// <summary>
	/// Returns null for out-of-range and None cells alike. Callers treat null as "empty", and White
	/// and Goal cells count as occupied.
	/// </summary>
	public CrystalScript CrystalAt(int x, int y, int z) {
		if (x < 0 || y < 0 || z < 0 || x >= length || y >= width || z >= height)
			return null;
		if (_voxelSpace[x,y,z].Type != CrystalType.None)
			return _voxelSpace[x,y,z];
		return null;
	}

	/// <summary>
	/// Cycles Blue to Pink to Red and back to Blue; any other value is left as it is.
	/// </summary>
	public void CycleCrystal() {
		if (nextSeedType == CrystalType.Blue)
			nextSeedType = CrystalType.Pink;
		else if (nextSeedType == CrystalType.Pink)
			nextSeedType = CrystalType.Red;
		else if (nextSeedType == CrystalType.Red)
			nextSeedType = CrystalType.Blue;
	}
}
