using System.Collections.Generic;
using UnityEngine;
using entity;

/// <summary>
/// The map's waste land, broken bridge, obstacles and coal ghosts, laid out by the Mapactive
/// table: type 1 a ghost spot (refresh = percent chance a ghost appears there on a pass), 2 an
/// obstacle, 3 a flower, 4 a bridge cell, 10*n+pos a cell of land pos of area n (1 = "a").
/// UserData.obstruct holds each land as "area|pos|state|time": 0 cleared, 1 open to clear,
/// 3 clearing, anything else still locked.
/// </summary>
public class Adorn : MonoBehaviour {

	public static Adorn instance = null;

	public GameObject __go_ghost;

	public Dictionary<string, string> lawn = new Dictionary<string, string>();
	public List<string> bridge = new List<string>();
	public List<Vector2> obstacle = new List<Vector2>();
	public List<Vector2> flowerObstacle = new List<Vector2>();
	public List<CoalGhost> coalGhost = new List<CoalGhost>();
	public int extenPrice;

	void Awake() {
		instance = this;
		refresh();
	}

	public void refresh() {
		Dictionary<string, string> land = new Dictionary<string, string>();
		int opened = 0;
		for (int i = 0; i < UserData.instance.obstruct.Count; i++) {
			string[] item = UserData.instance.obstruct[i].ToString().Split('|');
			land[item[0] + item[1]] = item[2] + "_" + item[3];
			if (item[2] == "0" || item[2] == "3") {
				opened++;
			}
		}
		// The n-th land bought costs the Openqueue row n, or the last row past the table's end.
		foreach (OpenqueueVo vo in OpenqueueVo.list.Values) {
			if (vo.id <= opened + 1) {
				extenPrice = vo.price;
			}
		}
		lawn.Clear();
		bridge.Clear();
		obstacle.Clear();
		flowerObstacle.Clear();
		bool open = UserData.instance.bridge["status"].ToString().Equals("2");
		foreach (MapactiveVo vo in MapactiveVo.list.Values) {
			string cell = "x" + vo.x + "y" + vo.y;
			if (vo.type == 2 || vo.type == 3) {
				obstacle.Add(new Vector2(vo.x, vo.y));
				if (vo.type == 3) {
					flowerObstacle.Add(new Vector2(vo.x, vo.y));
				}
			} else if (vo.type == 4 && !open) {
				bridge.Add(cell);
			} else if (vo.type > 10) {
				string key = (char)('a' + vo.type / 10 - 1) + "" + vo.type % 10;
				if (land.ContainsKey(key) && !land[key].StartsWith("0_")) {
					obstacle.Add(new Vector2(vo.x, vo.y));
					// Only land that can be cleared now or is clearing answers a tap.
					if (land[key].StartsWith("1_") || land[key].StartsWith("3_")) {
						lawn[cell] = key[0] + "_" + key.Substring(1) + "_" + land[key];
					}
				}
			}
		}
	}

	public void openBridge() {
		refresh();
		Worker.instance.refreshAStar();
	}

	public void RefreshCoalGhost() {
		foreach (MapactiveVo vo in MapactiveVo.list.Values) {
			Vector2 cell = new Vector2(vo.x, vo.y);
			// A spot under a building, on an obstacle or already haunted stays empty.
			if (vo.type != 1 || Random.Range(0, 100) >= vo.refresh || UserData.instance.TouchBuild(vo.x, vo.y) != null || obstacle.Contains(cell) || coalGhost.Exists(g => g.position.Equals(cell))) {
				continue;
			}
			GameObject go = Instantiate(__go_ghost);
			go.SetActive(true);
			go.transform.SetParent(this.transform);
			go.transform.localPosition = Util.GridPoint(vo.x, vo.y, 1f, 1f);
			go.transform.localScale = __go_ghost.transform.localScale;
			CoalGhost script = go.GetComponent<CoalGhost>();
			script.position = cell;
			coalGhost.Add(script);
		}
	}
}
