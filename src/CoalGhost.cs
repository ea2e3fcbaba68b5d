/*
 * Plays a clickable ghost's Spine animations and gives experience when it is clicked. Start picks
 * kind "da" about one time in four, otherwise "xiao", and plays kind + "chuxian"; beginComplete
 * then switches once to kind + "piao". The first click plays "dianji". A "xiao" runs timeoutDead
 * at once, a "da" after three seconds, and each further click on a "da" before then gives 1 exp.
 * timeoutDead gives 1 exp, raises the ghost task event, and when its animation completes, removes
 * the ghost from Adorn's list and destroys it.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;
using entity;
using Spine.Unity;
using common;

public class CoalGhost : MonoBehaviour {
	public SkeletonAnimation skeleton;
	public Vector2 position;

	private string kind;

	private bool dead;
	private bool vanish;

	void Start () {
		if(Random.Range(1,5) == 1){
			kind = "da";
		}else{
			kind = "xiao";
		}
		skeleton.AnimationName = kind+"chuxian";
		skeleton.Reset();
        skeleton.state.Complete += beginComplete;
	}
	void beginComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        skeleton.state.Complete -= beginComplete;
		skeleton.AnimationName = kind+"piao";
		skeleton.Reset();	
	}
	public void click(){
        Sound.Play("ButtonOn");
		if(dead){
			if(kind.Equals("da") && !vanish){
				skeleton.AnimationName = kind+"dianji";
				skeleton.Reset();
				UserData.instance.addExp(1);
				// The exp popup offset is the ghost position minus the camera position.
				float x=(Build.instance.__go_camera.transform.localPosition.x-transform.localPosition.x)*-1;
				float y=(Build.instance.__go_camera.transform.localPosition.y-transform.localPosition.y)*-1;
				UIMain.instance.getExp(new Vector2(x,y));
			}			
			return;
		}
		dead = true;
		skeleton.AnimationName = kind+"dianji";
		skeleton.Reset();

		if(kind.Equals("da")){
			Invoke("timeoutDead",3f);		
		}else{		
            timeoutDead();
		}
	}

	void timeoutDead(){
		vanish = true;	
		if(kind.Equals("da")){
			skeleton.AnimationName = kind+"xiaoshi";
		}else{
			skeleton.AnimationName = "xiaoshi";	
		}

		UserData.instance.addExp(1);			
		float x=(Build.instance.__go_camera.transform.localPosition.x-transform.localPosition.x)*-1;
		float y=(Build.instance.__go_camera.transform.localPosition.y-transform.localPosition.y)*-1;
		UIMain.instance.getExp(new Vector2(x,y));

		skeleton.Reset();
        skeleton.state.Complete += xiaoshiComplete;
        UserData.instance.SetEvent(Task.TAG_GHOST, 1);
	}

	void xiaoshiComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        skeleton.state.Complete -= xiaoshiComplete;
		Adorn.instance.coalGhost.Remove(this);
		Destroy(this.gameObject);
	}
}
