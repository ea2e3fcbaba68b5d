/*
 * Handles pointer down and up on this area. Down re-enables the drag camera components, closes any
 * open bubble, speed-up, factory, storage or extended-tips popup and calls Build.touchDown; up
 * calls Build.touchUp.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UITouchArea : MonoBehaviour , IEventSystemHandler , IPointerDownHandler , IPointerUpHandler {
		
	public static UITouchArea instance = null;

	public UIDragCamera[] __ui_drag_camera;
	
	void Start(){
		// Set in Start rather than Awake, so instance is still null during other objects' Awake.
		instance = this;
	}

	public void  OnPointerDown( PointerEventData e ) {
		
		for( int i = 0 ; i < __ui_drag_camera.Length  ; i++ ){
			if( __ui_drag_camera[i] != null ){
				__ui_drag_camera[i].enabled = true;
			}
		}
		
		if( Bubble.instance.showState ){
			Bubble.instance.hide();
		}
		
		if( SpeedUp.instance != null && SpeedUp.instance.gameObject.activeSelf ){
			UIDialog.instance.hide( "UI_DIALOG_SPEED_UP" );
		}
		
		Build.instance.touchDown();

		if( Factory.instance.isShow ){
			Factory.instance.hide();
		}

		if( Storage.instance.isShow ){
			Storage.instance.hide();
		}

		if( TipsExtend.instance != null && TipsExtend.instance.gameObject.activeSelf ){
			UIDialog.instance.hide( "UI_DIALOG_TIPS_EXTEND" );
		}
	}
	
	public void OnPointerUp( PointerEventData e ) {
		Build.instance.touchUp();
	}

	/// <summary>
	/// Turns camera dragging off until the next pointer down re-enables it.
	/// </summary>
	public void stopDrag(){
		for( int i = 0 ; i < __ui_drag_camera.Length  ; i++ ){
			if( __ui_drag_camera[i] != null ){
				__ui_drag_camera[i].enabled = false;
			}
		}
	}
}
