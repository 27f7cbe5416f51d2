/*
 * Drives the placement camera. After startDelay it glides toward StartPos for TimeToReachStart
 * seconds, then shows the joystick group. From then on the Vertical/Horizontal axes pan it, and
 * the Vertical 3 axis or a two-finger pinch moves it along its view. ChangeCameraToSpecial glides
 * it to Destination instead, after which it glides back to StartPos, now for 9 seconds. Every move
 * is clamped to the limit box.
 */
#region

using UnityEngine;

#endregion

public class PlacementCamera : MonoBehaviour
{
    public static PlacementCamera Instance { get; private set; }

    public float startDelay = 1;

    public float MoveSpeed = 1f;
    public float RotateSpeed = 1f;
    public float DampTime = 1f;
    public float speedtime = 0.75f;
    public float TimeToReachStart = 6;

    public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;

    private float MoveX;
    private float MoveY;
    private float tempMoveX;
    private float tempMoveY;

    private float ForwardX;
    private float tempForwardX;

    public float xMinLimit;
    public float xMaxLimit;
    public float yMinLimit;
    public float yMaxLimit;
    public float zMinLimit;
    public float zMaxLimit;

    public Transform StartPos;
    /// <summary>
    /// Starting true means manual input is taken, without showing the controls, until ChangeBool
    /// starts the glide after startDelay.
    /// </summary>
    bool Initialized = true;
    private Vector3 Velocity = Vector3.zero;
    float TimeDelay;

    Transform Self;
    public CanvasGroup Group;
    float yVelocity;
    float xVelocity;
    Camera Cam;
    bool showjoystick;

    [Header("Special Cam Position")]
    public Transform Destination;
    bool SpecialMove;
    public float speedtimeSpecial = 0.75f;
    public float TimeToReachStartSpecial = 6;
    float TimeDelaySpecial;

    void Awake()
    {
        if (Instance != null)
        {
            return;
        }
        Instance = this;
    }

	// Use this for initialization
	void Start ()
	{
	    Self = GetComponent<Transform>();
        Cam = GetComponent<Camera>();
        Invoke("ChangeBool", startDelay);
    }
	
    void ChangeBool()
    {
        Initialized = false;
    }

	// Update is called once per frame
	void LateUpdate ()
	{
        if(!Initialized)
        {
            if (TimeDelay < TimeToReachStart)
            {
                TimeDelay += Time.deltaTime;
                // Vector3.Slerp interpolates direction and length, so the path arcs around the
                // origin. A factor of 0.75*deltaTime closes about 1.25% of the gap per frame at 60
                // fps.
                Self.position = Vector3.Slerp(Self.position, StartPos.position, speedtime * Time.deltaTime);
                Self.rotation = Quaternion.Slerp(Self.rotation, StartPos.rotation, speedtime * Time.deltaTime);
            }
            else if (TimeDelay >= TimeToReachStart)
            {
                Initialized = true;
                showjoystick = true;
                // Zeroing the timer lets ChangeCameraToSStart, or the end of a special move,
                // replay the glide from the start.
                TimeDelay = 0;
            }
        }

        // A special move blocks manual input, but it does not stop a StartPos glide that is
        // already running.
        if (SpecialMove)
        {
            if (TimeDelaySpecial < TimeToReachStartSpecial)
            {
                TimeDelaySpecial += Time.deltaTime;
                Self.position = Vector3.Slerp(Self.position, Destination.position, speedtimeSpecial * Time.deltaTime);
                Self.rotation = Quaternion.Slerp(Self.rotation, Destination.rotation, speedtimeSpecial * Time.deltaTime);
            }
            else if (TimeDelaySpecial >= TimeToReachStartSpecial)
            {
                SpecialMove = false;
                TimeDelaySpecial = 0;
                Initialized = false;
                // The return glide, and every later glide to StartPos, then lasts 9 seconds.
                TimeToReachStart = 9;
            }
        }
        else
        {
            if (Initialized)
            {
                if (showjoystick)
                {
                    Group.alpha = 1;
                    Group.interactable = true;
                    Group.blocksRaycasts = true;
                }
                tempMoveX = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical");
                tempMoveY = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal");

                // The smoothTime of DampTime*deltaTime is tiny, about 0.017 s at 60 fps, so the
                // values follow the negated axes almost at once.
                MoveX = Mathf.SmoothDamp(MoveX, -tempMoveX, ref xVelocity, DampTime * Time.deltaTime);
                MoveY = Mathf.SmoothDamp(MoveY, -tempMoveY, ref yVelocity, DampTime * Time.deltaTime);
                // The arguments are swapped. Pushing right gives MoveY near -1, which raises the
                // target x by 1. Pushing up gives MoveX near -1, which lowers the target z by 1.
                MoveCamera(MoveY, MoveX);

                tempForwardX = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical 3") * MoveSpeed;

                ForwardX = Mathf.Lerp(ForwardX, tempForwardX, DampTime * Time.deltaTime);

                MoveForward(ForwardX);
            }
        }

        // Pinch runs in every state. If the fingers go from 200 px to 180 px apart, the difference
        // is 20. An orthographic camera's size then grows by 10 at speed 0.5, floored at 0.1. A
        // perspective camera calls MoveForward(-10) and backs away.
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            float difference = prevMagnitude - currentMagnitude;


            if(Cam.orthographic)
            {
                Cam.orthographicSize += difference * orthoZoomSpeed;
                Cam.orthographicSize = Mathf.Max(Cam.orthographicSize, 0.1f);
            }else
            {
                MoveForward(-(difference * perspectiveZoomSpeed));
            }
        }
    }

    private void MoveCamera(float x, float y)
    {
        // The offset is in world axes, so the pan ignores where the camera faces.
        // MoveSpeed*deltaTime sets how much of the offset is covered each frame.
        Self.position = Vector3.Lerp(Self.position, new Vector3(transform.position.x - x,Self.position.y,transform.position.z + y), MoveSpeed * Time.deltaTime);

        Self.position = new Vector3(Mathf.Clamp(Self.position.x, xMinLimit, xMaxLimit), Mathf.Clamp(Self.position.y, yMinLimit, yMaxLimit), Mathf.Clamp(Self.position.z, zMinLimit, zMaxLimit));
    }

    private void MoveForward(float x)
    {
        // The move follows the camera's own forward axis, so a pitched camera also rises or sinks.
        Self.Translate(0f, 0, x * Time.deltaTime, Space.Self);
        Self.position = new Vector3(Mathf.Clamp(Self.position.x, xMinLimit, xMaxLimit), Mathf.Clamp(Self.position.y, yMinLimit, yMaxLimit), Mathf.Clamp(Self.position.z, zMinLimit, zMaxLimit));
    }

    public void ChangeCameraToSpecial()
    {
        SpecialMove = true;
    }

    /// <summary>
    /// Restarts the glide to StartPos; its timer was zeroed when the last glide ended.
    /// </summary>
    public void ChangeCameraToSStart()
    {
        Initialized = false;
    }

    private void MoveCamera(float y)
    {
        Self.Translate(Self.position.x, Self.position.y - y, Self.position.z, Space.World);
        Self.localPosition = new Vector3(Mathf.Clamp(Self.localPosition.x, xMinLimit, xMaxLimit), Mathf.Clamp(Self.localPosition.y, yMinLimit, yMaxLimit), Mathf.Clamp(Self.localPosition.z, zMinLimit, zMaxLimit));
    }
}
