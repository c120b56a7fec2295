/*
 * Moves an on-screen joystick thumb with the finger whose id matches pClickGestureID, while
 * OnPress has marked it as held, and clamps it to m_fRadius around the centre. The offset is
 * exposed through pDir, with screen x and y mapped to world x and z. Releasing snaps the thumb
 * back and zeroes the direction.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>摇杆滑块</summary>
public class JoystickThumb : MonoBehaviour
{
    Vector3 m_center;
    bool m_bIsPressed;
    Image m_thumbSprite;
    Camera m_uiCamera;

    public float m_fRadius = 100f;
    Color m_thumbColor = new Color(255f / 255f, 109f / 255f, 15f / 255f);
    Vector3 m_dir = Vector3.zero;

    void Start()
    {
        m_thumbSprite = transform.GetChild(0).GetComponent<Image>();
        m_uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
    }
    public Vector3 pDir
    {
        get
        {
            return m_dir;
        }
    }
    public int pClickGestureID { get; set; }
    public Color ThumbColor { get { return m_thumbColor; } set { m_thumbColor = value; } }

    public void OnPress(bool pressed)
    {
        if (enabled && gameObject.activeInHierarchy)
        {
            m_bIsPressed = pressed;
            if (m_bIsPressed)
            {
                // The centre is the local origin, which is why Update can clamp with
                // ClampMagnitude around zero.
                m_center = Vector3.zero;
            }
            else
            {
                transform.localPosition = m_center;
                m_dir = Vector2.zero;
            }
        }
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
                {
                    // Touches from other fingers are ignored, so a second finger elsewhere does
                    // not move the thumb.
                    if (m_bIsPressed && t.fingerId == pClickGestureID)
                    {
                        Ray ray = UIManage.Instance.pCamera2D.ScreenPointToRay(t.position);
                        RaycastHit Hit;
                        if (Physics.Raycast(ray, out Hit, float.MaxValue))
                        {
                            // A touch over a collider tagged Button is skipped for that frame,
                            // leaving the thumb where it was.
                            if (Hit.transform.tag == "Button")
                            {
                                continue;
                            }
                        }
                        Vector3 screenpos = m_uiCamera.WorldToScreenPoint(transform.position);
                        Vector3 touchpos = t.position;//获得点击坐标
                        // Keeping the thumb's own screen depth puts the converted point on the
                        // thumb's plane.
                        touchpos.z = screenpos.z;
                        Vector3 pos = m_uiCamera.ScreenToWorldPoint(touchpos);//转成世界
                        transform.position = pos;
                        // For example, with the default radius of 100, a local position of (120,
                        // 160) is 200 from the centre and is clamped to (60, 80).
                        if (Vector3.Distance(m_center, transform.localPosition) > m_fRadius)
                        {
                            Vector3 goal = Vector3.ClampMagnitude(transform.localPosition, m_fRadius);
                            transform.localPosition = goal;
                        }
                        Vector3 normalize = transform.localPosition - m_center;
                        // The direction is not normalised: its length runs from 0 to m_fRadius,
                        // and the (60, 80) example gives (60, 0, 80).
                        m_dir = new Vector3(normalize.x, 0, normalize.y);
                    }
                }
            }
        }
    }

    bool RayCheck(Vector3 _pos)
    {
        Ray ray = m_uiCamera.ScreenPointToRay(_pos);
        RaycastHit Hit;
        if (Physics.Raycast(ray, out Hit, float.MaxValue))
        {
            // Returns true only when the ray from the UI camera hits a collider tagged RadialJoy.
            if (Hit.transform.tag == "RadialJoy")
            {
                return true;
            }
        }
        return false;
    }
}
