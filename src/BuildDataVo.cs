/*
 * Holds one placed building's state, parsed from a pipe-separated record and written back by
 * json() in the same field order. The code branches on typeId from Conf.build. Type 1 grows one
 * item held in args1, type 2 ripens by etime, type 3 keeps pets keyed by pet id, and type 4 runs a
 * work queue that moves item ids into complete. init() must run after go is set, because it finds
 * child transforms and fills itemPos, which update() indexes. update() recomputes timers against
 * Util.dt2time() and drives the visuals, and speedup, collect, plant and feeding change state and
 * then call it.
 */
using UnityEngine;
using System.Collections.Generic;
using entity;
using System.Linq;
using LitJson;
using Spine.Unity;

/// <summary>
/// 建筑数据
/// </summary>
public class BuildDataVo 
{
	public GameObject roleGo;
	public int id;
	public int staticId;
	public int typeId;
	/// <summary>
	/// True only for staticIds 6001 to 6005 inclusive, as set in the constructor.
	/// </summary>
	public bool master;
	/// <summary>
	/// For typeId 1 and 2, 3 marks a running timer and 4 a collectable result, which update() sets
	/// when the timer runs out. collect() then sets typeId 1 to 1 and typeId 2 back to 3.
	/// </summary>
	public int status;
	/// <summary>
	/// Timer start on the Util.dt2time() clock; the remaining time is the item's ctime minus (now
	/// minus etime), so setting it to 0 makes the next update() treat the timer as finished.
	/// </summary>
	public long etime;
	public int x;
	public int y;
	public int w;
	public int h;
	public int continuous;
	public int angle;
	public long ctime;
	/// <summary>
	/// For typeId 1, the planted item id, or 0 when the plot is empty; plant() refuses while it is
	/// nonzero.
	/// </summary>
	public int args1;

	/// <summary>
	/// Parsed from the ninth record field; init() reads pets from it for typeId 3 and the work and
	/// complete arrays for typeId 4. json() never writes it back but rebuilds that field from pet,
	/// work and complete.
	/// </summary>
	private JsonData data;
	public int htime;

	public int gx;
	public int gy;

	public string shape;
	public string icon;
	public string name;
    public bool role;

	public GameObject go;

	public Transform effect;
	/// <summary>
	/// Elapsed share of the current timer, e.g. 300 seconds into a 1200-second item gives 0.25.
	/// </summary>
	public float fillAmount;

	/// <summary>
	/// Role bound to this building's work; when the queue empties it is released, otherwise a new
	/// role is created at the building's x, y.
	/// </summary>
	public Role Work;

	public BuildDataVo(string strId, string str)
	{
		// str needs at least ten pipe-separated fields, indices 0 to 9, or the parses below fail;
		// strId becomes id.
		string[] arr = str.Split('|');
		id = int.Parse(strId);
		staticId = int.Parse(arr[0]);
		if (staticId >= 6001 && staticId <= 6005)
		{
			master = true;
		}
		status = int.Parse(arr[1]);
		etime = long.Parse(arr[2]);
		x = int.Parse(arr[3]);
		y = int.Parse(arr[4]);
		angle = int.Parse(arr[5]);
		ctime = long.Parse(arr[6]);
		args1 = int.Parse(arr[7]);
		// Size, icon, continuous flag, typeId and name all come from the BuildVo config for
		// staticId, not from the record.
		w = Conf.build(staticId).sx;
		h = Conf.build(staticId).sy;
		icon = Conf.build(staticId).icon;
		continuous = Conf.build(staticId).continuous;
		typeId = Conf.build(staticId).typeId;
		name = Conf.build(staticId).name;

		data = JsonMapper.ToObject(arr[8]);
		htime = int.Parse(arr[9]);
	}

	/// <summary>
	/// Rebuilds the record in the constructor's field order, so the output parses back through it.
	/// The ninth field is "[]" unless typeId is 4 or typeId is 3 with at least one pet.
	/// </summary>
	public string json()
	{
		string _str = "[]";
		if (typeId == 4)
		{
			string _work = string.Empty;
			// Joins ids with commas, e.g. work [5, 7] gives "5,7"; an empty list leaves the JSON
			// array empty.
			for (int i = 0; i < work.Count; i++)
			{
				if (i == 0)
				{
					_work = work[i].ToString();
				}
				else
				{
					_work = _work + "," + work[i];
				}
			}

			string _complete = string.Empty;
			for (int i = 0; i < complete.Count; i++)
			{
				if (i == 0)
				{
					_complete = complete[i].ToString();
				}
				else
				{
					_complete = _complete + "," + complete[i];
				}
			}

			// learn and helper are written as empty arrays.
			_str = "{\"learn\":[],\"work\":[" + _work + "],\"complete\":[" + _complete + "],\"helper\":[]}";

		}
		else if (typeId == 3 && pet.Count > 0)
		{
			int i = 0;
			_str = "{";
			// E.g. pets 12 and 15 give {"12":{"status":1,"etime":100},"15":{...}}; only the first
			// entry goes without a leading comma.
			foreach (int key in pet.Keys)
			{
				if (i == 0)
				{
					_str += "\"" + key + "\":{\"status\":" + pet[key].status + ",\"etime\":" + pet[key].etime + "}";
				}
				else
				{
					_str += ",\"" + key + "\":{\"status\":" + pet[key].status + ",\"etime\":" + pet[key].etime + "}";
				}
				i++;
			}
			_str += "}";
		}

		return staticId + "|" + status + "|" + etime + "|" + x + "|" + y + "|" + angle + "|" + ctime + "|" + args1 + "|" + _str + "|" + htime;
	}

	/// <summary>
	/// Hides PutItemEff until update() shows it. For typeId 3 it rebuilds the pets and the five
	/// item slots, and for typeId 4 the ten slots and both queues; when no PutItemEff child exists,
	/// all of that is skipped.
	/// </summary>
	public void init()
	{
		if (effect == null)
		{
			effect = go.transform.FindChild("PutItemEff");
		}

		if (effect != null)
		{
			effect.gameObject.SetActive(false);

			if (typeId == 3)
			{
				if (data.Count > 0)
				{
					int index = 1;
					// Pets get slot indexes 1, 2, 3 and so on in the JSON key order, and setPos
					// places them by that index.
					foreach(string key in data.Inst_Object.Keys)
					{
						int status = int.Parse(data[key]["status"].ToString());
						int etime = int.Parse(data[key]["etime"].ToString());

						setPet(index, int.Parse(key), status, etime);

						index++;
					}
				}

				// Five slots, matching the five-slot loop in update() for typeId 3.
				for(int i = 1; i <= 5; i++)
				{
					itemPos.Add(effect.FindChild("Item"+i).gameObject);
				}
			}
			if (typeId == 4)
			{
				// Ten slots, matching the ten-slot loop in update() for typeId 4.
				for(int i = 1; i <= 10; i++)
				{
					itemPos.Add(effect.FindChild("Item"+i).gameObject);
				}

				for(int i = 0; i < data["complete"].Count; i++)
				{
					complete.Add(int.Parse(data["complete"][i].ToString()));
				}

				for(int i = 0; i < data["work"].Count; i++)
				{
					work.Add(int.Parse(data["work"][i].ToString()));
				}

				// A non-empty queue counts one busy worker; update() and speedup() decrement the
				// counter when the queue empties.
				if (work.Count > 0)
				{
					changeState(2);
					UserData.instance.worker++;
					UIStatus.instance.update();
				}
				else 
				{
					changeState(1);
				}
			}
		}
		// Saved so unflip() can put the building back after shiver() moved it.
		position = go.transform.localPosition;

		if (typeId == 2)
		{
			// The fruit child starts hidden. Status 4 shows it and spawns the star effect at (0,
			// 120, -1), as update() does when the tree ripens.
			if (fruit == null)
			{
				fruit = go.transform.FindChild("Guoshi");
				fruit.gameObject.SetActive(false);
			}
			if (fruit != null)
			{
				if (status == 3)
				{
					fruit.gameObject.SetActive(false);
				}
				else if (status == 4)
				{
					fruit.gameObject.SetActive(true);

					GameObject tx = MonoBehaviour.Instantiate(Build.instance.__tx_light_star);
					tx.SetActive(true);
					tx.name = "tx";
					tx.transform.SetParent(go.transform);
					tx.transform.localPosition = new Vector3(0f, 120f, -1f);
					tx.transform.localScale = new Vector3(1, 1, 1);
				}
			}
		}
	}

	//1=sleep,2=work
	public void changeState(int state )
	{
		// The avatar skin is set first. State 2 plays "z_" plus icon and state 1 that name with
		// "2" appended; any other value keeps the current animation but still loops and resets it.
		SkeletonAnimation skeleton = go.transform.FindChild("Donghua").GetComponent<SkeletonAnimation>();

		changeAvatar();

		if (state == 2 )
		{
			skeleton.AnimationName = "z_" +this.icon ;
		}
		else if ( state == 1 )
		{
			skeleton.AnimationName = "z_"+ this.icon +"2"; 
		}
		skeleton.loop = true;
		skeleton.Reset();
	}

	public void changeAvatar()
	{
		// Only typeId 4 buildings take the skin chosen by the user's roleStyle.
		if (typeId == 4)
		{
			SkeletonAnimation skeleton = go.transform.FindChild("Donghua").GetComponent<SkeletonAnimation>();
			skeleton.initialSkinName = Tools.RoleStyleById( UserData.instance.roleStyle );
			skeleton.Reset();
		} 
	}

	/// <summary>
	/// Defaults are scale 70, base y 100, x offset 10, y offset 80; staticIds 3001 to 3005 override some of
	/// them and pick the animal name. Any other id keeps the defaults with an empty name.
	/// </summary>
	public void setPet(int index, int petId, int status, int etime)
	{
		string _name = string.Empty;
		float _scale = 70f;
		float _baseY = 100f;
		float _offsetX = 10f;
		float _offsetY = 80f;

		if (staticId == 3001)
		{
			_baseY = 80f;
			_offsetY = 50f;
			_scale = 60f;
			_name = "ji";
		}
		else if (staticId == 3002)
		{
			_offsetY = 60f;
			_scale = 50f;
			_name = "nainiu";
		}
		else if (staticId == 3003)
		{
			_offsetY = 50f;
			_name = "zhu";
		}
		else if (staticId == 3004)
		{
			_name = "mianyang";
		}
		else if (staticId == 3005)
		{
			_scale = 60f;
			_name = "shanyang";
		}

		// Pet copies the template and is parented to the building; the z scale is 0.
		GameObject petGo = MonoBehaviour.Instantiate( Build.instance.__go_pet );
		petGo.SetActive(true);
		petGo.transform.SetParent(go.transform);
		petGo.transform.localScale = new Vector3(_scale, _scale, 0f);

		// Dictionary.Add throws on a repeated key, so each petId may appear once per building.
		this.pet.Add(petId, petGo.AddComponent<Pet>());
		this.pet[petId].skeleton = petGo.GetComponent<SkeletonAnimation>();
		this.pet[petId].petName = _name;
		this.pet[petId].status = status;
		this.pet[petId].etime = etime;
		this.pet[petId].setPos(index, _baseY, _offsetX, _offsetY);
	}

	/// <summary>
	/// Spends diamonds to finish timers now and returns false only when the balance is below the
	/// price. With isAll the price is aPrice() and every matching timer ends; otherwise it is
	/// sPrice() and one timer ends. When no branch matches, it returns true without charging.
	/// </summary>
	public bool speedup(bool isAll)
	{
		if (typeId == 1 && status == 3)
		{
			if (isAll)
			{
				if(UserData.instance.diamond < aPrice())
				{
					UIDialog.instance.tips("钻石不足");
					return false;
				}
				UserData.instance.addDiamond(aPrice() * -1);

				// Covers every typeId 1 building growing the same item with status 3, this one
				// included, as aPrice() counts them.
				foreach(string key in UserData.instance.BUILD.Keys)
				{
					if (UserData.instance.BUILD[key].typeId == 1 && UserData.instance.BUILD[key].args1 == args1 && UserData.instance.BUILD[key].status == 3)
					{
						UserData.instance.BUILD[key].etime = 0;
						UserData.instance.BUILD[key].update();
					}
				}
			}
			else
			{
				if(UserData.instance.diamond < sPrice())
				{
					UIDialog.instance.tips("钻石不足");
					return false;
				}
				UserData.instance.addDiamond(sPrice() * -1);

				etime = 0;
				update();
			}
		}
		//家畜
		else if (typeId == 3)
		{
			if (isAll)
			{
				if(UserData.instance.diamond < aPrice())
				{
					UIDialog.instance.tips("钻石不足");
					return false;
				}
				UserData.instance.addDiamond(aPrice() * -1);
				// Only pets with status 1 are running a timer; update() below turns them to status
				// 2.
				foreach(int key in pet.Keys)
				{
					if (pet[key].status == 1)
					{
						pet[key].etime = 0;
					}
				}
			}
			else
			{
				if(UserData.instance.diamond < sPrice())
				{
					UIDialog.instance.tips("钻石不足");
					return false;
				}
				UserData.instance.addDiamond(sPrice() * -1);
				// Ends the first status-1 pet in dictionary order, the same pet whose remaining
				// time sPrice() charged for.
				foreach(int key in pet.Keys)
				{
					if (pet[key].status == 1)
					{
						pet[key].etime = 0;
						break;
					}
				}
			}
			update();
		}
        //果树
		else if (typeId == 2 && status == 3)
		{
			if (isAll)
			{
				if(UserData.instance.diamond < aPrice())
				{
					UIDialog.instance.tips("钻石不足");
					return false;
				}
				UserData.instance.addDiamond(aPrice() * -1);
				
				// Matches on staticId, so only trees of the same kind are finished.
				foreach(string key in UserData.instance.BUILD.Keys)
				{
					if (UserData.instance.BUILD[key].staticId == staticId && UserData.instance.BUILD[key].status == 3)
					{
						UserData.instance.BUILD[key].etime = 0;
						UserData.instance.BUILD[key].update();
					}
				}
			}
			else
			{
				if(UserData.instance.diamond < sPrice())
				{
					UIDialog.instance.tips("钻石不足");
					return false;
				}
				UserData.instance.addDiamond(sPrice() * -1);

				etime = 0;
				update();
			}
		}
		//工厂
		else if (typeId == 4 && work.Count > 0)
		{
			if (isAll)
			{
				if(UserData.instance.diamond < aPrice())
				{
					UIDialog.instance.tips("钻石不足");
					return false;
				}
				UserData.instance.addDiamond(aPrice() * -1);

				// Every queued item moves to complete at once; no timer is involved.
				for(int i = 0; i < work.Count; i++)
				{
					complete.Add(work[i]);
				}
				work.Clear();
			}
			else
			{
				if(UserData.instance.diamond < sPrice())
				{
					UIDialog.instance.tips("钻石不足");
					return false;
				}
				UserData.instance.addDiamond(sPrice() * -1);

				// Finishes only the item at the front, the one sPrice() priced.
				int t = work[0];
				work.RemoveAt(0);
				complete.Add(t);
			}
			// Restarts the clock so the next queued item is timed from now.
			etime = Util.dt2time();
			Factory.instance.refresh(this);
			update();
		    // An empty queue frees the worker and puts the building to sleep, as update() does
		    // when the last item finishes.
		    if (work.Count <= 0)
            {
                UserData.instance.worker--;
                changeState(1);
                UIStatus.instance.update();

                //取消该岗位人物
                if (Work != null)
                {
                    Work._cancelWork = true;
                    Work.doWork = false;
                    Work = null;
                }
                else
                {
                    Worker.instance.createRole(new Vector2(x, y));
                }
            }
		}
		return true;
	}

	/// <summary>
	/// Remaining seconds divided by 900, rounded up; e.g. an item with ctime 3600 started 600
	/// seconds ago gives 3000 / 900 = 3.33, so 4. It is 0 when no branch matches, and 0 or less
	/// once the timer has passed its end.
	/// </summary>
	public int sPrice()
	{
		int price = 0;
		// A typeId 4 building with an empty queue matches no branch and costs 0.
		if (typeId == 4 && work.Count > 0)
		{
			ItemVo itemVo = Conf.item(work[0]);

			float value = (float)itemVo.ctime - ((Util.dt2time() -  (int)etime));

			price = Mathf.CeilToInt(value / 900);
		}
		else if (typeId == 3)
		{
			ItemVo itemVo = Conf.item(Conf.build(staticId).itemId1);

			float value = 0;
			foreach(int key in pet.Keys)
			{
				if (pet[key].status == 1)
				{
					// Priced on the first status-1 pet only; with none, value stays 0.
					value = (float)itemVo.ctime - ((Util.dt2time() - pet[key].etime));
					break;
				}
			}

			price = Mathf.CeilToInt(value / 900);
		}
		else if (typeId == 2)
		{
			ItemVo itemVo = Conf.item(Conf.build(staticId).itemId1);

			float value = (float)itemVo.ctime - ((Util.dt2time() -  etime));

			price = Mathf.CeilToInt(value / 900);
		}
		else if (typeId == 1 && status == 3)
		{
			ItemVo itemVo = Conf.item(args1);

			float value = (float)itemVo.ctime - ((Util.dt2time() -  (int)etime));

			price = Mathf.CeilToInt(value / 900);
		}

		return price;
	}

	/// <summary>
	/// Sums the seconds first and divides by 900 once, then rounds up. E.g. for typeId 4, 3000
	/// seconds left on the front item plus 1800 for the next gives 4800 / 900 = 5.33, so 6.
	/// </summary>
	public int aPrice()
	{
		int price = 0;
		float value = 0f;
		if (typeId == 4 && work.Count > 0)
		{
			ItemVo itemVo = Conf.item(work[0]);
			value += (float)itemVo.ctime - ((Util.dt2time() -  (int)etime));
			// Items behind the front have not started, so their full ctime is added.
			for (int i = 1; i < work.Count; i++)
			{
				itemVo = Conf.item(work[i]);
				value += (float)itemVo.ctime;
			}
		}
		else if (typeId == 2)
		{
			// Adds the full ctime for every ripening tree of this staticId, this one included, not
			// the time each has left.
			foreach(string key in UserData.instance.BUILD.Keys)
			{
				if (UserData.instance.BUILD[key].staticId == staticId && UserData.instance.BUILD[key].status == 3)
				{
					ItemVo itemVo = Conf.item(Conf.build(staticId).itemId1);

					value += (float)itemVo.ctime;
					
				}
			}
		}
		else if (typeId == 3)
		{
			ItemVo itemVo = Conf.item(Conf.build(staticId).itemId1);

			foreach(int key in pet.Keys)
			{
				if (pet[key].status == 1)
				{
					value += (float)itemVo.ctime - ((Util.dt2time() - pet[key].etime));
				}
			}
		}
		else if (typeId == 1 && status == 3)
		{
			// Full ctime for every typeId 1 building growing the same item with status 3, not the
			// time each has left.
			foreach(string key in UserData.instance.BUILD.Keys)
			{
				if (UserData.instance.BUILD[key].typeId == 1 && UserData.instance.BUILD[key].args1 == args1 && UserData.instance.BUILD[key].status == 3)
				{
					ItemVo itemVo = Conf.item(UserData.instance.BUILD[key].args1);
					value += (float)itemVo.ctime;
				}
			}
		}

		price = Mathf.CeilToInt(value / 900);

		return price;
	}

	public void rotate()
	{
		// angle 1 keeps the default rotation and puts children at negative z; any other value
		// turns half about y and uses positive z.
		if(angle == 1)
		{
			go.transform.localRotation = Quaternion.identity;
		}
		else
		{
			// Half a turn about y.
			go.transform.localRotation = new Quaternion(0F, 1F, 0F, 0f);
		}

		Transform[] list = go.transform.GetComponentsInChildren<Transform>();
		// Index 0 is go's own transform, so only descendants are moved.
		for (int i = 1; i < list.Length; i++)
		{
			float _z = list[i].localPosition.z;
			// Taking the absolute value first makes repeated calls give the same z for the same
			// angle.
			_z = Mathf.Abs(_z);
			if (angle == 1)
			{
				_z = _z * -1;
			}
			
			list[i].localPosition = new Vector3(list[i].localPosition.x, list[i].localPosition.y, _z);
		}
	}

	/// <summary>
	/// Queued item ids for typeId 4; only the front one is timed, from etime.
	/// </summary>
	public List<int> work = new List<int>();
	/// <summary>
	/// Finished item ids waiting for collect(), which takes them from the front; update() shows at
	/// most ten.
	/// </summary>
	public List<int> complete = new List<int>();

	/// <summary>
	/// Keyed by pet id. Status 0 waits for feed, 1 runs a timer from the pet's etime, and 2 is
	/// ready to collect.
	/// </summary>
	public Dictionary<int, Pet> pet = new Dictionary<int, Pet>();

	/// <summary>
	/// Filled by init(); update() indexes five slots for typeId 3 and ten for typeId 4.
	/// </summary>
	private List<GameObject> itemPos = new List<GameObject>();

	private Transform fruit;

	/// <summary>
	/// Countdown text from Util.sec2cd for the timer update() last measured.
	/// </summary>
	public string cdtime = "00:00";
	public Vector3 position = Vector3.zero;

	public void update()
	{
		// Nothing happens until go is set.
		if (go != null)
		{
			if (typeId == 1)
			{
				if (args1 > 0 && this.status == 3)
				{
					Transform plant = go.transform.FindChild("plant");
					// The plant sprite is created once, named "plant", and found by that name on
					// later calls.
					if ( plant  == null )
					{

						GameObject plantGo  = MonoBehaviour.Instantiate(Build.instance.__go_adorn);
						plantGo.SetActive(true);
						plantGo.name = "plant";
						plant = plantGo.transform;
						plant.SetParent( go.transform ) ;
						plant.localPosition = new Vector3(0, 0, -5) ;
						plant.localScale = new Vector3(100f, 100f, 1f);


					}

					// The crop picture comes from etime and the item, so it changes as time
					// passes.
					shape = Tools.getCropShape(etime , args1) ;
					common.Atlas.setName(plant.GetComponent<SpriteRenderer>(), shape);

					ItemVo itemVo = Conf.item(args1);

					int cd = itemVo.ctime - (Util.dt2time() - (int)etime);

					cdtime = Util.sec2cd(cd);
					fillAmount = (float)(Util.dt2time() - (int)etime) / (float)itemVo.ctime;
					// Expiry sets status 4, and this branch needs status 3, so the star is spawned
					// once per harvest.
					if (cd <= 0)
					{
						this.status = 4;
						GameObject tx = MonoBehaviour.Instantiate(Build.instance.__tx_light_star);
						tx.SetActive(true);
						tx.name = "tx";
						tx.transform.SetParent(go.transform);
						// Subtracting (0, -40, 1) lifts it 40 units and moves it 1 nearer in z; a
						// plant at (0, 0, -5) puts it at (0, 40, -6).
						tx.transform.localPosition = plant.transform.localPosition - new Vector3(0f, -40f, 1f);
						tx.transform.localScale = new Vector3(1, 1, 1);
					}
				}
			}
			//果树
			else if (typeId == 2 && this.status != 4)
			{
				// Ripe trees (status 4) skip this branch, so ripening runs once until collect()
				// restarts the timer.
				ItemVo itemVo = Conf.item(Conf.build(staticId).itemId1);

				int cd = itemVo.ctime - (Util.dt2time() - (int)etime);
				cdtime = Util.sec2cd(cd);
				fillAmount = (float)(Util.dt2time() - (int)etime) / (float)itemVo.ctime;
				if (cd <= 0)
				{
					this.status = 4;
					// Needs fruit, which init() finds.
					fruit.gameObject.SetActive(true);
					GameObject tx = MonoBehaviour.Instantiate(Build.instance.__tx_light_star);
					tx.SetActive(true);
					tx.name = "tx";
					tx.transform.SetParent(go.transform);
					tx.transform.localPosition = new Vector3(0f, 120f, -1f);
					tx.transform.localScale = new Vector3(1, 1, 1);
				}
			}
			//家畜
			else if (typeId == 3)
			{
				ItemVo itemVo = Conf.item(Conf.build(staticId).itemId1);

				int done = 0;
				bool first = true;
				// Only the first status-1 pet drives cdtime and fillAmount, but every pet whose
				// time is up becomes ready.
				foreach(int key in pet.Keys)
				{
					if (pet[key].status == 1)
					{
						int cd = itemVo.ctime - (Util.dt2time() - pet[key].etime);
						if(first)
						{
							cdtime = Util.sec2cd(cd);
							fillAmount = (float)(Util.dt2time() - pet[key].etime) / (float)itemVo.ctime;
						}
						first = false;
						if (cd <= 0)
						{
							pet[key].flushStatus(2);
						}
					}
				}
				foreach(int key in pet.Keys)
				{
					if (pet[key].status == 2)
					{
						done++;
					}
				}

				this.effect.gameObject.SetActive(true);
				int _done = 0;
				// Shows one slot per ready pet, up to five; e.g. two ready pets show slots 0 and 1
				// and hide slots 2 to 4.
				for(int i = 0; i < 5; i++)
				{
					if (_done >= done)
					{
						itemPos[i].SetActive(false);
					}
					else
					{
						itemPos[i].SetActive(true);
						SpriteRenderer img = itemPos[i].transform.FindChild("ItemEff1").GetComponent<SpriteRenderer>() ;

						// The SpriteRenderer is added on first use, and the star effect is moved
						// in front of it.
						if(img == null)
						{
							itemPos[i].transform.FindChild("TX_Light_star_1").transform.localPosition = new Vector3(0f, 0f, -20f);
							img = itemPos[i].transform.FindChild("ItemEff1").gameObject.AddComponent<SpriteRenderer>();
							img.transform.localScale = new Vector3(100f, 100f, 0f);
							img.transform.localPosition = new Vector3(0f, 0f, -5f);
						}
						
						common.Atlas.setName(img, itemVo.icon,65);
					}
					_done++;
				}
				
				// Runs again so newly added children get the z sign for the current angle.
				this.rotate();
			}
			else if (typeId == 4)
			{
				if (work.Count > 0 )
				{
					ItemVo itemVo = Conf.item(work[0]);
					// One item can finish per call; etime then restarts at now, so any overrun
					// time does not carry over to the next item.
					int cd = itemVo.ctime - (Util.dt2time() - (int)etime);
					cdtime = Util.sec2cd(cd);
					fillAmount = (float)(Util.dt2time() - (int)etime) / (float)itemVo.ctime;
					if (cd <= 0 )
					{
						int t = work[0];
						work.RemoveAt(0);
						complete.Add(t);
						etime = Util.dt2time();
						Factory.instance.refresh(this);

						if (work.Count <= 0)
						{
							UserData.instance.worker--;
							changeState(1);

							// As in speedup(): a bound worker still on its way is sent back to
							// wandering, else a new role comes out of the building.
							if (Work != null)
							{
								Work._cancelWork = true;
								Work.doWork = false;
								Work = null;
							}
							else
							{
								Worker.instance.createRole(new Vector2(x, y));
							}
							UIStatus.instance.update();
						}
					}
				}
				this.effect.gameObject.SetActive(true);
				int _done = 0;
				for(int i = 0; i < 10; i++)
				{
					// Slot i shows complete[i]; e.g. three finished items show slots 0 to 2 and
					// hide the other seven.
					if (_done >= complete.Count)
					{
						itemPos[i].SetActive(false);
					}
					else
					{
						itemPos[i].SetActive(true);
						SpriteRenderer img = itemPos[i].transform.FindChild("ItemEff1").GetComponent<SpriteRenderer>() ;
						if(img == null)
						{
							itemPos[i].transform.FindChild("TX_Light_star_1").transform.localPosition = new Vector3(0f, 0f, -20f);
							img = itemPos[i].transform.FindChild("ItemEff1").gameObject.AddComponent<SpriteRenderer>();
							img.transform.localScale = new Vector3(100f, 100f, 0f);
							img.transform.localPosition = new Vector3(0f, 0f, -5f);
						}

						ItemVo itemVo = Conf.item(complete[i]);
						
						common.Atlas.setName(img, itemVo.icon, 65);
					}
					_done++;
				}

				this.rotate();
			}
		}
	}

	/// <summary>
	/// Gives one harvest and returns true, or false when nothing is ready. Each reward adds the
	/// item, raises the collect task event, adds exp and shows the UI effects. typeId 1 yields two
	/// of args1 and empties the plot, typeId 2 yields one and restarts the timer, typeId 3 takes
	/// the first ready pet, and typeId 4 takes the front of complete.
	/// </summary>
	public bool collect()
	{
		if (typeId == 1 && status == 4)
		{
			// Building position minus camera position, e.g. camera x 100 and building x 250 give
			// 150. These locals hide the fields x and y.
			float x = (Build.instance.__go_camera.transform.localPosition.x - this.go.transform.localPosition.x) * -1;
			float y = (Build.instance.__go_camera.transform.localPosition.y - this.go.transform.localPosition.y) * -1;

			UserData.instance.SetEvent(Task.TAG_COLLECT, args1, 2);
			UserData.instance.addItem(this.args1, 2);
			UIMain.instance.getItem(new Vector2(x, y), args1);
			UserData.instance.addExp(Conf.item(args1).exp);
			UIMain.instance.getExp(new Vector2(x, y));

			status = 1;
			this.args1 = 0;
			update();

			return true;
		}
		//果树
		else if (typeId == 2 && status == 4)
		{
			float x = (Build.instance.__go_camera.transform.localPosition.x - this.go.transform.localPosition.x) * -1;
			float y = (Build.instance.__go_camera.transform.localPosition.y - this.go.transform.localPosition.y) * -1;

			UserData.instance.SetEvent(Task.TAG_COLLECT, Conf.build(staticId).itemId1, 1);
			UserData.instance.addItem(Conf.build(staticId).itemId1, 1);
			UIMain.instance.getItem(new Vector2(x, y), Conf.build(staticId).itemId1);	
			UserData.instance.addExp(Conf.item(Conf.build(staticId).itemId1).exp);
			UIMain.instance.getExp(new Vector2(x, y));

			fruit.gameObject.SetActive(false);
			status = 3;
			etime = Util.dt2time();
			update();

			return true;
		}
		//家畜
		else if (typeId == 3)
		{
			foreach(int key in pet.Keys)
			{
				if (pet[key].status == 2)
				{
					float x = (Build.instance.__go_camera.transform.localPosition.x - this.go.transform.localPosition.x) * -1;
					float y = (Build.instance.__go_camera.transform.localPosition.y - this.go.transform.localPosition.y) * -1;
					
					UserData.instance.SetEvent(Task.TAG_COLLECT, Conf.build(staticId).itemId1, 1);
					UserData.instance.addItem(Conf.build(staticId).itemId1, 1);
					UIMain.instance.getItem(new Vector2(x, y), Conf.build(staticId).itemId1);
					UserData.instance.addExp(Conf.item(Conf.build(staticId).itemId1).exp);
					UIMain.instance.getExp(new Vector2(x, y));
					
					// The pet goes back to waiting for feed; one pet is collected per call.
					pet[key].status = 0;
					update();
					return true;
				}
			}
		}
		//工厂
		else if (typeId == 4 && complete.Count > 0)
		{
			float x = (Build.instance.__go_camera.transform.localPosition.x - this.go.transform.localPosition.x) * -1;
			float y = (Build.instance.__go_camera.transform.localPosition.y - this.go.transform.localPosition.y) * -1;

			UserData.instance.SetEvent(Task.TAG_COLLECT, complete[0], 1);
			UserData.instance.addItem(complete[0], 1);
			UIMain.instance.getItem(new Vector2(x, y), complete[0]);
			UserData.instance.addExp(Conf.item(complete[0]).exp);
			UIMain.instance.getExp(new Vector2(x, y));

			// The slot display in update() shifts down after this removal.
			complete.RemoveAt(0);
			update();
			return true;
		}

		return false;
	}

	/// <summary>
	/// 获取宠物状态
	/// </summary>
	public int getPetStatus()
	{
		// Priority: 4 with no pets, then 3 if any is ready, 1 if any waits for feed, and 2 when
		// all are timing.
		if (pet.Count == 0)
		{
			return 4;
		}

		foreach(int key in pet.Keys)
		{
			if (pet[key].status == 2)
			{
				return 3;
			}
		}

		foreach(int key in pet.Keys)
		{
			if (pet[key].status == 0)
			{
				return 1;
			}
		}
			
		return 2;
	}

	/// <summary>
	/// 设置宠物位置
	/// </summary>
	public void setPetPos()
	{
		foreach(int key in pet.Keys)
		{
			// Turns the pet's world position into map-local space before the offset and grid
			// conversion below.
			Vector3 pos = Build.instance.__go_map.transform.InverseTransformPoint(pet[key].transform.position);
			// Shifts the map-local point by the map offset before turning it into
			// grid cell px/py; feeding() matches on these cells.
			float _x = pos.x - Const.MAP.OFFSET_X;
			float _y = pos.y - Const.MAP.OFFSET_Y;
			Vector2 vec = Util.getMouse( _x, _y);
			pet[key].px = (int)vec.x;
			pet[key].py = (int)vec.y;
		}
	}

	/// <summary>
	/// 喂养宠物
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	public void feeding(int itemId, int x, int y)
	{
		// Needs at least one of the item, and it must be the feed Tools.FeedInBuild gives for this
		// staticId.
		if (UserData.instance.itemNum(itemId) <= 0 )
		{
			return;
		}
		
		if (Tools.FeedInBuild(this.staticId) != itemId)
		{
			return;
		}

		foreach(int key in pet.Keys)
		{
			// Feeds every waiting pet on the given cell while stock lasts, one item each.
			if (x == pet[key].px && y == pet[key].py && pet[key].status == 0 && UserData.instance.itemNum(itemId) > 0)
			{
				pet[key].etime = Util.dt2time();
				UserData.instance.addItem(itemId, -1);
				pet[key].flushStatus(1);
				
				UIMain.instance.SeedItem(  pet[key].transform.position, itemId);
				Build.instance.feedorplant = true;
				
				// Only item ids 1019 to 1023 play a sound.
				if (itemId == 1019)
				{
					Sound.Play("PetJi");
				}
				else if (itemId == 1020)
				{
					Sound.Play("PetNiu");
				}
				else if (itemId == 1021)
				{
					Sound.Play("PetZhu");
				}
				else if (itemId == 1022)
				{
					Sound.Play("PetMianyang");
				}
				else if (itemId == 1023)
				{
					Sound.Play("PetShanyang");
				}
			}
		}


	}

	/// <summary>
	/// 种植
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	public void plant(int itemId)
	{
		// typeId 1 plants into an empty plot; typeId 3 feeds the first waiting pet without a cell
		// check. Other types do nothing.
		if (typeId == 1 )
		{
			if (this.args1 != 0)
			{
				return;
			}
			
			if (UserData.instance.itemNum(itemId) <= 0 )
			{
				return;
			}
			Sound.Play("FarmSeed");
			if (UserData.instance.itemNum(itemId) > 0 )
			{
				UIMain.instance.SeedItem(this.go.transform.position, itemId);
				
				UserData.instance.addItem(itemId, -1);
				Build.instance.feedorplant = true;
				
				// The item id, status 3 and a start time of now make the next update() create the
				// plant sprite and start the countdown.
				args1 = itemId;
				status = 3;
				etime = Util.dt2time();
				update();
			}
		}
		//家畜
		else if (typeId == 3)
		{
			if (UserData.instance.itemNum(itemId) <= 0 )
			{
				return;
			}
			
			Debug.Log(staticId + " - " + itemId);
			if (Tools.FeedInBuild(this.staticId) != itemId)
			{
				return;
			}

			// Only the first status-0 pet in dictionary order is fed.
			foreach(int key in pet.Keys)
			{
				if (pet[key].status == 0)
				{
					pet[key].etime = Util.dt2time();
					UserData.instance.addItem(itemId, -1);
					Build.instance.feedorplant = true;
					pet[key].flushStatus(1);
					UIMain.instance.SeedItem(  pet[key].transform.position, itemId);
					break;
				}
			}
		}
	}
    
    /// <summary>
    /// 设置建筑跟随鼠标
    /// </summary>
    /// <param name="txX">Tx x.</param>
    /// <param name="txY">Tx y.</param>
    public Vector3 move(int txX, int txY)
    {
        // Places the building at the grid point offset from its stored cell, e.g. x 4 with txX 2
        // uses cell 6, at z -300. The fields x and y are not changed.
        Vector3 pos = Util.GridPoint(this.x + txX, this.y + txY , 1f , 1f);
        this.go.transform.localPosition = new Vector3(pos.x, pos.y, -300);
        
        return pos;
    }

	/// <summary>
	/// Ping-pongs the building 5 units left and right of where it stands, with 0.05-second legs.
	/// </summary>
	private void shiver()
	{
		if (this.go != null)
		{
			TweenPosition tp = this.go.GetComponent<TweenPosition>();
			// Saved so unflip() can put the building back after the shake.
			position = go.transform.localPosition;

			if (tp == null)
			{
				tp = go.AddComponent<TweenPosition>();
				tp.duration = 0.05f;
				tp.style = UITweener.Style.PingPong;
			}
            tp.from = new Vector3(position.x - 5, position.y, position.z);
            tp.to = new Vector3(position.x + 5, position.y, position.z);
			tp.enabled = true;
			tp.ResetToBeginning();
		}
	}

    /// <summary>
    /// Shrinks the building to 0.9 over 0.2 seconds, then starts shiver() from the tween's
    /// onFinished.
    /// </summary>
    public void flip()
    {
        if (this.go != null)
        {
            TweenScale ta = this.go.GetComponent<TweenScale>();
            if (ta == null)
            {
                ta = go.AddComponent<TweenScale>();
            }
            ta.duration = 0.2f;
            ta.from = new Vector3(1, 1, 1);
            ta.to = new Vector3(0.9f, 0.9f, 0.9f);
			ta.enabled = true;
			ta.ResetToBeginning();
			EventDelegate.Add(ta.onFinished, shiver);
        }
    }
    /// <summary>
    /// Expects flip() to have added the TweenScale. It unhooks shiver, scales back to 1 from the
    /// current scale in 0.1 seconds, stops any shake and restores the saved position.
    /// </summary>
    public void unflip()
    {
        if (go != null)
        {
            TweenScale ta = this.go.GetComponent<TweenScale>();
            EventDelegate.Remove(ta.onFinished, shiver);
            ta.duration = 0.1f;
            ta.from = go.transform.localScale;
            ta.to = new Vector3(1, 1, 1);
            ta.enabled = true;
            ta.ResetToBeginning();

            TweenPosition tp = this.go.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.enabled = false;
                go.transform.localPosition = position;
            }
        }
    }
}
