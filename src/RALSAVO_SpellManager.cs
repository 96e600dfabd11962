/*
 * Runs the player's spells: a cast is checked against energy, starts the spell's cooldown, is
 * charged, waits a fixed delay and then applies an effect chosen by spell type to companions,
 * shadows, the boss, the fog or resources. Spells sit in an array whose index must equal their
 * TypeOfSpell value, and the per-spell arrays of elapsed time and active flags use the same index.
 * Timed effects run as coroutines that count elapsed time each frame and undo their effect once
 * the spell's duration is reached, and a recast resets that count. Start must find the
 * Earthquake-tagged object and build the pooled earthquake effects before Earthquake can show
 * anything, and Stop halts running effects and refuses later casts.
 */
#region using

using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

#endregion

/// <summary>
/// Other scripts reach this component through the static Instance, and the singletons it calls
/// without checks, such as the level manager, mode selector, casting bars and camera, must exist by
/// the time a spell is cast.
/// </summary>
[AddComponentMenu("Scripts/Managers/RALSAVO_SpellManager")]
/// <summary>
/// Manager of all spells
/// </summary>
public class RALSAVO_SpellManager : MonoBehaviour
{
    #region attributes

    /// self reference
    private static RALSAVO_SpellManager _instance = null;

    /// prefab
    [SerializeField]
    private RALSAVO_SacrificeSphere _sacrificeSpherePrefab;

    /// <summary>
    /// Switched from outside through FreeMode and read only by PrepareSpell.
    /// </summary>
    private bool _freeMode = false;

    /// <summary>
    /// One entry of the inspector-editable spell table; the constructor fills type, cooldown,
    /// duration, cost and effect, leaving effect2 at zero, the clips and prefab unset, and
    /// fxPosition at its default.
    /// </summary>
    [Serializable]
    /// Class defining what is a spell (only usefull to define spells in the inspector)
    public class Spell
    {
        /// type of the spell
        public TypeOfSpell type;
        /// time to wait before reuse
        public float cooldown;
        /// delay in the case of coroutines
        public float duration;
        /// cost of a cast
        [SerializeField]
        private int cost = 0;
        /// effectiveness in the case of magic effect
        public int effect;
        /// <summary>
        /// In this file only Sacrifice reads it, as a percentage of the memory's maximum life.
        /// </summary>
        public int effect2;

        /// prefab of the spell if it has one
        public GameObject fxPrefab;
        /// when you start using the spell
        public AudioClip clip01;
        /// optional
        public AudioClip clip02;

        /// this one is self explanatory
        private bool _inCooldown = false;

        public Vector3 fxPosition = new Vector3(20, 0, 10);

        public Spell(TypeOfSpell type_, float cooldown_, float duration_, int cost_, int effect_)
        {
            type = type_;
            cooldown = cooldown_;
            duration = duration_;
            cost = cost_;
            effect = effect_;
        }

        /// <summary>
        /// Set and cleared only by the manager's CooldownCoroutine.
        /// </summary>
        public bool InCooldown { get { return _inCooldown; } set { _inCooldown = value; } }

        public Vector3 FxPosition { get { return fxPosition; } set { fxPosition = value; } }

        /// <summary>
        /// Recomputed on every read by passing the stored base cost through the bonus pack
        /// manager's SpellCastingPrice adjustment, so the check and the charge in PrepareSpell each
        /// make their own call.
        /// </summary>
        public int Cost { get { return RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.SpellCastingPrice, cost); } }
    }

    /// sorted list of spells
    [SerializeField]
    private Spell[] _spellList = new Spell[] {
        new Spell(TypeOfSpell.FirstSpell,20.0f,5,10,0),
        new Spell(TypeOfSpell.CuddleTreatment,20.0f,0,10,10),
        new Spell(TypeOfSpell.Stillness,20.0f,4,10,0),
        new Spell(TypeOfSpell.Sacrifice,20.0f,10,10,0),
        new Spell(TypeOfSpell.BoostCollecting,20.0f,15,10,2),
        new Spell(TypeOfSpell.Swap,20.0f,0,10,60),
        new Spell(TypeOfSpell.Earthquake,20.0f,0,10,30),
        new Spell(TypeOfSpell.Flash,20.0f,0,10,30),
        new Spell(TypeOfSpell.FatalMemory,20.0f,10,10,5),
        new Spell(TypeOfSpell.Protection,20.0f,0,10,0)
    };

    /// delay before a spell takes effect
    [SerializeField]
    private float _delay = 2.5f;

    /// this one is for FOG
    [SerializeField]
    private float _fogVelocity = 1.0f;
    /// <summary>
    /// Fog altitude top currently applied; it starts at the initial top in Start and is the
    /// starting point of each interpolation.
    /// </summary>
    private float _currentDensity;
    /// <summary>
    /// Value the fog fades back to when the transparent-fog spell ends.
    /// </summary>
    private float _fogTop;

    /// <summary>
    /// Set by Stop; once true, LaunchSpell returns at once.
    /// </summary>
    private bool _stopped = false;

    /// earthquake
    [SerializeField]
    private int _earthquakeNbSimultaneousFX = 10;
    /// <summary>
    /// Seconds each pooled effect emits at one position before being parked again; also the extra
    /// time the camera keeps shaking after the last position starts.
    /// </summary>
    [SerializeField]
    private float _earthquakeIndividualDuration = 2.0f;
    /// <summary>
    /// Pool created in Start and reused round-robin by EarthquakeCoroutine; it stays null when no
    /// Earthquake-tagged object is found.
    /// </summary>
    private GameObject[] _earthquakeFX;
    private GameObject _earthquakeFXParent;
    /// list of all possible positions of the earthquake FXs
    private List<Vector3> _posList = new List<Vector3>();

    /// last spell
    private Spell _currentSpell;

    /// time for all spells
    private float[] _currentDurations = new float[10];

    /// for FATAL MEMORY
    private bool[] _spellsState = new bool[10];

    /// sacrifice a brave companion
    [SerializeField]
    private float _sacrificeSphereTravelDuration = 3;
    [SerializeField]
    private float _sacrificeSphereMaxHeight = 6;

    #endregion // attributes

    public static RALSAVO_SpellManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Returns the live array, not a copy, so callers see and can change the active flags.
    /// </summary>
    public bool[] SpellsState
    {
        get { return _spellsState; }
    }

    #region init
    void Awake()
    {
        _instance = this;

        //Debug...
        for (int i = 0; i < _spellList.Length; ++i)
        {
            // Lookups cast TypeOfSpell to int and index the table, so entry i must have type i; a
            // mismatch is only logged, not corrected.
            if (i != (int)_spellList[i].type)
                Debug.LogError("Wrong ordered spell " + i);
        }

        // _spellsState has a fixed length of 10, so this loop needs NbOfSpells to be at most 10.
        for (int i = 0; i < (int)TypeOfSpell.NbOfSpells; ++i)
        {
            _spellsState[i] = false;
        }
    }

    void Start()
    {
        InBoostCollecting = false;

        //fog
        _fogTop = VolumeFogEffect.Instance.InitialFogAltitudeTop;
        // Fog interpolation works on the altitude top value, starting from the scene's initial
        // setting.
        _currentDensity = _fogTop;

        //earthquake
        _earthquakeFXParent = new GameObject("EarthquakeFXs");
        GameObject tag = null;
        // Wrapped so an exception from FindGameObjectWithTag, such as for a tag that is not
        // defined, is handled like a missing object.
        try
        {
            tag = GameObject.FindGameObjectWithTag("Earthquake");
        }
        catch { }
        //no tag
        if (tag == null)
        {
            Debug.Log("Earthquake error - impossible de trouver le tag associe !");
            // Returning here leaves _posList empty, so EarthquakeCoroutine loops over no positions
            // and never touches the pool.
            return;
        }
        //stock possible positions
        foreach (Transform t in tag.transform)
        {
            // Each direct child of the tagged object marks one place where an earthquake effect
            // can appear.
            _posList.Add(t.position);
        }
        _earthquakeFX = new GameObject[_earthquakeNbSimultaneousFX];
        for (int i = 0; i < _earthquakeNbSimultaneousFX; ++i)
        {
            // Index 6 is the Earthquake entry given the order Awake checks; each copy starts
            // parked at OUT_OF_SPACE_POS.
            _earthquakeFX[i] = Instantiate(_spellList[6].fxPrefab, RALSAVO_GlobalEnums.OUT_OF_SPACE_POS, Quaternion.identity) as GameObject;
            _earthquakeFX[i].transform.parent = _earthquakeFXParent.transform;
            //get particle emitterS
            ParticleEmitter[] tmp = _earthquakeFX[i].GetComponentsInChildren<ParticleEmitter>();
            // Emission is switched off so pooled effects emit nothing until
            // LaunchEarthquakeFXCoroutine moves and enables them.
            foreach (ParticleEmitter t in tmp)
            {
                t.emit = false;
            }
        }
    }
    #endregion

    #region accessors

    /// <summary>
    /// These accessors take a raw index that must follow the TypeOfSpell order of the table.
    /// </summary>
    public bool InCooldown(int i)
    {
        return _spellList[i].InCooldown;
    }

    public int Cost(int i)
    {
        return _spellList[i].Cost;
    }

    public float Cooldown(int i)
    {
        return _spellList[i].cooldown;
    }

    public RALSAVO_SpellManager.Spell GetSpell(TypeOfSpell spellType_)
    {
        return _spellList[((int)spellType_)];
    }

    /// needed for boost collecting : mutual exclusion
    public bool InBoostCollecting
    {
        get;
        set;
    }

    public bool FreeMode
    {
        get { return _freeMode; }
        set { _freeMode = value; }
    }

    #endregion

    #region coroutines

    /// <summary>
    /// Started from PrepareSpell before the cast delay, so the cooldown counts from the accepted
    /// cast, not from when the effect applies.
    /// </summary>
    private IEnumerator CooldownCoroutine(Spell spell_)
    {
        spell_.InCooldown = true;
        RALSAVO_SpellCastingBar.Instance.StartButtonCooldown(spell_);
        yield return new WaitForSeconds(spell_.cooldown);
        spell_.InCooldown = false;
    }

    #endregion

    #region spell methods

    /// <summary>
    /// Do all spell "preparations" before calling we
    /// </summary>
    protected Spell PrepareSpell(TypeOfSpell type_)
    {
        Spell spell = _spellList[((int)type_)];
        // The cast is accepted in free mode or when the bonus-adjusted cost fits in current
        // energy; for example cost 10 passes with energy 10 and fails with energy 9.
        if ((_freeMode) || (spell.Cost <= RALSAVO_LevelManager.Instance.Energy))
        {
            StartCoroutine(CooldownCoroutine(spell));

            RALSAVO_ModeSelector.Instance.InactivateCreationButtons();
            // Energy is charged in free mode too, since only the check above is skipped.
            RALSAVO_LevelManager.Instance.Energy -= spell.Cost;

            // A Unity object tests false when absent or destroyed, so the level character is
            // notified only when present.
            if (RALSAVO_WilliamLevel.Instance)
                RALSAVO_WilliamLevel.Instance.Spell();

            return spell;
        }
        else
        {
            // Null tells LaunchSpell to skip the effect; nothing is charged and no cooldown
            // starts.
            return null;
        }
    }
    /// Launch the spell (second method, which uses spell's name).
    public void LaunchSpell(TypeOfSpell type_)
    {
        if (_stopped)
            return;

        Spell spell = PrepareSpell(type_);

        if (spell != null)
        {//the ok one
            Debug.Log("Launch " + type_);
            // The effect itself starts after _delay seconds inside LaunchSpellCoroutine.
            StartCoroutine(LaunchSpellCoroutine(spell));
        }

        // The bars are disabled even when the spell was refused for lack of energy; they are
        // re-enabled only once RALSAVO_WilliamLevel reports Available.
        RALSAVO_CompanionCreationBar.Instance.buttonsAreDisable = true;
        RALSAVO_SpellCastingBar.Instance.buttonsAreDisable = true;
        StartCoroutine(WaitForWilliamCoroutine());
    }

    /// forcer Boulette a attendre avant de pouvoir reinvoquer quelqu'un
    private IEnumerator WaitForWilliamCoroutine()
    {
        // Like PrepareSpell, does not wait when RALSAVO_WilliamLevel.Instance does not exist.
        while (RALSAVO_WilliamLevel.Instance && !RALSAVO_WilliamLevel.Instance.Available)
        {
            // Polls once per frame until the level character reports Available.
            yield return null;
        }
        RALSAVO_CompanionCreationBar.Instance.buttonsAreDisable = false;
        RALSAVO_SpellCastingBar.Instance.buttonsAreDisable = false;
    }

    /// Launch the spell (first method, which uses spell's object)
    public IEnumerator LaunchSpellCoroutine(Spell spell_)
    {
        // Energy and cooldown were already handled in PrepareSpell; this coroutine only waits and
        // applies the effect.
        yield return new WaitForSeconds(_delay);
        //challenges
        if (RALSAVO_ChallengeManager.Instance)
            RALSAVO_ChallengeManager.Instance.LaunchSpell(spell_.type);
        RALSAVO_LevelData.Instance.NbLaunchedSpells++;

        int numSpell = (int)spell_.type;
        if (spell_.clip01)
            CYREVIO_Mgr.Sound.Play(spell_.clip01, audio);

        // Overwritten on each cast, so it holds whichever spell reached this point last; the fog
        // coroutine receives it as its argument.
        _currentSpell = spell_;

        switch (spell_.type)
        {
            case TypeOfSpell.FirstSpell:
                // Resetting elapsed time and restarting the fog coroutine by name gives a recast
                // the full duration; the string form lets StopCoroutine find the earlier run.
                _currentDurations[numSpell] = 0.0f;
                StopCoroutine("TransparentFogCoroutine");
                StartCoroutine("TransparentFogCoroutine", _currentSpell);
                break;
            case TypeOfSpell.CuddleTreatment:
                // effect is a percentage, so the default 10 becomes 0.1 passed to each companion's
                // Care.
                float lifePercent = spell_.effect * 0.01f;
                // Challenge entries 14 and 15 are reached only when
                // RALSAVO_ChallengeManager.Instance exists, like the check a few lines above.
                if (RALSAVO_ChallengeManager.Instance)
                    RALSAVO_ChallengeManager.Instance.Challenges[14].Progress();
                foreach (RALSAVO_BasicCompanion companion in RALSAVO_LevelManager.Instance.CompanionsList)
                {
                    if (null != companion)
                        companion.Care(lifePercent, false);
                }
                break;
            case TypeOfSpell.Stillness:
                // The sound coroutine and the freeze run side by side; shadows inside the fog
                // while fog is enabled are not frozen.
                StartCoroutine(StillnessCoroutine(spell_));
                foreach (RALSAVO_BasicShadow shadow in RALSAVO_LevelManager.Instance.EnemiesList)
                {
                    if (null != shadow)
                    {
                        if (!(shadow.InTheFog && RALSAVO_LevelManager.Instance.FogEnable))
                            shadow.Stillness(spell_.duration);
                    }
                }
                break;
            case TypeOfSpell.Sacrifice:
                // effect is read as a percentage, so 25 would give 0.25 to each companion's
                // Sacrifice.
                float sacrificeCompanionPercent = spell_.effect / 100.0f;
                bool atLeastACompanion = false;
                // ToArray copies the list, so the loop is not affected if a companion's Sacrifice
                // changes the level's list.
                RALSAVO_BasicCompanion[] companionsTab = RALSAVO_LevelManager.Instance.CompanionsList.ToArray();
                List<RALSAVO_SacrificeSphere> sphereList = new List<RALSAVO_SacrificeSphere>();
                if (RALSAVO_ChallengeManager.Instance)
                    RALSAVO_ChallengeManager.Instance.Challenges[15].Progress();
                for (int i = 0; i < companionsTab.Length; ++i)
                {
                    // Companions still being built are skipped and get no sphere.
                    if (companionsTab[i] != null && !companionsTab[i].Building)
                    {
                        atLeastACompanion = true;
                        companionsTab[i].Sacrifice(sacrificeCompanionPercent, spell_.fxPrefab);
                        RALSAVO_SacrificeSphere sphere = Instantiate(_sacrificeSpherePrefab) as RALSAVO_SacrificeSphere;
                        // Each sphere starts at the companion's position raised by its Height.
                        sphere.transform.position = companionsTab[i].transform.position + new Vector3(0, companionsTab[i].Height, 0);
                        sphere.Duration = _sacrificeSphereTravelDuration;
                        sphere.MaxHeight = _sacrificeSphereMaxHeight;
                        sphereList.Add(sphere);
                    }
                }
                // Without any eligible companion no coroutine runs, so the memory gains no life
                // from this cast.
                if (atLeastACompanion)
                    StartCoroutine(SacrificeCoroutine(spell_, sphereList));
                break;
            case TypeOfSpell.BoostCollecting:
                foreach (RALSAVO_BasicCompanion companion in RALSAVO_LevelManager.Instance.CompanionsList)
                {
                    // Collectors present at cast time get effect as their modifier, 2 with the
                    // default table.
                    if (companion is RALSAVO_Collector)
                        (companion as RALSAVO_Collector).CollectingModifier = spell_.effect;
                }
                foreach (RALSAVO_Collect collect in RALSAVO_LevelManager.Instance.CollectPointsList)
                {
                    collect.Boost(true);
                }
                this.InBoostCollecting = true;

                // Recasting resets elapsed time and restarts the coroutine by name, so the boost
                // lasts a full duration from the latest cast.
                _currentDurations[numSpell] = 0.0f;
                StopCoroutine("BoostCollectingCoroutine");
                _spellsState[numSpell] = true;
                StartCoroutine("BoostCollectingCoroutine", spell_);
                break;
            case TypeOfSpell.Swap:
                // Adds effect directly, 60 with the default table.
                RALSAVO_LevelManager.Instance.LightResources += spell_.effect;
                //HUD effect : yellow counter is incrementing
                RALSAVO_HUDController.Instance.ShowIncrementCounter(spell_.effect);
                break;
            case TypeOfSpell.Earthquake:
                // Damage ticks and visual effects run as two independent coroutines.
                StartCoroutine(EarthquakeDamageCoroutine(spell_));
                StartCoroutine(EarthquakeCoroutine(spell_));
                break;
            case TypeOfSpell.Flash:
                foreach (RALSAVO_BasicShadow shadow in RALSAVO_LevelManager.Instance.EnemiesList)
                {
                    if (null != shadow)
                    {
                        if (!(shadow.InTheFog && RALSAVO_LevelManager.Instance.FogEnable))
                            shadow.AddDirectLightDamage(spell_.effect);
                    }
                }
                // The boss loses the same amount directly from Life, with no fog check.
                if (RALSAVO_BasicBoss.Instance)
                    RALSAVO_BasicBoss.Instance.Life -= spell_.effect;

                CYREVIO_CameraTD.Instance.animation.Play("FLASH");
                break;
            case TypeOfSpell.FatalMemory:
                // The modifier is set on every cast, even when the timer coroutine is already
                // running.
                RALSAVO_Memory.Instance.LightZoneDamagesModifier = spell_.effect;

                _currentDurations[numSpell] = 0.0f;
                // When the spell is already active, the reset above extends the running coroutine
                // instead of starting a second one.
                if (!_spellsState[numSpell])
                {
                    _spellsState[numSpell] = true;
                    StartCoroutine(FatalMemoryCoroutine(spell_));
                }
                break;
            case TypeOfSpell.Protection:
                // Works like Fatal Memory: a recast restarts the count, and only the first cast
                // applies bubbles because ProtectionCoroutine calls Protect only at its start.
                _currentDurations[numSpell] = 0.0f;
                if (!_spellsState[numSpell])
                {
                    _spellsState[numSpell] = true;
                    StartCoroutine(ProtectionCoroutine(spell_));
                }
                break;
            default:
                break;
        }
        // Counted per type once the effect is applied, whether or not it found any target.
        RALSAVO_LevelManager.Instance.NumberOfSpells[(int)spell_.type]++;
    }


    public void LaunchTransparentFog()
    {
        LaunchSpell(TypeOfSpell.FirstSpell);
    }
    private IEnumerator TransparentFogCoroutine(Spell spell_)
    {
        // Stopping TransparentFogCoroutine does not stop the interpolation it started, so that one
        // is stopped here by name before a new fade begins.
        StopCoroutine("InterpolateFogDensityCoroutine");

        int spellNum = (int)spell_.type;
        float duration = spell_.duration;

        //fog density decreasing...
        yield return StartCoroutine("InterpolateFogDensityCoroutine", 0.0f);

        // Fog is marked off only once density reaches zero, so Stillness, Flash and Earthquake
        // still skip fogged shadows during the fade.
        RALSAVO_LevelManager.Instance.FogEnable = false;
        //wait duration...
        while (_currentDurations[spellNum] < duration)
        {
            // Counts up from the value LaunchSpellCoroutine reset, so a recast lengthens the clear
            // period.
            _currentDurations[spellNum] += Time.deltaTime;
            yield return null;
        }
        RALSAVO_LevelManager.Instance.FogEnable = true;
        if (spell_.clip02)
            CYREVIO_Mgr.Sound.Play(spell_.clip02, audio);
        //fog density increasing...
        yield return StartCoroutine("InterpolateFogDensityCoroutine", _fogTop);

        _spellsState[spellNum] = false;
    }

    /// for the fog
    private IEnumerator InterpolateFogDensityCoroutine(float wantedDensity_)
    {
        // Each call starts from whatever density was last reached, so an interrupted fade
        // continues from there.
        float startDensity = _currentDensity;
        float fogInterpTime = 0;
        while (_currentDensity != wantedDensity_)
        {
            fogInterpTime += Time.deltaTime * _fogVelocity;
            // SmoothStep clamps its parameter, so once fogInterpTime reaches 1 the density equals
            // the target and the loop ends; with _fogVelocity 1 that takes about one second.
            _currentDensity = Mathf.SmoothStep(startDensity, wantedDensity_, fogInterpTime);
            // Update the fog
            VolumeFogEffect.Instance.FogAltitudeTop = _currentDensity;
            yield return null;
        }
    }

    public void LaunchCuddleTreatment()
    {
        LaunchSpell(TypeOfSpell.CuddleTreatment);
    }

    public void LaunchStillness()
    {
        LaunchSpell(TypeOfSpell.Stillness);
    }

    private IEnumerator StillnessCoroutine(Spell spell_)
    {//wait for the first sound's end to play this one right after
        // Waits for the launch clip started in LaunchSpellCoroutine to finish on this AudioSource.
        while (audio.isPlaying)
            yield return null;
        if (spell_.clip02)
            CYREVIO_Mgr.Sound.Play(spell_.clip02, audio, true);
        // Subtracting clip01's length keeps the total near duration: duration 4 with a 1.5 second
        // clip01 waits 2.5 seconds before audio stops. clip01 must be assigned for Stillness.
        yield return new WaitForSeconds(spell_.duration - spell_.clip01.length);
        audio.Stop();
    }

    public void LaunchSacrifice()
    {
        LaunchSpell(TypeOfSpell.Sacrifice);
    }

    private IEnumerator SacrificeCoroutine(Spell spell_, List<RALSAVO_SacrificeSphere> sphereList_)
    {
        // Spheres are launched half a second after the companions start their sacrifice.
        yield return new WaitForSeconds(0.5f);
        foreach (RALSAVO_SacrificeSphere sphere in sphereList_)
        {
            sphere.Launch();
        }

        yield return new WaitForSeconds(_sacrificeSphereTravelDuration);

        // effect2 is a percentage of the memory's MaxLife, rounded: effect2 20 with MaxLife 500
        // adds 100.
        RALSAVO_Memory.Instance.AddSacrificeLife(Mathf.RoundToInt((spell_.effect2 / 100.0f) * RALSAVO_Memory.Instance.MaxLife));
    }

    public void LaunchBoostCollecting()
    {
        LaunchSpell(TypeOfSpell.BoostCollecting);
    }

    private IEnumerator BoostCollectingCoroutine(Spell spell_)
    {
        int spellNum = (int)spell_.type;
        //wait duration...
        while (_currentDurations[spellNum] < spell_.duration)
        {
            _currentDurations[spellNum] += Time.deltaTime;
            yield return null;
        }
        foreach (RALSAVO_BasicCompanion companion in RALSAVO_LevelManager.Instance.CompanionsList)
        {
            // Destroyed entries are skipped; every collector found is reset to the neutral
            // modifier 1.
            RALSAVO_Collector collector = companion ? companion.GetComponent<RALSAVO_Collector>() : null;
            if (null != collector)
                collector.CollectingModifier = 1.0f;
        }
        foreach (RALSAVO_Collect collect in RALSAVO_LevelManager.Instance.CollectPointsList)
        {
            collect.Boost(false);
        }
        this.InBoostCollecting = false;
        _spellsState[spellNum] = false;
    }

    public void LaunchSwap()
    {
        LaunchSpell(TypeOfSpell.Swap);
    }

    public void LaunchEarthquake()
    {
        LaunchSpell(TypeOfSpell.Earthquake);
    }

    public void LaunchFlash()
    {
        LaunchSpell(TypeOfSpell.Flash);
    }

    public void LaunchFatalMemory()
    {
        LaunchSpell(TypeOfSpell.FatalMemory);
    }

    private IEnumerator FatalMemoryCoroutine(Spell spell_)
    {
        int spellNum = (int)spell_.type;
        //wait duration...
        while (_currentDurations[spellNum] < spell_.duration)
        {
            _currentDurations[spellNum] += Time.deltaTime;
            yield return null;
        }
        // 1.0 is the neutral modifier restored at the end of the duration.
        RALSAVO_Memory.Instance.LightZoneDamagesModifier = 1.0f;
        _spellsState[spellNum] = false;
    }

    public void LaunchProtection()
    {
        LaunchSpell(TypeOfSpell.Protection);
    }

    private IEnumerator ProtectionCoroutine(Spell spell_)
    {
        int spellNum = (int)spell_.type;
        foreach (RALSAVO_BasicCompanion companion in RALSAVO_LevelManager.Instance.CompanionsList)
        {
            if (null != companion)//prefab of protective bubble
                companion.Protect(spell_.fxPrefab);
        }
        //wait duration...
        while (_currentDurations[spellNum] < spell_.duration)
        {
            _currentDurations[spellNum] += Time.deltaTime;
            yield return null;
        }
        // Protection is cleared on every companion in the list at the end, including ones added
        // after the bubbles were given.
        foreach (RALSAVO_BasicCompanion companion in RALSAVO_LevelManager.Instance.CompanionsList)
        {
            if (null != companion)
                companion.Protected = false;
        }
        _spellsState[spellNum] = false;
    }

    private IEnumerator EarthquakeDamageCoroutine(Spell spell_)
    {
        float timer = 0;
        // Integer damage per second: effect 30 over duration 0 is dealt whole in one tick, while
        // effect 30 over 4 seconds gives FloorToInt(7.5) = 7 per tick. Fractions are dropped, so
        // the total dealt can be below effect.
        int damageTick = spell_.duration > 0 ? Mathf.FloorToInt(spell_.effect / spell_.duration) : spell_.effect;
        // The check comes before each one-second wait, so damage lands floor(duration)+1 times:
        // duration 4 gives five ticks of 7, and duration 0 a single tick of the full effect.
        while (timer <= spell_.duration)
        {
            yield return new WaitForSeconds(1);
            timer++;
            foreach (RALSAVO_BasicShadow shadow in RALSAVO_LevelManager.Instance.EnemiesList)
            {
                if (null != shadow)
                {
                    if (!(shadow.InTheFog && RALSAVO_LevelManager.Instance.FogEnable))
                        shadow.AddPhysicalDamage(damageTick);
                }
            }
            if (RALSAVO_BasicBoss.Instance)
                RALSAVO_BasicBoss.Instance.Armor -= damageTick;
        }
    }

    private IEnumerator EarthquakeCoroutine(Spell spell_)
    {
        // The shared list is shuffled in place, so each quake visits the positions in a new order.
        Shuffle(_posList);
        CYREVIO_CameraTD.Instance.ShakeIntensity = 1.0f;
        CYREVIO_CameraTD.Instance.ShakeOn = true;
        int cpt = 0;
        foreach (Vector3 pos in _posList)
        {
            StartCoroutine(LaunchEarthquakeFXCoroutine(cpt, pos));
            cpt++;
            // cpt wraps over the pool, so with more positions than pooled effects an instance
            // still emitting is moved to its new position on reuse.
            if (cpt >= _earthquakeFX.Length)
                cpt = 0;
            // Spacing is duration split across positions, capped at 0.5 seconds: 10 seconds over
            // 40 positions gives 0.25.
            yield return new WaitForSeconds(Mathf.Min(0.5f, spell_.duration / _posList.Count));
        }
        // Keeps shaking until the last started effect has finished.
        yield return new WaitForSeconds(_earthquakeIndividualDuration);
        CYREVIO_CameraTD.Instance.ShakeOn = false;
    }

    private IEnumerator LaunchEarthquakeFXCoroutine(int cpt_, Vector3 pos_)
    {
        ParticleEmitter[] emitters = _earthquakeFX[cpt_].GetComponentsInChildren<ParticleEmitter>();
        _earthquakeFX[cpt_].transform.position = pos_;
        foreach (ParticleEmitter emit in emitters)
            emit.emit = true;
        yield return new WaitForSeconds(_earthquakeIndividualDuration);
        foreach (ParticleEmitter emit in emitters)
            emit.emit = false;
        // Parked out of view until its next use.
        _earthquakeFX[cpt_].transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
    }

    #endregion

    #region tools

    /// <summary>
    /// Orders two vectors by x alone, ascending; y and z are ignored.
    /// </summary>
    private static int CompareXDist(Vector3 v1, Vector3 v2)
    {
        return v1.x.CompareTo(v2.x);
    }


    private void Shuffle(IList<Vector3> list_)
    {
        System.Random rng = new System.Random();
        int n = list_.Count;
        while (n > 1)
        {
            n--;
            // k is drawn from 0 to n inclusive, so an element may stay in place, which gives every
            // order an equal chance.
            int k = rng.Next(n + 1);
            Vector3 value = list_[k];
            list_[k] = list_[n];
            list_[n] = value;
        }
    }

    /// <summary>
    /// Stopping all coroutines also ends cooldowns and timed effects before their closing steps
    /// run, so flags and modifiers keep whatever values they had at this moment.
    /// </summary>
    public void Stop()
    {
        audio.Stop();
        CYREVIO_CameraTD.Instance.ShakeOn = false;
        StopAllCoroutines();
        this.enabled = false;
        _stopped = true;
    }
    #endregion
}
