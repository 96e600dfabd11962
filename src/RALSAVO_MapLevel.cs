/*
 * Drives one spot on the world map: on Start it registers with the map manager, loads its saved
 * state from the profile, shows the matching graphics without transitions, and then plays whatever
 * sequence that saved state calls for. Assigning State afterwards dispatches by level type to
 * animated transitions and enables the button unless the spot is Inaccessible. A win sequence
 * (JustCoroutine) sets the final state, stores it, checks challenges and can call UnlockNext.
 * UnlockNext runs Unlock on each successor in parallel, polls their TryToUnlock flags and then
 * persists everything. A successor opens only when its lock counter reaches zero, so a spot with
 * _nbLocks of 2 needs two Unlock calls while Inaccessible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Map/RALSAVO_MapLevel")]
public class RALSAVO_MapLevel : MonoBehaviour {
    /// <summary>
    /// Selects which Init/UpdateGraph pair handles the visuals: Level, Boss and Bonus have their
    /// own pair, and any other value falls back to the colour tint in UpdateGraph.
    /// </summary>
    [SerializeField] private LevelType _type = default(LevelType);
    /// <summary>
    /// Together with _type, this is the key for reading and writing this spot's state in the
    /// profile; it is also spliced into the dialogue ids played when a boss spot opens.
    /// </summary>
    [SerializeField] private int _num = 0;
    /// <summary>
    /// Spots passed to Unlock by UnlockNext; each call consumes one of that spot's locks.
    /// </summary>
    [SerializeField] private RALSAVO_MapLevel[] _nextLevels = null;
    [SerializeField] private GameObject _platformRoot = null;
    [SerializeField] private GameObject _pastille = null;
    [SerializeField] private GameObject _vortexMapPrefab = null;
    [SerializeField] private GameObject _memoryMapBluePrefab = null;
    [SerializeField] private GameObject _memoryMapYellowPrefab = null;
    [SerializeField] private GameObject _vortexBossPrefab = null;
    [SerializeField] private GameObject _bossDoor = null;
    [SerializeField] private string _textIdForDialogBox = null;

    /// <summary>
    /// Number of Unlock calls needed, while the spot is Inaccessible, before it opens. This count
    /// is not saved. On reload, every predecessor whose saved state is Won or HugeWon calls
    /// UnlockNext again from Start and consumes its lock. Example: with 2 locks and one predecessor
    /// already won, reload brings the count to 1, so the next live win takes it to 0 and opens the
    /// spot.
    /// </summary>
    [SerializeField] private int _nbLocks = 1;

    /// <summary>
    /// Start writes this field directly so that loading a saved state skips the transition
    /// animations in the State setter.
    /// </summary>
    private LevelState _state = default(LevelState);
    /// <summary>
    /// Raised before the bonus dialog box is shown and cleared by HideDialogBox; JustCoroutine
    /// polls it every frame.
    /// </summary>
    private bool _waitForDialogBox = false;

    /// <summary>
    /// Assigning the same value does nothing, so transitions never replay; a new value runs the
    /// type-specific Update method, which reads the already updated State.
    /// </summary>
    public LevelState State{
        get{return _state;}
        set{
            if(_state != value){
                _state = value;

                switch(_type){
                case LevelType.Level:
                    UpdateGraphLevel();
                    break;
                case LevelType.Boss:
                    UpdateGraphBoss();
                    break;
                case LevelType.Bonus:
                    UpdateGraphBonus();
                    break;
                default:
                    UpdateGraph();
                    break;
                }

                _button.controlIsEnabled = _state != LevelState.Inaccessible;
            }
        }
    }

    public LevelType Type{
        get{return _type;}
    }

    public int Num{
        get{return _num;}
    }

    /// <summary>
    /// True while Unlock is running on this spot; a predecessor's UnlockNext waits until it drops
    /// back to false.
    /// </summary>
    public bool TryToUnlock{
        get;set;
    }
        
    /// <summary>
    /// Spawned effect instances, parented to this spot. The "to" transitions reuse them, so the
    /// matching "In" method must have run first, or _vortexMap or _memoryMapBlue is still null.
    /// </summary>
    private GameObject _vortexMap;
    private GameObject _memoryMapBlue;
    private GameObject _memoryMapYellow;
    private GameObject _vortexBoss;
    private UIButton3D _button;

    /// <summary>
    /// Needs a UIButton3D on the same object. The collider stays off until one of the "In" methods
    /// or InitGraphBoss enables it, so a spot with no graphics yet cannot be hit.
    /// </summary>
    protected void Awake(){
        _button = GetComponent<UIButton3D>();
        _button.AddInputDelegate(OnInput);

        if(_pastille)
            _pastille.SetActiveRecursively(false);

        collider.enabled = false;
    }

    /// <summary>
    /// Only pointer MOVE events are handled: the map manager receives this spot's position and the
    /// object whose collider was hit.
    /// </summary>
    public void OnInput(ref POINTER_INFO ptr){
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE){
            RALSAVO_MapManager.Instance.MoveWilliamTarget(transform.position, ptr.hitInfo.collider.gameObject);
        }
    }

    /// <summary>
    /// Runs as a coroutine so that the boss setup and the state-specific sequences can wait across
    /// frames after the spot has registered itself.
    /// </summary>
    public IEnumerator Start(){
        RALSAVO_MapManager.Instance.AddMapLevel(_type, _num, this);
        _state = CYREVIO_Mgr.Profile.GetLevelState(_type, _num);
        TryToUnlock = false;

        // Playing the clip and then setting each state's time to its length shows the platform
        // already raised, e.g. a 3 s clip jumps straight to 3 s.
        if(State != LevelState.Inaccessible && _platformRoot.animation && _platformRoot.animation.clip){
            _platformRoot.animation.Play();
            foreach(AnimationState anim in _platformRoot.animation){
                anim.time = anim.length;
            }
        }

        switch(_type){
        case LevelType.Level:
            InitGraphLevel();
            break;
        case LevelType.Boss:
            // Boss graphics are built two physics steps after the other spot types.
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            InitGraphBoss();
            break;
        case LevelType.Bonus:
            InitGraphBonus();
            break;
        default:
            // A blend time of 0 makes UpdateGraphCoroutine set the colour at once instead of
            // fading it.
            UpdateGraph(0);
            break;
        }

        switch(State){
        case LevelState.Inaccessible :
            _button.controlIsEnabled = false;
            // Only Level 1, before the map tutorial has played, opens itself. With the default
            // single lock, Unlock(false) reaches zero and takes the tutorial path, and the
            // resulting state is then saved.
            if(!CYREVIO_Mgr.Profile.Map1TutoPlayed && _num == 1 && _type == LevelType.Level){
                yield return new WaitForEndOfFrame();
                yield return StartCoroutine(Unlock(false));
                CYREVIO_Mgr.Profile.SetLevelState(_type, _num, _state);
                CYREVIO_Mgr.ProfileSaver.Save();
            }
            break;

        case LevelState.Accessible :
            break;

        case LevelState.JustWon :
            CYREVIO_CameraTD.Instance.PauseActive = true;

            // A boss win is awaited here; Level and Bonus wins run alongside Start. Only Level
            // passes true, so a Bonus win stores its state without unlocking successors.
            if(_type == LevelType.Boss)
                yield return StartCoroutine(JustCoroutine(LevelState.Won, true));
            else
                StartCoroutine(JustCoroutine(LevelState.Won, _type == LevelType.Level));

            break;

        case LevelState.Won :
            // Replays unlocking quietly (no camera or save) so successors consume the locks this
            // won spot holds.
            if(_type == LevelType.Level || _type == LevelType.Boss)
                StartCoroutine(UnlockNext(false, false));
            break;
        case LevelState.JustHugeWon :
            CYREVIO_CameraTD.Instance.PauseActive = true;
            // Unlock is false, so no successors are unlocked here; JustCoroutine saves the profile
            // before returning.
            yield return StartCoroutine(JustCoroutine(LevelState.HugeWon, false));

            CYREVIO_Mgr.ProfileSaver.Save();
            CYREVIO_CameraTD.Instance.StartGameplay();
            break;

        case LevelState.HugeWon :
            // Unlike Won, this replays unlocking for every type, Bonus included.
            StartCoroutine(UnlockNext(false, false));
            break;
        }
    }

    /// <summary>
    /// Shared by Level and Bonus; only the pastille clip differs: the main-spot clip for Level and
    /// the bonus clip for everything else.
    /// </summary>
    protected void VortexMapIn(){
        _pastille.SetActiveRecursively(true);
        collider.enabled = true;

        if(_type == LevelType.Level)
            _pastille.animation.Play("Pastille_Princ_Apparition");
        else
            _pastille.animation.Play("Pastille_Bonus_Apparition");

        _vortexMap = (GameObject)Instantiate(_vortexMapPrefab, transform.position, transform.rotation);
        _vortexMap.animation.Play("VORTEX_MAP_IN");
        _vortexMap.transform.parent = transform;
    }

    /// <summary>
    /// Level-only memory graphic; blue marks a Won level.
    /// </summary>
    protected void MemoryMapBlueIn(){
        _pastille.SetActiveRecursively(true);
        collider.enabled = true;

        _pastille.animation.Play("Pastille_Princ_Color_Bleu");

        _memoryMapBlue = (GameObject)Instantiate(_memoryMapBluePrefab, transform.position, transform.rotation);
        _memoryMapBlue.animation.Play("SOUVENIR_MAP_IN");
        _memoryMapBlue.transform.parent = transform;
    }

    /// <summary>
    /// Yellow marks HugeWon for Level and any win for Bonus.
    /// </summary>
    protected void MemoryMapYellowIn(){
        _pastille.SetActiveRecursively(true);
        collider.enabled = true;

        if(_type == LevelType.Level)
            _pastille.animation.Play("Pastille_Princ_Color_Jaune");
        else
            _pastille.animation.Play("Pastille_Bonus_Color");

        _memoryMapYellow = (GameObject)Instantiate(_memoryMapYellowPrefab, transform.position, transform.rotation);
        _memoryMapYellow.animation.Play("SOUVENIR_MAP_IN");
        _memoryMapYellow.transform.parent = transform;
    }

    /// <summary>
    /// Needs _vortexMap from an earlier VortexMapIn. The vortex plays its exit clip and is not
    /// destroyed here, while the blue memory is spawned beside it.
    /// </summary>
    protected void VortexToMemoryBlue(){
        RALSAVO_MapManager.Instance.PlayLevelSpotWonSound();
        _vortexMap.animation.Play("VORTEX_MAP_OUT");
        MemoryMapBlueIn();
    }

    /// <summary>
    /// Recolours the existing blue memory through its change clip rather than spawning the yellow
    /// prefab, so it needs _memoryMapBlue from an earlier call.
    /// </summary>
    protected void MemoryBlueToYellow(){
        RALSAVO_MapManager.Instance.PlayLevelSpotHugeWonSound();
        _pastille.animation.Play("Pastille_Princ_Color_Jaune");
        _memoryMapBlue.animation.Play("SOUVENIR_MAP_CHANGE");
    }

    /// <summary>
    /// Boss spots have no pastille. The caller decides whether the collider is live;
    /// UpdateGraphBoss passes false and JustCoroutine enables it at the end of the win.
    /// </summary>
    protected void VortexBossIn(bool unlockColl_){
        collider.enabled = unlockColl_;

        _vortexMap = (GameObject)Instantiate(_vortexMapPrefab, transform.position, transform.rotation);
        _vortexMap.animation.Play("VORTEX_MAP_IN");
        _vortexMap.transform.parent = transform;
    }

    /// <summary>
    /// Bonus spots skip the blue stage and go from vortex straight to the yellow memory.
    /// </summary>
    protected void Bonus_VortexToMemoryYellow(){
        RALSAVO_MapManager.Instance.PlayLevelSpotWonSound();
        _vortexMap.animation.Play("VORTEX_MAP_OUT");
        _pastille.animation.Play("Pastille_Bonus_Color");

        _memoryMapYellow = (GameObject)Instantiate(_memoryMapYellowPrefab, transform.position, transform.rotation);
        _memoryMapYellow.animation.Play("SOUVENIR_MAP_IN");
        _memoryMapYellow.transform.parent = transform;
    }

    // Now the graphs management is different because Bonus vortex and memory are on the same spot
    protected void InitGraphLevel(){
        // JustWon starts as a vortex and JustHugeWon as blue, because JustCoroutine later sets Won
        // or HugeWon and UpdateGraphLevel turns those into blue and yellow. Inaccessible shows
        // nothing.
        switch(State){
        case LevelState.Accessible:
        case LevelState.JustWon:
            VortexMapIn();
            break;
        case LevelState.Won:
        case LevelState.JustHugeWon:
            MemoryMapBlueIn();
            break;
        case LevelState.HugeWon:
            MemoryMapYellowIn();
            break;
        }
    }    

    /// <summary>
    /// Only the states reached through the setter have a transition; JustWon and JustHugeWon
    /// assignments change nothing here.
    /// </summary>
    protected void UpdateGraphLevel(){
        switch(State){
        case LevelState.Accessible:
            VortexMapIn();
            break;
        case LevelState.Won:
            VortexToMemoryBlue();
            break;
        case LevelState.HugeWon:
            MemoryBlueToYellow();
            break;
        }
    }

    /// <summary>
    /// Any won state of a bonus shows yellow at once, since bonuses have no blue stage.
    /// </summary>
    protected void InitGraphBonus(){
        switch(State){
        case LevelState.Accessible:
        case LevelState.JustWon:
            VortexMapIn();
            break;

        case LevelState.Won:
        case LevelState.JustHugeWon:
        case LevelState.HugeWon:
            MemoryMapYellowIn();
            break;
        }
    }

    /// <summary>
    /// Won and HugeWon both run the vortex-to-yellow transition, so it needs the vortex spawned by
    /// the Accessible setup.
    /// </summary>
    protected void UpdateGraphBonus(){
        switch(State){
        case LevelState.Accessible:
            VortexMapIn();
            break;

        case LevelState.Won:
        case LevelState.HugeWon:
            Bonus_VortexToMemoryYellow();
            break;
        }
    }

    /// <summary>
    /// Door clips are snapped to their end, as with the platform in Start, so opened doors appear
    /// already open. JustWon leaves the collider off; JustCoroutine enables it later.
    /// </summary>
    protected void InitGraphBoss(){
        switch(State){
        case LevelState.Inaccessible :
            collider.enabled = false;
            break;

        case LevelState.Accessible :
            collider.enabled = true;
            break;

        case LevelState.JustWon :
            break;

        case LevelState.Won :
            VortexBossIn(true);
            _bossDoor.animation.Play("Take 001");
            foreach(AnimationState anim in _bossDoor.animation){
                anim.time = anim.length;
            }
            break;

        case LevelState.JustHugeWon:
            collider.enabled = true;
            _bossDoor.animation.Play("Take 001");
            foreach(AnimationState anim in _bossDoor.animation){
                anim.time = anim.length;
            }
            break;

        case LevelState.HugeWon :
            collider.enabled = true;
            _bossDoor.animation.Play("Take 001");
            foreach(AnimationState anim in _bossDoor.animation){
                anim.time = anim.length;
            }
            break;
        }
    }

    /// <summary>
    /// Here the door clip runs from time 0 so the opening is seen, and the vortex is spawned with
    /// its collider off until JustCoroutine finishes.
    /// </summary>
    protected void UpdateGraphBoss(){
        switch(State){
        case LevelState.Accessible :
            break;

        case LevelState.Won :
            VortexBossIn(false);
            RALSAVO_MapManager.Instance.PlayBossDoorOpeningSound();
            _bossDoor.animation.Play("Take 001");
            foreach(AnimationState anim in _bossDoor.animation){
                anim.time = 0;
            }
            break;

        case LevelState.HugeWon :
            break;
        }
    }

    /// <summary>
    /// Tint fallback for types without dedicated graphics: grey Inaccessible, blue Accessible or
    /// JustWon, green Won or JustHugeWon, yellow HugeWon, white otherwise; it blends over 1 s by
    /// default.
    /// </summary>
    protected void UpdateGraph(float time_= 1f){
        Color color = Color.white;

        switch(State){
        case LevelState.Inaccessible :
            color = Color.gray;
            break;

        case LevelState.Accessible:
        case LevelState.JustWon :
            color = Color.blue;
            break;

        case LevelState.Won :
        case LevelState.JustHugeWon:
            color = Color.green;
            break;

        case LevelState.HugeWon:
            color = Color.yellow;
            break;
        }

        StartCoroutine(UpdateGraphCoroutine(color, time_));
    }

    /// <summary>
    /// Input is locked for the whole blend. The timer is a 0..1 fraction advanced each physics
    /// step: with time_ 1 and a 0.02 s step it takes 50 steps, and Color.Lerp clamps the last
    /// overshoot.
    /// </summary>
    protected IEnumerator UpdateGraphCoroutine(Color finalColor_, float time_){
        UIManager.instance.LockInput();

        Renderer renderer = GetComponent<Renderer>();

        if(time_ != 0){
            Color initialColor = renderer.material.color;

            float timer = 0;
            float invTime = 1 / time_;

            while(timer < 1){
                yield return new WaitForFixedUpdate();
                timer += Time.fixedDeltaTime * invTime;
                renderer.material.color = Color.Lerp(initialColor, finalColor_, timer);
            }
        }
        else{
            renderer.material.color = finalColor_;
        }

        UIManager.instance.UnlockInput();
    }

    /// <summary>
    /// Plays the win presentation, sets state_ through the setter and stores it. It then either
    /// unlocks successors (unlock_ true) or saves the profile itself.
    /// </summary>
    protected IEnumerator JustCoroutine(LevelState state_, bool unlock_){
        // After the shop tutorial, non-boss wins go through the shop first: black screen, shop
        // button hidden, shop launched if the profile has a shop point, and a wait until the point
        // is gone and the shop is closed.
        if(CYREVIO_Mgr.Profile.ShopTutoPlayed && _type != LevelType.Boss){
            CYREVIO_ColorFade.Instance.SetColor(Color.black);
            RALSAVO_MapManager.Instance.ShowShopButton.GetComponentInChildren<UIButton>().Hide(true);
            UIManager.instance.LockInput();
            yield return new WaitForSeconds(.5f);
            UIManager.instance.UnlockInput();

            if(CYREVIO_Mgr.Profile.ShopPoint && !RALSAVO_ShopManager.Instance.Launched)
                RALSAVO_ShopManager.Instance.Launch();

            while(CYREVIO_Mgr.Profile.ShopPoint || RALSAVO_ShopManager.Instance.Launched)
                yield return null;

            UIManager.instance.LockInput();
            CYREVIO_CameraTD.Instance.PauseActive = true;
            // The fade back in runs with input locked and the camera paused, and the shop button
            // returns only after it.
            yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeOut(1.5f));
            RALSAVO_MapManager.Instance.ShowShopButton.GetComponentInChildren<UIButton>().Hide(false);
            RALSAVO_MapManager.Instance.ShowShopButton.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            yield return new WaitForSeconds(1f);
        }
        else{
            CYREVIO_CameraTD.Instance.PauseActive = true;
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();// Do not remove, gives the time to the new rendering to render, waiting it was mandatory for first frame rendering ok, do not waste time ;)
            UIManager.instance.LockInput();
            yield return new WaitForSeconds(1f);
        }

        // Boss wins wait 2 s after the music cue; other spots wait one pastille clip length,
        // except Levels after the shop tutorial, whose shop sequence has already taken time.
        if(_type == LevelType.Boss){
            CYREVIO_Mgr.Music.Play(14, false);
            yield return new WaitForSeconds(2f);
        }
        else if(!CYREVIO_Mgr.Profile.ShopTutoPlayed || _type == LevelType.Bonus){
            yield return new WaitForSeconds(_pastille.animation.clip.length);
        }

        // Triggers the type-specific transition, e.g. vortex to blue memory for a Level.
        State = state_;

        yield return StartCoroutine(RALSAVO_MapManager.Instance.CameraTransitionTo(transform.position, RALSAVO_MapManager.MapCamState.Mid, 2f, false));
        // Challenge indices 1 and 2 are checked after every win sequence, on the profile holding
        // this level's new state; index 0 is checked only after successors are stored in UnlockNext.
        CYREVIO_Mgr.Profile.SetLevelState(_type, _num, _state);
        RALSAVO_ChallengeManager.Instance.Challenges[1].Check();
        RALSAVO_ChallengeManager.Instance.Challenges[2].Check();

        // Input stays locked from the presentation until here, after the camera move and the
        // challenge checks.
        yield return new WaitForSeconds(1);

        UIManager.instance.UnlockInput();

        // A bonus win blocks on an OK dialog box and resumes gameplay only after HideDialogBox
        // clears the flag.
        if(_type == LevelType.Bonus){
            CYREVIO_Mgr.DialogBox.ShowAlternateDialogBox(
                CYREVIO_DialogBoxManager.DBType.OK,
                CYREVIO_DialogBoxManager.DBSize.Small,
                "MENU_ID098",
                _textIdForDialogBox,
                HideDialogBox);

            _waitForDialogBox = true;

            while(_waitForDialogBox)
                yield return null;

            CYREVIO_CameraTD.Instance.StartGameplay();
        }
        else
            if(_type == LevelType.Boss)
                collider.enabled = true;

        // The camera pause set on entry is released before any unlocking begins.
        CYREVIO_CameraTD.Instance.PauseActive = false;

        // With unlocking, saving happens in UnlockNext after the successors are stored; otherwise
        // this spot's state is saved here.
        if(unlock_){
            StartCoroutine(UnlockNext(true, true));
        }
        else{
            CYREVIO_Mgr.Profile.SetLevelState(_type, _num, _state);
            Debug.Log("SET CURRENT LEVEL STATE : " + _type + " | " + _num + " | " + _state);
            CYREVIO_Mgr.ProfileSaver.Save();
        }
    }

    /// <summary>
    /// OK callback for the bonus dialog box; clearing the flag lets JustCoroutine continue.
    /// </summary>
    private void HideDialogBox(IUIObject obj_){
        CYREVIO_Mgr.DialogBox.HideDialogBox();
        _waitForDialogBox = false;
    }

    /// <summary>
    /// StartCoroutine runs each Unlock up to its first yield, so TryToUnlock is already true when
    /// polling starts. The poll repeats until every successor reports false; an empty array
    /// finishes at once.
    /// </summary>
    protected IEnumerator UnlockNext(bool justUnlock_, bool releaseCamera_){
        bool allUnlocked = false;

        foreach(RALSAVO_MapLevel mapLevel in _nextLevels){
            StartCoroutine(mapLevel.Unlock(justUnlock_));
        }

        while(!allUnlocked){
            allUnlocked = true;

            foreach(RALSAVO_MapLevel mapLevel in _nextLevels){
                if(mapLevel.TryToUnlock){
                    allUnlocked = false;
                    yield return null;
                }
            }
        }

        // Gameplay resumes only when no dialogue, dialog box or shop still holds the screen.
        if(releaseCamera_ && !CYREVIO_Mgr.Dialogue.IsPlaying && !CYREVIO_Mgr.DialogBox.Started && !RALSAVO_ShopManager.Instance.Launched)
            CYREVIO_CameraTD.Instance.StartGameplay();

        // Successor states are written before this spot's own state, then saved once; challenge
        // index 0 is checked against the profile that now holds them.
        if(justUnlock_){
            foreach(RALSAVO_MapLevel mapLevel in _nextLevels){
                CYREVIO_Mgr.Profile.SetLevelState(mapLevel.Type, mapLevel.Num, mapLevel.State);
                Debug.Log("SET LEVEL STATE : " + mapLevel.Type + " | " + mapLevel.Num + " | " + mapLevel.State);
            }

            CYREVIO_Mgr.Profile.SetLevelState(_type, _num, _state);
            Debug.Log("SET CURRENT LEVEL STATE : " + _type + " | " + _num + " | " + _state);
            CYREVIO_Mgr.ProfileSaver.Save();
            RALSAVO_ChallengeManager.Instance.Challenges[0].Check();
        }
    }

    /// <summary>
    /// Only an Inaccessible spot consumes a lock, and only the call that brings the count to
    /// exactly 0 opens it. Every path clears TryToUnlock at the end.
    /// </summary>
    IEnumerator Unlock(bool justUnlock_){
        float maxDelay = 0;
        TryToUnlock = true;

        if(State == LevelState.Inaccessible){
            _nbLocks--;

            if(_nbLocks == 0){
                UIManager.instance.LockInput();
                CYREVIO_CameraTD.Instance.PauseActive = true;

                Vector3 nextPos = transform.position;
                nextPos.y = RALSAVO_MapManager.Instance.PlatformHeight;

                AnimationState state;

                // Non-boss platforms play their raise clip; the time still left, clip length minus
                // current time, sets how long the tutorial path waits.
                if(_type != LevelType.Boss){
                    if(_platformRoot.animation && _platformRoot.animation.clip){
                        state = _platformRoot.animation[_platformRoot.animation.clip.name];
                        maxDelay = Mathf.Max(maxDelay, state.length - state.time);
                        RALSAVO_MapManager.Instance.PlayPlatformSound();
                        _platformRoot.animation.Play();
                    }

                    // First-time Level 1 opening: the camera moves to the platform height, the
                    // spot becomes Accessible once the platform finishes, and the map tutorial
                    // runs if one exists.
                    if(!CYREVIO_Mgr.Profile.Map1TutoPlayed && _num == 1 && _type == LevelType.Level){
                        yield return new WaitForSeconds(1);
                        StartCoroutine(RALSAVO_MapManager.Instance.CameraTransitionTo(nextPos, RALSAVO_MapManager.MapCamState.Mid, 1));

                        yield return new WaitForSeconds(maxDelay);

                        State = LevelState.Accessible;

                        yield return new WaitForSeconds(.5f);

                        if(RALSAVO_MapManager.Instance.Tutorial)
                            yield return StartCoroutine(RALSAVO_MapManager.Instance.Tutorial.TutoCoroutine());

                        CYREVIO_CameraTD.Instance.StartGameplay();
                    }
                    else if(justUnlock_){
                        justUnlock_ = false;
                        StartCoroutine(RALSAVO_MapManager.Instance.CameraTransitionTo(nextPos, RALSAVO_MapManager.MapCamState.Mid, 5));

                        while(_platformRoot.animation.isPlaying)
                            yield return null;

                        State = LevelState.Accessible;

                        if(CYREVIO_Mgr.Profile._currentLevelType == LevelType.Boss){
                            UIManager.instance.LockInput();
                            yield return new WaitForSeconds(5);
                            UIManager.instance.UnlockInput();

                            if(_num == 6 || _num == 11)
                                yield return StartCoroutine(RALSAVO_MapManager.Instance.JustWonBoss());
                        }
                        else{
                            yield return new WaitForSeconds(5f);

                            if(RALSAVO_MapManager.Instance.Tutorial)
                                yield return StartCoroutine(RALSAVO_MapManager.Instance.Tutorial.TutoCoroutine());
                        }
                    }

                    UIManager.instance.UnlockInput();
                }
                else if(_type == LevelType.Boss && justUnlock_){
                    while(RALSAVO_MapManager.Instance.CameraIsTransitioning)
                        yield return null;

                    yield return new WaitForSeconds(2f);

                    if(_nbLocks == 0)
                        StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, 2f, true));

                    yield return StartCoroutine(RALSAVO_MapManager.Instance.CameraTransitionTo(nextPos, RALSAVO_MapManager.MapCamState.Mid, 5));

                    StartCoroutine(RALSAVO_MapManager.Instance.CameraTransitionTo(nextPos, RALSAVO_MapManager.MapCamState.Low, 2));

                    if(!_platformRoot.animation || !_platformRoot.animation.clip)
                        Debug.LogError("Pas d'animation associe a la plateforme " + _platformRoot);

                    state = _platformRoot.animation[_platformRoot.animation.clip.name];
                    maxDelay = Mathf.Max(maxDelay, state.length - state.time);
                    _platformRoot.animation.Play();

                    // Waits for the duration returned by the platform sound call.
                    yield return new WaitForSeconds(RALSAVO_MapManager.Instance.PlayBossPlatformSound());

                    yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial("Dial_MAP" + _num + "_06", false));

                    yield return StartCoroutine(RALSAVO_MapManager.Instance.BossIntroCoroutine(_num));

                    yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial("Dial_MAP" + _num + "_07", false));

                    VortexBossIn(true);

                    UIManager.instance.UnlockInput();
                    State = LevelState.Accessible;
                }
            }
        }

        TryToUnlock = false;
    }

    /// <summary>
    /// Replaying a Level whose state is Won or any value declared after it in LevelState turns on
    /// challenge mode; every other launch turns it off.
    /// </summary>
    public void LaunchLevel(){
        CYREVIO_Mgr.Profile.ChallengeModeActivated = false;

        if(State >= LevelState.Won && _type == LevelType.Level)
            CYREVIO_Mgr.Profile.ChallengeModeActivated = true;

        RALSAVO_MapManager.Instance.LaunchLevel(_type, _num);
    }
}
