/*
 * A tutorial arrow that, while shown and unpaused, bobs along its own up axis around a base
 * position. It is timed with real time, so Time.timeScale does not affect it, and it is parked at
 * a far point while hidden. Appear adds it to the game's pausable list and Disappear removes it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoArrow")]
public class RALSAVO_TutoArrow : MonoBehaviour, CYREVIO_IPausableObject
{
    private Vector3 _position;
    private bool _enabled;

    private float _speed;
    private float _height;

    private Vector3 _outOfSpace = new Vector3(1000, 1000, 1000);
    private bool _paused; // Is in a pause state?

    private float _timeAtLastFrame;
    private float _timeAtCurrentFrame;
    private float _progressTime;

    private void Awake()
    {
        // Start unpaused
        _paused = false;

        Disappear();

        _timeAtLastFrame = Time.realtimeSinceStartup;
    }
	
	public void Update()
    {
        // The previous reading shifts into the last-frame slot on every frame, but elapsed time
        // builds up only while the arrow is active, so the bob resumes from its phase when
        // unpaused.
        _timeAtLastFrame = _timeAtCurrentFrame;
        _timeAtCurrentFrame = Time.realtimeSinceStartup;

        if (_enabled && !_paused)
        {
            _progressTime += _timeAtCurrentFrame - _timeAtLastFrame;
            // The offset is sin(t·speed)·height along up; for example, a height of 0.5 swings the
            // arrow between 0.5 below and 0.5 above _position.
            transform.position = _position + Mathf.Sin(_progressTime * _speed) * _height * transform.up;
        }
    }

    public void Appear(Vector3 position_, float scale_, float rotationZ_, float speed_, float height_)
    {
        CYREVIO_Mgr.Game.AddToPausableList(this);
        _enabled = true;
        _position = position_;
        transform.localScale = new Vector3(scale_, scale_, scale_);
        transform.localRotation = Quaternion.Euler(0, 0, rotationZ_);
        _speed = speed_;
        _height = height_;
    }

    public void Disappear()
    {
        // Game is checked because Disappear also runs from Awake.
        if (CYREVIO_Mgr.Game)
            CYREVIO_Mgr.Game.RemoveFromPausableList(this);
        _enabled = false;
        transform.position = _outOfSpace;
    }

    public void Pause(bool state_)
    {
        _paused = state_;
    }

    public int Layer
    {
        set
        {
            gameObject.layer = value;
            // Enumerating a transform visits only its direct children, so deeper descendants keep
            // their layer.
            foreach (Transform child in transform)
                child.gameObject.layer = value;
        }
    }
}
