/*
 * Rebuilds a horizontal friend strip: display clears the content, widens it to the item width
 * times the friend count, then clones the template once per FRIEND key at offsets of width times
 * index.
 */
using UnityEngine;

public class UIFriend : MonoBehaviour {

	public GameObject __go_scroll;
	public GameObject __go_content;
	public GameObject __go_item;

	void Awake(){
		this.display();
	}

	public void display(){
		// Destroy takes effect at the end of the frame, so childCount stays the same during this
		// loop.
		for(int i = 0; i < __go_content.transform.childCount; i ++){
			Destroy(__go_content.transform.GetChild(i).gameObject);
		}

		Debug.Log("data.Count: " + UserData.instance.FRIEND.Count);
		float width = __go_item.GetComponent<RectTransform>().rect.width;
		__go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * UserData.instance.FRIEND.Count, 0);

		int index = 0;
		foreach(string key in UserData.instance.FRIEND.Keys){
			GameObject go = GameObject.Instantiate(__go_item);
			go.SetActive(true);
			go.name = key;
			UIFriendItem item = go.GetComponent<UIFriendItem>();
			item.setData(key);
			
			go.transform.SetParent(__go_content.transform);
			go.transform.localPosition = new Vector3(width * index, 0, 0);
			go.transform.localScale = __go_item.transform.localScale;
			index ++;
		}
	}
}
