/*
 * Moves the camera from FixedUpdate in one of two modes: following a target kept inside a fixed
 * rectangle, or shaking around a stored rest position while the _shake timer is positive. Awake
 * fills in the transform and camera from the same GameObject if they were not assigned and
 * publishes the instance through the static S. OnEnable then records the rest position and field
 * of view, so it depends on Awake having filled those references first. setTarget and dontFollow
 * switch between the modes, and UpdatePosition animates the field of view through DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class CameraShake : MonoBehaviour {

    /// <summary>
    /// Remaining shake time; setting any positive value starts a shake on the next FixedUpdate when
    /// not following, and it counts down by deltaTime times _decreaseFactor.
    /// </summary>
    public float _shake;    //抖动时间
    [SerializeField]
    private float _shakeAmount = 0.7f;      //抖动数值
    [SerializeField]
    private float _decreaseFactor = 1.0f;   //速度
    [SerializeField]
    private Transform _camTransform;    //相机位置
    [SerializeField]
    private Camera _camera;             //相机

    private Vector3 _originalPos;       //原始位置
    private float _originalFov;           //原始size

    /// <summary>
    /// Holds whichever instance ran Awake last.
    /// </summary>
    public static CameraShake S;
    float damping = 5f;
    Rect rect;

    Transform target;
    bool isFollow = false;
    float offsetX;
    Vector3 wantedPosition;

    void Awake()
    {
        if (_camTransform == null)
        {
            _camTransform = GetComponent(typeof(Transform)) as Transform;
        }
        if (_camera == null)
        {
            _camera = GetComponent<Camera>();
        }
        S = this;
    }

    // Use this for initialization
    void OnEnable () {
        _originalPos = _camTransform.localPosition;     //初始化transform
        _originalFov = _camera.fieldOfView;
        // Follow clamp area in world units: x from -40 to 40 and y from 7 to 31 (7 + 24).
        rect = new Rect(-40, 7, 80, 24);
    }

    void Start () {
        
    }

    void OnDestroy() {
    }

    public void setTarget(Transform tar,float _offsetX = 15f)
    {
        // The call is ignored unless GameManager.S.isCameraFollow is true, so the follow state
        // stays as it was; z is fixed to the rest depth so following only moves x and y.
        if (GameManager.S.isCameraFollow)
        {
            target = tar;
            isFollow = true;
            offsetX = _offsetX;
            wantedPosition.z = _originalPos.z;
        }
    }

    public void dontFollow()
    {
        target = null;
        isFollow = false;
    }

    public void resetPos()
    {
        transform.localPosition = _originalPos;
    }

    void FixedUpdate()
    {
        if (isFollow)
        {
            // In follow mode with no target the camera simply holds still, and no shake runs
            // either.
            if (target == null)
            {
                return;
            }

            Vector2 pos = new Vector2(target.position.x, target.position.y);

            // Example: a target at (50, 3) is clamped to (40, 7), and with the default offset of
            // 15 the camera aims for x 55, y 7.
            if(pos.y < rect.y)
            {
                pos.y = rect.y;
            }
            if (pos.y > rect.yMax)
            {
                pos.y = rect.yMax;
            }
            if (pos.x < rect.x)
            {
                pos.x = rect.x;
            }
            if (pos.x > rect.xMax)
            {
                pos.x = rect.xMax;
            }

            wantedPosition.x = pos.x + offsetX;
            wantedPosition.y = pos.y;

            // The Lerp factor is deltaTime times 5, so each step covers that fraction of the
            // remaining distance; with a 0.02 s fixed step the camera closes 10% of the gap per
            // tick.
            transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * damping);
        }
        else
        {
            if (_shake > 0)
            {
                // Offsets the rest position by a random point inside a sphere of radius
                // _shakeAmount, in local space.
                _camTransform.localPosition = _originalPos + UnityEngine.Random.insideUnitSphere * _shakeAmount;
                _shake -= Time.deltaTime * _decreaseFactor;
            }
            else
            {
                // Clamps the timer to exactly 0 and snaps back to the rest position, which also
                // happens every tick while idle.
                _shake = 0.0f;
                _camTransform.localPosition = _originalPos;
            }
        }
        
    }

    public void ResetData() {
        // Overwrites the stored rest values with fixed ones, so later shakes, resetPos and
        // GetScalePercent all use these values.
        _originalFov = 54f;
        _camera.fieldOfView = _originalFov;
        _originalPos = new Vector3 (0, 5.31f, -30.72f);
        _camera.transform.position = _originalPos;
    }

    public void AdjustCameraSize(bool isRelease,bool isZoom = true)
    {
    }

    public float GetScalePercent()
    {
        // Fractional change from the rest field of view, e.g. 56.7 against a rest value of 54
        // gives 0.05.
        return (_camera.fieldOfView - _originalFov) / _originalFov;
    }

    public void UpdatePosition(float pos,bool isReset = false,bool isOver = false)
    {
        // Unless the round is over, pos is clamped to the range -0.9 to 0.9.
        if (!isOver)
        {
            if (pos > 0.9f)
            {
                pos = 0.9f;
            }
            else if (pos < -0.9f)
            {
                pos = -0.9f;
            }
        }

        // isReset takes priority over isOver; only one tween is started per call.
        if (isReset)
        {
            _camera.DOFieldOfView(54f,0.1f);

        }
        else if (isOver)
        {
            _camera.DOFieldOfView(45f,0.5f).SetDelay(0.5f);
        }
        else
        {
            // Each qualifying call widens the field of view by 0.05 over 0.2 s, measured from the
            // current value, so repeated calls accumulate.
            if (Mathf.Abs(pos) < Mathf.Abs(_originalPos.x))
            {
                _camera.DOFieldOfView(_camera.fieldOfView + 0.05f, 0.2f);
            }
            
        }
    }

}
