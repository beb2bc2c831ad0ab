// Stand-in for NGUI, the UI plug-in: sprites, labels, textures, click listeners and the UI camera.
// Not NGUI; only what the game's code calls.
using UnityEngine;

public class UISprite : Component
{
    public string spriteName;
}

public class UILabel : Component
{
    public string text;
}

public class UITexture : Component
{
}

public class UIEventListener : Component
{
    public delegate void VoidDelegate( GameObject go );

    public VoidDelegate onClick;

    public static UIEventListener Get( GameObject go )
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }
}

// The host says what is under the pointer; a press and a release on one object is a click.
public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
    public static Vector3 lastWorldPosition;
    private GameObject kPressed;

    void Update()
    {
        if ( Input.GetMouseButtonDown( 0 ) )
            kPressed = hoveredObject;
        if ( Input.GetMouseButtonUp( 0 ) && kPressed != null && kPressed == hoveredObject )
        {
            UIEventListener kListener = kPressed.GetComponent<UIEventListener>();
            if ( kListener != null && kListener.onClick != null )
                kListener.onClick( kPressed );
        }
    }
}
