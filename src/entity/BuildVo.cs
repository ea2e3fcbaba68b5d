/*
 * Config records for boats and buildings built on BaseEntity. BuildDataVo reads size, icon,
 * continuous, typeId, name and itemId1 from BuildVo through Conf.build(staticId).
 */
using UnityEngine;
using libs.core;

namespace entity
{
	public class BoatVo : BaseEntity<BoatVo> 
	{
		public int id;
		public string name;
		public string photo;
		public string iconphoto;
		public int uplevel;
		public int quality;
		public int gold;
		public int exp;
		public int cdtime;
		public BoatVo()
		{
		}
	}

	public class BuildVo : BaseEntity<BuildVo> 
	{
		public int id;
		public string name;
		public int typeId;
		public int unlock;
		public int increment;
		public int complete;
		public string icon;
		public int continuous;
		public int ctime;
		public int hatime;
		public int hstime;
		public int price;
		/// <summary>
		/// sx and sy become a placed building's w and h; itemId1 is the produce priced and
		/// collected for typeId 2 and 3.
		/// </summary>
		public int sx;
		public int sy;
		public int obstacle;
		public int itemId1;
		public int itemId2;
		public int itemId3;
		public int itemId4;
		public int itemId5;
		public int itemId6;
		public int itemId7;
		public int itemId8;

		public BuildVo()
		{
		}
	}
}
