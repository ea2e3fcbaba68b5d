using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using entity;

/// <summary>
/// The seed or feed menu over a plot or pen. __go_content[n] is the layout holding n+1
/// BubbleItem buttons: a pen shows its one feed, a plot every seed unlocked at the player's level.
/// </summary>
public class Bubble : MonoBehaviour {

	public static Bubble instance = null;

	public GameObject[] __go_content;

	public bool showState = false;

	void Awake() {
		instance = this;
		close();
	}

	public void show(string buildId) {
		BuildDataVo data = UserData.instance.BUILD[buildId];
		List<int> ids = new List<int>();
		if (data.typeId == 3) {
			ids.Add(Tools.FeedInBuild(data.staticId));
		} else {
			foreach (CropVo vo in CropVo.list.Values) {
				if (vo.unlock <= UserData.instance.level) {
					ids.Add(vo.id);
				}
			}
		}
		close();
		GameObject content = __go_content[System.Math.Min(ids.Count, __go_content.Length) - 1];
		content.SetActive(true);
		BubbleItem[] items = content.GetComponentsInChildren<BubbleItem>();
		for (int i = 0; i < items.Length && i < ids.Count; i++) {
			items[i].setData(buildId, ids[i]);
		}
		// Placed over the building, in the same camera-relative units as UIMain.getItem.
		float x = (Build.instance.__go_camera.transform.localPosition.x - data.go.transform.localPosition.x) * -1;
		float y = (Build.instance.__go_camera.transform.localPosition.y - data.go.transform.localPosition.y) * -1;
		GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
		content.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		content.transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack);
		showState = true;
		Guide.instance.OpenBubble();
	}

	// A touch elsewhere on the map: the menu shrinks away.
	public void hide() {
		showState = false;
		foreach (GameObject content in __go_content) {
			if (content.activeSelf) {
				content.transform.DOScale(new Vector3(0, 0, 0), 0.2f).OnComplete(close);
			}
		}
	}

	// An item was used: the menu goes at once.
	public void close() {
		showState = false;
		foreach (GameObject content in __go_content) {
			content.transform.DOKill(false);
			content.SetActive(false);
		}
	}
}
