/*
 * Toggle-driven tab button: it reports its index to selectCallback and scales its Icon child to
 * 1.2 when on and back to 1 when off.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TabItem : MonoBehaviour
{

	public delegate void TabItemDelegate (int index);

	public int index;
	public TabItem.TabItemDelegate selectCallback;

	private Image icon;


	void Awake ()
	{
		icon = transform.FindChild ("Icon").GetComponent<Image> ();
		GetComponent<Toggle> ().onValueChanged.AddListener (ValueChanged);
	}

	public void selected ()
	{
		// Setting isOn fires ValueChanged only if the toggle was off, so the callback runs once;
		// the tween here still plays when the toggle was already on.
		GetComponent<Toggle> ().isOn = true;
		icon.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.3f).SetEase (Ease.InQuad);
	}

	private void ValueChanged (bool state)
	{
		if (state) {
			if (selectCallback != null) {
				Sound.Play( "ButtonOn" );
				selectCallback (index);
			}

			icon.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.3f).SetEase (Ease.InQuad);
		} else {
			icon.transform.DOScale (new Vector3 (1, 1, 1), 0.3f).SetEase (Ease.InQuad);
		}
	}
}
