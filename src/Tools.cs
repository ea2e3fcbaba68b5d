/*
 * Holds small stateless helpers for UI and game rules. Some fill UI Images with sprites from
 * UIStatus arrays. getCropShape picks a crop's growth image from elapsed time and the crop's
 * config row. Fixed switch tables map price types to icon names, role ids to style codes, and pets
 * to buildings and feed items.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tools
{
    /// <summary>
    /// The level is used directly as the array index, so it must lie within the VIP sprite array.
    /// </summary>
    public static void setVip(Image img, int level) 
    {
        img.sprite = UIStatus.instance.__spr_vip[level];
    }

    public static void setGender(Image img, int gender)
    {
        if (gender == 1)
        {
            img.sprite = UIStatus.instance.__spr_gender[1];
        }
        else
        {
            img.sprite = UIStatus.instance.__spr_gender[0];
        }
    }

    public static void setAvatar(Image img, int index) 
    {
        if (index == 1)
        {
            img.sprite = UIStatus.instance.__spr_avatar[1];
        }
        else
        {
            img.sprite = UIStatus.instance.__spr_avatar[0];
        }
    }

    public static string getCropShape(long etime, int cropId)
    {
        entity.CropVo vo = Conf.crop(cropId);
        // Elapsed time is now minus etime plus one, checked from the last stage down, and the
        // first threshold it reaches wins. Example: elapsed 11 with time2=5 and time3=20 gives
        // shape2. Below time1 the result is empty.
        if (Util.dt2time() - etime + 1 >= vo.time4)
        {
            return vo.shape4;
        }
        else if (Util.dt2time() - etime + 1 >= vo.time3)
        {
            return vo.shape3;
        }
        else if (Util.dt2time() - etime + 1 >= vo.time2)
        {
            return vo.shape2;
        }
        else if (Util.dt2time() - etime + 1 >= vo.time1)
        {
            return vo.shape2;//这个是第1个阶段，但是缺少对应的图片，用第二个图片代替！！
        }

        return string.Empty;
    }

    // 货币种类到图标的映射
    public static string getPriceIcon(int priceType)
    {
        switch (priceType)
        {
            case Const.PRICE_TYPE.DIAMOND:
                return "Icon_Diamonds";
            case Const.PRICE_TYPE.GOLD:
                return "Icon_Gold";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Ids 100 to 103 map to "01" through "04", and any other id falls back to "01".
    /// </summary>
    public static string RoleStyleById(int id)
    {
        switch(id)
        {
            case 100:
                return "01";
            case 101:
                return "02";
            case 102:
                return "03";
            case 103:
                return "04";
            default:
                return "01";
        }
    }

    /// <summary>
    /// Together with FeedInBuild this forms a chain from pet to building to feed item, for example
    /// 303 → 3003 → 1021. Unknown ids give 0.
    /// </summary>
    public static int PetInBuildId(int petId)
    {
        switch (petId)
        {
            case 301:
                return 3001;
            case 302:
                return 3002;
            case 303:
                return 3003;
            case 304:
                return 3004;
            case 305:
                return 3005;
            default:
                return 0;
        }
    }

    public static int FeedInBuild(int buildId)
    {
        switch (buildId)
        {
            case 3001:
                return 1019;
            case 3002:
                return 1020;
            case 3003:
                return 1021;
            case 3004:
                return 1022;
            case 3005:
                return 1023;
            default:
                return 0;
        }
    }
}
