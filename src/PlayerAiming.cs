/*
 * Runs the player's aim, shoot and score cycle as a per-frame state machine keyed on
 * gameController.arrowState. Update and the public HandleTouchEvent move through Prepare, Idle,
 * StartTouching, Touching, Flying, Dead and CameraMoveBack. StartFire fixes the end point, wind
 * offset, score and flight interpolator. UpdateFiring then moves the arrow each frame until Dead,
 * where ShowResult shows the score and a resting copy of the arrow is cloned. In VsOnline mode,
 * aim data is pushed to GameVar at most every 100 ms and the opponent's turn is replayed from
 * GameVar.pvpType and pvpAimPos. In Vs mode, SetVsTarget and UpdateVSAiming animate an opponent,
 * and chat lines queue per side and play one at a time through Invoke-chained tweens.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using POGO;

/// <summary>
/// 玩家瞄准
/// </summary>
public class PlayerAiming : MonoBehaviour {

    /// <summary>
    /// Capacity of each side's pending chat queue; ShowChatByText drops new messages once a side
    /// already holds this many.
    /// </summary>
    private const int LENGTH_PENDING = 10;

    public PlayerChangeEquiptment playerchangeequiptment;
	public UILabel[] textChat;
    public UISprite shoot_result;
	public UILabel shoot_result_coin;
	public UILabel textTimeCountingDown;//倒计时剩余可射击时间
    public UILabel textTimeCountingDownVs;

    public UISprite spriteTimeCountingDown;
    public UISprite spriteTimeCountingDown_add;

    public UISprite spriteTimeCountingDownVs;
    public UISprite spriteTimeCountingDownVs_add;

	public GameObject textConnectionIsSlow;
	public GameController gameController;
	public Transform arrowTransform;
	private Vector3 arrowPos;
	private Transform arrowTail;
	public Transform targetTransform;
	private PlayerAnimation playerAnimation;
	public CameraMove cameraSlowMoveEffect;
	private ShakeEffect targetShakeEffect;
	private TargetSetPosition targetSetPosition;

	/// <summary>
	/// Written every aiming frame by UpdateArrowDirection from the aim sign, and every flight frame
	/// by UpdateFiring from the arrow's current position; StartFire projects it onto the target's
	/// depth to get the aim point.
	/// </summary>
	private Vector3 lastAimPosition;//上一次射中的位置
	/// <summary>
	/// Aim point at the target's depth; UpdateFiring keeps pulling it toward
	/// targetAimAdjustPosition during flight.
	/// </summary>
	private Vector3 targetAimPosition;//瞄准点
	/// <summary>
	/// Final flight end point after range, navigator, wind or online overrides; returned by
	/// GetFlyingEndPosition.
	/// </summary>
	private Vector3 targetAimAdjustPosition;//点校正后的瞄准点
	/// <summary>
	/// Vector speed set only in StartFire's miss branch and handed to cloned arrows through
	/// ArrowAuto.SetOffset.
	/// </summary>
	private Vector3 targetAimSpeed;
	/// <summary>
	/// Captured once in Awake before anything moves the arrow; every flight interpolates from here.
	/// </summary>
	private Vector3 startArrowPosition;

	/// <summary>
	/// Countdown clock for the current shot; TimeCountingDown advances it, and Init or the waiting
	/// states reset it.
	/// </summary>
	private float timer;
	private float timerTotal;
	private float arrowYOffset;
	/// <summary>
	/// Cleared by StartFire and set by ShowResult, so the Dead state runs ArrowClone and ShowResult
	/// once per shot, and HandleTouchEvent waits for it before leaving Dead.
	/// </summary>
	private bool showResulted = false;
	private bool isHitGround = false;
	private float curveline;
	/// <summary>
	/// Created in StartFire, advanced in UpdateFiring, and set to null when it completes; a null
	/// value makes UpdateFiring do nothing.
	/// </summary>
	private Interpolator arrowInterpolator;
	private SphereCollider mSphereCollider;

	/// <summary>
	/// Rate factor for smoothing aimVelocity; Awake overwrites it from PlayerPrefs "speed" (default
	/// 10), and ChangeBowIndex and SetHasEquipStabilizer replace it per bow.
	/// </summary>
	public float aimTargetSpeed = 1;			//瞄准速度
	/// <summary>
	/// Drag distance in screen pixels that maps to a full aimVelocityLength; Awake reloads it from
	/// PlayerPrefs "touchScale".
	/// </summary>
	public float aimTouchScale = 250.0f;			//手指滑动与瞄准线移动比例 250
    /// <summary>
    /// Upper bound on the magnitude of the aim velocity vectors.
    /// </summary>
    private float aimVelocityLength = 10f; //10f 瞄准线最大范围
    /// <summary>
    /// Scales aim velocity into a world offset as velocityMax × 0.00001 per unit; for example,
    /// velocity 10 with 40 gives 0.004.
    /// </summary>
    public float velocityMax = 40f;           //40 x方向校正系数
	public float flyingSpeed = 1.2f;
    private float arrowLength = 0.82f;					//箭的长度

    public float speedRange = 20f;
    public float maxSpeedRange = 80f;

    public float touchScaleRange = 400f;

	/// <summary>
	/// Seconds allowed per shot; Init sets it to 25 in VsOnline and 10 otherwise.
	/// </summary>
	public float TIME_TOTAL = 10.0f;

    public GameObject[] arrowMaterials;
    public Rotator arrowFollowSecondRotator;
    private int equipArrowIndex = 0;
    private int equipBowIndex = 0;

    public GameObject playerMale;
    public GameObject playerFemale;

    public GameObject playerBody;
    public GameObject playerArrowPackage;
    public Material[] handMaterials;

    private SkinnedMeshRenderer handRenderer;

	public List<ArrowTypeChanger> arrowTypeChangerList = new List<ArrowTypeChanger>();
	private Transform aimingSignTransform;
	/// <summary>
	/// Set in Awake, so Instance() returns the most recently awakened component.
	/// </summary>
	private static PlayerAiming _instance ;

    /// <summary>
    /// The three pos fields are used only by OnDrawGizmos; SetVsTarget and CalculateVSTargetAngles
    /// write them.
    /// </summary>
    private Vector3 posStart = new Vector3 (0, 0, 0);			// 开始位置
    private Vector3 posEnd = new Vector3 (0, 0, 1);			// 结束位置
    private Vector3 posHit = new Vector3 (0, 0, 1);			// 碰撞位置

    /// <summary>
    /// Both equipment flags last for one shot; ShowResult clears them and resets their GameVar
    /// equip status.
    /// </summary>
    private bool hasEquipNavigator;
    private bool hasEquipStabilizer;

    /// <summary>
    /// Set to 2.5 s when Dead first shows a result; in VsOnline, round handling waits until it
    /// drops below zero.
    /// </summary>
    private float timeDeadFloating = 0;
    /// <summary>
    /// Cloned arrows left on the field; DestroyArrows destroys them and empties the list.
    /// </summary>
    private List<GameObject> arrows = new List<GameObject>();

    /// <summary>
    /// Set by SetVsTarget and cleared by Init; in Vs mode it sends StartFire and UpdateVSAiming
    /// down the opponent path.
    /// </summary>
    private bool isOpponentTurn = false;		// 是否轮到对手
    /// <summary>
    /// Opponent aim as an offset from the target centre; the opponent's world point is the target
    /// position plus this offset.
    /// </summary>
    private Vector3 opponentAimTargetOriginal;
    private Vector3 opponentAimScreen;
    private Vector3 opponentTargetPos;
    /// <summary>
    /// Signed wind shift for the opponent, in ring widths, computed in SetVsTarget the same way
    /// StartFire computes it.
    /// </summary>
    private float opponentAirEffect;

    public Camera mCamera;
    public GameObject[] arrowObject;
    /// <summary>
    /// Start and goal Euler angles that UpdateVSAiming blends between through opponentCurve as the
    /// interpolator runs from 0 to 1.
    /// </summary>
    private Vector3 opponentTargetStartEulerAngle = new Vector3();
    private Vector3 opponentTargetEulerAngle = new Vector3();
    private Interpolator opponentTargetInterpolater;
    public AnimationCurve opponentCurve;

    /// <summary>
    /// Screen position where the current press began; the drag vector is measured from it.
    /// </summary>
    private Vector3 touchInitPos = new Vector3();
    /// <summary>
    /// Smoothed velocity that UpdateArrowDirection eases toward aimTargetVelocity.
    /// </summary>
    private Vector3 aimVelocity = new Vector3();	// 瞄准线速度
    private Vector3 aimTargetVelocity = new Vector3();

    /// <summary>
    /// Holds DateTime.Now.Ticks of the last aim upload; Ticks are 100 ns units, so the 100 ms
    /// throttle compares against TicksPerMillisecond × 100.
    /// </summary>
    private long lastUploadAimingTime; // ms

    /// <summary>
    /// Used by ResetPlayerAiming to face almost straight along +z, tipped slightly right and up.
    /// </summary>
    private Vector3 targetOffset = new Vector3(0.01f, 0.03f, 1.0f);
    /// <summary>
    /// Time spent in Idle since Init; after 1.5 s on the online opponent's turn, Idle moves to
    /// StartTouching.
    /// </summary>
    private float timer_vsonline = 0f;

    // 点中靶子周围的提示语
    private string[,] pending_chat = new string[2, LENGTH_PENDING];
    /// <summary>
    /// Number of queued messages per side; index 0 is the left label and 1 the right.
    /// </summary>
    private int[] pending_chat_top = new int[2];

    /// <summary> 0:直接射击; </summary>
    public int flyingEffect = 0;
    /// <summary>
    /// Guards StartFire so it runs once per shot; the Prepare and Idle states clear it.
    /// </summary>
    private bool isShooting;                // 箭射中靶子              
    private bool isTargetCenterShoot;       // 是否射中靶子中心
    /// <summary>
    /// True when the target lies beyond the bow's reach; the shot then lands at the reach distance
    /// and scores -1.
    /// </summary>
    private bool isDistanceNotEnough;       // 距离不够
    private Vector3 arrowLastPosition;

    // 互动游戏奖品
    private int score = 0;
    private int balloonCount = 0;
    /// <summary>
    /// Counts up during the online opponent's Touching state; at 1 s the opponent's shot fires.
    /// </summary>
    private float miaozhunTime = 0f;
    public GameObject effectPhoto;

    private GunInfoMgr guninfo;
    public GunInfoMgr getGunInfoMgr() {
        return guninfo;
    }

    /// <param name="index">枪的索引值</param>
    public void SwitchGun(int index)
    {
        // Creates the gun at its prefab's own pose and parents it to the camera's parent, so it
        // moves with the camera rig.
        GameObject gun = GameObject.Instantiate(VersionManage._instance.gun[index],VersionManage._instance.gun[index].transform.position,VersionManage._instance.gun[index].transform.rotation) as GameObject;
        gun.transform.parent = mCamera.transform.parent;
        guninfo = gun.GetComponent<GunInfoMgr>();
        // Works here because Awake sets _instance before it calls SwitchGun.
        SetAimingSignTransform(Instance().getGunInfoMgr().miaozhunxin.transform);
  

    }

    public void SetAimingSignTransform(Transform aimSign)
    {
        aimingSignTransform = aimSign;
    }

	void Awake()
    {
		// Set first, because SwitchGun near the end of Awake reads Instance().
		_instance = this;

		targetShakeEffect = targetTransform.GetComponent<ShakeEffect>();
		targetSetPosition = targetTransform.GetComponent<TargetSetPosition>();
		timer = 0f;
        shoot_result.spriteName = "-1";

		// Stored before any state change can move the arrow.
		startArrowPosition = arrowTransform.position;

        // VsOnline begins in Idle; other modes begin in Prepare, which Update turns into Idle
        // while hiding the arrow.
        if (GameVar.gameMode == GameMode.VsOnline)
        {
            gameController.ChangeState(GameState.Idle);
        }
        else
        {
            gameController.ChangeState(GameState.Prepare);
        }
		// 箭的速度
		aimTargetSpeed = PlayerPrefs.GetFloat("speed", 10);
		// 箭的力量
        velocityMax = PlayerPrefs.GetFloat("maxSpeed", 40);
		// 长按下屏幕 距离箭的长度
        aimTouchScale = PlayerPrefs.GetFloat("touchScale", 250);
		// 是否显示 描点瞄准和射击按钮
		ShowArrowAndJoyStick(false);

        // CalculateVSTargetAngles later resizes this sphere's radius to the distance to the aim
        // sign.
        mSphereCollider = GetComponent<SphereCollider>();

        playerAnimation = playerMale.GetComponent<PlayerAnimation>();

        SwitchGun(GameVar.GetBowEquipIndex());
	}

    private void OnEnable()
    {
        // Reapplies the arrow type from GameVar each time the component is enabled.
        ChangeArrowIndex(GameVar.GetArrowIndex());
    }

    /// <summary>
    /// In the editor, draws the last VS raycast (white), the point it hit (green) and the line to
    /// the aim sign (red).
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawLine(posStart, posEnd);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, posHit);
        if (aimingSignTransform != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, aimingSignTransform.position);
        }
    }

	/// <summary>
	/// Hides the arrow, turns it to face the target, and clears aiming state; Init calls this at
	/// the start of each round.
	/// </summary>
	public void Reset()
    {
        arrowTransform.gameObject.SetActiveRecursively(false);
        arrowTransform.rotation = Quaternion.LookRotation(targetTransform.position - arrowTransform.position);

        ResetPlayerAiming();
    }

    private void ResetPlayerAiming()
    {
        aimVelocity = new Vector3(0, 0, 0);
        aimTargetVelocity = new Vector3(0, 0, 0);

        transform.LookAt(transform.position + targetOffset);
    }

    /// <summary>
    /// Records where the press started and zeroes both velocities, so a new drag begins from rest.
    /// </summary>
    private void RecordTouchStartPosition()
    {
        Vector3 mousePos = Input.mousePosition;
        touchInitPos.Set(mousePos.x, mousePos.y, 0);
        aimTargetVelocity.Set(0, 0, 0);
        aimVelocity.Set(0, 0, 0);
    }

    /// <summary>
    /// Called every StartTouching frame during the online opponent's turn, so local velocities stay
    /// zero while the remote aim drives the gun.
    /// </summary>
    private void AutoRecordTouchStartPosition()
    {
        Vector3 mousePos = Input.mousePosition;
        touchInitPos.Set(mousePos.x, mousePos.y, 0);
        aimTargetVelocity.Set(0, 0, 0);
        aimVelocity.Set(0, 0, 0);
    }

    /// <summary>
    /// Raycasts from the main camera through the mouse and returns the hit object's position, or
    /// Vector3.zero when nothing is hit.
    /// </summary>
    private Vector3 GetWorldPos()
    {
        Vector3 mousePos = Input.mousePosition;
        Ray ray = Camera.main.ScreenPointToRay(mousePos);
        RaycastHit hit;
        int maxDistance = 1000000;
        if (Physics.Raycast(ray, out hit, maxDistance, 0))
        {
            return hit.transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Applies mouse input to the current state; Update handles the timed and remote transitions
    /// separately.
    /// </summary>
    public void HandleTouchEvent()
    {
        switch (gameController.arrowState)
        {
            case GameState.Prepare:
                {
                    gameController.ChangeState(GameState.Idle);
                }
                break;
            case GameState.Idle:
                {
                    // A press records its start point and moves to StartTouching.
                    if (Input.GetMouseButtonDown(0))
                    {
                        RecordTouchStartPosition();
                        gameController.ChangeState(GameState.StartTouching);
                    }
                }
                break;
            case GameState.StartTouching:
                {
                    if(GameVar.gameMode == GameMode.VsOnline && !GameVar.isMyTurn)
                    {
                        AutoRecordTouchStartPosition();
                    }

                    // Releasing before aiming starts returns to Idle, and a new press restarts the
                    // drag origin.
                    if (Input.GetMouseButtonUp(0))
                    {
                        gameController.ChangeState(GameState.Idle);
                    }

                    if (Input.GetMouseButtonDown(0))
                    {
                        RecordTouchStartPosition();
                    }
                    // 在线发送数据
                    if (Input.GetMouseButton(0) && GameVar.gameMode == GameMode.VsOnline && GameVar.isMyTurn)
                    {
                        // Throttles uploads to one per 100 ms; for example, two frames 40 ms apart
                        // send only once. It sends the local Euler angles, the target position and
                        // the next round index.
                        long touchCountTime = DateTime.Now.Ticks;
                        if (touchCountTime - lastUploadAimingTime > TimeSpan.TicksPerMillisecond * 100)// 100 ms
                        {
                            lastUploadAimingTime = touchCountTime;
                            GameVar.SetPvpOpponentPara(transform.localEulerAngles, targetTransform.position, GameVar.roundIndex + 1);
                        }
                    }
                }
                break;
            case GameState.Touching:
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        RecordTouchStartPosition();
                    }
                    // 瞄准状态
                    if (Input.GetMouseButton(0))
                    {
                        // While held, the drag sets the target velocity and the gun turns at full
                        // smoothing ratio.
                        UpdateAimVelocity(Input.mousePosition);
                        IdleAimVelocity(0.5f);
                        UpdateArrowDirection(1);

                        if (GameVar.gameMode == GameMode.VsOnline && GameVar.isMyTurn)
                        {
                            long touchCountTime = DateTime.Now.Ticks;
                            if (touchCountTime - lastUploadAimingTime > TimeSpan.TicksPerMillisecond * 100)
                            {
                                lastUploadAimingTime = touchCountTime;
                                GameVar.SetPvpOpponentPara(transform.localEulerAngles, targetTransform.position, GameVar.roundIndex + 1);
                            }
                        }
                    }
                    // 开始射击
                    if (Input.GetMouseButtonUp(0))
                    {
                        // Releasing the touch fires the shot.
                        StartFire();
                    }
                }
                break;
            case GameState.Dead:
                {
                    // Only outside VsOnline, and only after the result is shown, does a release
                    // clear the result sprite and start CameraMoveBack; VsOnline leaves Dead on
                    // its own timer in Update.
                    if (GameVar.gameMode != GameMode.VsOnline && showResulted)
                    {
                        if (Input.GetMouseButtonUp(0))
                        {
                            shoot_result.spriteName = "-1";
                            gameController.ChangeState(GameState.CameraMoveBack);
                        }
                    }
                }
                break;
        }
    }

    private void IdleAimVelocity(float ratio)
    {
    }

    /// <summary>
    /// Toggles only the arrow object, and only when its active state differs.
    /// </summary>
    private void ShowArrowAndJoyStick(bool arrowShow)
    {
        if (arrowTransform.gameObject.active != arrowShow)
        {
            arrowTransform.gameObject.SetActiveRecursively(arrowShow);
        }
    }

	public int GetBalloonCount()
	{
		return balloonCount;
	}

	public void SetBalloonCount(int count)
	{
		balloonCount = count;
	}

	/// <summary>
	/// Spends one balloon and turns its colour into coins times the reward multiplier: in Gift mode
	/// colours 0 to 2 give 8; otherwise 0 gives 5, 1 gives 2 and 2 gives 1. For example, multiplier
	/// 3 and colour 1 give 6; any other colour gives -1.
	/// </summary>
	public void BalloonShoot(int color)
	{
		balloonCount--;

		int iCoinScale = gameController.GetRewardCoinScale();
		if (GameVar.gameMode == GameMode.Gift) {
			if (color == 0 || color == 2 || color == 1) {
				score = 8 * iCoinScale;
			}else{
				score = -1;
			}
		}else{
			if (color == 0) {
				score = 5 * iCoinScale;
			} else if (color == 1) {
				score = 2 * iCoinScale;
			} else if (color == 2) {
				score = 1 * iCoinScale;
			} else {
				score = -1;
			}
		}
	}

	private void StartTweenPhoto(){
		StartCoroutine(TweenPhoto());
	}

	/// <summary>
	/// Takes the photo first, assigns curPhoto to the texture half a second later, then restarts
	/// the alpha and position tweens from their start values.
	/// </summary>
	IEnumerator TweenPhoto(){
		PhotographObj.GetInstance().PhotoObject ();
		yield return new WaitForSeconds (0.5f);
		effectPhoto.SetActive (true);
		UITexture texture = effectPhoto.GetComponent<UITexture> ();
		if (texture != null) {
			texture.mainTexture = PhotographObj.GetInstance().curPhoto;
		}
		TweenAlpha ta = effectPhoto.GetComponent<TweenAlpha> ();
		ta.ResetToBeginning ();
		ta.PlayForward ();

		TweenPosition tp = effectPhoto.GetComponent<TweenPosition> ();
		tp.ResetToBeginning ();
		tp.PlayForward ();
	}

	/// <summary>
	/// Shows the shot score and records it. Reward and Gift modes use the coin label ("MISS" when
	/// score ≤ 0); other modes pick the score sprite by name.
	/// </summary>
	private void ShowResult(Vector3 aimPos)// 弹出结果面板
	{
        showResulted = true;

        int iSelf = 0;
		if (GameVar.gameMode == GameMode.Reward || GameVar.gameMode == GameMode.Gift) 
		{
			if (score <= 0) {
				shoot_result_coin.transform.FindChild("icon").gameObject.SetActive(false);
				shoot_result_coin.text = "MISS";
			} else {
				shoot_result_coin.transform.FindChild("icon").gameObject.SetActive(true);
				shoot_result_coin.text = "+ " + score;
			}
		}
		else {
			if (score == -1) {
				shoot_result.transform.FindChild("icon").gameObject.SetActive(false);
				shoot_result.spriteName = "MISS";
			} else {
				// A centre 10 in VsOnline shows sprite "12" and adds 2 to the value stored in
				// GameVar, so 12 is recorded while AddScore still receives 10.
				if(GameVar.gameMode == GameMode.VsOnline && isTargetCenterShoot && score == 10) {
					shoot_result.spriteName = "12";
					shoot_result.transform.FindChild("icon").gameObject.SetActive(false);
					iSelf = 2;
				}else {
					shoot_result.spriteName = "" + score;
					shoot_result.transform.FindChild("icon").gameObject.SetActive(false);
				}
			}
		}
		gameController.AddScore(score);

        // The stabilizer lasts one shot; restoring equipBowIndex from GameVar undoes the +1 set by
        // SetHasEquipStabilizer.
        if (hasEquipStabilizer)
        {
            hasEquipStabilizer = false;
            GameVar.SetEquipStatus(2, 2, 0);
            // 瞄准仪取消装备
            equipBowIndex = GameVar.GetBowEquipIndex();
        }

        if (hasEquipNavigator)
        {
            hasEquipNavigator = false;
            GameVar.SetEquipStatus(2, 1, 0);
        }
		// 显示得分
		if (GameVar.gameMode == GameMode.Reward || GameVar.gameMode == GameMode.Gift) 
		{
			// Puts the label at its tween start position and scale, then restarts position, alpha
			// and scale tweens together.
			shoot_result_coin.gameObject.active = true;
			shoot_result_coin.transform.localPosition = aimPos;
			TweenPosition tp = shoot_result_coin.GetComponent<TweenPosition>();
			shoot_result_coin.transform.position = tp.from;
			TweenAlpha ta = shoot_result_coin.GetComponent<TweenAlpha>();
			TweenScale ts = shoot_result_coin.GetComponent<TweenScale>();
			shoot_result_coin.transform.localScale = ts.from;
			tp.ResetToBeginning();
			ta.ResetToBeginning();
			ts.ResetToBeginning();
			tp.PlayForward();
			ta.PlayForward();
			ts.PlayForward();
		}
		else {
			shoot_result.gameObject.active = true;
			shoot_result.transform.localPosition = aimPos;
			TweenPosition tp = shoot_result.GetComponent<TweenPosition>();
			shoot_result.transform.position = tp.from;
			TweenAlpha ta = shoot_result.GetComponent<TweenAlpha>();
			TweenScale ts = shoot_result.GetComponent<TweenScale>();
			shoot_result.transform.localScale = ts.from;
			tp.ResetToBeginning();
			ta.ResetToBeginning();
			ts.ResetToBeginning();
			tp.PlayForward();
			ta.PlayForward();
			ts.PlayForward();
		}
        GameVar.SetTwoScoreArray(gameController.IsMyTurn(), GameVar.roundIndex, score + iSelf);
    }

    /// <summary>
    /// Enables the tween and writes its range before restarting, so each call plays the given fade.
    /// </summary>
    private void StartTweenAlpha(float from, float to, float duration, TweenAlpha tween)
    {
        tween.enabled = true;
        tween.from = from;
        tween.to = to;
        tween.duration = duration;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>
    /// Fades the left label out over 0.1 s, then shows the next queued line once the fade ends.
    /// </summary>
    public void DismissChat0() {
        StartTweenAlpha(1, 0, 0.1f, textChat[0].GetComponent<TweenAlpha>());

        // Invoke finds methods by name, so CheckChat0 and CheckChat1 must keep these exact names.
        Invoke("CheckChat0", 0.1f);
    }
    public void CheckChat0() {
        ShowNextChat(0);
    }

    public void DismissChat1() {
        StartTweenAlpha(1, 0, 0.1f, textChat[1].GetComponent<TweenAlpha>());
        Invoke("CheckChat1", 0.1f);
    }
    public void CheckChat1() {
        ShowNextChat(1);
    }

    /// <summary>
    /// Pops the front of side j's queue by shifting the rest down; for example, ["a","b","c"] with
    /// top 3 shows "a" and leaves ["b","c"] with top 2. With an empty queue it hides the label and
    /// ends the chain.
    /// </summary>
    private void ShowNextChat(int j)
    {
        if(pending_chat_top[j] <= 0)
        {
            textChat[j].gameObject.SetActiveRecursively(false);
        }
        else
        {
            string s = pending_chat[j, 0];
            pending_chat_top[j]--;
            for (int i = 0; i < pending_chat_top[j]; i++)
            {
                pending_chat[j, i] = pending_chat[j, i + 1];
            }

            textChat[j].gameObject.SetActiveRecursively(true);
            textChat[j].text = s;
            textChat[j].MakePixelPerfect();

            StartTweenAlpha(0, 1, 0.2f, textChat[j].GetComponent<TweenAlpha>());

            // Builds "DismissChat0" or "DismissChat1", so each line stays 1.5 s before the
            // fade-out chain continues.
            Invoke("DismissChat" + j, 1.5f);
        }
    }
    /// <summary>
    /// 换行用‘\n’
    /// </summary>
    public void ShowChatByText(string msg, bool is_left)
    {
        if (gameController.IsGameOver())
        {
            pending_chat_top[0] = 0;
            pending_chat_top[1] = 0;
            return;
        }

        if(Utils.isNull(msg))
        {
            return;
        }

        msg = FixString(msg);

        int i = 1;
        if(is_left)
        {
            i = 0;
        }

        if (pending_chat_top[i] > 0 && pending_chat[i, pending_chat_top[i] - 1].Equals(msg))
        {
            return;
        }
        if (pending_chat_top[i] >= LENGTH_PENDING)
        {
            return;
        }

        if (pending_chat_top[i] < 0)
        { 
            pending_chat_top[i] = 0;
        }
        pending_chat[i, pending_chat_top[i]++] = msg;

        // An inactive label means no chain is running, so this starts one; otherwise the running
        // chain reaches the new line.
        if (!textChat[i].gameObject.active)
        {
            ShowNextChat(i);
        }
    }

    /// <summary>
    /// Trims the message and, beyond three lines, keeps the first three trimmed lines plus "...";
    /// for example, "a\nb\nc\nd" gives "a\nb\nc\n...". Three lines or fewer return as they are,
    /// with inner lines untrimmed.
    /// </summary>
    private string FixString(string msg) 
    {
        msg = msg.Trim();
        string[] arr = msg.Split('\n');
        if (arr.Length > 3)
        {
            return arr[0].Trim() + "\n" + arr[1].Trim() + "\n" + arr[2].Trim() + "\n...";
        }
        else
        {
            return msg;
        }
    }

    public void DestroyArrows()
    {
        foreach (GameObject arrow in arrows)
        {
            UnityEngine.Object.Destroy(arrow);
        }
        arrows.Clear();
    }

    /// <summary>
    /// Per-round reset: clears the opponent flag and timers, hides the slow-connection notice,
    /// resets the arrow and aim, destroys cloned arrows and sets the time limit for the mode.
    /// </summary>
    public void Init()
    {
        isOpponentTurn = false;
        timer_vsonline = 0f;

        timer = 0f;//当前计时
        timerTotal = 0f;//当前持续计时
        textConnectionIsSlow.SetActiveRecursively(false);
        Reset();
        DestroyArrows();

        if (GameVar.gameMode == GameMode.VsOnline)
        {
            TIME_TOTAL = 25f;
        }
        else 
        {
            TIME_TOTAL = 10f;
        }
    }

	public static PlayerAiming Instance()
	{
		return _instance;
	}

    public bool isArrowHitGround()
    {
        return isHitGround;
    }

    public Vector3 GetFlyingEndPosition()
    {
        return targetAimAdjustPosition;
    }

    public Vector3 GetFlyingStartPosition()
    {
        return startArrowPosition;
    }

    /// <summary>
    /// Returns lastAimPosition, which is a world position.
    /// </summary>
    public Vector3 getLastAimDirection()
    {
        return lastAimPosition;
    }

    /// <summary>
    /// Leaves a copy of the arrow where the live one stopped. Prefab 0 is used in Reward or Gift or
    /// for a miss, prefab 1 otherwise; the clone gets score, or -1 in Reward and Gift, through
    /// SetOffset.
    /// </summary>
    private void ArrowClone()
    {
        GameObject arrow = null;
		if (GameVar.gameMode == GameMode.Reward || GameVar.gameMode == GameMode.Gift || score <= 0) {
			arrow = Instantiate (arrowObject [0]) as GameObject;
		} else {
			arrow = Instantiate (arrowObject [1]) as GameObject;
		}
        arrow.layer = 0;
        arrow.transform.position = arrowTransform.position;

        ArrowAuto aa = arrow.GetComponent<ArrowAuto>();
        aa.targetTransform = targetTransform;
        aa.gameController = gameController;
		if (GameVar.gameMode == GameMode.Reward || GameVar.gameMode == GameMode.Gift) {
			aa.SetOffset (-1, targetAimSpeed);
		} else {
			aa.SetOffset (score, targetAimSpeed);
		}
        arrows.Add(arrow);
    }
    void Update()
    {
        // Returning here also freezes the countdown, since TimeCountingDown runs below.
        if (gameController.paused)
        {
            return;
        }

        // Runs before the state switch, so the timeout checks below see this frame's time.
        TimeCountingDown();

        switch (gameController.arrowState)
        {
            case GameState.Prepare:
                {
                    gameController.ChangeState(GameState.Idle);
                    ShowArrowAndJoyStick(false);
                    isShooting = false;
                }
                break;
            case GameState.Idle:
                {
                    // Online, the opponent's turn starts after 1.5 s of Idle; on our own turn the
                    // shot auto-fires once timer passes TIME_TOTAL.
                    timer_vsonline += Time.deltaTime;
                    ShowArrowAndJoyStick(false);

                    if (GameVar.gameMode == GameMode.VsOnline)
                    {
                        if (!GameVar.isMyTurn) 
                        {
                            if (timer_vsonline > 1.5f)
                            {
                                gameController.ChangeState(GameState.StartTouching);
                            }
                        }
                        else
                        {
                            if (timer > TIME_TOTAL)
                            {
                                StartFire();
                            }
                        }
                    }

                    // Local smoothing runs except during the online opponent's turn, when remote
                    // data drives the aim.
                    if (!(GameVar.gameMode == GameMode.VsOnline && GameVar.isMyTurn == false))
                    {
                        UpdateArrowDirection(0.5f);
                    }

                    IdleAimVelocity(1);
                    isShooting = false;
                }
                break;
            case GameState.Touching:
                {
                    if (GameVar.gameMode == GameMode.VsOnline && !GameVar.isMyTurn) 
                    {
                        // Replays the opponent by steering toward GameVar.pvpAimPos, then fires
                        // after 1 s.
                        AutoUpdateAimVelocity();
                        UpdateArrowDirection(1);

                        miaozhunTime += Time.deltaTime;
                        if (miaozhunTime >= 1f)
                        {
                            //瞄准阶段
                            miaozhunTime = 0f;

                            StartFire();
                        }
                        else
                        {
                            UpdateArrowDirection(0.5f);
                        }

                        IdleAimVelocity(1);
                        isShooting = false;
                    }
                    else {

                        ShowArrowAndJoyStick(false);

                        // Picks a new random think time between 3 s and TIME_TOTAL each frame.
                        float thinkTime = UnityEngine.Random.Range(3.0f, TIME_TOTAL);

                        // Times out a local shot; for example, with TIME_TOTAL 10 and timer 10.02,
                        // StartFire runs and isShooting blocks repeats.
                        if ( timer > TIME_TOTAL && (GameVar.gameMode != GameMode.VsOnline || gameController.IsMyTurn()))
                        {
                            StartFire();
                        }
                        if (timer > thinkTime && GameVar.gameMode == GameMode.VsOnline && !gameController.IsMyTurn())
                        {
                            StartFire();
                        }

                        // On an online timeout during our turn, the current aim is uploaded as
                        // well.
                        if (GameVar.gameMode == GameMode.VsOnline && GameVar.isMyTurn && timer > TIME_TOTAL)
                        {
                            GameVar.SetPvpOpponentPara(transform.localEulerAngles, targetTransform.position, GameVar.roundIndex + 1);
                        }

                        curveline = 0;
                    }
                }
                break;
            case GameState.Flying:
                {
                    //飞行中
                    if (playerAnimation.IsFireAnimationPlayed())
                    {
                        arrowTransform.gameObject.SetActiveRecursively(true);
                        UpdateFiring();
                    }
                }
                break;
            case GameState.Dead:
                {
					arrowTransform.gameObject.SetActiveRecursively(false);
					
					// StartFire cleared showResulted, so this block runs once: it starts a 2.5 s
					// hold, clones the arrow and shows the result at screen centre, 50 pixels up.
					if (showResulted == false) 
					{
						timeDeadFloating = 2.5f;
						ArrowClone();
						ShowResult(new Vector3(Screen.width / 2, Screen.height / 2 + 50, Camera.main.transform.position.z));
					}
					timeDeadFloating -= Time.deltaTime;
					if (GameVar.gameMode == GameMode.VsOnline && timeDeadFloating < 0) 
					{
						// A result other than -1 means the match is decided and goes to
						// CheckGameEnd.
						GameVar.gameResult = GameVar.CalcuGameResult();
						
						if (GameVar.gameResult != -1)
						{
							gameController.CheckGameEnd();
						}
						else if (GameVar.pvpNextRoundIndex != -1 && GameVar.pvpNextRoundIndex > GameVar.roundIndex)
						{
							// A newer queued round replaces the current turn, round and data; wind
							// comes from its data, or 0 when there is none, and the pending index
							// is cleared after the round starts.
							GameVar.isMyTurn = GameVar.pvpNextIsMyTurn;
							GameVar.roundIndex = GameVar.pvpNextRoundIndex;
							GameVar.vsOnlineData = GameVar.pvpNextRoundData;
							
							if (GameVar.pvpNextRoundData != null)
							{
								GameVar.airSpeed = GameVar.pvpNextRoundData.WindSpeed;
							}
							else
							{
								GameVar.airSpeed = 0.0f;
							}
							
							gameController.StartVsOnlineRound();
							GameVar.pvpNextRoundIndex = -1;
						}
						else if (GameVar.isMyTurn == false)
						{
							// After the opponent's shot with nothing queued, our turn starts in
							// the next round.
							GameVar.pvpType = -1;
							GameVar.pvpNextRoundIndex = -1;
							
							GameVar.isMyTurn = true;
							GameVar.roundIndex += 1;
							
							GameVar.SetVSOnlineData();
							
							if (GameController.Instance() != null)
							{
								GameController.Instance().StartVsOnlineRound();
							}
						}
					}


                }
                break;
            case GameState.CameraMoveBack:
                {
                    // Resets the aim every frame while the camera returns.
                    ResetPlayerAiming();
                }
                break;
        }

        if (GameVar.gameMode == GameMode.Vs)
        {
            UpdateVSAiming();
        }
        // 联网模式，等待对方的数据
        else if (GameVar.gameMode == GameMode.VsOnline)
        {
            if(GameVar.isMyTurn == false)
            {
                if (GameVar.pvpType == -1)
                {
                    // With no remote data yet, the opponent jitters randomly within ±0.25 on each
                    // axis (10 × 0.5 / 20) to look alive.
                    float range = aimVelocityLength * 0.5f / 20;
                    aimTargetVelocity = new Vector3(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range), 0);
                    UpdateArrowDirection(0.5f);
                }
                else if (GameVar.pvpType == 1)
                {
                    ChangeArrowIndex(GameVar.pvpArrowIndex);

					// Here pvpAimPos is treated as Euler angles and blended toward by
					// Time.deltaTime each frame; pvpType is then set back to -1 so this runs once
					// per message.
					transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, GameVar.pvpAimPos, Time.deltaTime);
                    GameVar.pvpType = -1;
                }
                else if (GameVar.pvpType == 2)
                {
                    // Message type 2 applies the remote arrow and fires immediately.
                    ChangeArrowIndex(GameVar.pvpArrowIndex);

                    StartFire();
                }
            }
        }
    }

    /// <summary>
    /// Turns the drag vector into a target velocity scaled by aimVelocityLength / aimTouchScale,
    /// with magnitude capped at aimVelocityLength. For example, a 125-pixel drag with scale 250 and
    /// length 10 gives 5; a 500-pixel drag caps at 10; no drag gives zero.
    /// </summary>
    private void UpdateAimVelocity(Vector3 touchNowPos)
    {

        Vector3 touchLength = touchNowPos - touchInitPos;
        aimTargetVelocity = touchLength;

        aimTargetVelocity = aimTargetVelocity.normalized * 2;
        aimTargetVelocity.z = 0;

        aimTargetVelocity = aimVelocityLength * (touchLength / aimTouchScale);
        aimTargetVelocity.z = 0;
        float ratio = 0;
        if (aimTargetVelocity.magnitude > aimVelocityLength)
        {
            aimTargetVelocity = aimTargetVelocity.normalized * aimVelocityLength;
            ratio = 1;
        }
        else
        {
            ratio = aimTargetVelocity.magnitude / aimVelocityLength;
        }

        ratio = Mathf.Clamp(ratio, 0, 1);
        aimTargetVelocity = aimTargetVelocity.normalized * aimVelocityLength * ratio;
    }

    /// <summary>
    /// Steers by rate, not by position: it aims at a point arrowLength ahead of the gun's current
    /// forward, offset by the smoothed velocity, so the gun keeps turning while the velocity is
    /// nonzero.
    /// </summary>
    private void UpdateArrowDirection(float ratio)
    {
        Vector3 aimleft = guninfo.totalGun.transform.position + guninfo.totalGun.transform.forward * arrowLength;
        // The Lerp factor is ratio × aimTargetSpeed × deltaTime; for example, 1 × 10 × 0.02 gives
        // 0.2 per frame, and Lerp caps it at 1.
        aimVelocity = Vector3.Lerp(aimVelocity, aimTargetVelocity, ratio * aimTargetSpeed * Time.deltaTime);
        aimleft.x += velocityMax * 0.00001f * aimVelocity.x;
        aimleft.y += velocityMax * 0.00001f * aimVelocity.y;
		guninfo.totalGun.transform.LookAt(aimleft);

		// Read by StartFire as the current aim.
		lastAimPosition = aimingSignTransform.position;
    }

    /// <summary>
    /// Computes the screen offset from the current crosshair to the opponent's aim point, but the
    /// final velocity always has magnitude 0.1 × aimVelocityLength (1 with the default 10), so the
    /// gun turns at a steady rate; it becomes zero once both points coincide.
    /// </summary>
    private void AutoUpdateAimVelocity() {
        Vector3 crossPoint = Camera.main.WorldToScreenPoint(GameVar.pvpAimPos);
        Vector3 nowCrossPoint = Camera.main.WorldToScreenPoint(guninfo.miaozhunxin.transform.position);

        Vector3 pos1 = new Vector3(crossPoint.x, crossPoint.y, 0);
        Vector3 pos2 = new Vector3(nowCrossPoint.x, nowCrossPoint.y, 0);

        Vector3 aimOffset = pos1 - pos2;

        aimTargetVelocity = aimOffset;

        aimTargetVelocity = aimVelocityLength * (aimOffset / aimTouchScale);
        aimTargetVelocity.z = 0;
        float ratio = 0;
        if (aimTargetVelocity.magnitude > aimVelocityLength)
        {
            aimTargetVelocity = aimTargetVelocity.normalized * aimVelocityLength;
            ratio = 1;
        }
        else
        {
            ratio = aimTargetVelocity.magnitude / aimVelocityLength;
        }

        ratio = 0.1f;
        aimTargetVelocity = aimTargetVelocity.normalized * aimVelocityLength * ratio;
    }

    /// <summary>
    /// Resolves a shot once: range check, end point, score, sound, flight timing and the switch to
    /// Flying.
    /// </summary>
    private void StartFire()
    {
        if (!isShooting)
        {
			isShooting = true;
            // The target is out of reach when bow reach + 1 < target z; for example, reach 20 and
            // z 22 give 21 < 22.
            if (Var.bowDistance[equipBowIndex] + 1f < targetTransform.position.z)
            {
                score = -1;
                isDistanceNotEnough = true;
            }
            else
            {
                isDistanceNotEnough = false;
            }

            if (GameVar.gameMode == GameMode.Vs && isOpponentTurn)
            {
                // The Vs opponent aims at target plus offset and ignores the range check.
                targetAimAdjustPosition = opponentAimTargetOriginal + targetTransform.position;
                isDistanceNotEnough = false;
            }
            else
            {
                // Projects the current aim to the screen and back at a depth equal to the target's
                // z.
                Vector3 temp = Camera.main.WorldToScreenPoint(lastAimPosition);
                temp.z = targetTransform.position.z;
                targetAimPosition = Camera.main.ScreenToWorldPoint(temp);

                // 使用导航仪的情况下，对方离自己的距离修改为【十字线向量 与 目标面(z轴设置为目标面的Z轴坐标)的交点】
                if (isDistanceNotEnough)
                {
                    targetAimPosition.z = Var.bowDistance[equipBowIndex];
                }
                else
                {
                    targetAimPosition.z = targetTransform.position.z;
                }

                // The navigator (outside Reward and Gift, in range) snaps the shot to the exact
                // target centre.
                if (GameVar.gameMode != GameMode.Reward && GameVar.gameMode != GameMode.Gift && hasEquipNavigator && !isDistanceNotEnough)
                {
                    targetAimPosition = targetTransform.position;
                    targetAimAdjustPosition.Set(targetAimPosition.x, targetAimPosition.y, targetAimPosition.z);
                }
                else
                {
                    // 【抵抗力】减小【风速】所受到的影响
                    float airEffect = Mathf.Abs(GameVar.airSpeed) - Var.arrowStability[equipArrowIndex];
                    // Wind beyond the arrow's stability moves the shot by 0.061 (one ring width)
                    // per unit, against the wind's sign; for example, airSpeed 3 and stability 1
                    // give -0.122.
                    if (airEffect < 0)
                    {
                        airEffect = 0;
                    }
                    else
                    {
                        airEffect *= GameVar.airSpeed >= 0 ? -1 : 1;
                    }
                    targetAimAdjustPosition.Set(targetAimPosition.x + airEffect * 0.061f, targetAimPosition.y, targetAimPosition.z);
                }

                // Uses one arrow; the Vs opponent branch above skips this.
                gameController.AddArrow(-1);
                if (GameVar.gameMode == GameMode.VsOnline)
                {
                    if (GameVar.isMyTurn)
                    {
                        // On our turn the resolved end point is sent; on the opponent's turn it is
                        // replaced by the received point and reprojected.
                        GameVar.SetPvpOpponentPara(targetAimAdjustPosition, targetTransform.position, GameVar.roundIndex + 1);
                    }
                    else
                    {
                        targetAimAdjustPosition = GameVar.pvpAimPos;
                        temp = Camera.main.WorldToScreenPoint(GameVar.pvpAimPos);
                        temp.z = targetTransform.position.z;
                        targetAimPosition = Camera.main.ScreenToWorldPoint(temp);
                    }
                }
            }

            // Lets the Dead state show this shot's result.
            showResulted = false;

			//朝向地点
            arrowTransform.rotation = Quaternion.LookRotation(targetAimAdjustPosition - startArrowPosition);
            // Scoring uses the end point's x and y at the target's depth.
            Vector3 aimPos = new Vector3(targetAimAdjustPosition.x, targetAimAdjustPosition.y, targetTransform.position.z);
            // Out of range keeps the -1 set above.
            if (!isDistanceNotEnough)
            {
                score = ResultCalc(aimPos);
            }

            isHitGround = false;

            if (score != -1)
            {
                isTargetCenterShoot = IsTargetCenter(aimPos);

                if (GameVar.gameMode == GameMode.VsOnline && gameController.IsMyTurn())
                {
                    // The online ring count records 11 for a centre shot.
                    GameVar.SetRingCount(isTargetCenterShoot ? 11 : score);
                }
                if (isTargetCenterShoot || gameController.IsLastArrow(score))
                {
                    gameController.soundManager.PlaySound(SoundIds.SOUND_SHOOT_LONG);
                    flyingEffect = 0;
                }
                else
                {
                    gameController.soundManager.PlaySound(SoundIds.SOUND_SHOOT);
                    flyingEffect = 2;
                }

                // Flight lasts 0.4 s per 20 units of target depth; for example, z 40 gives 0.8 s.
                // Effect 0 then skips the first 40% and effect 2 the first 2%.
                float flyingTime = 0.4f * targetTransform.position.z / 20.0f; // 飞行时间
                arrowInterpolator = Interpolator.CREATE(Interpolator.EaseType.Linear, 0, 1, flyingTime);
                cameraSlowMoveEffect.InitSlowEffect(flyingEffect, flyingTime);

				if (flyingEffect == 0)
				{
					//飞行时间
					arrowInterpolator.Update(flyingTime * 0.4f);
				}
				else if (flyingEffect == 2)
                {
                    //设置时间
                    arrowInterpolator.Update(flyingTime * 0.02f);
                }
            }
            else
            {
                gameController.soundManager.PlaySound(SoundIds.SOUND_SHOOT);
                // Misses fly a fixed 0.5 s; out-of-range misses arc (effect 4).
                float flyingTime = 0.5f;

				// y 轴高飞行腾空
                if (isDistanceNotEnough)
                {
                    flyingEffect = 4;
                }
                else
                {
                    flyingEffect = 2;
                }
                targetAimSpeed = 0.3f * (targetAimAdjustPosition - startArrowPosition) / flyingTime;


                if (targetAimAdjustPosition.y < 0)
                {
                    // If the end is below ground, this is the fraction of the way where y reaches
                    // 0; for example, start y 1 and end y -1 give 0.5. The end point is then
                    // rebuilt by MathUtil.LerpX at that fraction, and isHitGround is set.
                    float ratioToGround = startArrowPosition.y / (startArrowPosition.y - targetAimAdjustPosition.y);
					// 设置箭逐渐下降的x 值
					targetAimAdjustPosition = MathUtil.LerpX(startArrowPosition, targetAimAdjustPosition, ratioToGround);
                    isHitGround = true;
                }
                else
                {
                    isHitGround = false;
                }

                arrowInterpolator = Interpolator.CREATE(Interpolator.EaseType.Linear, 0, 1, flyingTime);
                cameraSlowMoveEffect.InitSlowEffect(flyingEffect, flyingTime);
                arrowInterpolator.Update(flyingTime * 0.02f);
            }

            gameController.ChangeState(GameState.Flying);
        }
    }

    /// <summary>
    /// Moves the arrow along the flight each frame and finishes the shot when the interpolator
    /// completes.
    /// </summary>
    private void UpdateFiring()
    {
        if (arrowInterpolator != null)
        {
            arrowInterpolator.Update();

            curveline += Time.deltaTime;
            float c = arrowInterpolator.Get();
            // Pulls the aim point toward the end point by c each frame, so it converges faster as
            // c grows.
            targetAimPosition = Vector3.Lerp(targetAimPosition, targetAimAdjustPosition, c);
            // Using c² makes the arrow accelerate; at c = 0.5 it is 25% of the way.
            Vector3 newaim = Vector3.Lerp(startArrowPosition, targetAimPosition, c * c);

            if (flyingEffect == 4)
            {
                // Adds a lift of 2(c − c²), peaking at 0.5 when c = 0.5, while the base height
                // falls to 0 at c = 1.
                float arrowYOffset = 2.0f * (c - c * c);
                Vector3 newaimArc = new Vector3(newaim.x, arrowYOffset + newaim.y * (1 - c), newaim.z);
                arrowTransform.rotation = Quaternion.LookRotation(newaimArc - arrowTransform.position);
                arrowTransform.position = newaimArc;
                lastAimPosition = newaimArc;
            }
            else
            {
                arrowTransform.rotation = Quaternion.LookRotation(newaim - arrowTransform.position);
                arrowTransform.position = newaim;
                lastAimPosition = newaim;
            }

            // The slow-motion factor runs from 0.2 to 1.2 over the flight.
            cameraSlowMoveEffect.SlowUpdate(c * c + 0.2f);

            if (arrowInterpolator.IsCompleted())
            {
                arrowInterpolator = null;
				// Hit and perfect sounds play only outside Reward and Gift; the perfect sound
				// needs a 10 that was also a centre shot.
				if (GameVar.gameMode != GameMode.Reward && GameVar.gameMode != GameMode.Gift) {
					if (score != -1) {
							gameController.soundManager.PlaySound(SoundIds.SOUND_TARGET);
					}
					if (score == 10 && isTargetCenterShoot) {
						gameController.soundManager.PlaySound (SoundIds.SOUND_PREFECT);
					}
				}
				gameController.ChangeState(GameState.Dead);
                
				if (score != -1) {
					targetShakeEffect.Shake ();
				}
            }
        }
    }

    private bool IsTargetCenter(Vector3 aimPos)
    {
        // Centre means within 0.031 of the target, about half the 0.061 ring width.
        return Vector3.Distance(targetTransform.position, aimPos) < 0.031;
    }

    public bool IsTargetCenterShoot()
    {
        return isTargetCenterShoot;
    }
	public bool IsDistanceNotEnough(){
		return isDistanceNotEnough;
	}

    /// <summary>
    /// Reward and Gift always score -1 here, because their coins come from BalloonShoot. Otherwise
    /// rings are 0.061 wide: under 0.061 scores 10, under 0.122 scores 9, and so on down to 1 under
    /// 0.61. For example, distance 0.15 scores 8; beyond that it returns -1.
    /// </summary>
    private int ResultCalc(Vector3 aimPos)
    {
        if (GameVar.gameMode == GameMode.Reward || GameVar.gameMode == GameMode.Gift)
        {
            return -1;
        }
        else
        {
            float dis = Vector3.Distance(targetTransform.position, aimPos);
            for (int i = 1; i < 11; i++)
            {
                if (dis < i * 0.061f)
                {
                    return 11 - i;
                }
            }
            return -1;
        }
    }

    private void TimeCountingDown()
    {
        float time;
        if (GameVar.gameMode == GameMode.VsOnline)
        {
            // Online, the clock runs through Idle, StartTouching and Touching, and the remaining
            // time is clamped to 0 to TIME_TOTAL.
            if (gameController.arrowState == GameState.Idle || gameController.arrowState == GameState.StartTouching || gameController.arrowState == GameState.Touching)
            {
                timer += Time.deltaTime;

                time = TIME_TOTAL - timer;
                time = Mathf.Clamp(time, 0, TIME_TOTAL);

                if (GameVar.isMyTurn)
                {
                    spriteTimeCountingDownVs_add.gameObject.SetActive(false);
                    spriteTimeCountingDownVs.gameObject.SetActive(false);
                    SetTimeCirclePos();
                    // The ring fills to at most 80%; for example, 5 of 10 s left gives 0.4.
                    spriteTimeCountingDownVs_add.fillAmount = 0.8f * time / TIME_TOTAL;
                }
                else
                {
                    spriteTimeCountingDownVs_add.gameObject.SetActive(false);
                    spriteTimeCountingDownVs.fillAmount = time / TIME_TOTAL;
                    if (time < 1)
                    {
                        // "{0:#.0}" drops the leading zero below 1, so 0.5 would read ".5";
                        // prefixing "0" gives "0.5".
                        textTimeCountingDownVs.text = "0" + string.Format("{0:#.0}", time);
                    }
                    else
                    {
                        textTimeCountingDownVs.text = string.Format("{0:#.0}", time);
                    }
                }
            }
            if (gameController.arrowState == GameState.Flying)
            {
                spriteTimeCountingDownVs_add.gameObject.SetActive(false);
            }
            timerTotal += Time.deltaTime;
        }
        else
        {
            switch (gameController.arrowState)
            {
                // Offline, only Touching counts down; the waiting states below reset the clock and
                // show the full time.
                case GameState.Touching:
                    timer += Time.deltaTime;

                    time = TIME_TOTAL - timer;
                    time = Mathf.Clamp(time, 0, TIME_TOTAL);

                    spriteTimeCountingDown.fillAmount = time / TIME_TOTAL;
                    SetTimeCirclePos();
                    spriteTimeCountingDown_add.fillAmount = 0.8f * time / TIME_TOTAL;
                    if (time >= 1)
                    {
                        textTimeCountingDown.text = string.Format("{0:#.0}", time);
                    }
                    else
                    {
                        textTimeCountingDown.text = "0" + string.Format("{0:#.0}", time);
                        spriteTimeCountingDown.gameObject.SetActive(false);
                    }
                    break;
                case GameState.Flying:
                    spriteTimeCountingDown_add.gameObject.SetActive(false);
                    spriteTimeCountingDown.gameObject.SetActive(false);
                    break;
                case GameState.Prepare:
                case GameState.Idle:
                case GameState.StartTouching:
                case GameState.CameraMoveBack:
                    spriteTimeCountingDown_add.gameObject.SetActive(false);
                    timer = 0;
                    textTimeCountingDown.text = string.Format("{0:#.0}", TIME_TOTAL);
                    spriteTimeCountingDown.fillAmount = 1;
                    spriteTimeCountingDown.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Places the countdown ring on the crosshair by projecting it to the screen and back through
    /// the UI camera for the sprite's layer; colour runs from red (empty) to green (full), so the
    /// 0.8 maximum is 80% toward green.
    /// </summary>
    private void SetTimeCirclePos()
    {
		Transform tempTransform = guninfo.miaozhunxin.transform;
		Vector3 tempPos = Camera.main.WorldToScreenPoint(tempTransform.position);
       
        tempPos.z = 0;

        if (GameVar.gameMode == GameMode.VsOnline)
        {
            Vector3 tempvsPos = UICamera.FindCameraForLayer(spriteTimeCountingDownVs_add.gameObject.layer).camera.ScreenToWorldPoint(tempPos);
            spriteTimeCountingDownVs_add.transform.position = tempvsPos;

            spriteTimeCountingDownVs_add.color = Color.Lerp(Color.red, Color.green, spriteTimeCountingDownVs_add.fillAmount);
        }
        else
        {
            Vector3 tempUIPos = UICamera.FindCameraForLayer(spriteTimeCountingDown_add.gameObject.layer).camera.ScreenToWorldPoint(tempPos);
            spriteTimeCountingDown_add.transform.position = tempUIPos;

            spriteTimeCountingDown_add.color = Color.Lerp(Color.red, Color.green, spriteTimeCountingDown_add.fillAmount);
        }
    }

    public Vector3 GetTargetAimPosition()
    {
		return targetAimPosition;
    }

	/// <summary>
	/// Stores the index used for arrowStability in the wind calculations and applies the arrow look
	/// to each non-null changer.
	/// </summary>
	public void ChangeArrowIndex(int arrowIndex)
	{
        equipArrowIndex = arrowIndex;

		foreach (ArrowTypeChanger arrowChanger in arrowTypeChangerList) 
		{
			if (arrowChanger != null)
			{
				arrowChanger.ChangeArrow(arrowIndex, false);	
			}
		}
	}

    public void ChangeBowIndex(int bowIndex)
    {
        equipBowIndex = bowIndex;
        // Aim speed is the bow's ratio × 10.
        aimTargetSpeed = Var.bowAimSpeedRatio[equipBowIndex] * 10f;
    }

    /// <summary>
    /// Sets up a Vs opponent shot at target plus aimPos. The wind uses the player's own arrow
    /// stability. A first shot animates aiming over a random 2 to 5 s; a later one launches an
    /// arrow that calls VSAddScore when it finishes.
    /// </summary>
    public void SetVsTarget(bool isOpponentFirstShoot, Vector3 aimPos)
    {
        isOpponentTurn = true;

        opponentAimTargetOriginal = aimPos;

        Vector3 startEulerAngles = transform.localEulerAngles;

        Vector3 wPos = targetTransform.position + aimPos;
        opponentTargetPos = wPos;

        opponentAirEffect = Mathf.Abs(GameVar.airSpeed) - Var.arrowStability[equipArrowIndex];
        if (opponentAirEffect < 0)
        {
            opponentAirEffect = 0;
        }
        else
        {
            opponentAirEffect *= GameVar.airSpeed >= 0 ? -1 : 1;
        }

        if (isOpponentFirstShoot)
        {
            CalculateVSTargetAngles(wPos);

            if (opponentTargetInterpolater == null)
            {
                opponentTargetInterpolater = Interpolator.CREATE(Interpolator.EaseType.Linear, 0, 1, 1.0f);
            }
            opponentTargetInterpolater.Init(0, 1, UnityEngine.Random.value * 3 + 2);

            gameController.ChangeState(GameState.StartTouching);
        }
        else
        {
            GameObject arrow = Instantiate(arrowObject[1]) as GameObject;
			posStart = wPos;
            arrow.layer = 0;

            arrow.GetComponent<TrailRenderer>().time = 0.5f;

			ArrowTypeChanger arrowTypeChanger = arrow.GetComponent<ArrowTypeChanger>();
			arrowTypeChanger.ChangeArrow(equipArrowIndex,false);

            ArrowAuto aa = arrow.GetComponent<ArrowAuto>();
            aa.SetOnFinished(new EventDelegate(this, "VSAddScore"));
            // Starts the arrow 10 units short of the target along the line from the start: for
            // example, start z 0 and target z 30 give t = 0.667, so z is 20.
            aa.Init(gameController, targetTransform, 
                Vector3.Lerp(startArrowPosition, wPos, 1 - 10.0f / (wPos.z - startArrowPosition.z)), wPos, 0.3f);

            arrow.transform.LookAt(wPos);
            arrows.Add(arrow);
        }

        // Restores the rotation, because CalculateVSTargetAngles zeroes it, and stores the start
        // angles through MathUtil.ClampAngle for the blend.
        transform.localEulerAngles = startEulerAngles;

        opponentTargetStartEulerAngle.x = MathUtil.ClampAngle(startEulerAngles.x, -180, 180);
        opponentTargetStartEulerAngle.y = MathUtil.ClampAngle(startEulerAngles.y, -180, 180);
        opponentTargetStartEulerAngle.z = startEulerAngles.z;
    }

    /// <summary>
    /// Blends the opponent's aim from the start angles to the goal angles along opponentCurve, and
    /// fires when the interpolator completes; isShooting then stops further runs.
    /// </summary>
    public void UpdateVSAiming()
    {
        if(GameVar.gameMode != GameMode.Vs || !isOpponentTurn || isShooting)
        {
            return;
        }

		opponentTargetInterpolater.Update();
		float ratio = opponentTargetInterpolater.Get();

		// When the target type is 1, the goal angles are recomputed each frame from the target's
		// current position.
		if (targetSetPosition.GetTargetType() == 1)
		{
			Vector3 wPos = targetTransform.position + opponentAimTargetOriginal;
			CalculateVSTargetAngles(wPos);
		}
		
		transform.localEulerAngles = MathUtil.LerpX(opponentTargetStartEulerAngle, opponentTargetEulerAngle, opponentCurve.Evaluate(ratio));

		if (opponentTargetInterpolater.IsCompleted())
		{
			StartFire();
		}
    }

    /// <summary>
    /// Finds the yaw and pitch that bring the aim sign onto the target point. It casts a ray from
    /// the point toward the camera-side point on its screen pixel, against the sphere collider
    /// sized to the aim-sign distance.
    /// </summary>
    private void CalculateVSTargetAngles(Vector3 targetAimPos)
    {
        targetAimPos.x += opponentAirEffect * 0.061f;

        // 清除原有转向
        transform.localEulerAngles = new Vector3(0, 0, 0);

        RaycastHit hit;
        Vector3 t = mCamera.WorldToScreenPoint(targetAimPos);
        t.z = 0;
        t = mCamera.ScreenToWorldPoint(t);

        float length = Vector3.Distance(transform.position, aimingSignTransform.position);
        mSphereCollider.radius = length;
        if (Physics.Raycast(targetAimPos, t - targetAimPos, out hit, 1000))
        {
            posStart = targetAimPos;
            posEnd = t;
            posHit = hit.point;
        }

        Vector3 aim = transform.worldToLocalMatrix.MultiplyPoint3x4(aimingSignTransform.position);
        Vector3 vec = transform.worldToLocalMatrix.MultiplyPoint3x4(hit.point);

        Vector3 aim_XZ = new Vector3(aim.x, 0, aim.z);
        Vector3 vec_XZ = new Vector3(vec.x, 0, vec.z);
        Vector3 aim_YZ = new Vector3(0, aim.y, aim.z);
        Vector3 vec_YZ = new Vector3(0, vec.y, vec.z);

        // Clamped so Acos stays defined despite float rounding; Acos gives angles from 0 to 180
        // degrees.
        float cosX = Mathf.Clamp(Vector3.Dot(aim_XZ.normalized, vec_XZ.normalized), -1f, 1f);
        float cosY = Mathf.Clamp(Vector3.Dot(aim_YZ.normalized, vec_YZ.normalized), -1f, 1f);

        float angleX = Mathf.Acos(cosX) * Mathf.Rad2Deg;
        float angleY = Mathf.Acos(cosY) * Mathf.Rad2Deg;

        // Pitch from the YZ angle goes into x (negated), and yaw from the XZ angle goes into y.
        opponentTargetEulerAngle = new Vector3(MathUtil.ClampAngle(-angleY, -180, 180), MathUtil.ClampAngle(angleX, -180, 180), 0);
    }

    /// <summary>
    /// Finish callback for the opponent's arrow: scores the opponent point, passes the score to
    /// every cloned arrow, shakes the target on a hit and shows the result.
    /// </summary>
    public void VSAddScore()
    {
        score = ResultCalc(opponentTargetPos);
        if (score != -1)
        {
            gameController.soundManager.PlaySound(SoundIds.SOUND_TARGET);
        }
        foreach (GameObject arrow in arrows)
        {
            if (arrow != null)
            {
                arrow.GetComponent<ArrowAuto>().SetOffset(score, targetAimSpeed);
            }
        }
        if (score != -1)
        {
            targetShakeEffect.Shake();
        }
        ShowResult(new Vector3(Screen.width / 2, Screen.height / 2 + 50, Camera.main.transform.position.z));
    }

    public void SetHasEquipNavigator(bool use)
    {
        hasEquipNavigator = use;
    }

    public bool HasEquipNavigator()
    {
        return hasEquipNavigator;
    }

    /// <summary>
    /// Enabling sets equipBowIndex one above the equipped bow for the range check, and takes aim
    /// speed from the index after that, using 1.5 from index 7 up. For example, equipped 4 gives
    /// ratio[6] × 10; equipped 5 gives 15. Disabling only clears the flag.
    /// </summary>
    public void SetHasEquipStabilizer(bool use)
    {
        hasEquipStabilizer = use;
		if (use)
		{
			equipBowIndex = GameVar.GetBowEquipIndex() + 1;

			int bowIndex = equipBowIndex + 1;
            aimTargetSpeed = (bowIndex >= 7 ? 1.5f : Var.bowAimSpeedRatio[bowIndex]) * 10f;
		}
    }

    public bool HasEquipStabilizer()
    {
        return hasEquipStabilizer;
    }
}
