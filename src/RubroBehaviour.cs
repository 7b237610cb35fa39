/*
 * Drives a pursuer that chases the player through areas using two countdowns and a timeline. Area
 * events start the chase, pause it and report each player move. Each move is queued as an area
 * name with the player's rotation, and each Move plays the PlayableDirector to step along that
 * queue. A RubroMovementTimer decides when the next step starts. A RubroTimer counts the overall
 * time and, when it runs out, forces the pursuer to work through the whole queue. Static delegates
 * link the behaviour to whichever timers are alive, so a pause hands the movement timer's
 * remaining time to the main timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Playables;
using AudioGame.Player;
using AudioGame.Environment;
using AudioGame.Audio;
using UnityEngine.Timeline;

public class RubroBehaviour : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Force Rubro game over to happen. This is great for testing in Unity Editor")]
    protected bool forceGameOver;

    [SerializeField, InterfaceType(typeof(IAudioRef))]
    UnityEngine.Object audioRef;
    protected IAudioRef AudioRef
    {
        get { return audioRef as IAudioRef; }
        set { audioRef = value as UnityEngine.Object; }
    }

    [Header("Times (in seconds)")]
    [SerializeField, Tooltip("Bigger than 'timeToStartMoving'")]
    protected double timeRemaining;
    [SerializeField]
    protected double timeIncrement;
    [SerializeField]
    protected double timeToStartMoving;
    [SerializeField]
    protected double timeToMove;
    [SerializeField]
    protected double timeToEscape;
    /// <summary>
    /// Escape happens once this many areas wait in the queue. For example, with 3 the player
    /// escapes on the third move the pursuer has not yet caught up with.
    /// </summary>
    [SerializeField]
    protected int distanceToEscape;

    RubroMovementTimer movementTimer;
    RubroTimer timer;
    PlayableDirector director;
    /// <summary>
    /// Holds the areas the player has entered that the pursuer has not reached yet, with the front
    /// being the next step. Its Count is also passed to the audio as the distance.
    /// </summary>
    Queue<(string, Quaternion)> areaPath;

    /// <summary>
    /// Static, so every instance shares it. It only grows and gives each instance a numbered name.
    /// </summary>
    static int rubroCount;
    string currentArea;

    /// <summary>
    /// Gates timer ticking and also acts as the guard that lets only one ending run.
    /// </summary>
    bool hasChaseStarted;
    bool isCenterAligned;
    bool isFirstMovement;
    bool isForcedMove;

    /// <summary>
    /// These are shared by every instance and timer. When several handlers are attached, a Func
    /// returns the result of the last one attached.
    /// </summary>
    public static Func<double> TimeLeftAfterMovementSuspended;
    public static Func<double, bool> HasPlayerEscapedRubroByTime;
    public static Action OnGameOver;
    public static Action OnRubroGameOverFinished;
    public static Action<double> OnPauseAndIncrementRubroTimer;
    private void Awake()
    {
        Initialize();
    }

    private void OnEnable()
    {
        SubscribeEvents();
    }

    private void OnDisable()
    {
        UnsubscribeEvents();
        // Undoes the track muting done by FirstMovement, so the asset's first animation track
        // plays again next time.
        ResetTimeline();
    }

    private void Start()
    {
    }

    private void Update()
    {
        UpdateTimers();
    }

    protected virtual void SubscribeEvents()
    {
        Area.OnSpawnRubro += StartChase;
        Area.OnPauseRubro += PauseRubroMovement;
        Area.RubroStateAfterPlayerMovement += PlayerMoved;
        ListenController.OnPlayerRotating += PauseRubroMovement;
    }
    protected virtual void UnsubscribeEvents()
    {
        Area.OnSpawnRubro -= StartChase;
        Area.OnPauseRubro -= PauseRubroMovement;
        Area.RubroStateAfterPlayerMovement -= PlayerMoved;
        ListenController.OnPlayerRotating -= PauseRubroMovement;
    }

    private void Initialize()
    {
        name += $" {++rubroCount}";
        areaPath = new Queue<(string, Quaternion)>();
        // On timeout the main timer forces the pursuer onto the player, while the movement timer
        // schedules its first step after timeToStartMoving.
        timer = new RubroTimer(() => { MoveToPlayer(); }, () => { DestroyRubro(); }, timeRemaining, timeToEscape);
        movementTimer = new RubroMovementTimer(() => { Move(); }, timeToStartMoving);
        hasChaseStarted = false;
        isCenterAligned = false;
        isFirstMovement = true;
        director = GetComponent<PlayableDirector>();
        if (director == null)
        {
            Debug.LogWarning("[Rubro] No Director Component attached to it. Rubro's movement is going to fail.");
        }
        if (Debug.isDebugBuild)
            Debug.Log("[Rubro] Initialized");
    }

    private void UpdateTimers()
    {
        // Before the area spawn event fires, and after any ending, neither timer advances.
        if (!hasChaseStarted)
            return;

        timer.Update();
        movementTimer.Update();
    }

    void StartChase(string area)
    {
        if (Debug.isDebugBuild)
            Debug.Log("[Rubro] Started chasing");
        currentArea = area;
        hasChaseStarted = true;
        AudioRef?.PlayRubro();
    }

    void PauseRubroMovement()
    {
        if (Debug.isDebugBuild)
            Debug.Log("[Rubro] Paused Rubro Movement");
        // The movement timer answers by destroying itself and returning its remaining seconds.
        // With no timer attached the value is 0, and the main timer then pauses with no time
        // added.
        var timeLeft = TimeLeftAfterMovementSuspended?.Invoke() ?? 0;
        OnPauseAndIncrementRubroTimer?.Invoke(timeLeft);
    }

    IEnumerator GameOver()
    {
        // The flag guard lets only one ending run and tell it; a forced approach has stopped the
        // chase ticking but still ends in game over.
        if (!hasChaseStarted && !isForcedMove)
        {
            Debug.LogError("[Rubro] Cancel Game Over as another ending condition has already been called.");
            yield break;
        }
        hasChaseStarted = false;
        isForcedMove = false;
        OnGameOver?.Invoke();
        if (Debug.isDebugBuild)
            Debug.LogError("[Rubro] Game Over");
        AudioRef?.ChangeRubroState((int)RubroState.GAMEOVER, areaPath.Count);
        OnRubroGameOverFinished?.Invoke();
        yield break;
    }

    void MoveToPlayer()
    {
        // Stops normal ticking and marks the move as forced, so FinishedMoving keeps calling Move
        // until the queue empties and game over follows.
        hasChaseStarted = false;
        isForcedMove = true;
        Move();
    }

    void Move()
    {
        // The first call only plays the timeline to align to the centre and consumes no queued
        // area.
        if (!isCenterAligned)
        {
            isCenterAligned = true;
            if (areaPath.Count == 0)
            {
                AudioRef?.ChangeRubroState((int)RubroState.FIND, areaPath.Count);
            }
            director.stopped += FirstMovement;
            director.Play();
            return;
        }
        isFirstMovement = false;
        (currentArea, transform.rotation) = areaPath.Dequeue();
        AudioRef?.ChangeRubroState((int)RubroState.FIND, areaPath.Count);
        director.stopped += FinishedMoving;
        director.Play();
    }

    private void FirstMovement(PlayableDirector director)
    {
        director.stopped -= FirstMovement;
        var timeline = (TimelineAsset)director.playableAsset;
        // Index 0 is skipped. For tracks 0 to 3, track 1 is muted and tracks 2 and 3 are unmuted,
        // so later plays use the other animation tracks.
        for (int i = 1; i < timeline.outputTrackCount; i++)
        {
            var track = timeline.GetOutputTrack(i);
            if (track is AnimationTrack)
            {
                track.muted = (i == 1);
            }
        }
        // If no area is queued when the centre move ends, the pursuer has reached the player.
        if (areaPath.Count == 0)
        {
            StartCoroutine(GameOver());
            return;
        }
    }

    void FinishedMoving(PlayableDirector director)
    {
        director.stopped -= FinishedMoving;
        if (Debug.isDebugBuild)
            Debug.Log($"[Rubro] Moved to {currentArea}");

        // The queue is used up, so the pursuer has caught up with the player.
        if (areaPath.Count == 0)
        {
            StartCoroutine(GameOver());
            return;
        }

        if (!isForcedMove)
        {
            RestartRubroMovement();
            return;
        }

        Move();
    }

    void RestartRubroMovement()
    {
        if (Debug.isDebugBuild)
            Debug.LogWarning("[Rubro] Restart rubro movement.");
        AudioRef?.ChangeRubroState((int)RubroState.CHASE, areaPath.Count);
        // The first start uses timeToStartMoving, and steps after a real move use timeToMove.
        double timeLeft = (isCenterAligned && !isFirstMovement)? timeToMove : timeToStartMoving;
        movementTimer = new RubroMovementTimer(() => { Move(); }, timeLeft);
    }

    RubroState PlayerMoved(Area area, Transform playerTransform)
    {
        if (Debug.isDebugBuild)
            Debug.Log("[Rubro] Player Moved");

        // The player walked into the area where the pursuer is.
        if (area.name.Equals(currentArea))
        {
            StartCoroutine(GameOver());
            return RubroState.GAMEOVER;
        }

        areaPath.Enqueue((area.name, playerTransform.rotation));
        // This is invoked before the || test, so the main timer always receives the increment and
        // resumes even when the area count alone would decide escape.
        bool hasPlayerEscaped = HasPlayerEscapedRubroByTime?.Invoke(timeIncrement) ?? false;
        if (CheckAreaEscape() || hasPlayerEscaped)
        {
            StartCoroutine(DestroyRubro());
            return RubroState.ESCAPE;
        }
        // A move made before the centre alignment starts the alignment now, so the restart below
        // uses timeToMove.
        if (!isCenterAligned)
        {
            Move();
            isFirstMovement = false;
        }
        RestartRubroMovement();
        return RubroState.CHASE;
    }

    IEnumerator DestroyRubro()
    {
        hasChaseStarted = false;
        isForcedMove = false;
        if (Debug.isDebugBuild)
            Debug.LogError("[Rubro] Player Escaped");

        AudioRef?.ChangeRubroState((int)RubroState.ESCAPE, areaPath.Count);
        // Lets the escape sound finish before the object is destroyed. The timers are destroyed
        // first so they detach from the static delegates.
        yield return new WaitWhile(() => { return AudioRef != null && AudioRef.IsPlaying; });
        timer.DestroySelf();
        movementTimer.DestroySelf();
        Destroy(gameObject);
    }

    bool CheckAreaEscape()
    {
        // With distanceToEscape 3, a queue of 3 or more counts as escape.
        return areaPath.Count >= distanceToEscape;
    }

    void ResetTimeline()
    {
        // mute tracks on disable.
        var timeline = (TimelineAsset)director.playableAsset;
        for (int i = 1; i < timeline.outputTrackCount; i++)
        {
            var track = timeline.GetOutputTrack(i);
            if (track is AnimationTrack)
            {
                track.muted = (i != 1);
            }
        }
    }
}

public class CountDownTimer
{
    protected readonly Action action;
    protected double timer;
    protected bool isDestroyed;
    protected bool isPaused;
    protected UnityEngine.UI.Text uiText;

    public CountDownTimer(Action action, double timer)
    {
        this.action = action;
        this.timer = timer;
        isDestroyed = false;

    }

    public void Update()
    {
        if (isDestroyed || isPaused)
            return;
        // Counts down in real frame time. For example, 2 seconds at 60 fps drops by about 0.0167
        // per frame.
        timer -= Time.deltaTime;
        if (uiText != null)
            uiText.text = timer.ToString();

        if (timer > 0)
            return;
        if (Debug.isDebugBuild)
            Debug.Log("[Timer] Executing Action");
        // Runs once only, because the timer destroys itself straight afterwards.
        action?.Invoke();
        DestroySelf();
    }

    public virtual void DestroySelf()
    {
        isDestroyed = true;
    }
}

public class RubroMovementTimer : CountDownTimer
{
    public RubroMovementTimer(Action action, double timer) : base(action, timer) 
    {
        RubroBehaviour.TimeLeftAfterMovementSuspended += GetTimeLeft;
        // Needs a scene object tagged RubroUI. Its first child is the movement panel, which is
        // shown only in debug builds with the second Text as the readout.
        var panel = GameObject.FindWithTag("RubroUI").transform.GetChild(0);
        if (Debug.isDebugBuild)
        {
            panel.gameObject.SetActive(true);
            uiText = panel.GetComponentsInChildren<UnityEngine.UI.Text>()[1];
        }
    }

    private double GetTimeLeft()
    {
        // Asking for the remaining time ends this timer. PlayerMoved later creates a fresh one
        // through RestartRubroMovement.
        DestroySelf();
        return timer;
    }


    /// <summary>
    /// This overrides the base method, so a timer that fires in Update also leaves the static hook.
    /// </summary>
    public override void DestroySelf()
    {
        if (uiText != null)
            uiText.transform.parent.gameObject.SetActive(false);
        isDestroyed = true;
        RubroBehaviour.TimeLeftAfterMovementSuspended -= GetTimeLeft;
    }
}

public class RubroTimer : CountDownTimer
{
    readonly double targetTime;
    readonly Action targetTimeAction;

    public RubroTimer(Action timeOutAction, Action targetTimeAction, double timer, double targetTime) : base(timeOutAction, timer) 
    {
        this.targetTimeAction = targetTimeAction;
        this.targetTime = targetTime;
        isPaused = false;
        var panel = GameObject.FindWithTag("RubroUI").transform.GetChild(1);
        if (Debug.isDebugBuild)
        {
            panel.gameObject.SetActive(true);
            uiText = panel.GetComponentsInChildren<UnityEngine.UI.Text>()[1];
        }
        RubroBehaviour.HasPlayerEscapedRubroByTime += VerifyTimer;
        RubroBehaviour.OnPauseAndIncrementRubroTimer += PauseAndIncrementTimer;
    }

    private void PauseAndIncrementTimer(double timeLeft)
    {
        isPaused = true;
        // Adds the unused movement time to the main countdown, which stays paused until
        // VerifyTimer resumes it.
        timer += timeLeft;
    }

    // Return true if Player has escaped by TIME
    private bool VerifyTimer(double timeIncrement)
    {
        // Each player move pushes the countdown up toward targetTime. With timer 4, increment 3
        // and target 10, the first move gives 7 and resumes; the second gives 10 and counts as
        // escape.
        timer += timeIncrement;
        if (timer < targetTime)
        {
            if (Debug.isDebugBuild)
                Debug.LogWarning($"[RubroTimer] Resuming with {timer} seconds left.");
            isPaused = false;
            return false;
        }
        if (Debug.isDebugBuild)
            Debug.LogWarning($"[RubroTimer] Escaped by time.");
        DestroySelf();
        return true;
    }

    public override void DestroySelf()
    {
        if (uiText != null)
        {
            // Hides every child of the text's grandparent. When the text sits directly under its
            // panel, this covers both RubroUI panels.
            var parent = uiText.transform.parent.parent;
            for (int i = 0; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(false);
            }
        }
            
        isDestroyed = true;
        RubroBehaviour.HasPlayerEscapedRubroByTime -= VerifyTimer;
        RubroBehaviour.OnPauseAndIncrementRubroTimer -= PauseAndIncrementTimer;
    }
}
