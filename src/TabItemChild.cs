/*
 * Scales a toggle's Icon child to 1.2 when the toggle turns on and back to 1 when it turns off,
 * over 0.3 seconds.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TabItemChild : MonoBehaviour
{

	private Image icon;

	void Start ()
	{
		icon = transform.FindChild ("Icon").GetComponent<Image> ();
		GetComponent<Toggle> ().onValueChanged.AddListener (OnSelect);
	}

	public void OnSelect (bool state)
	{
		if (state) {
			icon.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.3f).SetEase (Ease.InQuad);
		} else {
			icon.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.3f).SetEase (Ease.InQuad);
		}
	}
}
