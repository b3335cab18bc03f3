/*
 * Turns mouse button 0 into touch events for finger 0, once per Update: a press raises
 * OnTouchDown, holding with a moved pointer raises OnDrag and a release raises OnTouchUp.
 * lastPosition holds the previous frame's pointer for the movement check.
 */
using System;
using UnityEngine;

public class TouchHelper : MonoBehaviour
{
    public static TouchHelper Instance { get; private set; }

    // Each takes the screen position and the finger.
    public event Action<Vector2, int> OnTouchDown;
    public event Action<Vector2, int> OnDrag;
    public event Action<Vector2, int> OnTouchUp;

    private Vector2 lastPosition;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        Vector2 position = Input.mousePosition;

        // The press frame raises no OnDrag, since the two checks are exclusive.
        if (Input.GetMouseButtonDown(0))
        {
            if (OnTouchDown != null)
                OnTouchDown(position, 0);
        }
        else if (Input.GetMouseButton(0) && Vector2.Distance(position, lastPosition) > 0)
        {
            if (OnDrag != null)
                OnDrag(position, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (OnTouchUp != null)
                OnTouchUp(position, 0);
        }

        lastPosition = position;
    }
}
