/*
 * Runs the whole game from one scene object and shares its state with other classes through static
 * fields. Start finds the scene objects, attaches the gameplay components, loads the audio clips
 * and then restores saved settings. Each frame, Update sends input either to the tutorial panel or
 * to gameplay, then moves the pointer and camera depth and renders each subsystem. It also drives
 * screen shake and the siren from enemy proximity, fades the alert text, and writes settings to
 * disk after a delay. Restart begins a run and EndGame finishes one, feeding the NewGame+ budget.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Wheel input built up over frames and clamped to ±0.5; it is reset when the scroll direction
    /// flips or after a mouse click.
    /// </summary>
    static float scrollRate = 0f;
    /// <summary>
    /// Added to the mouse's world point so the pointer sits 50 units further along z.
    /// </summary>
    static Vector3 mouseDistance = new Vector3(0f,0f,50f);
    public const int intMax = 2000000000;
    public static int seed;
    public static bool isAlive = false;
    /// <summary>
    /// Once true, the alert stops fading and the game panel stays shown until Restart clears it.
    /// </summary>
    static bool isFinalMessage = false;
    public static Main main;
    public static StarPath path;
    public static Turrets turrets;
    public static Enemies enemies;
    public static GameObject shots;
    public static GameObject effects;
    public static GameObject nebulas;
    public static GameObject slowStars;
    public static GameObject alert;
    public static Tutorial tutorial;
    public static Status status;
    public static Turret pointer;
    public static GameObject range;
    public static GameObject gamePanel;
    /// <summary>
    /// Time.time at the last Restart, so gameTime counts from the start of the run.
    /// </summary>
    public static float offsetTime = 0f;
    public static float gameTime = 0f;
    public static float prevTime = 0f;
    public static int spawnTime = 0;
    /// <summary>
    /// Start of the alert fade. Setting it 2.5s in the past shows a message at alpha 1 - 2.5/4 =
    /// 0.375 and scale 2.25; while paused, Time.time stops, so these stay frozen.
    /// </summary>
    public static float alertTime = 0f;
    public static int lastPulse = 0;
    public static int moneyMax = 10;
    public static int money = 0;
    public static int moneyGoal = 0;
    static GameObject continueButton;
    static Text continueButtonBG;
    static Text continueButtonText;
    /// <summary>
    /// Best moneyGoal reached over all runs. It is persisted in the save file and drives the
    /// NewGame+ button.
    /// </summary>
    public static int moneyGoalMax = 0;

    /// <summary>
    /// Prior slider values let Update detect a change and schedule a save.
    /// </summary>
    private static float soundSliderPriorValue;
    public static Slider soundSlider;
    private static float musicSliderPriorValue;
    public static Slider musicSlider;
    public static AudioSource music;
    public static AudioSource enterBoss;
    public static AudioSource catchComet;
    public static AudioSource activateConstellation;
    public static AudioSource siren;
    public static AudioSource arrowHitShield;
    public static Toggle tutorialToggle;

    // tutorialsSeen, position 0 is whether user wants tutorials
    public static BitArray tutorialsSeen = new BitArray(16);
    /// <summary>
    /// Reset on every Restart, unlike tutorialsSeen, which is packed into one int in the save.
    /// </summary>
    public static BitArray tutorialsSeenThisGame = new BitArray(16);
    static Image tutorialPointer;
    static CSteamID steamId;
    /// <summary>
    /// Start leaves fullscreen, and Update switches back once prevTime is positive, which is from
    /// the second frame on.
    /// </summary>
    static bool wasFullScreen;
    private Callback<GameOverlayActivated_t> gameOverlayActivated;
    private CallResult<UserStatsReceived_t> userStatsReceived;

    static bool isSaved = true;
    static float nextSave = 0f;
    /// <summary>
    /// While below 16, Update runs one tutorial per frame in sequence; at 16 it does nothing.
    /// </summary>
    static int debugTutorialStartNumber = 16;

    /// <summary>
    /// The callback objects are kept in fields, and Achievements.Prep runs only after the stats
    /// request succeeds.
    /// </summary>
    void OnEnable(){
        if (SteamManager.Initialized)
        {
            // ISteamUser And ISteamUserStats
            steamId = SteamUser.GetSteamID();
            Debug.Log(steamId.ToString());
            gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
            userStatsReceived = CallResult<UserStatsReceived_t>.Create(OnUserStatsReceived);
            userStatsReceived.Set(SteamUserStats.RequestUserStats(steamId));
        }
    }

    void OnGameOverlayActivated(GameOverlayActivated_t callback)
    {
        Debug.Log("activated");
        // Pauses only a live, running game, using the same frozen alert text as the spacebar
        // pause.
        if (callback.m_bActive != 0) {
            // game overlay activated
            if (isAlive && Time.timeScale > 0f) {
                Time.timeScale = 0f;
                alertTime = gameTime - 2.5f;
                alert.GetComponent<Text>().text = "Paused" + "<size=12>\n" + "spacebar to continue" + "</size>";
            }
        }
    }

    void OnUserStatsReceived(UserStatsReceived_t callback, bool isFail) 
    {
        Debug.Log("UserStatsReceived");
        if (!isFail) {
            Achievements.Prep();
        }
    }

    /// <summary>
    /// The order matters. GameObject.Find only sees active objects, so Tutorial.Prep runs before
    /// the panel is hidden. LoadGame comes after the sliders and audio sources exist because
    /// SetVolume uses them. The prior slider values are read last so the loaded values do not
    /// trigger a resave.
    /// </summary>
    private void Start() {
        wasFullScreen = Screen.fullScreen;
        Screen.fullScreen = false;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 50;
        Zodiacs.Setup();
        range = GameObject.Find("Range");
        Upgrades.Reset();
        main = this;
        GameObject o = GameObject.Find("Pointer");
        pointer = o.AddComponent<Turret>();
        o = GameObject.Find("Path");
        path = o.AddComponent<StarPath>();
        o = GameObject.Find("Turrets");
        turrets = o.AddComponent<Turrets>();
        o = GameObject.Find("Enemies");
        enemies = o.AddComponent<Enemies>();
        shots = GameObject.Find("Shots");
        effects = GameObject.Find("Effects");
        nebulas = GameObject.Find("Nebulas");
        slowStars = GameObject.Find("SlowStars");
        alert = GameObject.Find("Alert");
        o = GameObject.Find("StatusPanel");
        ZodiacPanel.Setup();
        tutorialToggle = GameObject.Find("Toggle").GetComponent<Toggle>();
        tutorial = GameObject.Find("TutorialPanel").GetComponent<Tutorial>();
        tutorialPointer = GameObject.Find("TutorialPointer").GetComponent<Image>();
        Tutorial.Prep();
        tutorial.gameObject.SetActive(false);
        // o still holds the StatusPanel object found earlier.
        status = o.AddComponent<Status>();
        status.Prep();
        soundSlider = GameObject.Find("SoundSlider").GetComponent<Slider>();
        musicSlider = GameObject.Find("MusicSlider").GetComponent<Slider>();
        gamePanel = GameObject.Find("GamePanel");
        continueButton = GameObject.Find("ContinueButton");
        continueButtonBG = continueButton.transform.FindChild("TextBG").GetComponent<Text>();
        continueButtonText = continueButton.transform.FindChild("Text").GetComponent<Text>();
        music = gameObject.AddComponent<AudioSource>();
        music.clip = Resources.Load("Sounds/HaydnOp76No5Pt4") as AudioClip;
        music.loop = true;
        music.Play();
        enterBoss = gameObject.AddComponent<AudioSource>();
        enterBoss.clip = Resources.Load("Sounds/pChallenge") as AudioClip;
        catchComet = gameObject.AddComponent<AudioSource>();
        catchComet.clip = Resources.Load("Sounds/pMoonrise") as AudioClip;
        activateConstellation = gameObject.AddComponent<AudioSource>();
        activateConstellation.clip = Resources.Load("Sounds/bowString") as AudioClip;
        siren = gameObject.AddComponent<AudioSource>();
        siren.clip = Resources.Load("Sounds/alert") as AudioClip;
        siren.loop = true;
        siren.volume = 0f;
        siren.Play();
        arrowHitShield = gameObject.AddComponent<AudioSource>();
        arrowHitShield.clip = Resources.Load("Sounds/arrowHitShield") as AudioClip;
        status.gameObject.SetActive(false);
        LoadGame();
        SetContinueButton();
        soundSliderPriorValue = soundSlider.value;
        musicSliderPriorValue = musicSlider.value;
    }

    static void SetContinueButton() {
        // Example: moneyGoalMax 20 gives "NewGame+ : 30 budget", which matches moneyMax = 10 +
        // moneyGoal on a continued run.
        continueButton.SetActive(moneyGoalMax > 8);
        if (continueButton.activeSelf) {
            string s = "NewGame+ : " + (moneyGoalMax + 10) + " budget";
            continueButtonBG.text = s;
            continueButtonText.text = s;
        }
    }

    public void Restart(bool isContinue = false){
        isAlive = true;
        isFinalMessage = false;
        gamePanel.SetActive(false);
        alert.GetComponent<Text>().text = string.Empty;
        status.gameObject.SetActive(true);
        Cursor.visible = false;
        seed = UnityEngine.Random.Range(-Main.intMax,Main.intMax);
        Upgrades.Reset();
        transform.localPosition = Vector3.zero;
        path.BuildNew();
        pointer.transform.localPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) + mouseDistance;
        pointer.Prep(Hue.White);
        offsetTime = Time.time;
        Effects.lastMove = 0f;
        // A continued run starts from the best goal reached so far; a new run starts from zero.
        moneyGoal = isContinue ? moneyGoalMax : 0;
        moneyMax = 10 + moneyGoal;
        money = Application.isEditor ? 100 : 0;
        status.SetMessages();
        ZodiacPanel.Reset();
        Comets.Reset();
        // Enemies and turrets are flagged dead before the remove and reset calls.
        foreach( Enemy enemy in Enemies.enemies ) {
            enemy.isAlive = false;
        }
        foreach( Turret turret in Turrets.turrets ) {
            turret.isAlive = false;
        }
        Turrets.RemoveAllTurrets(false);
        Enemies.Reset();
        Enemies.spawnTime = 0f;
        Enemies.ChangeDepth();
        isFinalMessage = false;
        alert.GetComponent<Text>().color = Color.clear;
        tutorialsSeenThisGame = new BitArray(16);
        Time.timeScale = 1f;
    }

    void Update() {
        if (wasFullScreen && !Screen.fullScreen && prevTime > 0f) {
            Screen.fullScreen = true;
        }
        prevTime = gameTime;
        gameTime = Time.time - offsetTime;
        // While the tutorial panel is open it takes all key and click input, and gameplay input is
        // skipped.
        if (tutorial.gameObject.activeSelf) {
            if (Input.GetKeyUp(KeyCode.Escape)) {
                Tutorial.EndTutorial();
            }
            if(Input.GetKeyUp(KeyCode.Space)){
                Tutorial.StepTutorial();
            }
            if (Input.GetMouseButtonUp(0)) {
                Tutorial.StepTutorial();
            }
            tutorialPointer.color = new Color(UnityEngine.Random.value + 0.25f,UnityEngine.Random.value + 0.25f,UnityEngine.Random.value + 0.25f,0.5f);
        }
        else {
            // Escape first unpauses, otherwise ends a live game, otherwise quits.
            if (Input.GetKeyUp(KeyCode.Escape)) {
                if (Time.timeScale == 0f) {
                    alert.GetComponent<Text>().text = string.Empty;
                    Time.timeScale = 1f;
                }
                else if (isAlive) {
                    EndGame();
                }
                else {
                    Application.Quit();
                }
            }
            if (isAlive) {
                if (debugTutorialStartNumber < 16) {
                    Tutorial.RunTutorial(debugTutorialStartNumber);
                    debugTutorialStartNumber++;
                }
                if (Input.GetMouseButtonUp(0)) {
                    // A click on a selected UI element first tries to remove a turret and
                    // otherwise runs the button by its name; a click elsewhere places a turret.
                    if( UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null) {
                        if (!Turrets.IfTurretRemove()) {
                            switch (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name) {
                            case "Unlock":
                            Upgrades.AddColor();
                                break;
                            case "Upgrade1":
                                Upgrades.AddUpgrade1();
                                break;
                            case "Upgrade2":
                                Upgrades.AddUpgrade2();
                                break;
                            case "Clear":
                                Turrets.RemoveAllTurrets(true);
                                break;
                            case "Hints":
                                Tutorial.ShowHints();
                                break;
                            }
                        }
                    } else {
                        turrets.AddTurret();
                    }
                    scrollRate = 0;
                }
                if (Input.GetMouseButtonUp(1)) {
                    pointer.IncrementHue();
                    status.SetMessages();
                    scrollRate = 0;
                }
                if(Input.GetKeyUp(KeyCode.Space)) {
                    // Toggles time scale between 0 and 1. The alert shows the paused text, or is
                    // cleared on resume.
                    Time.timeScale = (int)Time.timeScale == 0 ? 1 : 0;
                    alertTime = gameTime - 2.5f;
                    alert.GetComponent<Text>().text = (int)Time.timeScale == 0 ? "Paused" + "<size=12>\n" + "spacebar to continue" + "</size>" : string.Empty;
                }
                // Keys 1 to 8 pick hue i-1, but only if at least i colours are unlocked.
                for( int i = 1; i < 9; i++ ) {
                    if (Input.GetKeyUp(i.ToString()) && Upgrades.ColorsUnlocked >= i) {
                        pointer.SetHue((Hue)(i - 1));
                        status.SetMessages();
                    }
                }
                float wheel = Input.GetAxis("Mouse ScrollWheel");
                if (wheel != 0) {
                    // Example: scrollRate 0.3, then a wheel value of -0.1. The signs differ, so
                    // the rate resets to 0 and becomes -0.1, moving z by -1. Depth never goes
                    // below 0.
                    if (Mathf.Sign(wheel) != Mathf.Sign(scrollRate)) {
                        scrollRate = 0f;
                    }
                    scrollRate += wheel;
                    scrollRate = Mathf.Max(-0.5f,Mathf.Min(0.5f,scrollRate));
                    float desiredz = Mathf.Max(0f,transform.localPosition.z + scrollRate * 10f);
                    if (desiredz != transform.localPosition.z) {
                        transform.localPosition = new Vector3(0f,0f,desiredz);
                        // The path is rebuilt only when the depth really changed;
                        // Enemies.ChangeDepth runs on any wheel input.
                        path.Build((int)transform.localPosition.z);
                    }
                    Enemies.ChangeDepth();
                }
                enemies.AddEnemies();
            }
        }
        // The pointer follows the mouse in every state, including the menu and the tutorial.
        pointer.transform.localPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) + mouseDistance;
        pointer.v2pos = new Vector2(pointer.transform.localPosition.x,pointer.transform.localPosition.y);
        range.transform.localPosition = pointer.transform.localPosition;
        // While the Taurus time is in the future the camera drifts forward and slows as the
        // deadline nears. For example, 3s left gives 2 units per second. Enemies shift by the same
        // amount so their relative depth is kept.
        if (ZodiacPanel.zodiacTimes[Zodiac.Taurus] > gameTime) {
            float zoomSpeed = (ZodiacPanel.zodiacTimes[Zodiac.Taurus] - gameTime) * 2f/3f;
            float dif = (gameTime - prevTime) * zoomSpeed;
            transform.localPosition = new Vector3(0f,0f,transform.localPosition.z + dif);
            foreach( Enemy enemy in Enemies.enemies ) {
                enemy.z += dif;
            }
            path.Build((int)transform.localPosition.z);
            // Pointer placement is repeated after the z change.
            pointer.transform.localPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) + mouseDistance;
            pointer.v2pos = new Vector2(pointer.transform.localPosition.x,pointer.transform.localPosition.y);
            range.transform.localPosition = pointer.transform.localPosition;
            Enemies.ChangeDepth();
        }
        turrets.Render();
        enemies.Render();
        Effects.Render();
        Comets.Render();
        ZodiacPanel.Render();
        // Clears last frame's shake offset in x and y so it does not build up before new shake is
        // added.
        transform.localPosition = new Vector3(0f,0f,transform.localPosition.z);
        siren.volume = 0f;
        if( isAlive && Enemies.minEnemyDepth < StarPath.depth + 30 ) {
            // Example: nearest enemy at depth + 15 gives immediateness 0.5, a shake radius of
            // 0.025, and a siren at half the sound slider volume.
            float immediateness = (StarPath.depth + 30 - Enemies.minEnemyDepth) / 30f;
            Vector2 screenShake = UnityEngine.Random.insideUnitCircle * immediateness * immediateness / 10f;
            transform.localPosition += (Vector3)screenShake;
            siren.volume = soundSlider.value * immediateness;
        }
        if (!isFinalMessage) {
            // The alpha fades to 0 over 4s while the scale grows. After death, once the scale
            // passes 2.5 (3s after "GAME OVER"), the game panel appears.
            alert.GetComponent<Text>().color = new Color(1f,0.25f,0f,1f - (gameTime - alertTime)/4f);
            alert.transform.localScale = Vector3.one * (1f + (gameTime - alertTime)/2f);
            isFinalMessage = !isAlive && alert.transform.localScale.x > 2.5;
            if (isFinalMessage) {
                gamePanel.SetActive(true);
            }
        }
        lastPulse = Mathf.FloorToInt(gameTime);
        // A change to either slider or the tutorial toggle applies volumes, stores the toggle in
        // bit 0 and schedules a save.
        if (soundSlider.value != soundSliderPriorValue || musicSlider.value != musicSliderPriorValue
            || tutorialToggle.isOn != tutorialsSeen[0]) {
            soundSliderPriorValue = soundSlider.value;
            musicSliderPriorValue = musicSlider.value;
            SetVolume();
            tutorialsSeen[0] = tutorialToggle.isOn;
            PrepSave();
        }
        Resources.UnloadUnusedAssets();
        SaveGameIfReady();
    }

    static void SetVolume() {
        // Volume is the square of the slider value. Example: 0.5 gives music 0.25 and enterBoss
        // 0.25 × 4/5 = 0.2. The siren is set every frame in Update instead.
        music.volume = musicSlider.value * musicSlider.value;
        enterBoss.volume = soundSlider.value * soundSlider.value * 4f/5f;
        catchComet.volume = soundSlider.value * soundSlider.value * 1f;
        arrowHitShield.volume = soundSlider.value * soundSlider.value * 1f;
        activateConstellation.volume = soundSlider.value * soundSlider.value * 1f;
    }

    public static void EndGame() {
        // The guard makes repeated calls do nothing until the next Restart.
        if (isAlive) {
            alert.GetComponent<Text>().text = "GAME OVER";
            alertTime = gameTime;
            isAlive = false;
            enemies.RemoveAllShots();
            enemies.RemoveAllRestrictions();
            moneyGoalMax = Mathf.Max(moneyGoalMax,moneyGoal);
            SetContinueButton();
        }
    }

    public static void PrepSave() {
        // Delays the write by 2s of game time; each new call pushes the save back.
        isSaved = false;
        nextSave = gameTime + 2f;
    }

    public static void SaveGameIfReady() {
        if (!isSaved && nextSave < gameTime) {
            // Writes to a path relative to the working directory.
            System.IO.File.WriteAllText("save.txt",SaveGameString());
            isSaved = true;
        }
    }

    /// <summary>
    /// Builds six 9-digit fields: the seed, sound, music, moneyGoalMax, tutorial bits and a
    /// checksum. Each NewScramble draws from the state that the previous ScrambleInt seeded, so the
    /// seeds form a chain that the load replays in the same order.
    /// </summary>
    static string SaveGameString() {
        string saveGame = string.Empty;
        int scramble = NewScramble();
        saveGame += scramble.ToString("D9");
        saveGame += ScrambleFloat(soundSlider.value,scramble);
        saveGame += ScrambleFloat(musicSlider.value,NewScramble());
        saveGame += ScrambleInt(moneyGoalMax,NewScramble());
        // Syncs the toggle into bit 0 before the bits are packed.
        tutorialsSeen[0] = tutorialToggle.isOn;
        saveGame += ScrambleInt(BitArrayToInt(tutorialsSeen),NewScramble());
        // The checksum covers the first 45 characters, which is every field before it.
        saveGame += ScrambleInt(Mathf.Abs(saveGame.GetHashCode()) % 1000000000,NewScramble());
        return saveGame;
    }

    static int NewScramble() {
        return UnityEngine.Random.Range(0,999999999);
    }

    static string ScrambleFloat(float f,int scramble) {
        // Example: 0.5 becomes floor(4999.5) = 4999, which loads back as 4999/9999 ≈ 0.49995.
        return ScrambleInt(Mathf.FloorToInt(9999*f),scramble);
    }

    static string ScrambleInt(int i,int scramble) {
        // Reseeds Unity's global Random. Both this and the next draw are part of the seed chain.
        UnityEngine.Random.InitState(scramble);
        int rand = UnityEngine.Random.Range(0,999999999);
        // Example: 4999 with rand 999999000 gives (4999 + 999999000) % 1000000000 = 3999, written
        // as "000003999".
        i = (i + rand) % 1000000000;
        return i.ToString("D9");
    }

    static void LoadGame() {
        try {
            // Any exception, such as a missing file or a bad number, is logged and leaves the
            // defaults in place.
            string saveGame = File.ReadAllText("save.txt");
            LoadGameString ( saveGame );
            SetVolume();
        }
        catch (Exception e) {
            Debug.Log(e.Message);
        }
    }
    
    /// <summary>
    /// The fields must be read in save order because each DescrambleInt moves the seed chain
    /// forward. If the checksum does not match, every setting goes back to its default.
    /// </summary>
    static void LoadGameString( string input ) {
        int scramble = int.Parse(input.Substring(0,9));
        UnityEngine.Random.InitState(scramble);
        soundSlider.value = DescrambleFloat(input,1);
        musicSlider.value = DescrambleFloat(input,2);
        moneyGoalMax = DescrambleInt(input,3);
        // The BitArray built from one int holds 32 bits; only bit 0 is read here.
        tutorialsSeen = new BitArray(new int[1]{DescrambleInt(input,4)});
        tutorialToggle.isOn = tutorialsSeen[0];
        // Recomputes the hash over the same 45 characters the save hashed.
        int veracity = Mathf.Abs(input.Substring(0,9+9+9+9+9).GetHashCode()) % 1000000000;
        int verifyVeracity = DescrambleInt(input,5);
        if (verifyVeracity != veracity) {
            Debug.Log("veracity fail " + veracity + " " + verifyVeracity);
            soundSlider.value = 1f;
            musicSlider.value = 1f;
            moneyGoalMax = 0;
            tutorialsSeen = new BitArray(16);
            tutorialToggle.isOn = true;
        }
    }

    static float DescrambleFloat(string input,int iteration) {
        int value = DescrambleInt(input,iteration);
        return value/9999f;
    }

    static int DescrambleInt(string input,int iteration) {
        int value = int.Parse(input.Substring(iteration*9,9));
        int rand = UnityEngine.Random.Range(0,999999999);
        // Adding 1000000000 before the modulo keeps the result non-negative. Example: (3999 -
        // 999999000 + 1000000000) % 1000000000 = 4999.
        value = (value - rand + 1000000000) % 1000000000;
        // Seeds the next field the same way SaveGameString did.
        UnityEngine.Random.InitState(NewScramble());
        return value;
    }

    static int BitArrayToInt(BitArray bitArray) {
        int[] array = new int[1];
        // The 16 tutorial bits fit in the lowest bits of one int.
        bitArray.CopyTo(array,0);
        return array[0];
    }
}
