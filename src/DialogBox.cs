/*
 * Keeps a dialog RectTransform placed above a target transform. ReceivePosition stores the target
 * and offset, and each frame Loacation projects that point to the screen, rescales it to a
 * 1242×2688 reference canvas and clamps it so the window stays inside the edges. The first
 * instance to run Awake becomes the static singleton; any later instance removes this component
 * from its own object.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class DialogBox : MonoBehaviour {
    
    public static DialogBox instance;


    private Vector3 offset = Vector3.zero;

    private RectTransform m_RectTransform;
    Transform target;

    /// <summary>
    /// Window size, margin and reference resolution are all in the reference canvas units used for
    /// anchoredPosition.
    /// </summary>
    float windowWidth = 948;
    float windowHeight = 485;
    float marge = 10;
    float dpix = 1242;
    float dpiy = 2688;

    /// <summary>
    /// Orthographic size at which the 1.5-unit vertical lift is applied unchanged.
    /// </summary>
    float standardCameraOrth = 6;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else if(instance != this)
        {
            Destroy(this);
        }
    }
    // Use this for initialization
    void Start () {
        m_RectTransform = GetComponent<RectTransform>();
    }

    private static Vector2 characterPos;
    // Update is called once per frame
    void Update () {
        if (target == null)
        {
            return;
        }
        Loacation();
    }

    public void ReceivePosition(Transform aim, Vector2 new_offset)
    {
        target = aim;
        offset = new_offset;
    }
    private void Loacation()
    {
        characterPos = Camera.main.WorldToScreenPoint(target.position + 
            new Vector3(offset.x, offset.y + 1.5f * (Camera.main.orthographicSize / standardCameraOrth), 0));
        characterPos.x *= dpix / Screen.width;
        characterPos.y *= dpiy / Screen.height;
        // Clamp example: x may range from 10+474=484 to 1242-474-10=758, so a projected x of 100
        // is moved to 484.
        m_RectTransform.anchoredPosition = new Vector2(Mathf.Clamp(characterPos.x, marge + windowWidth / 2, dpix - windowWidth / 2 - marge), Mathf.Clamp(characterPos.y, marge + windowHeight / 2, dpiy - windowHeight / 2 - marge));
    }
}
