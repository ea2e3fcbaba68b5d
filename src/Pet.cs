/*
 * Animates a pet figure by status. Status 0 and 2 loop a resting animation and stop movement;
 * status 1 loops another animation and starts an endless random walk. delayMove builds five random
 * points around a fixed height, and move tweens through them over 30 seconds, facing each next
 * point. At the end of a walk, move starts another delayMove. setPos places the pet in a slot and
 * reapplies its status.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class Pet : MonoBehaviour
{
	public int status; //0休息1吃饭
	public int etime;
	public int px;
	public int py;
	public SkeletonAnimation skeleton;
	public string petName;
	public void flushStatus(int _status){
		status = _status;
		// Status 0 and 2 loop petName+"xiuxi" and kill any running walk tween. Status 1 loops
		// petName+"yinshi" and starts delayMove. Every status then sets looping and resets the
		// skeleton.
		if (status == 0 || status == 2) {
			skeleton.AnimationName = petName + "xiuxi";
			transform.DOKill(false);
		} else if (status == 1) {
			skeleton.AnimationName = petName + "yinshi";
			StartCoroutine(delayMove());
		}
		skeleton.loop = true;
		skeleton.Reset();
	}
	private void move(Vector3[] path){
		// Stops the walk still running, so only one path tween moves the pet.
		transform.DOKill(false);
		// Uses the turned rotation when the next point lies to the left, identity otherwise.
		if (path[0].x < transform.localPosition.x) {
			transform.localRotation = new Quaternion (0, -180, 0, 0);
		} else {
			transform.localRotation = Quaternion.identity;
		}
		transform.DOLocalPath (path, 30).OnWaypointChange ((int index) => {
			// index reaches path.Length only at the last point. That chains another delayMove, so
			// the walk never ends by itself; only DOKill in flushStatus or move stops it.
			if(index < path.Length){
				if (path[index].x < transform.localPosition.x) {
					transform.localRotation = new Quaternion (0, -180, 0, 0);
				} else {
					transform.localRotation = Quaternion.identity;
				}
			}else{
				StartCoroutine(delayMove());
			}
		}).SetEase(Ease.Linear);//匀速缓动效果
	}

	private IEnumerator delayMove(){
		// The walk starts one frame later, with the petName+"yidong" animation.
		yield return null;
		skeleton.AnimationName = petName + "yidong";
		skeleton.Reset();
		Vector3[] path = new Vector3[5];
		path[0] = pos ();
		path[1] = pos ();
		path[2] = pos ();
		path[3] = pos ();
		path[4] = pos ();
		move (path);
	}

	private Vector3 pos(){
		int x = 0;
		int y = 0;
		int midY = 150;
		// Points lie between -100 and 100 on x, within 60 of y 150, at z -0.9.
		x = UnityEngine.Random.Range (100,-100);
		y = UnityEngine.Random.Range (midY+60,midY-60);
		return new Vector3 (x,y,-0.9f);
	}

	/// <summary>
	/// Slots 1..5 place the pet relative to a base height baseY; the small z offsets decide draw order
	/// among neighbours. Other indexes leave the position unchanged.
	/// </summary>
	public void setPos(int index,float baseY,float ox,float oy){
		switch (index) {
		case 1:
			transform.localPosition = new Vector3 (0,baseY,-0.05f);
			break;
		case 2:
			transform.localPosition = new Vector3 (-80-ox,baseY,-0.05f);
			break;
		case 3:
			transform.localPosition = new Vector3 (80+ox,baseY,-0.05f);
			break;
		case 4:
			transform.localPosition = new Vector3 (0,baseY-oy,-0.1f);
			break;
		case 5:
			transform.localPosition = new Vector3 (0,baseY+oy,-0.01f);
			break;
		}
		// Reapplying the status restarts the animation at the new spot and, for status 1, starts a
		// new walk.
		flushStatus (status);
	}
}
