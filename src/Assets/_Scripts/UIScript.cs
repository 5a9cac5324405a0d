/*
 * Runs the game's on-screen interface and its intro. During the intro, a tone plays every six
 * seconds until the player has pressed both mouse buttons. Each press fades its hint image, and
 * after both, a fade clears the black overlay and camera blocker and ends intro mode. The counter
 * properties write their values into text labels, and reaching three goals shows the win screen
 * and starts a seven-click countdown back to scene 0. The cursor image follows the engine's next
 * seed type, so code reassigns cursorClosed after cycling crystals to refresh it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIScript : MonoBehaviour {

	public GameObject cameraBlocker;
	public Image blackOverlay;
	public Image leftMouse;
	public Image rightMouse;
	public GrowthEngine engine;
	public Button resetButton;
	public GameObject winScreen;
	public Image flashPanel;

	public Text blueText;
	public Text pinkText;
	public Text redText;
	public Text goldText;

	public Texture2D whiteOpenCursor;
	public Texture2D whiteClosedCursor;

	public Texture2D blueOpenCursor;
	public Texture2D blueClosedCursor;
	public Texture2D pinkOpenCursor;
	public Texture2D pinkClosedCursor;
	public Texture2D redOpenCursor;
	public Texture2D redClosedCursor;
	public CursorMode cursorMode;
	public Vector2 hotspot;

	public float fadeInTime;

	public AudioClip introTone;
	public AudioClip crushTone;
	public AudioClip goalTone;
	public AudioClip[] motivationalSpeeches;

	/// <summary>
	/// Each counter setter updates its label at once, so labels stay in sync only while code
	/// assigns through the property rather than the backing field.
	/// </summary>
	int _blueLeft;
	public int blueLeft {
		get { return _blueLeft; }
		set { _blueLeft = value; blueText.text = _blueLeft.ToString(); }
	}

	int _pinkLeft;
	public int pinkLeft {
		get { return _pinkLeft; }
		set { _pinkLeft = value; pinkText.text = _pinkLeft.ToString(); }
	}

	int _redLeft;
	public int redLeft {
		get { return _redLeft; }
		set { _redLeft = value; redText.text = _redLeft.ToString(); }
	}

	int _goalCount;
	public int goalCount {
		get { return _goalCount; }
		set { _goalCount = value; 
			goldText.text = _goalCount.ToString();
			// This runs on every assignment of 3 or more, so setting it again after a win reruns
			// the win handler and resets the credit countdown to 7.
			if (_goalCount >= 3) { YouFuckingWin(); }
		}
	}

	bool _cursorClosed;
	public bool cursorClosed {
		get { return _cursorClosed; }
		set {
			_cursorClosed = value;
			// Blue, pink and red pick their own open or closed textures, and any other seed type
			// uses the white pair.
			switch (engine.nextSeedType) {
			case CrystalType.Blue:
				if (_cursorClosed) {
					Cursor.SetCursor(blueClosedCursor, hotspot, cursorMode);
				} else {
					Cursor.SetCursor(blueOpenCursor, hotspot, cursorMode);
				}
				break;
			case CrystalType.Pink:
				if (_cursorClosed) {
					Cursor.SetCursor(pinkClosedCursor, hotspot, cursorMode);
				} else {
					Cursor.SetCursor(pinkOpenCursor, hotspot, cursorMode);
				}
				break;
			case CrystalType.Red:
				if (_cursorClosed) {
					Cursor.SetCursor(redClosedCursor, hotspot, cursorMode);
				} else {
					Cursor.SetCursor(redOpenCursor, hotspot, cursorMode);
				}
				break;
			default:
				if (_cursorClosed) {
					Cursor.SetCursor(whiteClosedCursor, hotspot, cursorMode);
				} else {
					Cursor.SetCursor(whiteOpenCursor, hotspot, cursorMode);
				}
				break;
			}
		}
	}

    bool _introMode = true;
	bool _leftClicked;
	bool _rightClicked;
	bool _flashingPanel;
	bool _fadingIn;

	AudioSource _audio;
	float _nextTone;

	/// <summary>
	/// At -1 the credit countdown is off, because Update only counts clicks while this is above 0.
	/// </summary>
	int creditClicks = -1;

	void Awake () {
    cursorClosed = true;
    cameraBlocker.SetActive(true);
    blackOverlay.gameObject.SetActive(true);
		engine.ui = this;
		_audio = GetComponent<AudioSource>();
		winScreen.SetActive(false);
		flashPanel.gameObject.SetActive(false);
    }

    void Start () {
		// Starting one second in the past makes the first intro tone play on the first Update.
		_nextTone = Time.time - 1;
		resetButton.gameObject.SetActive(false);
    }
    
    void Update () {
		if (creditClicks > 0) {
			// A left and a right press in the same frame remove two clicks.
			if (Input.GetMouseButtonDown(0)) { creditClicks-= 1; }
			if (Input.GetMouseButtonDown(1)) { creditClicks -= 1; }
			if (creditClicks <= 0) { Application.LoadLevel(0); }
		} else 
		if (_introMode) {
			if (Time.time > _nextTone) {
				_nextTone =  Time.time + 6;
				_audio.PlayOneShot(introTone);
			}
			// The flag is set only when the fade ends, so further left clicks during the fade
			// start more fade coroutines.
			if ((Input.GetMouseButtonDown(0)) && !_leftClicked) {
				StartCoroutine(FadeOutLeft());
			}
			if ((Input.GetMouseButtonDown(1) && !_rightClicked)) {
				engine.CycleCrystal();
				// Assigning the property to itself reruns its setter, which swaps the cursor art
				// to the seed type just cycled in.
				cursorClosed = cursorClosed;
				StartCoroutine(FadeOutRight());
			}
			// Both flags flip only after their fades finish, and _fadingIn is never reset, so
			// FadeIn starts only once.
			if (_leftClicked && _rightClicked && !_fadingIn) {
				StartCoroutine(FadeIn());
			}
		} else {
			if (Input.GetMouseButtonDown(1)) {
				engine.CycleCrystal();
				cursorClosed = cursorClosed;
			}
		}
    }

    void YouFuckingWin() {
		Camera.main.GetComponent<CameraScript>().Rotating = false;
		winScreen.SetActive(true);
		creditClicks = 7;
	}

    public void CrushTone() {
		_audio.PlayOneShot(crushTone);
	}

    public void GoalTone() {
		_audio.PlayOneShot(goalTone);
	}

    public void Motivate() {
		var index = Random.Range(0, motivationalSpeeches.Length);
		_audio.PlayOneShot(motivationalSpeeches[index]);
	}

    public void FlashPanel() {
		// A call during a running fade doesn't restart it, and the running coroutine keeps its
		// captured start colour and end time.
		flashPanel.color = new Color(1, 0, 0, 0.8f);
		flashPanel.gameObject.SetActive(true);
		if (!_flashingPanel) {
			StartCoroutine(FadeFlashPanel());
		}
	}

	IEnumerator FadeFlashPanel() {
		_flashingPanel = true;
		float targetTime = Time.time + fadeInTime;
		var initialColor = flashPanel.color;
		while (Time.time < targetTime) {
			// t rises from 0 to 1 over fadeInTime. Squaring it makes the fade start slowly: at the
			// halfway point t is 0.25, so the panel still shows 75% of its start colour.
			var t = 1.0f - (targetTime - Time.time) / fadeInTime; 
			t *= t;
			flashPanel.color = Color.Lerp (initialColor, Color.clear, t);
			yield return null;
		}
		flashPanel.gameObject.SetActive(false);
		_flashingPanel = false;
	}

	public IEnumerator FadeOutLeft() {
		float targetTime = Time.time + fadeInTime;
		while (Time.time < targetTime) {
			var t = 1.0f - (targetTime - Time.time) / fadeInTime; 
			// The fade is linear, so with fadeInTime 2 the hint is half transparent after one
			// second.
			leftMouse.color = Color.Lerp (Color.white, Color.clear, t);
			yield return null;
		}
		_leftClicked = true;
	}
	
	public IEnumerator FadeOutRight() {
		float targetTime = Time.time + fadeInTime;
		while (Time.time < targetTime) {
			var t = 1.0f - (targetTime - Time.time) / fadeInTime; 
			rightMouse.color = Color.Lerp (Color.white, Color.clear, t);
			yield return null;
		}
		_rightClicked = true;
	}
	
	public IEnumerator FadeIn() {
		_fadingIn = true;
		float targetTime = Time.time + fadeInTime;
		float initalVolume = _audio.volume;
		while (Time.time < targetTime) {
			var t = 1.0f - (targetTime - Time.time) / fadeInTime; 
			blackOverlay.color = Color.Lerp (Color.black, Color.clear, t );
			// The intro audio fades to silence alongside the overlay.
			_audio.volume = Mathf.Lerp(initalVolume, 0, t);
			yield return null;
		}
		cameraBlocker.SetActive(false);
		_introMode = false;
        blackOverlay.gameObject.SetActive(false);
		if (_audio.isPlaying) {
			_audio.Stop();
		}
		// Restores a fixed volume for the later one-shot tones and speeches.
		_audio.volume = 0.8f;
	}
	
}
