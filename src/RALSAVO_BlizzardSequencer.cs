/*
 * Runs a sequence of blizzards that show a particle and shader effect and freeze a random share of
 * the activable companions. Awake spawns the effect object hidden and picks up the two sound
 * sources. Unless `_activableButNotTimed` is set, Start waits for Launch and then calls
 * LaunchBlizzard once per entry of `_blizzardStartDelays`. Each LaunchBlizzard call starts the
 * effect coroutine and the freeze coroutine side by side, without waiting for them. The fade
 * coroutine then ramps the shader alpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer;


/// A part of managing the blizzard FX (appear/freeze@companions and disappears)
[AddComponentMenu("Scripts/InteractiveObjects/RALSAVO_BlizzardSequencer")]
public class RALSAVO_BlizzardSequencer : MonoBehaviour
{
    [SerializeField] protected GameObject _blizzardFXPrefab;
    [SerializeField] protected float _blizzardFXDuration;
    [SerializeField] protected Vector3 _blizzardFXPosition;
    [SerializeField] protected float _freezeDelay;
    [SerializeField] protected float _unfreezeDelay;
    /// <summary>
    /// When true, Start ends at once and LaunchBlizzard skips its delay, so blizzards only happen
    /// when other code calls LaunchBlizzard directly.
    /// </summary>
    [SerializeField] protected bool _activableButNotTimed;
    /// <summary>
    /// Bounds of the random share of activable companions that stay frozen; FreezeCoroutine clamps
    /// the draw to 0..1.
    /// </summary>
    [SerializeField] private float _randomMinFactor = 0.4f;
    [SerializeField] private float _randomMaxFactor = 0.6f;
    /// <summary>
    /// Freeze duration range in seconds; if the max is 0 or equals the min, every frozen companion
    /// gets exactly the max.
    /// </summary>
    [SerializeField] private float _freezeMinDuration = 10;
    [SerializeField] private float _freezeMaxDuration = 15;
    [SerializeField] private int _nbClics = 10;
    /// <summary>
    /// Start runs one blizzard per element, and each element is the wait in seconds before that
    /// blizzard, read through `_blizzardCounter`.
    /// </summary>
    [SerializeField] private float[] _blizzardStartDelays;

    bool _isLaunched;
    GameObject _gaoFX = null;
    ParticleEmitter _emitter = null;
    MeshRenderer _renderer = null;
    AudioSource _audioSourceBlizzard = null;
    AudioSource _audioSourceIceBlock = null;
    uint _blizzardCounter = 0;
    /// <summary>
    /// Assigned in Awake, so if several sequencers exist, Instance returns the one that woke last.
    /// </summary>
    static RALSAVO_BlizzardSequencer _instance = null;
    public static RALSAVO_BlizzardSequencer Instance
    {
        get
        {
            return _instance;
        }
    }

    public float UnfreezeDelay
    {
        get
        {
            return _unfreezeDelay;
        }
    }

    void Awake()
    {
        _instance = this;
        
        //Blizzard FX
        if (_blizzardFXPrefab)
        {
            _gaoFX = (GameObject)Instantiate(_blizzardFXPrefab, _blizzardFXPosition, Quaternion.identity);
            _emitter = _gaoFX.GetComponentInChildren<ParticleEmitter>();
            _renderer = _gaoFX.GetComponentInChildren<MeshRenderer>();
            // The effect starts hidden, with the emitter off and alpha 0, so the first fade-in
            // rises from 0.
            _emitter.emit = false;
            _renderer.material.SetFloat("_blizzard_alpha", 0);
        }
        //-- Sound
        AudioSource[] sources = GetComponents<AudioSource>();
        // Requires at least two AudioSource components on this object: the blizzard sound first
        // and the ice block sound second.
        _audioSourceBlizzard = sources[0];
        _audioSourceIceBlock = sources[1];
    }

    public IEnumerator Start()
    {
        // Init
        _isLaunched = false;

        if (_activableButNotTimed)
        {
            yield break;
        }

        // Initial wait before launching blizzard...
        while (!_isLaunched)
        {
            // Polls once per frame until Launch sets the flag.
            yield return null;
        }
        
        // Now, launch blizzard...
        while (_blizzardCounter < _blizzardStartDelays.Length)
        {
            // LaunchBlizzard increments `_blizzardCounter`, so this loop runs once per delay
            // entry; the effect and freeze coroutines are not awaited, so a short delay lets
            // blizzards overlap.
            yield return StartCoroutine(LaunchBlizzard());
        }
    }

    public void Launch()
    {
        _isLaunched = true;
    }

    public IEnumerator LaunchBlizzard()
    {
        //wait if not activable but timed
        if (!_activableButNotTimed)
        {
            yield return new WaitForSeconds(_blizzardStartDelays[_blizzardCounter]);
        }
        // Tuto
        if( !CYREVIO_Mgr.Profile.BlizzardTipsPlayed && _blizzardCounter > 0)
        {
            // The tip appears only from the second blizzard onward, and the profile flag keeps it
            // to once.
            CYREVIO_Mgr.Tips.Show("TUTO_ID047", 7);
            CYREVIO_Mgr.Profile.BlizzardTipsPlayed = true;
        }
        StartCoroutine(BlizzardFXCoroutine());
        StartCoroutine(FreezeCoroutine());

        // The counter rises after the wait, so the next call reads the next delay entry.
        _blizzardCounter++;
    }

    private bool isNotActivable(RALSAVO_BasicCompanion companion)
    {
        return !companion.Activable;
    }

    IEnumerator FreezeCoroutine()
    {
        yield return new WaitForSeconds(_freezeDelay);
        // Works on a copy so the removals below leave the level's list untouched.
        List<RALSAVO_BasicCompanion> list = new List<RALSAVO_BasicCompanion>(RALSAVO_LevelManager.Instance.CompanionsList);

        //remove all companions who are not active
        list.RemoveAll(isNotActivable);

        // Example: with 10 activable companions and a draw of 0.4, floor(10 × 0.6) = 6 are removed
        // at random and 4 freeze, so the drawn factor is roughly the share that freezes.
        int nbToRemove = Mathf.FloorToInt(list.Count * (1 - Mathf.Clamp01(UnityEngine.Random.Range(_randomMinFactor, _randomMaxFactor))));
        for (int i = 0; i < nbToRemove; i++)
        {
            list.RemoveAt(UnityEngine.Random.Range(0, list.Count));
        }
        if( list.Count > 0 )
        {
            CYREVIO_Mgr.Sound.Play(_audioSourceIceBlock);
        }
        if(_freezeMaxDuration == 0 || _freezeMinDuration == _freezeMaxDuration )
        {
            foreach (RALSAVO_BasicCompanion companion in list)
            {
                companion.Freeze(_freezeMaxDuration, _nbClics);
            }
        }
        else
        {
            foreach (RALSAVO_BasicCompanion companion in list)
            {
                companion.Freeze(UnityEngine.Random.Range(_freezeMinDuration, _freezeMaxDuration), _nbClics);
            }
        }
    }

    IEnumerator BlizzardFXCoroutine()
    {
        if (_gaoFX)
        {
            _emitter.emit = true;
            StartCoroutine( BlizzardAlphaCoroutine( true ) );
            CYREVIO_Mgr.Sound.Play(_audioSourceBlizzard);
            yield return new WaitForSeconds(_blizzardFXDuration);
             _emitter.emit = false;
             StartCoroutine( BlizzardAlphaCoroutine( false ) );
         }
    }
    IEnumerator BlizzardAlphaCoroutine( bool enable_ )
    {
        float alpha = _renderer.material.GetFloat("_blizzard_alpha");
        if( enable_ )
        {
            while(alpha < 1)
            {
                // The value grows by one physics step per fixed update, so a full fade takes about
                // one second; the final value can pass 1 (or 0 below) by up to one step.
                alpha += Time.fixedDeltaTime;
                _renderer.material.SetFloat("_blizzard_alpha", alpha);
                yield return new WaitForFixedUpdate();
            }
        }
        else
        {
            while(alpha > 0)
            {
                alpha -= Time.fixedDeltaTime;
                _renderer.material.SetFloat("_blizzard_alpha", alpha);
                yield return new WaitForFixedUpdate();
            }
        }
    }

    void OnDestroy()
    {
        if (_gaoFX)
        {
            // The effect object was instantiated without a parent, so it must be removed here
            // along with the sequencer.
            Destroy(_gaoFX);
        }
    }
}
