/*
 * Moves this object so that its area sits at a chosen screen edge, center or current position,
 * plus a pixel offset that is scaled to the screen size. SetInitialPosition converts the CBArea's
 * box or circle into screen-pixel extents, builds a screen point from the vertical and horizontal
 * alignment, and turns that point back into a world position. It runs once at startup after
 * Camera.main exists, but only when setInitPosOnStart is set, and again on every "Pre Switch Room"
 * message while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EdgePosition : Container
{
    CBArea positionArea;

    public bool setInitPosOnStart;

    public Vector3 Offset;

    public ScreenVerticalAlignment verticalAlignment;
    public ScreenHorizontalAlignment horizontalAlignment;

    public string messageToListenFor;

    public enum ScreenVerticalAlignment { TOP, CENTER, BOTTOM, NONE }
    public enum ScreenHorizontalAlignment { LEFT, MIDDLE, RIGHT, NONE }

    void OnEnable()
    {
        Messenger.AddListener<CRoom>("Pre Switch Room", SetInitialPosition);
    }

    void OnDisable()
    {
        RemoveListener<CRoom>("Pre Switch Room", SetInitialPosition);
    }

    float RefScreenSize = 720;
    /// <summary>
    /// Shared by every instance and computed only on the first SetInitialPosition call, so it keeps
    /// the screen size seen at that moment.
    /// </summary>
    static float ScaleValues = 0;

    void Awake()
    {
        myTransform = GetComponent<Transform>();
        // SetInitialPosition reads positionArea.TestType with no null check, so the error logged
        // here is the only warning.
        positionArea = GetComponent<CBArea>();

        if (positionArea == null)
        {
            Debug.LogError("EdgePosition of " + myTransform.name + " is missing CBArea");
        }

        if (setInitPosOnStart)
        {
            StartCoroutine(WaitForCamera());
        }
    }

    string[] builtInMessagesForSetPos =
    {
        "Pre Switch Room" // to fix wrongly placed bg units when switching rooms
    };

    /// <summary>
    /// SetInitialPosition dereferences Camera.main, so this checks every 0.1 seconds until a main
    /// camera is present.
    /// </summary>
    IEnumerator WaitForCamera()
    {
        while (Camera.main == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        SetInitialPosition();
    }

    void SetInitialPosition(CRoom goingToRoom = null)
    {
        // scale offset values dynamically to be depending on the current screen res

        if (ScaleValues == 0)
        {
            float scaleing = Screen.width;
            if (Screen.height < Screen.width)
            {
                scaleing = Screen.height;
            }
            // The smaller screen side divided by 720; for example, 1920x1080 gives 1080 / 720 =
            // 1.5.
            ScaleValues = scaleing / RefScreenSize;
        }

        Vector3 thisOffset = Offset;
        thisOffset *= ScaleValues;
        // Only x and y are pixels; z is depth, so it keeps its unscaled value (Offset (20,10,5) at
        // scale 1.5 becomes (30,15,5)).
        thisOffset.z = Offset.z;

        // Full screen size
        Vector2 screenSize = Vector2.zero;

        Vector3 thisPos = Vector3.zero;
        Vector2 posAreaPosFixed = Vector2.zero;

        // The world point under screen pixel (0,0); adding world sizes to it and converting back
        // gives their size in pixels from the bottom-left corner.
        Vector3 camPos = Camera.main.ScreenToWorldPoint(Vector3.zero);

        if (positionArea.TestType == CBArea.AreaTestType.Box)
        {
            posAreaPosFixed = Camera.main.WorldToScreenPoint(camPos + new Vector3(positionArea.boxTestRect.blPos.x, -positionArea.boxTestRect.blPos.y, 0));
        }

        if (positionArea.TestType == CBArea.AreaTestType.Radius)
        {
            posAreaPosFixed = Camera.main.WorldToScreenPoint(camPos + (Vector3)positionArea.radiusTestCircle.center);
        }

        // Needed size for the object
        if (positionArea.TestType == CBArea.AreaTestType.Radius)
        {
            screenSize = Camera.main.WorldToScreenPoint(camPos + (Vector3.one * positionArea.radiusTestCircle.radius));
        }

        else if (positionArea.TestType == CBArea.AreaTestType.Box)
        {
            screenSize = Camera.main.WorldToScreenPoint(camPos + (Vector3.up * positionArea.boxTestRect.size.y) + (Vector3.right * positionArea.boxTestRect.size.x));
        }
        else
        {
            // Used only when TestType is neither Box nor Radius; posAreaPosFixed then stays zero,
            // and screenSize also stays zero if no child Renderer exists.
            Renderer firstBackgroundChildRenderer = GetComponentInChildren<Renderer>();

            if (firstBackgroundChildRenderer)
                screenSize = Camera.main.WorldToScreenPoint(camPos + firstBackgroundChildRenderer.bounds.size);
        }

        // Vertical placing
        if (verticalAlignment == ScreenVerticalAlignment.BOTTOM)
        {
            thisPos = new Vector3(0, thisOffset.y + posAreaPosFixed.y, 0);
        }

        else if (verticalAlignment == ScreenVerticalAlignment.TOP)
        {
            // Puts the area's top at the top edge minus the offset; height 1080, offset y 15, area
            // y 0 and size y 100 give 1080 - 15 - 100 = 965.
            thisPos = new Vector3(0, Screen.height - (thisOffset.y - posAreaPosFixed.y) - screenSize.y, 0);
        }

        else if (verticalAlignment == ScreenVerticalAlignment.CENTER)
        {
            thisPos = new Vector3(0, (Screen.height * 0.5f) + thisOffset.y, 0);
        }

        else if (verticalAlignment == ScreenVerticalAlignment.NONE)
        {
            // NONE keeps the object's current screen height.
            float posy = Camera.main.WorldToScreenPoint(myTransform.position).y;
            thisPos = new Vector3(0, posy, 0);
        }

        // Horizontal placing
        if (horizontalAlignment == ScreenHorizontalAlignment.LEFT)
        {
            thisPos.x += thisOffset.x - posAreaPosFixed.x;
        }

        else if (horizontalAlignment == ScreenHorizontalAlignment.RIGHT)
        {
            // Places the right side of the area at the right edge minus the offset.
            thisPos.x += Screen.width - (thisOffset.x + screenSize.x + posAreaPosFixed.x);
        }

        else if (horizontalAlignment == ScreenHorizontalAlignment.MIDDLE)
        {
            thisPos.x += (Screen.width * 0.5f) + thisOffset.x;
        }

        else if (horizontalAlignment == ScreenHorizontalAlignment.NONE)
        {
            float posx = Camera.main.WorldToScreenPoint(myTransform.position).x;
            thisPos.x = posx;
        }

        // ScreenToWorldPoint reads z as the distance from the camera, so the offset's z sets the
        // depth of the conversion.
        thisPos.z = thisOffset.z;

        myTransform.position = Camera.main.ScreenToWorldPoint(thisPos);


        Vector3 fixZ = myTransform.position;
        fixZ.z = thisOffset.z;
        // The world z is then forced to the same offset z, whatever the conversion produced.
        myTransform.position = fixZ;
    }
}
