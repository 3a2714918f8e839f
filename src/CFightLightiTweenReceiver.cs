/*
 * Relays iTween Vector2 tween events to the optional UpdateValue callback, and the start event
 * does nothing.
 */
using UnityEngine;

public class CFightLightiTweenReceiver : MonoBehaviour, Game.Type.iTweenVector2ToInterface
{
	public Game.Type.ProcOfVoidWithV2 UpdateValue;
	
	public void OniTweenStart()
	{
	}

	public void OniTweenComplete()
	{
		if(UpdateValue != null)
		{
			// On completion it sends the object's local x and y rather than a tween value.
			UpdateValue( new Vector2( transform.localPosition.x, transform.localPosition.y) );
		}
	}

	public void OniTweenUpdate( Vector2 v2Parameter )
	{
		if(UpdateValue != null)
		{
			UpdateValue(v2Parameter);
		}
	}
}
