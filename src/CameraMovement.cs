/*
 * Free-flying player camera with a short intro glide and two screen-shake modes. For the first 1.5
 * s, Update eases the camera toward StartPos. After that, damped joystick axes move it inside a
 * clamped box and turn it in yaw and pitch. CameraShake and CameraShakeMelee start the blast and
 * melee shakes, which jitter the local position around originalPos until their durations run out.
 */
#region

using UnityEngine;

#endregion

public class CameraMovement : MonoBehaviour
{
    public static CameraMovement Instance { get; private set; }

    public float MoveSpeed = 1f;
    public float RotateSpeed = 1f;
    public float DampTime = 3f;
    private float MoveX;
    private float MoveY;
    private float tempMoveX;
    private float tempMoveY;
    private float LookX;
    private float LookY;
    private float tempLookX;
    private float tempLookY;
    
    public float xMinLimit;
    public float xMaxLimit;
    public float yMinLimit;
    public float yMaxLimit;
    public float zMinLimit;
    public float zMaxLimit;

    public Transform Parent;

    Transform Self;
    [SerializeField] bool Initialized;
    public Transform StartPos;
    public CanvasGroup Group;

    [Space(5)]
    [Header("Shaking Melee")]
    public bool shaketrueMelee;
    public float shakeDurationMelee;
    public float shakeAmountMelee = 0.7f;
    public float decreaseFactorMelee = 1.0f;

    [Space(5)]
    [Header("Shaking Blast")]
    public bool shaketrue;
    public float shakeDuration;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;
    Vector3 originalPos;
    Vector3 shakeOffset;
    float TimeDelay;
    void Awake()
    {
        // A later copy leaves Instance pointing at the first one and stays active.
        if (Instance != null)
        {
            return;
        }
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        Self = GetComponent<Transform>();
        // The control group is hidden only until the first Update, which shows it every frame.
        Group.alpha = 0;
        Group.interactable = false;
        Group.blocksRaycasts = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!Initialized)
        {
            if (TimeDelay < 1.5)
            {
                TimeDelay += Time.deltaTime;
                // The lerp factor of 2*deltaTime closes about 2% of the remaining gap per frame at
                // 100 fps.
                Self.position = Vector3.Lerp(Self.position, StartPos.position, 2 * Time.deltaTime);
                Self.rotation = Quaternion.Lerp(Self.rotation, StartPos.rotation, 2 * Time.deltaTime);
            }
            else if (TimeDelay >= 1.5f)
            {
                Initialized = true;
            }
        }
        
        // The shake is offset from originalPos, which is taken at the end of the previous frame
        // less that frame's shake offset, so the camera comes back there when the shake ends.
        if (shaketrue)
        {
            // Each frame picks a fresh random offset of up to shakeAmount, and the duration drops
            // by deltaTime*decreaseFactor. For example, 0.5 at factor 2 ends after 0.25 s of game
            // time.
            if (shakeDuration > 0)
            {
                shakeOffset = Random.insideUnitSphere * shakeAmount;
                transform.localPosition = originalPos + shakeOffset;
                shakeDuration -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                // The reset to 1 means the next CameraShake lasts one second at factor 1.
                shakeDuration = 1f;
                transform.localPosition = originalPos;
                shakeOffset = Vector3.zero;
                shaketrue = false;
            }
        }

        // The melee shake works the same way with its own settings. If both shakes run, the melee
        // offset replaces the blast one for that frame.
        if (shaketrueMelee)
        {
            if (shakeDurationMelee > 0)
            {
                shakeOffset = Random.insideUnitSphere * shakeAmountMelee;
                transform.localPosition = originalPos + shakeOffset;
                shakeDurationMelee -= Time.deltaTime * decreaseFactorMelee;
            }
            else
            {
                shakeDurationMelee = 1f;
                transform.localPosition = originalPos;
                shakeOffset = Vector3.zero;
                shaketrueMelee = false;
            }
        }

        Group.alpha = 1;
        Group.interactable = true;
        Group.blocksRaycasts = true;

        // 'Vertical 1' becomes forward motion and 'Horizontal 1' sideways motion once passed
        // through MoveCamera.
        tempMoveX = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical 1") * MoveSpeed;
        tempMoveY = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal 1") * MoveSpeed;
        tempLookX = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse X") * RotateSpeed;
        tempLookY = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse Y") * RotateSpeed;

        if (Initialized)
        {
            // Lerping toward the raw input smooths starts and stops. With DampTime 3 at 60 fps,
            // each frame covers 5% of the gap.
            MoveX = Mathf.Lerp(MoveX, tempMoveX, DampTime * Time.deltaTime);
            MoveY = Mathf.Lerp(MoveY, tempMoveY, DampTime * Time.deltaTime);
            LookX = Mathf.Lerp(LookX, tempLookX, DampTime * Time.deltaTime);
            LookY = Mathf.Lerp(LookY, tempLookY, DampTime * Time.deltaTime);
       
            MoveCamera(MoveX, MoveY);
            RotateCamera(LookX, LookY);
        }

        originalPos = Self.localPosition - shakeOffset;
    }

    private void MoveCamera(float x, float y)
    {
        // The move uses the camera's own axes, so forward follows its pitch. The clamp then keeps
        // its world position inside the limit box.
        Self.Translate(y * Time.deltaTime, 0, x * Time.deltaTime, Space.Self);
        Self.position = new Vector3(Mathf.Clamp(Self.position.x, xMinLimit, xMaxLimit), Mathf.Clamp(Self.position.y, yMinLimit, yMaxLimit), Mathf.Clamp(Self.position.z, zMinLimit, zMaxLimit));
    }

    private void RotateCamera(float x,float y)
    {
        // Yaw turns around world up and pitch around the camera's own right axis, so the camera
        // never rolls.
        Self.Rotate(0, x * Time.deltaTime, 0, Space.World);
        Self.Rotate(-y * Time.deltaTime,0,0, Space.Self);
    }

    public void CameraShake()
    {
        shaketrue = true;
    }

    public void CameraShakeMelee()
    {
        shaketrueMelee = true;
    }
}
