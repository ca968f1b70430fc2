/*
 * Runs a ball-rolling puzzle in Unity. Each level's walls are built at runtime from LevelData
 * grids of circle, square or triangle shape. Spheres from a pool are placed in the active level
 * object, the player turns that object by dragging around the screen center, and balls are counted
 * as they reach trigger colliders outside the walls. When every ball is out, play moves to the
 * next object in the stack and then to the next level, with a countdown bar that shows a fail
 * panel at zero. Awake must run before Start: it builds the LevelInfo data and restores the level,
 * object, ball and score state that Save hands to SaveManager, and Start then makes the pools and
 * the first level from that state.
 */
namespace ZaldaTix.RollyBalls {
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.SceneManagement;
    using UnityEngine.EventSystems;


    /// <summary>
    /// Single scene-wide instance that also registers itself with SaveManager under the id "game".
    /// </summary>
    public class GameManager : SingletonComponent<GameManager>, ISaveable {

		[SerializeField]
		private Vector2 designAspectRatio = new Vector2(9, 16);

		[SerializeField]
		private float rotationMultiplier = 1f;

		[SerializeField]
		private int numLevelsBetweenAds = 3;

		[SerializeField]
		private int startingBalls = 15;

		[SerializeField]
		private int numLevelsTillBallIncrease = 10;

		[SerializeField]
		private int numBallsToIncrease = 15;

		[SerializeField]
		private int maxNumBalls = 150;

		[Header("Game Settings")]
		[SerializeField]
		private List<LevelInfo> levelInfos;

        /// <summary>
        /// One of these is picked at random each time a completed level's popup closes.
        /// </summary>
        public Material [] skyboxes;

		[Header("Level Settings")]
		[SerializeField]
		private Sphere ballPrefab;

		[SerializeField]
		private GameObject cylinderPrefab;

		[SerializeField]
		private Material wallMaterial;
        
		[SerializeField]
		private List<Material> ballMaterials;

		[Header("Level Mesh Sizes")]
		[SerializeField]
		private float wallThickness = 0.25f;

		[SerializeField]
		private float wallLength = 0.35f;
		
		[SerializeField]
		private float circleLevelSize = 6f;

		[SerializeField]
		private float circleInnerSize = 1f;

		[SerializeField]
		private float circleSmoothness = 10;

		[SerializeField]
		private float squareLevelSize = 5f;

		[SerializeField]
		private float triangleLevelSize = 5f;

		[SerializeField]
		private float spaceBetweenLevelObjects = 15f;

		[Header("UI Components")]
		[SerializeField]
		private Text levelNumberText;

		[SerializeField]
		private Text scoreText;

		[SerializeField]
		private Text ballsLeftText;

		[SerializeField]
		private Text ballScoreTextPrefab;

		[SerializeField]
		private RectTransform ballScoreTextContainer;

		[SerializeField]
		private LevelNotch levelNotchPrefab;

		[SerializeField]
		private RectTransform levelNotchContainer;

		/// <summary>
		/// Set by StartLevel; cleared when a level completes, which stops drag input in Update.
		/// </summary>
		private bool isLevelActive;
		private int activeLevelIndex;
		private LevelInfo activeLevel;
		private GameObject activeLevelContainer;
		/// <summary>
		/// One entry per LevelData of the active level, in file order; rebuilt by
		/// CreateLevelObjects and emptied by Clear.
		/// </summary>
		private List<LevelObjects> activeLevelObjs;
		/// <summary>
		/// Index of the object currently being played; it equals LevelDatas.Count only for the
		/// moment between the last object finishing and the level being reset.
		/// </summary>
		private int activeLevelObjIndex;
		/// <summary>
		/// Shift applied to a level object's edge colliders; the triangle builder sets it to centre
		/// the triangle, and every other shape leaves it at zero.
		/// </summary>
		private Vector3 activeLevelOffset;
		private List<Sphere> activeSpheres;
		/// <summary>
		/// numBallsTotal is the ball count per object; numBallsOut counts those that have left the
		/// current object.
		/// </summary>
		private int numBallsTotal;
		private int numBallsOut;
		private int score;

		/// <summary>
		/// Transition state: while isAnimating, Update moves the stack from fromObjIndex to
		/// toObjIndex over one second using timer.
		/// </summary>
		private bool isAnimating;
		private int fromObjIndex;
		private int toObjIndex;
		private float timer;
        
		/// <summary>
		/// Unit direction from the screen centre at the last drag frame, used to measure how far
		/// the pointer has turned.
		/// </summary>
		private Vector2 lastMouseDir;

		private ObjectPool spherePool;
		private ObjectPool ballTextPool;
		private ObjectPool levelNotchPool;

		/// <summary>
		/// Levels still to complete before the next ball increase.
		/// </summary>
		private int numLevelsLeftTillBallIncrease = 0;

		public string SaveId {
			get { return "game"; }
		}

		/// <summary>
		/// Current object's rotating child; it throws if activeLevelObjs is empty or the index is
		/// past its end.
		/// </summary>
		public GameObject ActiveMainLevelObject {
			get { return this.activeLevelObjs[this.activeLevelObjIndex].mainLevelObject; }
		}

		protected override void Awake () {
			base.Awake ();
			// Register the GameManager with the save manager
			SaveManager.Instance.Register (this);
			
			// Set fields for LevelInfo
			for (int i = 0; i < this.levelInfos.Count; i++) {
				LevelInfo levelInfo = this.levelInfos[i];
				levelInfo.LevelNumber = i + 1;
				levelInfo.LevelDatas = new List<LevelData>();

				for (int j = 0; j < levelInfo.levelFiles.Count; j++) {
					levelInfo.LevelDatas.Add (new LevelData (levelInfo.levelFiles[j]));
				}
			}

			// LoadSave returns false when SaveManager has no data for this id, and only then are
			// the defaults below used.
			if (!LoadSave ()) {
				// Default values
				this.activeLevelIndex = 0;
				this.numBallsTotal = startingBalls;
				this.score = 0;
				this.numLevelsLeftTillBallIncrease = this.numLevelsTillBallIncrease;
			}
			this.scoreText.text = "SCORE: " + this.score;
        }

        /// <summary>
        /// Set from outside to restart the countdown on the next LateUpdate; it is cleared again in
        /// the same frame.
        /// </summary>
        public static bool isClickNext = false;
        private void LateUpdate()
        {
            if (isClickNext)
            {
                // A level made of exactly three objects gets 90 seconds and any other count gets
                // 35.
                LimitTime = TotalTime = this.activeLevel.levelFiles.Count == 3 ? 90 : 35;
                isClickNext = false;
            }

            // isWin follows the win panel every frame, while isLose, once true, is not cleared in
            // this method.
            if (WinPanel.activeSelf)
            {
                isWin = true;
            }
            else
            {
                isWin = false;
            }

            if (FailPanel.activeSelf)
            {
                isLose = true;
            }

            // The countdown only advances while neither panel has been seen and no restart is
            // pending.
            if (!isWin&&!isLose&&!isClickNext)
            {
                UpdateSlideValue();
            }
        }

        private bool isWin;
        private bool isLose;
        /// <summary>
        /// 更新滑动条的值
        /// </summary>
        private void UpdateSlideValue()
        {
            // The slider shows the fraction of time left, so 17.5 seconds left out of 35 gives
            // 0.5; the label truncates, so 17.9 shows as "17s".
            this.LimitTime -= Time.deltaTime;
            this.timeSlider.value = (LimitTime / TotalTime);
            time_Txt.text = (int)LimitTime + "s";
            // Zero time scale stops deltaTime, and since isLose now stays true, the countdown is
            // not run again.
            if (LimitTime <= 0 && !isWin)
            {
                FailPanel.SetActive(true);
                ADInterface.Instance.SendADEvent(ADType.SceneVideoAD, ADSpot.Fail);
                Time.timeScale = 0;
            }
        }
        /// <summary>
        /// Runs after Awake, so the pools are sized from startingBalls and StartLevel resumes at
        /// the saved level and object with only the balls not yet out.
        /// </summary>
        private void Start () {
			this.activeSpheres = new List<Sphere>();
			this.spherePool = new ObjectPool(this.ballPrefab.gameObject, this.startingBalls, null, ObjectPool.PoolBehaviour.GameObject);
			this.ballTextPool = new ObjectPool(this.ballScoreTextPrefab.gameObject, this.startingBalls, this.ballScoreTextContainer, ObjectPool.PoolBehaviour.GameObject);
			this.levelNotchPool = new ObjectPool(this.levelNotchPrefab.gameObject, 3, this.levelNotchContainer, ObjectPool.PoolBehaviour.GameObject);
            StartLevel(this.activeLevelIndex, this.activeLevelObjIndex, this.numBallsTotal - this.numBallsOut);
            LimitTime = TotalTime = activeLevel.levelFiles.Count == 3 ? 90 : 35;
        }
		
		private void Update () {
			// Move camera between objects
			if (this.isAnimating) {
				// Each transition lasts one second; timer is clamped to that length so the last
				// frame lands exactly on the target pose.
				float animationTimeMax = 1f;
				this.timer += Time.deltaTime;
				if (this.timer >= animationTimeMax) {
					this.isAnimating = false;
					this.timer = animationTimeMax;
				}

				// The container rises by one spacing per step. With spacing 15, going from object
				// 0 to object 1 moves it from y 0 to y 15, which brings object 1, at local -15, to
				// world y 0.
				float from = this.fromObjIndex * this.spaceBetweenLevelObjects;
				float to = this.toObjIndex * this.spaceBetweenLevelObjects;
				float positionY = Mathf.Lerp (from, to, this.timer / animationTimeMax);
				this.activeLevelContainer.transform.position = new Vector3 (0, positionY, 0);

				Transform fromTransform = this.activeLevelObjs[this.fromObjIndex].mainLevelObject.transform;
				Transform toTransform = this.activeLevelObjs[this.toObjIndex].mainLevelObject.transform;
				// The outgoing object tilts from 0 to -90 degrees on x while the incoming one
				// comes from 90, the tilt CreateLevelObjects gives to inactive objects, down to 0.
				fromTransform.localEulerAngles = new Vector3 (Mathf.Lerp (0, -90, this.timer / animationTimeMax), fromTransform.localEulerAngles.y, fromTransform.localEulerAngles.z);
				toTransform.localEulerAngles = new Vector3 (Mathf.Lerp (90, 0, this.timer / animationTimeMax), toTransform.localEulerAngles.y, toTransform.localEulerAngles.z);
			} else if (this.isLevelActive) {
				if (Input.GetMouseButtonDown (0)) {
					this.lastMouseDir = GetMouseVector ();
				} else if (Input.GetMouseButton (0)) {
					Vector2 mouseDir = GetMouseVector ();
					// SignedAngle gives the degrees the pointer turned around the screen centre
					// since the last frame. With multiplier 1, a 20 degree turn rotates the object
					// 10 degrees about z.
					float difference = this.rotationMultiplier * Vector2.SignedAngle (this.lastMouseDir, mouseDir);
					this.lastMouseDir = mouseDir;
					this.ActiveMainLevelObject.transform.Rotate (0, 0, difference * 0.5f);
				}
			}
		}
		
		/// <summary>
		/// Starts a level from its first object with the full ball count.
		/// </summary>
		private void StartLevel (int levelIndex) {
			StartLevel (levelIndex, 0, this.numBallsTotal);
		}

		/// <summary>
		/// activeLevel and activeLevelObjIndex must be set first, because CreateLevelObjects,
		/// SpawnSpheres (through ActiveMainLevelObject) and SetLevelNotches all read them.
		/// </summary>
		private void StartLevel (int levelIndex, int objectIndex, int numSpheresToSpawn) {
			this.activeLevel = this.levelInfos [levelIndex];
			this.activeLevelObjIndex = objectIndex;
			CreateLevelObjects (objectIndex);
			SpawnSpheres (numSpheresToSpawn);
			this.isLevelActive = true;
			this.levelNumberText.text = "关卡 " + this.activeLevel.LevelNumber;
			SetLevelNotches ();
		}

		/// <summary>
		/// Returns the unit direction from the screen centre to the pointer; a pointer exactly at
		/// the centre gives a zero vector.
		/// </summary>
		private Vector2 GetMouseVector () {
			Vector2 dir = Input.mousePosition;
			dir -= new Vector2 (Screen.width / 2f, Screen.height / 2f);
			return dir.normalized;
		}
        public Slider timeSlider;

        public Text time_Txt;

        private float totalTime;
        /// <summary>
        /// 总时间
        /// </summary>
        public float TotalTime { get { return totalTime; } set { totalTime = value; } }

        private float limitTime = 0;
        /// <summary>
        /// 限制时间
        /// </summary>
        public float LimitTime { get { return limitTime; } set { limitTime = value; } }

        /// <summary>
        /// Returns every pooled sphere first, so spheres left in the previous object vanish.
        /// numBallsOut is set so a partial spawn after loading a save still shows the right count
        /// left.
        /// </summary>
        private void SpawnSpheres (int numBallsToSpawn) {
			this.spherePool.ReturnAllObjectsToPool ();
			this.activeSpheres.Clear ();
			this.numBallsOut = this.numBallsTotal - numBallsToSpawn;
			
			SetBallsLeftText ();

			float ballSize = this.ballPrefab.transform.localScale.z;
			// Number of ball layers that fit in the wall depth. With wallLength 0.35 and ball size
			// 0.2 this is floor(3.5), so 3. A ball wider than twice wallLength gives 0 and no
			// balls are placed.
			int ballsInRow = Mathf.FloorToInt ((wallLength * 2) / ballSize);

			// Balls per layer, spread over a square grid. For 15 balls in 3 layers: 5 per layer,
			// and ceil(sqrt 5) gives a 3 by 3 grid.
			int totalRows = Mathf.CeilToInt (numBallsToSpawn / (float)ballsInRow);
			int squareSize = Mathf.CeilToInt (Mathf.Sqrt (totalRows));

			int ballCount = 0;
			// Centres the grid on the object. With squareSize 3 and ball size 0.2, x and y run
			// over -0.2, 0 and 0.2, and the layers sit at z 0.2, 0 and -0.2.
			float offsetX = -((squareSize - 1) / 2.0f) * ballSize;
			float offsetY = -((squareSize - 1) / 2.0f) * ballSize;
			float offsetZ = ((ballsInRow - 1) / 2.0f) * ballSize;
			Vector3 offset = new Vector3 (offsetX, offsetY, offsetZ);

			for (int r = 0; r < ballsInRow && ballCount < numBallsToSpawn; r++) {
				// c restarts for each layer and caps how many cells of the square that layer
				// fills, so the 3 by 3 grid above holds only 5 balls per layer.
				for (int y = 0, c = 0; y < squareSize && ballCount < numBallsToSpawn && c < totalRows; y++) {
					for (int x = 0; x < squareSize && ballCount < numBallsToSpawn && c < totalRows; x++, ballCount++, c++) {
						Sphere sphere = this.spherePool.GetObject<Sphere> ();
						sphere.transform.SetParent (this.ActiveMainLevelObject.transform, false);
						sphere.transform.localEulerAngles = Vector3.zero;
						sphere.transform.localPosition = offset + new Vector3 (x * ballSize, y * ballSize, -r * ballSize);
						// Index is the sphere's position in activeSpheres, and LevelObjIndex ties
						// it to the object it was spawned into.
						sphere.Index = this.activeSpheres.Count;
						sphere.LevelObjIndex = this.activeLevelObjIndex;
						sphere.ResetObj ();

						// Random.Range with integer bounds excludes the upper one, so later levels
						// pick material 0 to 4.
						int randomIndex = this.activeLevel.LevelNumber > 5 ? Random.Range (0, 5) : 0;
						if (ballCount >= this.startingBalls) {
							// Balls beyond startingBalls are banded by increment. ballCount counts
							// from 0: with startingBalls 15 and an increment of 15, balls 15 to 29
							// get index 1 and balls 30 to 44 index 2, wrapping at the list length. The division
							// is integer division, done before FloorToInt.
							randomIndex = (1 + Mathf.FloorToInt ((ballCount - this.startingBalls) / this.numBallsToIncrease)) % this.ballMaterials.Count;
						}

						sphere.SetMaterial (this.ballMaterials [randomIndex]);
						this.activeSpheres.Add (sphere);
					}
				}
			}
		}

		/// <summary>
		/// Invoked by an OutsideCollider trigger when a sphere leaves; it updates the counters,
		/// then sends the ball down to the next object's position.
		/// </summary>
		private void OnSphereExitedLevel (Sphere sphere) {
			// Play ball out sound
			SoundManager.Instance.Play ("ball-out");

			this.numBallsOut++;
			
			SetBallsLeftText ();
			IncScore (1);
			ShowFloatingScoreIncText (sphere.transform.position);

			// World y of the next object. With the container at 0, object 0 active and spacing 15,
			// the target is -15, which is where object 1 sits.
			float yPos = this.activeLevelContainer.transform.position.y - ((this.activeLevelObjIndex + 1) * this.spaceBetweenLevelObjects);
			// Only the ball that brings numBallsOut up to numBallsTotal carries NextLevelObject as
			// its completion callback, so the object advances after that ball's animation ends.
			if (this.numBallsOut >= this.numBallsTotal) {
				sphere.AnimateTo (new Vector3 (0, yPos, 0), NextLevelObject);
			} else {
				sphere.AnimateTo (new Vector3 (0, yPos, 0));
			}
		}

		/// <summary>
		/// Converts the ball's world position to a local point in the text container; the null
		/// camera argument is what RectTransformUtility takes for a screen-space overlay canvas.
		/// </summary>
		private void ShowFloatingScoreIncText (Vector3 ballWorldPosition) {
			Vector3 screenPoint = Camera.main.WorldToScreenPoint (ballWorldPosition);
			Vector2 localPosition;
			RectTransformUtility.ScreenPointToLocalPointInRectangle (this.ballScoreTextContainer, screenPoint, null, out localPosition);

			// Get a floating text from the pool
			Text text = this.ballTextPool.GetObject<Text> ();
			text.text = "+1";

			// Add a move animation
			text.rectTransform.anchoredPosition = localPosition;
			// The "+1" rises 100 units over one second; the fade below starts after 0.75 seconds
			// and lasts 0.25, so both end together.
			UIAnimation.PositionY (text.rectTransform, localPosition.y + 100, 1.0f).Play ();

			// Add a fade animation and return to pool when complete
			UIAnimation animation = UIAnimation.Alpha (text.gameObject, 1.0f, 0.0f, 0.25f);
			animation.startDelay = 0.75f;
			animation.OnAnimationFinished = (GameObject obj) => {
				ObjectPool.ReturnObjectToPool (obj);
			};
			animation.Play ();
		}

		/// <summary>
		/// Advances to the next object in the stack; past the last one the level completes,
		/// otherwise a full set of balls is spawned into the new object and the one-second
		/// transition starts.
		/// </summary>
		private void NextLevelObject () {
			this.activeLevelObjIndex++;
			SetLevelNotches ();
			
			if (this.activeLevelObjIndex >= this.activeLevel.LevelDatas.Count) {
				ActiveLevelCompleted ();
				Debug.Log(" 011");

            } else {
				// SpawnSpheres runs after the index increment, so ActiveMainLevelObject already
				// refers to the new object when the spheres are parented.
				SpawnSpheres (this.numBallsTotal);
				this.isAnimating = true;
				this.fromObjIndex = this.activeLevelObjIndex - 1;
				this.toObjIndex = this.activeLevelObjIndex;
				this.timer = 0;
                Debug.Log(" 022");
            }
        }

        private void ActiveLevelCompleted () {
			// Play level complete sound
			SoundManager.Instance.Play ("level-complete");
			
			// Clear active level stuff
			this.isLevelActive = false;
            // Wraps around, so finishing the last level in levelInfos goes back to the first.
            this.activeLevelIndex = (this.activeLevelIndex + 1) % this.levelInfos.Count;

            this.activeLevelObjIndex = 0;
			this.numBallsOut = 0;

			// Display level complete popup
			bool ballIncreased = false;
			int increaseAmount = 0;
			// The countdown is decremented every level. At zero it restarts and balls are added,
			// capped by the maximum: with 140 balls, an increase of 15 and a maximum of 150, only
			// 10 are added.
			this.numLevelsLeftTillBallIncrease--;
			if (this.numLevelsLeftTillBallIncrease <= 0 && this.numBallsTotal <= this.maxNumBalls) {
				this.numLevelsLeftTillBallIncrease = this.numLevelsTillBallIncrease;
				if (this.numBallsTotal + this.numBallsToIncrease > this.maxNumBalls) {
					increaseAmount = this.maxNumBalls - this.numBallsTotal;
				} else {
					increaseAmount = this.numBallsToIncrease;
				}

				this.numBallsTotal += increaseAmount;
				ballIncreased = true;
				Debug.Log("当ballIncreased=true   numBallsTotal" + numBallsTotal);
			}

			// The popup receives the level number just finished, the running score and the number
			// of balls added, which is 0 when there was no increase.
			object[] outData = new object[]{
				this.activeLevel.LevelNumber,
				this.score,
				ballIncreased ? increaseAmount : 0
			};
			PopupManager.Instance.Show ("level_complete", outData, OnLevelCompletePopupClosed);
        }

		/// <summary>
		/// Called when the completion popup closes. The old geometry is torn down before the next
		/// level is built, and the next level starts from its first object with the possibly
		/// increased ball count.
		/// </summary>
		private void OnLevelCompletePopupClosed (bool cancelled, object[] outData) {
            Clear();
            // Start the next level
            StartLevel(this.activeLevelIndex);
            ChangeMySkybox();
		}

		#region ChangeSkybox
		private void ChangeMySkybox()
		{
			// Integer Random.Range excludes the upper bound, so any index in the array can be
			// chosen.
			RenderSettings.skybox = skyboxes[Random.Range(0, skyboxes.Length)];
		}
		#endregion
        
		/// <summary>
		/// Removes the current level's spheres, meshes and objects and resets the per-level
		/// counters; activeLevel is null afterwards, so StartLevel must run before anything reads
		/// it.
		/// </summary>
		private void Clear () {
			this.activeLevel = null;
			this.spherePool.ReturnAllObjectsToPool ();
			this.activeSpheres.Clear ();
			// The wall pieces' meshes are made at runtime, and destroying their objects leaves them
			// in memory.
			foreach (MeshFilter meshFilter in this.activeLevelContainer.GetComponentsInChildren<MeshFilter> ()) {
				Destroy (meshFilter.mesh);
			}
			Destroy (this.activeLevelContainer);
			this.activeLevelContainer = null;
			this.activeLevelObjs.Clear ();
			this.activeLevelObjIndex = 0;
			this.numBallsOut = 0;
		}

		private void IncScore (int scoreInc) {
			this.score += scoreInc;
			this.scoreText.text = "SCORE: " + this.score;
		}

		private void SetBallsLeftText () {
			// Balls left is always derived from the two counters rather than stored.
			this.ballsLeftText.text = "BALLS LEFT: " + (this.numBallsTotal - this.numBallsOut);
		}

		/// <summary>
		/// Shows one notch per object of the active level. The current one is marked active and
		/// earlier ones completed; once the index is past the last object, every notch shows
		/// completed.
		/// </summary>
		private void SetLevelNotches () {
			this.levelNotchPool.ReturnAllObjectsToPool ();
			for (int i = 0; i < this.activeLevel.LevelDatas.Count; i++) {
				LevelNotch notch = this.levelNotchPool.GetObject<LevelNotch> ();
				notch.active.SetActive (i == this.activeLevelObjIndex);
				notch.completed.SetActive (i < this.activeLevelObjIndex);
			}
		}

		#region SaveLoad

		/// <summary>
		/// The key names here must match those read back in LoadSave; the ball counters are stored
		/// under "numSpheres" keys.
		/// </summary>
		public Dictionary<string, object> Save () {
			return new Dictionary<string, object>() {
				{ "activeLevelIndex", this.activeLevelIndex },
				{ "activeLevelObjIndex", this.activeLevelObjIndex },
				{ "numSpheresTotal", this.numBallsTotal },
				{ "numSpheresOut", this.numBallsOut },
				{ "score", this.score },
				{ "numLevelsLeftTillBallIncrease", this.numLevelsLeftTillBallIncrease }
			};
		}

		/// <summary>
		/// Restores the saved state into the fields; it returns false when SaveManager has no save,
		/// and then Awake fills in defaults.
		/// </summary>
		private bool LoadSave () {
			JSONNode json = SaveManager.Instance.LoadSave (this);
			if (json == null) {
				return false;
			}

			this.activeLevelIndex = json["activeLevelIndex"].AsInt;
			this.activeLevelObjIndex = json["activeLevelObjIndex"].AsInt;
			this.numBallsTotal = json["numSpheresTotal"].AsInt;
			this.numBallsOut = json["numSpheresOut"].AsInt;
			this.score = json["score"].AsInt;
			this.numLevelsLeftTillBallIncrease = json["numLevelsLeftTillBallIncrease"];

			return true;
		}

		#endregion

		#region CreateLevelGeometry

		/// <summary>
		/// Builds the whole stack for the active level: a container, a cylinder below the stack,
		/// and one LevelObjects pair per LevelData with walls, edge colliders and outside trigger
		/// colliders.
		/// </summary>
		private void CreateLevelObjects (int activeObjectIndex) {
			this.activeLevelObjs = new List<LevelObjects>();

			// This is so the square and triangle objects are bigger then screen
			float aspect = (Screen.width / (float)Screen.height) / (this.designAspectRatio.x / this.designAspectRatio.y);

			// Create the container object
			this.activeLevelContainer = new GameObject ("level-container");
			// Puts the active object at world y 0, where the transition in Update leaves it. Object i
			// sits at local -i * space, so its world y is (objectIndex - i) * space.
			this.activeLevelContainer.transform.position = new Vector3 (0, activeObjectIndex * this.spaceBetweenLevelObjects, 0);

			// Create the cylinder object
			GameObject cylinderContainer = GameObject.Instantiate (this.cylinderPrefab, this.activeLevelContainer.transform, false);
			// Places the cylinder one spacing below the last object, raised by 2.
			cylinderContainer.transform.localPosition = new Vector3 (0, -this.activeLevel.LevelDatas.Count * this.spaceBetweenLevelObjects + 2, 0);

			for (int i = 0; i < this.activeLevel.LevelDatas.Count; i++) {
				LevelData levelData = this.activeLevel.LevelDatas[i];
				LevelObjects levelObjects = new LevelObjects ();

				// Create the transform objects containers
				levelObjects.levelContainer = new GameObject ("level-object-container");
				levelObjects.mainLevelObject = new GameObject ("main-level-obj");
				levelObjects.levelContainer.transform.SetParent (this.activeLevelContainer.transform, false);
				levelObjects.mainLevelObject.transform.SetParent (levelObjects.levelContainer.transform, false);

				// Set the scale and position on just the containers
				levelObjects.levelContainer.transform.localScale = new Vector3 (aspect, aspect, aspect);
				// Scale and position go on the outer container, so the player's rotation of the
				// inner object turns around the container's centre.
				levelObjects.levelContainer.transform.localPosition = new Vector3 (0, -i * this.spaceBetweenLevelObjects, 0);

				// Set the rotation on the main level objs
				levelObjects.mainLevelObject.transform.localEulerAngles = new Vector3 (i == activeObjectIndex ? 0 : 90, 0, 0);

				// Reset for every object so only a triangle builder's centring shift reaches this
				// object's edge colliders.
				this.activeLevelOffset = Vector3.zero;

				float outsideColliderSize = 0;
				float levelSize = 0;

				// A type not handled here leaves no walls and an outside collider size of 0.
				switch (levelData.LevelType) {
					case LevelData.Type.Circle:
						CreateCircleLevelMesh (levelData, levelObjects, out outsideColliderSize);
						levelSize = this.circleLevelSize;
						break;
					case LevelData.Type.Square:
						CreateSquareLevelMesh (levelData, levelObjects, out outsideColliderSize);
						levelSize = this.squareLevelSize;
						break;
					case LevelData.Type.Triangle:
						CreateTriangleLevelMesh (levelData, levelObjects, out outsideColliderSize);
						levelSize = this.triangleLevelSize;
						break;
				}

				// Create end of level colliders
				GameObject edgeCollider1 = new GameObject ("edge-collider-1");
				edgeCollider1.transform.SetParent (levelObjects.mainLevelObject.transform, false);
				// Two solid boxes, one unit thick, are centred at plus and minus (0.5 +
				// wallLength) along z, so their inner faces meet the front and back of the walls.
				// Together with the walls they hold the balls in the slab, and each spans 2.5
				// times the level size.
				edgeCollider1.transform.localPosition = new Vector3 (0, 0, 0.5f + this.wallLength) + this.activeLevelOffset;
				BoxCollider boxCollider = edgeCollider1.AddComponent<BoxCollider> ();
				boxCollider.size = new Vector3 (levelSize * 2.5f, levelSize * 2.5f, 1);

				GameObject edgeCollider2 = new GameObject ("edge-collider-2");
				edgeCollider2.transform.SetParent (levelObjects.mainLevelObject.transform, false);
				edgeCollider2.transform.localPosition = new Vector3 (0, 0, -0.5f - this.wallLength) + this.activeLevelOffset;
				boxCollider = edgeCollider2.AddComponent<BoxCollider> ();
				boxCollider.size = new Vector3 (levelSize * 2.5f, levelSize * 2.5f, 1);

				// Create outside colliders
				CreateLevelOutsideColliders (levelObjects, outsideColliderSize, i);

				// Add it to list
				this.activeLevelObjs.Add (levelObjects);
			}
		}

		/// <summary>
		/// Six one-unit-thick trigger slabs form a box whose inner faces are size away from the
		/// centre on each axis; each slab spans three times size. For a circle level of size 6 the
		/// inner faces are at 7 and the slab centres at 7.5.
		/// </summary>
		private void CreateLevelOutsideColliders (LevelObjects levelObjects, float size, int index) {
			float thickness = 1;

			CreateOutsideCollider (index, levelObjects.levelContainer, new Vector3 (-size - (thickness / 2), 0, 0), new Vector3 (thickness, size * 3, size * 3));
			CreateOutsideCollider (index, levelObjects.levelContainer, new Vector3 (size + (thickness / 2), 0, 0), new Vector3 (thickness, size * 3, size * 3));

			CreateOutsideCollider (index, levelObjects.levelContainer, new Vector3 (0, -size - (thickness / 2), 0), new Vector3 (size * 3, thickness, size * 3));
			CreateOutsideCollider (index, levelObjects.levelContainer, new Vector3 (0, size + (thickness / 2), 0), new Vector3 (size * 3, thickness, size * 3));

			CreateOutsideCollider (index, levelObjects.levelContainer, new Vector3 (0, 0, -size - (thickness / 2)), new Vector3 (size * 3, size * 3, thickness));
			CreateOutsideCollider (index, levelObjects.levelContainer, new Vector3 (0, 0, size + (thickness / 2)), new Vector3 (size * 3, size * 3, thickness));
		}

		/// <summary>
		/// Each trigger calls OnSphereExitedLevel and records the object index it belongs to.
		/// </summary>
		private void CreateOutsideCollider (int index, GameObject parent, Vector3 position, Vector3 size) {
			GameObject obj = new GameObject ("outside-collider-back");
			BoxCollider boxCollider = obj.AddComponent<BoxCollider> ();
			obj.transform.SetParent (parent.transform);
			obj.transform.localPosition = position;
			boxCollider.size = size;
			boxCollider.isTrigger = true;
			OutsideCollider outsideCollider = obj.AddComponent<OutsideCollider> ();
			outsideCollider.OnSphereCollided = OnSphereExitedLevel;
			outsideCollider.LevelObjIndex = index;
		}

		#region CreateCircleLevelMesh
		
		/// <summary>
		/// Draws the inner ring and then NumInnerRings + 1 evenly spaced rings out to
		/// circleLevelSize, each joined to the previous one by radial walls. With size 6, inner
		/// size 1 and one inner ring, the spacing is 2.5 and rings sit at radii 3.5 and 6.
		/// </summary>
		private void CreateCircleLevelMesh (LevelData levelData, LevelObjects levelObjects, out float outsideColliderSize) {
			// RemovedCircleWalls is indexed by ring from 0 to NumInnerRings + 1, and
			// RemovedStraightWalls by gap from 0 to NumInnerRings.
			CreateCircleRing (levelData, levelObjects.mainLevelObject, levelData.RemovedCircleWalls[0], this.circleInnerSize);

			float ringSize = (this.circleLevelSize - this.circleInnerSize) / (levelData.NumInnerRings + 1);
			for (int i = 1; i <= levelData.NumInnerRings + 1; i++) {
				float distance = this.circleInnerSize + (i * ringSize);

				CreateCircleRing (levelData, levelObjects.mainLevelObject, levelData.RemovedCircleWalls[i], distance);
				CreateCircleStraightWalls (
					levelData, 
					levelObjects.mainLevelObject, 
					levelData.RemovedStraightWalls[i - 1], 
					distance, 
					this.circleInnerSize + ((i - 1) * ringSize)
				);
			}

			// Outside colliders have to be just outside each level
			outsideColliderSize = this.circleLevelSize + 1;
		}

		/// <summary>
		/// Splits the ring into NumStraightWalls sections, skips the ones flagged removed, and
		/// draws each remaining section as circleSmoothness straight boxes. With 8 sections and
		/// smoothness 10, each piece spans 4.5 degrees; with 0 sections nothing is drawn.
		/// </summary>
		private void CreateCircleRing (LevelData levelData, GameObject parentObj, List<bool> removedSections, float distance) {
			float sectionAngle = 360f / levelData.NumStraightWalls;
			for (int j = 0; j < levelData.NumStraightWalls; j++) {
				if (!removedSections[j]) {
					// Outside edge angle
					float angle = j * sectionAngle;

					// Create a smooth piece of wall by splitting in to straight pieces to form a curve
					float pieceAngle = sectionAngle / this.circleSmoothness;
					for (float i = 1; i < this.circleSmoothness + 1; i++) {
						float anglei = angle + (i * pieceAngle);
						float anglei1 = angle + ((i - 1) * pieceAngle);

						Vector3 direction1 = new Vector3 (0, 1, 0);
						Vector3 direction2 = new Vector3 (0, 1, 0);

						// Rotating the up vector about z gives the piece's two edge directions,
						// measured counter-clockwise from +y.
						direction1 = (Quaternion.Euler (0, 0, anglei) * direction1).normalized;
						direction2 = (Quaternion.Euler (0, 0, anglei1) * direction2).normalized;

						// Inner and outer corners sit wallThickness either side of the ring
						// radius, so each piece is twice wallThickness wide radially.
						Vector3 p1_1 = direction1 * (distance + this.wallThickness);
						Vector3 p2_1 = direction1 * (distance - this.wallThickness);
						Vector3 p3_1 = direction2 * (distance + this.wallThickness);
						Vector3 p4_1 = direction2 * (distance - this.wallThickness);

						Vector3 c1 = new Vector3 (p1_1.x, p1_1.y, -this.wallLength);
						Vector3 c2 = new Vector3 (p3_1.x, p3_1.y, -this.wallLength);
						Vector3 c3 = new Vector3 (p4_1.x, p4_1.y, -this.wallLength);
						Vector3 c4 = new Vector3 (p2_1.x, p2_1.y, -this.wallLength);

						Vector3 c5 = new Vector3 (p1_1.x, p1_1.y, this.wallLength);
						Vector3 c6 = new Vector3 (p3_1.x, p3_1.y, this.wallLength);
						Vector3 c7 = new Vector3 (p4_1.x, p4_1.y, this.wallLength);
						Vector3 c8 = new Vector3 (p2_1.x, p2_1.y, this.wallLength);

						SetupWallPieceMesh (CreateWallPieceMesh (parentObj), c1, c2, c3, c4, c5, c6, c7, c8);
					}
				}
			}
		}

		/// <summary>
		/// Draws one radial wall at each section boundary angle, from wallThickness inside the
		/// inner radius distance2 to wallThickness beyond the outer radius distance1.
		/// </summary>
		private void CreateCircleStraightWalls (LevelData levelData, GameObject parentObj, List<bool> removedWalls, float distance1, float distance2) {
			// Checks to make sure there are straight walls that need to be made
			if (levelData.NumStraightWalls == 0) {
				return;
			}

			float sectionAngle = 360f / levelData.NumStraightWalls;
			for (float i = 0; i < levelData.NumStraightWalls; i++) {
				if(!removedWalls[(int) i]) {
					float angle = i * sectionAngle;

					Vector3 direction1 = new Vector3 (0, 1, 0);
					Vector3 direction2 = new Vector3 (0, 1, 0);

					direction1 = (Quaternion.Euler (0, 0, angle) * direction1).normalized;
					// The direction perpendicular to the wall, used to give it a width of twice
					// wallThickness.
					direction2 = (Quaternion.Euler (0, 0, 90) * direction1).normalized;
					
					Vector3 p1_1 = direction1 * (distance1 + this.wallThickness);
					Vector3 p2_1 = direction1 * (distance2 - this.wallThickness);
		
					Vector3 p1_2 = p1_1 + (direction2 * this.wallThickness);
					Vector3 p2_2 = p1_1 + (direction2 * -this.wallThickness);
					Vector3 p3_2 = p2_1 + (direction2 * this.wallThickness);
					Vector3 p4_2 = p2_1 + (direction2 * -this.wallThickness);

					Vector3 c1 = new Vector3 (p3_2.x, p3_2.y, -this.wallLength);
					Vector3 c2 = new Vector3 (p1_2.x, p1_2.y, -this.wallLength);
					Vector3 c3 = new Vector3 (p2_2.x, p2_2.y, -this.wallLength);
					Vector3 c4 = new Vector3 (p4_2.x, p4_2.y, -this.wallLength);

					Vector3 c5 = new Vector3 (p3_2.x, p3_2.y, this.wallLength);
					Vector3 c6 = new Vector3 (p1_2.x, p1_2.y, this.wallLength);
					Vector3 c7 = new Vector3 (p2_2.x, p2_2.y, this.wallLength);
					Vector3 c8 = new Vector3 (p4_2.x, p4_2.y, this.wallLength);

					SetupWallPieceMesh (CreateWallPieceMesh (parentObj), c1, c2, c3, c4, c5, c6, c7, c8);
				}
			}
		}
		
		#endregion

		#region CreateSquareLevelMesh

		/// <summary>
		/// Lays a square grid from the top-left corner (-size, size) with gridTotalSize cells per
		/// side. With size 5, middle 2 and outer 2, there are 6 cells of about 1.67 each. Vertical
		/// flags need gridTotalSize + 1 columns and horizontal flags gridTotalSize + 1 rows.
		/// </summary>
		private void CreateSquareLevelMesh (LevelData levelData, LevelObjects levelObjects, out float outsideColliderSize) {
			int gridTotalSize = levelData.GridMiddleSize + levelData.GridOuterSize * 2;

			Vector2 start = new Vector2 (-this.squareLevelSize, this.squareLevelSize);
			float interval = (this.squareLevelSize * 2) / gridTotalSize;

			for (int x = 0; x < gridTotalSize; x++) {
				for (int y = 0; y < gridTotalSize; y++) {
					// Vertical walls are only drawn outside the middle of the grid
					if (x <= levelData.GridOuterSize || x >= levelData.GridOuterSize + levelData.GridMiddleSize || 
						y <= levelData.GridOuterSize - 1 || y >= levelData.GridOuterSize + levelData.GridMiddleSize) {

						// Draw the wall on the left of the square
						if (!levelData.RemovedVerticalWalls[x][y]) {
							Vector2 p1 = start + new Vector2 (x * interval, y * -interval);
							Vector2 p2 = start + new Vector2 (x * interval, (y + 1) * -interval);

							SetupSquareVertWall (levelObjects.mainLevelObject, p1, p2);
						}
					}

					// The last column also needs the wall on its right
					if (x == gridTotalSize - 1 && !levelData.RemovedVerticalWalls[x + 1][y]) {
						Vector2 p1 = start + new Vector2 ((x + 1) * interval, y * -interval);
						Vector2 p2 = start + new Vector2 ((x + 1) * interval, (y + 1) * -interval);

						SetupSquareVertWall (levelObjects.mainLevelObject, p1, p2);
					}

					// Horizontal walls are only drawn outside the middle of the grid
					if (y <= levelData.GridOuterSize || y >= levelData.GridOuterSize + levelData.GridMiddleSize || 
						x <= levelData.GridOuterSize - 1 || x >= levelData.GridOuterSize + levelData.GridMiddleSize) {

						// Draw the wall above the square
						if (!levelData.RemovedHorizontalWalls[x][y]) {
							Vector2 p1 = start + new Vector2 (x * interval, y * -interval);
							Vector2 p2 = start + new Vector2 ((x + 1) * interval, y * -interval);

							SetupSquareHorWall (levelObjects.mainLevelObject, p1, p2);
						}
					}

					// The last row also needs the wall below it
					if (y == gridTotalSize - 1 && !levelData.RemovedHorizontalWalls[x][y + 1]) {
						Vector2 p1 = start + new Vector2 (x * interval, (y + 1) * -interval);
						Vector2 p2 = start + new Vector2 ((x + 1) * interval, (y + 1) * -interval);

						SetupSquareHorWall (levelObjects.mainLevelObject, p1, p2);
					}
				}
			}
			
			// This is for the outside colliders
			float diagonalSize = Mathf.Sqrt ((2 * this.squareLevelSize * this.squareLevelSize));
			outsideColliderSize = diagonalSize;
		}

		/// <summary>
		/// Makes a box along a vertical segment, extended by wallThickness past both ends so it
		/// overlaps the walls meeting it at the corners.
		/// </summary>
		private void SetupSquareVertWall (GameObject parentObj, Vector2 p1, Vector2 p2) {
			Vector2 p1_1 = p1 + new Vector2 (-this.wallThickness, this.wallThickness);
			Vector2 p1_2 = p1 + new Vector2 (this.wallThickness, this.wallThickness);
			Vector2 p1_3 = p2 + new Vector2 (-this.wallThickness, -this.wallThickness);
			Vector2 p1_4 = p2 + new Vector2 (this.wallThickness, -this.wallThickness);

			Vector3 c1 = new Vector3 (p1_1.x, p1_1.y, -this.wallLength);
			Vector3 c2 = new Vector3 (p1_2.x, p1_2.y, -this.wallLength);
			Vector3 c3 = new Vector3 (p1_4.x, p1_4.y, -this.wallLength);
			Vector3 c4 = new Vector3 (p1_3.x, p1_3.y, -this.wallLength);

			Vector3 c5 = new Vector3 (p1_1.x, p1_1.y, this.wallLength);
			Vector3 c6 = new Vector3 (p1_2.x, p1_2.y, this.wallLength);
			Vector3 c7 = new Vector3 (p1_4.x, p1_4.y, this.wallLength);
			Vector3 c8 = new Vector3 (p1_3.x, p1_3.y, this.wallLength);

			SetupWallPieceMesh (CreateWallPieceMesh (parentObj), c1, c2, c3, c4, c5, c6, c7, c8);
		}

		/// <summary>
		/// Same as the vertical wall but along a horizontal segment, again extended past both ends.
		/// </summary>
		private void SetupSquareHorWall (GameObject parentObj, Vector2 p1, Vector2 p2) {
			Vector2 p1_1 = p1 + new Vector2 (-this.wallThickness, this.wallThickness);
			Vector2 p1_2 = p1 + new Vector2 (-this.wallThickness, -this.wallThickness);
			Vector2 p1_3 = p2 + new Vector2 (this.wallThickness, this.wallThickness);
			Vector2 p1_4 = p2 + new Vector2 (this.wallThickness, -this.wallThickness);

			Vector3 c1 = new Vector3 (p1_1.x, p1_1.y, -this.wallLength);
			Vector3 c2 = new Vector3 (p1_3.x, p1_3.y, -this.wallLength);
			Vector3 c3 = new Vector3 (p1_4.x, p1_4.y, -this.wallLength);
			Vector3 c4 = new Vector3 (p1_2.x, p1_2.y, -this.wallLength);

			Vector3 c5 = new Vector3 (p1_1.x, p1_1.y, this.wallLength);
			Vector3 c6 = new Vector3 (p1_3.x, p1_3.y, this.wallLength);
			Vector3 c7 = new Vector3 (p1_4.x, p1_4.y, this.wallLength);
			Vector3 c8 = new Vector3 (p1_2.x, p1_2.y, this.wallLength);

			SetupWallPieceMesh (CreateWallPieceMesh (parentObj), c1, c2, c3, c4, c5, c6, c7, c8);
		}

		#endregion

		#region CreateTriangleLevelMesh
		
		/// <summary>
		/// Builds an equilateral triangle of upward-pointing cells with a base of 2 × size and
		/// gridPointsAlongBase cells along the base. Row i holds cells j from i to the end, and
		/// each row is shifted half a cell to the right. Each cell contributes its left, right and
		/// bottom edges unless they lie inside the inner region or are flagged removed.
		/// </summary>
		private void CreateTriangleLevelMesh (LevelData levelData, LevelObjects levelObjects, out float outsideColliderSize) {
			// Have to get the height here to center the triangle properly
			float initialTriangleHeight = 0.5f * Mathf.Sqrt (3) * (this.triangleLevelSize);

			int gridPointsAlongBase = levelData.InnerTriangleSize + levelData.NumOuterTriangles * 3;
			float gridPointInterval = (this.triangleLevelSize * 2) / gridPointsAlongBase;
			float gridPointIntervalVert = (initialTriangleHeight * 2) / gridPointsAlongBase;
			
			Vector2 lPoint = new Vector2 (-this.triangleLevelSize, -initialTriangleHeight);
			Vector2 rPoint = new Vector2 (this.triangleLevelSize, -initialTriangleHeight);
			Vector2 tPoint = new Vector2 (0, initialTriangleHeight);

			Vector2 dirToLeft = (tPoint - lPoint).normalized;
			Vector2 dirToRight = (tPoint - rPoint).normalized;

			// This needs to be double corrected because the first correction messes up the positioning of the pieces
			float totalHeight = initialTriangleHeight * 2;
			// Moves the centroid, one third of the height above the base, to the origin so the
			// triangle turns about its centre. For size 5 the height is 8.66 and the centroid lies
			// 1.44 below the origin, so the shift is +1.44.
			this.activeLevelOffset = new Vector3 (tPoint.x, -(tPoint.y - totalHeight / 3 * 2), 0);
			
			// This is for the outside colliders
			outsideColliderSize = totalHeight / 3 * 2;

			// Create a sub-container so we can set the local position separately from all objects components
			GameObject container = new GameObject ("triangle-container");
			container.transform.SetParent (levelObjects.mainLevelObject.transform, false);
			container.transform.localPosition = this.activeLevelOffset;

			for (int i = 0; i < gridPointsAlongBase; i++) {
				Vector2 offsetPerRow = new Vector2 (-i * gridPointInterval / 2, 0);

				// maxX marks where the outer band on the right side of row i begins, counted from
				// the row's first cell.
				int maxX = gridPointsAlongBase - i - levelData.NumOuterTriangles;
				for (int j = i; j < gridPointsAlongBase; j++) {
					Vector2 p1 = lPoint + offsetPerRow + new Vector2 (j * gridPointInterval, i * gridPointIntervalVert);
					Vector2 p2 = lPoint + offsetPerRow + new Vector2 ((j + 1) * gridPointInterval, i * gridPointIntervalVert);
					Vector2 p3 = lPoint + offsetPerRow + new Vector2 ((j * gridPointInterval) + (gridPointInterval / 2), (i + 1) * gridPointIntervalVert);
			
					// Above the bottom row, the base corners are pulled along the slanted sides so
					// cells in adjacent rows don't overlap.
					if (i > 0) {
						p1 += dirToLeft * this.wallThickness;
						p2 += dirToRight * this.wallThickness;
					}
					
					// The three tests differ in using < or <= so that edges lying on the inner
					// region's border are still drawn while edges inside it are not.
					if (i < levelData.NumOuterTriangles || i >= levelData.NumOuterTriangles + levelData.InnerTriangleSize || 
						(j - i) <= levelData.NumOuterTriangles || (j - i) >= maxX) {

						// Here we create a left wall, which is just the p1 to p3 side
						if(!levelData.RemovedLeftWalls[i][j]) {
							SetupTriangleLeftWall (container, p1, p3, dirToLeft, dirToRight);
						}
					}
					
					if (i < levelData.NumOuterTriangles || i >= levelData.NumOuterTriangles + levelData.InnerTriangleSize || 
						(j - i) < levelData.NumOuterTriangles || (j - i) >= maxX - 1) {
						
						// Create the right wall, which is p2 to p3 side
						if(!levelData.RemovedRightWalls[i][j]) {
							SetupTriangleRightWall (container, p2, p3, dirToLeft, dirToRight);
						}
					}

					if (i <= levelData.NumOuterTriangles || i >= levelData.NumOuterTriangles + levelData.InnerTriangleSize || 
						(j - i) < levelData.NumOuterTriangles || (j - i) >= maxX) {
						
						// Create the bottom wall, which is p1 to p2
						if(!levelData.RemovedBottomWalls[i][j]) {
							SetupTriangleBottomWall (container, p1, p2, dirToLeft, dirToRight);
						}
					}
				}
			}
		}

		private void SetupTriangleBottomWall (GameObject parentObj, Vector2 p1, Vector2 p2, Vector2 lDir, Vector2 rDir) {
			// Because we are using side vectors to keep the walls from overlapping
			// we need to get more to the outside because these are horizontal walls
			p1.x -= this.wallThickness;
			p2.x += this.wallThickness;

			Vector2 p1_1 = p1 + (lDir * this.wallThickness);
			Vector2 p1_2 = p1 - (lDir * this.wallThickness);
			Vector2 p1_3 = p2 + (rDir * this.wallThickness);
			Vector2 p1_4 = p2 - (rDir * this.wallThickness);

			Vector3 c1 = new Vector3 (p1_1.x, p1_1.y, -this.wallLength);
			Vector3 c2 = new Vector3 (p1_3.x, p1_3.y, -this.wallLength);
			Vector3 c3 = new Vector3 (p1_4.x, p1_4.y, -this.wallLength);
			Vector3 c4 = new Vector3 (p1_2.x, p1_2.y, -this.wallLength);

			Vector3 c5 = new Vector3 (p1_1.x, p1_1.y, this.wallLength);
			Vector3 c6 = new Vector3 (p1_3.x, p1_3.y, this.wallLength);
			Vector3 c7 = new Vector3 (p1_4.x, p1_4.y, this.wallLength);
			Vector3 c8 = new Vector3 (p1_2.x, p1_2.y, this.wallLength);

			SetupWallPieceMesh (CreateWallPieceMesh (parentObj), c1, c2, c3, c4, c5, c6, c7, c8);
		}

		/// <summary>
		/// The bottom end of the piece is cut horizontally and the top end along the right-hand
		/// slope.
		/// </summary>
		private void SetupTriangleLeftWall (GameObject parentObj, Vector2 p1, Vector2 p2, Vector2 lDir, Vector2 rDir) {
			// p1 point needs to be moved deeper in to triangle so it does not overlap bottom edges
			p1 = p1 - (lDir * this.wallThickness);

			// p2 needs to be moved closer to top point so it does not overlap 
			p2 = p2 + (lDir * this.wallThickness);

			Vector2 p1_1 = p1 + new Vector2 (-this.wallThickness, 0);
			Vector2 p1_2 = p1 + new Vector2 (this.wallThickness, 0);
			Vector2 p1_3 = p2 + (rDir * this.wallThickness);
			Vector2 p1_4 = p2 - (rDir * this.wallThickness);

			Vector3 c1 = new Vector3 (p1_1.x, p1_1.y, -this.wallLength);
			Vector3 c2 = new Vector3 (p1_3.x, p1_3.y, -this.wallLength);
			Vector3 c3 = new Vector3 (p1_4.x, p1_4.y, -this.wallLength);
			Vector3 c4 = new Vector3 (p1_2.x, p1_2.y, -this.wallLength);

			Vector3 c5 = new Vector3 (p1_1.x, p1_1.y, this.wallLength);
			Vector3 c6 = new Vector3 (p1_3.x, p1_3.y, this.wallLength);
			Vector3 c7 = new Vector3 (p1_4.x, p1_4.y, this.wallLength);
			Vector3 c8 = new Vector3 (p1_2.x, p1_2.y, this.wallLength);

			SetupWallPieceMesh (CreateWallPieceMesh (parentObj), c1, c2, c3, c4, c5, c6, c7, c8);
		}

		/// <summary>
		/// Mirror of the left wall: the bottom end is cut horizontally and the top end along the
		/// left-hand slope.
		/// </summary>
		private void SetupTriangleRightWall (GameObject parentObj, Vector2 p1, Vector2 p2, Vector2 lDir, Vector2 rDir) {
			// p1 point needs to be moved deeper in to triangle so it does not overlap bottom edges
			p1 = p1 - (rDir * this.wallThickness);

			// p2 needs to be moved closer to top point so it does not overlap 
			p2 = p2 + (rDir * this.wallThickness);

			Vector2 p1_1 = p1 + new Vector2 (-this.wallThickness, 0);
			Vector2 p1_2 = p1 + new Vector2 (this.wallThickness, 0);
			Vector2 p1_3 = p2 - (lDir * this.wallThickness);
			Vector2 p1_4 = p2 + (lDir * this.wallThickness);

			Vector3 c1 = new Vector3 (p1_1.x, p1_1.y, -this.wallLength);
			Vector3 c2 = new Vector3 (p1_3.x, p1_3.y, -this.wallLength);
			Vector3 c3 = new Vector3 (p1_4.x, p1_4.y, -this.wallLength);
			Vector3 c4 = new Vector3 (p1_2.x, p1_2.y, -this.wallLength);

			Vector3 c5 = new Vector3 (p1_1.x, p1_1.y, this.wallLength);
			Vector3 c6 = new Vector3 (p1_3.x, p1_3.y, this.wallLength);
			Vector3 c7 = new Vector3 (p1_4.x, p1_4.y, this.wallLength);
			Vector3 c8 = new Vector3 (p1_2.x, p1_2.y, this.wallLength);

			SetupWallPieceMesh (CreateWallPieceMesh (parentObj), c1, c2, c3, c4, c5, c6, c7, c8);
		}
		#endregion
		#region Wall Piece Meshes
		
		/// <summary>
		/// Each wall piece gets its own object and an empty mesh; Clear later reads these meshes
		/// back through the MeshFilter to destroy them.
		/// </summary>
		private GameObject CreateWallPieceMesh (GameObject parentObj) {
			GameObject obj = new GameObject ("wall-piece");
			obj.transform.SetParent (parentObj.transform, false);
			
			Mesh mesh = new Mesh ();
			MeshFilter meshFilter = obj.AddComponent<MeshFilter> ();
			meshFilter.mesh = mesh;
			MeshRenderer meshRenderer = obj.AddComponent<MeshRenderer> ();
			meshRenderer.material = this.wallMaterial;

			return obj;
		}
		
		/// <summary>
		/// c1 to c4 are the corners at z -wallLength and c5 to c8 the same corners at +wallLength,
		/// and six quads close the box. The mesh normals come from RecalculateNormals. A
		/// MeshCollider added to an object with a MeshFilter takes that filter's mesh, so the mesh
		/// must be filled before the collider is added.
		/// </summary>
		private void SetupWallPieceMesh (GameObject wallPieceObj, Vector3 c1, Vector3 c2, Vector3 c3, Vector3 c4, Vector3 c5, Vector3 c6, Vector3 c7, Vector3 c8) {
			List<Vector3> vertices = new List<Vector3> ();
			List<Vector3> normals = new List<Vector3> ();
			List<int> triangles = new List<int> ();

			// Add the geometry
			Mesh mesh = wallPieceObj.GetComponent<MeshFilter> ().mesh;
			// The mesh starts out empty, so the new faces are appended after no existing vertices.
			mesh.GetVertices (vertices);
			mesh.GetNormals (normals);
			mesh.GetTriangles(triangles, 0);
			AddFace (vertices, normals, triangles, c1, c2, c3, c4);
			AddFace (vertices, normals, triangles, c1, c5, c6, c2);
			AddFace (vertices, normals, triangles, c2, c6, c7, c3);
			AddFace (vertices, normals, triangles, c3, c7, c8, c4);
			AddFace (vertices, normals, triangles, c1, c4, c8, c5);
			AddFace (vertices, normals, triangles, c6, c5, c8, c7);
			
			mesh.Clear ();
			mesh.SetVertices (vertices);
			mesh.SetTriangles (triangles, 0);
			mesh.RecalculateNormals ();
			
			// Set the mesh collider to the mesh
			MeshCollider meshCollider = wallPieceObj.AddComponent<MeshCollider>();
			meshCollider.convex = true;
		}

		private void AddFace (List<Vector3> vertices, List<Vector3> normals, List<int> triangles, Vector3 c1, Vector3 c2, Vector3 c3, Vector3 c4) {
			// vertsIndex + 1 to + 4 are the indices of the four vertices added next. The quad is
			// split along its c2 to c4 diagonal, and each face gets its own vertices so
			// recalculated normals stay flat.
			int vertsIndex = vertices.Count - 1;
			Vector3 n = CalcNormal(c1, c2, c4);

			AddVertices (vertices, c1, c2, c3, c4);
			AddNormals (normals, n, n, n, n);
			AddTriangle (triangles, vertsIndex+1, vertsIndex+2, vertsIndex+4);
			AddTriangle (triangles, vertsIndex+2, vertsIndex+3, vertsIndex+4);
		}

		private void AddVertices (List<Vector3> vertsList, params Vector3[] verts) {
			for (int i = 0; i < verts.Length; i++) {
				vertsList.Add (verts[i]);
			}
		}

		private void AddNormals (List<Vector3> normalsList, params Vector3[] normals) {
			for (int i = 0; i < normals.Length; i++) {
				normalsList.Add (normals[i]);
			}
		}

		private void AddTriangle (List<int> triangles, int v1, int v2, int v3) {
			triangles.Add(v1);
			triangles.Add(v2);
			triangles.Add(v3);
		}

		/// <summary>
		/// The cross product is not normalised; its length is the area of the parallelogram spanned
		/// by the two sides.
		/// </summary>
		private Vector3 CalcNormal (Vector3 p1, Vector3 p2, Vector3 p3) {
			Vector3 sideA = p2 - p1;
			Vector3 sideB = p3 - p1;
			return Vector3.Cross (sideA, sideB);
		}

		/// <summary>
		/// Logs the mesh's normals, one per line.
		/// </summary>
		private void PrintNormals (MeshFilter meshFilter) {
			List<Vector3> normals = new List<Vector3>();
			meshFilter.mesh.GetNormals(normals);
			string output = "";
			for (int i = 0; i < normals.Count; i++) {
				output += normals[i] + "\n";
			}

			Debug.Log(output);
		}

		#endregion
		
		#endregion
		/// <summary>
		/// 主页按钮
		/// </summary>
		public void HomeButtonOnClick () {
            Time.timeScale = 1;
            SceneManager.LoadScene("Menu");
            SoundManager.Instance.Play ("btn-click");
		}

		/// <summary>
		/// Reloads the current scene by build index.
		/// </summary>
		public void RetryButtonOnClick () {
            Time.timeScale = 1;
            SceneManager.LoadScene (SceneManager.GetActiveScene().buildIndex);
			SoundManager.Instance.Play ("btn-click");
			Clear ();

            // The ad event is sent only when the selected UI object is named "RetryButton".
            if (EventSystem.current.currentSelectedGameObject.name.Equals("RetryButton"))
            {
                ADInterface.Instance.SendADEvent(ADType.SceneVideoAD, ADSpot.Reset);
            }            
		}

        public void PauseButtonOnClick()
        {
            // A time scale of 0 stops deltaTime, so both the countdown and the camera transition
            // stop.
            Time.timeScale = 0;
            PausePanel.SetActive(true);
            SoundManager.Instance.Play("btn-click");
        }
        public void ContinueButtonOnClick()
        {
            Time.timeScale = 1;
            PausePanel.SetActive(false);
            SoundManager.Instance.Play("btn-click");
        }

        /// <summary>
        /// LateUpdate reads whether the fail and win panels are active to track whether the round
        /// has been won or lost.
        /// </summary>
        [SerializeField]
        private GameObject PausePanel;
        [SerializeField]
        private GameObject FailPanel;
        [SerializeField]
        private GameObject WinPanel;

		/// <summary>
		/// Serialised so levelFiles can be set in the inspector; the two properties are not
		/// serialised by Unity and are filled in Awake.
		/// </summary>
		[System.Serializable]
		private class LevelInfo {
			public List<TextAsset> levelFiles;

			public int LevelNumber { get; set; }
			public List<LevelData> LevelDatas { get; set; }
		}

		/// <summary>
		/// levelContainer holds the position, the aspect scale and the outside colliders;
		/// mainLevelObject is its child, turned by the player and the transition, and it holds the
		/// walls, edge colliders and spheres.
		/// </summary>
		private class LevelObjects {
			public GameObject levelContainer;
			public GameObject mainLevelObject;
		}
	}
}
