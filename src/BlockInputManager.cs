/*
 * Forwards Unity mouse callbacks from a block's collider to static handlers that other code
 * assigns. On mouse down it passes the Block component found on the collider's parent.
 */
using UnityEngine;

public class BlockInputManager : MonoBehaviour 
{
	public static System.Action<Block> OnMouseDownEvent = null;
	public static System.Action OnMouseDragEvent = null;
	public static System.Action OnMouseUpEvent = null;
	
	void OnMouseDown()
	{
        // Mouse down is reported only while the left button is held.
        if ( Input.GetMouseButton(0) )
        {
            if ( OnMouseDownEvent != null )
		        OnMouseDownEvent(transform.parent.GetComponent<Block>());
        }
	}

	void OnMouseDrag()
	{
        if ( OnMouseDragEvent != null )
        {
	        OnMouseDragEvent();
        }
	}

	void OnMouseUp()
	{
        // Mouse up is reported only when the left button was released this frame. Drag is
        // forwarded unfiltered.
        if ( Input.GetMouseButtonUp(0) )
        {
            if ( OnMouseUpEvent != null )
                OnMouseUpEvent();
        }
	}
}
