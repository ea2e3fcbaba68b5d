/*
 * Fills one VIP explanation card with a "vip" level title and one row per newline-separated line
 * of the VIP description.
 */
using UnityEngine;
using UnityEngine.UI;
using entity;

public class PayExItem : MonoBehaviour {

    public Text __txt_name;
    public GameObject[] __go_rows;

    public void setData(int id)
    {
        __txt_name.text = "vip" + Conf.vip(id).level;

        // All rows are hidden first, so only rows that receive a line stay visible.
        for (int i = 0; i < __go_rows.Length; i++)
        {
            __go_rows[i].SetActive(false);
        }
        string[] info = Conf.vip(id).desc.Split('\n');
        for (int j = 0; j < info.Length; j++)
        {
            __go_rows[j].SetActive(true);
            Text txt = __go_rows[j].transform.FindChild("Price1").GetComponent<Text>();
            txt.text = info[j];

            // For ids above 1, the description's first line is tinted red.
            if(id > 1 && j == 0)
            {
                txt.color = new Color(255,0,0,1);
            }
        }
    }
}
