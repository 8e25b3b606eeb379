// Unity's part for the game: builds the scene in code (no engine scene: art and sounds are blank
// placeholders), wires the fields as the scene would, runs frames and hands touches on.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class GameScene
{
    /// <summary>
    /// Every touch runs one frame of this step, and a wait runs whole frames of it, so "wait 1" is
    /// 30 frames.
    /// </summary>
    public const float FRAME = 1f / 30;
    /// <summary>
    /// Child copies the parent's layer, so every object under the UI root lands on this layer too.
    /// </summary>
    public const int UI_LAYER = 5;
    /// <summary>
    /// The player rig's world position, from which the gun, camera, sight and arrows are placed.
    /// </summary>
    public static readonly Vector3 RIG = new Vector3(0, 1.5f, 0);
    // straight ahead of the rig's aim (its LookAt of targetOffset), within the first bow's range
    public static readonly Vector3 TARGET = new Vector3(0.18f, 2.04f, 18);
    /// <summary>
    /// Indexed by GameVar.gameResult (0 lost, 1 won, 2 draw), which Show reads only once
    /// CheckGameEnd has seen a result other than -1.
    /// </summary>
    private static readonly string[] RESULTS = { "lost", "won", "draw" };

    /// <summary>A new scene for <paramref name="mode"/>, awake and ready for its first frame.</summary>
    public static PlayerAiming Build(GameMode mode, int rounds = 5)
    {
        Host.Clear();
        // GameVar is static and outlives the scene, so mode, rounds and wind must be set before
        // any Awake reads them: GameController.Awake turns gameMode and roundCount into
        // arrowCount.
        GameVar.gameMode = mode;
        GameVar.roundCount = rounds;
        GameVar.airSpeed = 0;
        GameObject scene = new GameObject("Scene");
        // The scene stays inactive while it is built, so no component wakes before every field is
        // wired; Unity runs Awake when the object is activated.
        scene.SetActive(false);
        GameObject prefabs = Child(scene, "Prefabs", Vector3.zero);
        // Prefabs stays inactive even after the scene is switched on, so the guns and ArrowAuto
        // arrows under it never wake or update.
        prefabs.SetActive(false);

        VersionManage versions = Child(scene, "VersionManage", Vector3.zero).AddComponent<VersionManage>();
        versions.gun = new GameObject[2];
        for (int i = 0; i < versions.gun.Length; i++)
        {
            GunInfoMgr gun = Child(prefabs, "Gun" + i, RIG).AddComponent<GunInfoMgr>();
            gun.totalGun = Child(gun.gameObject, "TotalGun", RIG);
            // The sight sits one metre ahead of the rig.
            gun.miaozhunxin = Child(gun.totalGun, "Miaozhunxin", RIG + Vector3.forward);
            versions.gun[i] = gun.gameObject;
        }

        GameController gc = Child(scene, "GameController", Vector3.zero).AddComponent<GameController>();
        gc.soundManager = gc.gameObject.AddComponent<SoundManager>();
        // SoundManager.PlaySound looks up its AudioSource on its own object, so the source must go
        // on this one.
        gc.gameObject.AddComponent<AudioSource>();
        // The order follows SoundIds: shoot 0, shoot_long 1, target 2, perfect 3; each clip is
        // empty apart from its name.
        string[] sounds = { "shoot", "shoot_long", "target", "perfect" };
        gc.soundManager.clips = new AudioClip[sounds.Length];
        for (int i = 0; i < sounds.Length; i++)
        {
            gc.soundManager.clips[i] = new AudioClip();
            gc.soundManager.clips[i].name = sounds[i];
        }

        GameObject target = Child(scene, "Target", TARGET);
        target.AddComponent<ShakeEffect>();
        // TargetSetPosition keeps its default type 0, so the target stands still.
        target.AddComponent<TargetSetPosition>();

        GameObject rig = Child(scene, "Player", RIG);
        // The only collider built here, so it is the only thing Physics.Raycast in this scene can
        // hit.
        rig.AddComponent<SphereCollider>();
        GameObject cameraObject = Child(rig, "MainCamera", RIG);
        // Camera.main finds the camera by this tag.
        cameraObject.tag = "MainCamera";
        PlayerAiming aiming = rig.AddComponent<PlayerAiming>();
        aiming.mCamera = cameraObject.AddComponent<Camera>();
        aiming.cameraSlowMoveEffect = cameraObject.AddComponent<CameraMove>();
        aiming.gameController = gc;
        aiming.targetTransform = target.transform;
        aiming.playerMale = Child(rig, "PlayerMale", RIG);
        aiming.playerMale.AddComponent<PlayerAnimation>();
        aiming.opponentCurve = AnimationCurve.Linear(0, 0, 1, 1);
        // The one active arrow, under the scene itself; its changer is the first entry of
        // arrowTypeChangerList.
        aiming.arrowTransform = Arrow(scene, "Arrow").transform;
        aiming.arrowTypeChangerList.Add(aiming.arrowTransform.GetComponent<ArrowTypeChanger>());
        aiming.arrowObject = new GameObject[2];
        for (int i = 0; i < aiming.arrowObject.Length; i++)
        {
            GameObject arrow = Arrow(prefabs, "ArrowAuto" + i);
            arrow.AddComponent<ArrowAuto>();
            arrow.AddComponent<TrailRenderer>();
            aiming.arrowObject[i] = arrow;
        }
        // The controller and the aiming point at each other, since GameController.Update hands
        // touches to it.
        gc.playerAiming = aiming;

        GameObject ui = Child(scene, "UI", Vector3.zero);
        ui.layer = UI_LAYER;
        GameObject uiCamera = Child(ui, "UICamera", new Vector3(0, 0, -10));
        uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<UICamera>();
        // The result fades in from 0 to 1, while the coin fades out from 1 to 0.
        aiming.shoot_result = Popup<UISprite>(ui, "ShootResult", 0, 1);
        aiming.shoot_result_coin = Popup<UILabel>(ui, "ShootResultCoin", 1, 0);
        aiming.textChat = new UILabel[2];
        for (int i = 0; i < 2; i++)
        {
            aiming.textChat[i] = Widget<UILabel>(ui, "Chat" + i);
            // The chat fade stays disabled and its label hidden until the game shows a chat.
            Tween<TweenAlpha>(aiming.textChat[i].gameObject);
            aiming.textChat[i].gameObject.SetActive(false);
        }
        aiming.textTimeCountingDown = Widget<UILabel>(ui, "TimeCountingDown");
        aiming.textTimeCountingDownVs = Widget<UILabel>(ui, "TimeCountingDownVs");
        aiming.spriteTimeCountingDown = Widget<UISprite>(ui, "SpriteTimeCountingDown");
        aiming.spriteTimeCountingDown_add = Widget<UISprite>(ui, "SpriteTimeCountingDownAdd");
        aiming.spriteTimeCountingDownVs = Widget<UISprite>(ui, "SpriteTimeCountingDownVs");
        aiming.spriteTimeCountingDownVs_add = Widget<UISprite>(ui, "SpriteTimeCountingDownVsAdd");
        aiming.textConnectionIsSlow = Child(ui, "ConnectionIsSlow", Vector3.zero);

        if (mode == GameMode.Reward || mode == GameMode.Gift)
        {
            // in front of the target: colour 0 on the straight shot, 1 to its left, 2 to its right
            Vector3 front = RIG + (TARGET - RIG) * (17.5f / TARGET.z);
            // balloonCount still holds its field value of 3 here, because the controller has not
            // woken yet.
            for (int color = 0; color < gc.balloonCount; color++)
            {
                // Colour 1 sits at x ≈ -0.325 and colour 2 at x ≈ 0.675, while any other colour
                // stays on the straight line.
                Child(scene, "Balloon" + color, front + Vector3.right * (color == 1 ? -0.5f : color == 2 ? 0.5f : 0)).AddComponent<Balloon>().color = color;
            }
        }
        // Activation wakes every component, and Start follows on the first frame.
        scene.SetActive(true);
        return aiming;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent.transform;
        // The position is set in world space, so RIG-based points stay where given whatever the
        // parent's position.
        g.transform.position = position;
        g.layer = parent.layer;
        return g;
    }

    /// <summary>An arrow with its three models.</summary>
    private static GameObject Arrow(GameObject parent, string name)
    {
        // The arrow starts just right of, below and ahead of the rig: (0.1, 1.4, 0.5).
        GameObject arrow = Child(parent, name, RIG + new Vector3(0.1f, -0.1f, 0.5f));
        ArrowTypeChanger changer = arrow.AddComponent<ArrowTypeChanger>();
        // There is one model per entry of Var.arrowStability, so model indexes line up with that
        // array.
        changer.arrowModels = new GameObject[Var.arrowStability.Length];
        for (int i = 0; i < changer.arrowModels.Length; i++) changer.arrowModels[i] = Child(arrow, "Model" + i, arrow.transform.position);
        return arrow;
    }

    private static T Widget<T>(GameObject ui, string name) where T : UIWidget, new()
    {
        return Child(ui, name, Vector3.zero).AddComponent<T>();
    }

    private static T Tween<T>(GameObject g) where T : UITweener, new()
    {
        T tween = g.AddComponent<T>();
        // Disabled so that the tween does not play until the game enables it.
        tween.enabled = false;
        return tween;
    }

    /// <summary>A result that pops up over the screen's centre, with its "icon", fading from <paramref name="alphaFrom"/> to <paramref name="alphaTo"/>.</summary>
    private static T Popup<T>(GameObject ui, string name, float alphaFrom, float alphaTo) where T : UIWidget, new()
    {
        T widget = Widget<T>(ui, name);
        Child(widget.gameObject, "icon", Vector3.zero);
        TweenAlpha alpha = Tween<TweenAlpha>(widget.gameObject);
        alpha.from = alphaFrom;
        alpha.to = alphaTo;
        alpha.duration = 3;
        TweenPosition position = Tween<TweenPosition>(widget.gameObject);
        // Screen.width / 2 is integer division: on a 1280×720 screen the popup runs from (640,
        // 360) up to (640, 410).
        position.from = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        position.to = position.from + Vector3.up * 50;
        position.duration = 0.5f;
        TweenScale scale = Tween<TweenScale>(widget.gameObject);
        scale.from = new Vector3(2, 2, 2);
        scale.duration = 0.3f;
        widget.gameObject.SetActive(false);
        return widget;
    }

    /// <summary>
    /// One line of input: a touch (`down X Y`, `move X Y`, `up`) runs a frame, `wait S` runs S seconds
    /// of frames; what the game's own UI, chat or network would call: `chat left|right TEXT` ("\n" for
    /// a new line) and `call METHOD ARG...` on PlayerAiming.
    /// </summary>
    public static void Input(PlayerAiming aiming, string line)
    {
        // Repeated spaces are dropped, but a blank line leaves no words, and words[0] then throws
        // IndexOutOfRangeException.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "down":
            case "move":
                // The invariant culture makes "12.5" parse with a decimal point whatever the
                // machine's locale.
                UnityEngine.Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                UnityEngine.Input.SetMouseButton(true);
                Host.RunFrame(FRAME);
                break;
            case "up":
                UnityEngine.Input.SetMouseButton(false);
                Host.RunFrame(FRAME);
                break;
            case "wait":
                // Seconds are rounded to whole frames: "wait 0.5" runs 15 frames, and "wait 0.01"
                // runs none.
                for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FRAME); i > 0; i--) Host.RunFrame(FRAME);
                break;
            case "chat":
                // The text is whatever follows the side word, with each literal backslash-n turned
                // into a line break; any side word but "left" shows on the right.
                aiming.ShowChatByText(line.Trim().Substring(line.Trim().IndexOf(words[1]) + words[1].Length).Trim().Replace("\\n", "\n"), words[1] == "left");
                break;
            case "call":
                // Each further word is converted to the public method's parameter type, so "call
                // SetBalloonCount 2" passes the int 2.
                MethodInfo method = typeof(PlayerAiming).GetMethod(words[1]);
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < args.Length; i++) args[i] = Convert.ChangeType(words[i + 2], parameters[i].ParameterType, CultureInfo.InvariantCulture);
                object answer = method.Invoke(aiming, args);
                // A void method returns null from Invoke, so it prints nothing.
                if (answer != null) Console.WriteLine(method.Name + ": " + answer);
                break;
            default:
                throw new FormatException("not a touch, wait, chat or call: " + line);
        }
    }

    /// <summary>What the screen shows, in one line.</summary>
    public static string Show(PlayerAiming aiming)
    {
        GameController gc = aiming.gameController;
        // For example "1.50s Flying": the game time to two decimals, then the shot's state.
        string line = string.Format(CultureInfo.InvariantCulture, "{0:0.00}s {1}", Time.time, gc.arrowState);
        // A sprite name of "-1" marks no result and is left out.
        if (aiming.shoot_result.spriteName != "-1") line += " result " + aiming.shoot_result.spriteName;
        // The coin is listed only while its object is active and still visible, so it drops out
        // once fully faded.
        if (aiming.shoot_result_coin.gameObject.active && aiming.shoot_result_coin.color.a > 0) line += " coin \"" + aiming.shoot_result_coin.text + "\"";
        if (GameVar.gameMode == GameMode.VsOnline)
        {
            // VsOnline shows its own countdown text and the fill of its add sprite, for example
            // "countdown 3 0.75".
            line += string.Format(CultureInfo.InvariantCulture, " countdown {0} {1:0.00}", aiming.textTimeCountingDownVs.text, aiming.spriteTimeCountingDownVs_add.fillAmount);
        }
        else
        {
            line += " countdown " + aiming.textTimeCountingDown.text;
        }
        for (int i = 0; i < 2; i++)
        {
            // Line breaks are written back as backslash-n, so that the screen stays one line in
            // the same form chat input uses.
            if (aiming.textChat[i].gameObject.active) line += (i == 0 ? " chat left \"" : " chat right \"") + aiming.textChat[i].text.Replace("\n", "\\n") + "\"";
        }
        line += string.Format(" score {0}:{1} arrows {2}", gc.totalScore[0], gc.totalScore[1], gc.arrowCount);
        // Whose turn it is matters only in the two versus modes.
        if (GameVar.gameMode == GameMode.Vs || GameVar.gameMode == GameMode.VsOnline) line += GameVar.isMyTurn ? " my turn" : " opponent's turn";
        if (gc.IsGameOver()) line += " game over: " + RESULTS[GameVar.gameResult];
        return line;
    }
}
