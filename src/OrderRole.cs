/*
 * Drives one queueing customer's Spine character through the order queue: entering from an
 * off-grid point, standing in a numbered slot, shuffling to a new slot, and leaving. Every
 * movement builds a waypoint array of local positions, mostly grid cells projected by GridPoint,
 * and hands it to doMove, which tweens along it, turns the character at each waypoint and runs a
 * completion delegate. The flags init (entering) and reback (leaving) block resetIndex while a
 * scripted walk is running. Leaving calls back into Order to refresh the ranking and to destroy
 * the character's GameObject once the exit path ends.
 */
using DG.Tweening;
using DG.Tweening.Core;
using LitJson;
using System;
using System.Collections;
using UnityEngine;
using Spine.Unity;

public class OrderRole
{
    /// <summary>
    /// Grid cells of the queue slots, indexed by atIndex: slot 0 is the counter cell (39,14), and
    /// slots 1 to 10 run along column 37 from y=15 to y=33 in steps of 2. The walking lane is
    /// column 36 beside them.
    /// </summary>
    private Vector2[] pathList = new Vector2[] {
        new Vector2(39, 14), new Vector2(37, 15), new Vector2(37, 17), new Vector2(37, 19), new Vector2(37, 21),
        new Vector2(37, 23), new Vector2(37, 25), new Vector2(37, 27), new Vector2(37, 29), new Vector2(37, 31), new Vector2(37, 33) };

    public int orderId;
    public JsonData item;
    public int star;
    public int style;
    public int exp;
    public int gold;
    public int stime;
    public int delay;
    public bool show;
    public SkeletonAnimation skeleton;
    public int atIndex;
    public bool init;
    private float speed;
    private int type;
    private bool reback;

    public const float WIDTH = 64f;
    public const float HEIGHT = 32f;

    /// <summary>
    /// Places the character at its slot with no walk. Slot 0 gets the back-view skeleton and every
    /// other slot gets the front view, with the skin chosen by style.
    /// </summary>
    public void setPos(int target)
    {
        show = true;
        atIndex = target;
        if (target == 0)
        {
            skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
        }
        else
        {
            skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
        }
        skeleton.loop = true;
        skeleton.initialSkinName = "xfz_" + style;
        skeleton.AnimationName = "zhanli";
        skeleton.Reset();
        skeleton.transform.localPosition = GridPoint(pathList[atIndex].x, pathList[atIndex].y, 1, 1);
    }

    /// <summary>
    /// Projects grid cell (x,y) isometrically: screen x comes from y−x and screen y from x+y, and
    /// depth uses the cell centre. Example: (39,14,1,1) gives x=(14−39)·32−78=−878,
    /// y=(39+14)·16−780=68, z=39.5/2+14.5/2−100=−73.
    /// </summary>
    private Vector3 GridPoint(float x, float y, float w, float h)
    {
        float gx = x + w / 2;
        float gy = y + h / 2;
        return new Vector3(
			y * HEIGHT - x * HEIGHT - 78,
            x * 16 + y * 16 - 780,
            gx / 2 + gy / 2 - 100
        );
    }

    /// <summary>
    /// Starts the leave sequence once only, because reback blocks later calls. Type 1 runs at speed
    /// 120 and type 2 walks at 60. From slot 0 the character first steps along row 14 to the lane
    /// and then plays a closing animation. The Complete handler attached to that animation then
    /// calls doback.
    /// </summary>
    public void gotoBack(int _type)
    {
        if (reback) return;
        reback = true;
        type = _type;
        if (type == 1)
        {
            speed = 120f;
        }
        else if (type == 2)
        {
            speed = 60f;
        }

        Vector3[] path = null;
        if (atIndex == 0)
        {
            path = new Vector3[3];
            path[0] = GridPoint(38, 14, 1, 1);
            path[1] = GridPoint(37, 14, 1, 1);
            path[2] = GridPoint(36, 14, 1, 1);

            skeleton.AnimationName = type == 1 ? "run" : "yidong";
            doMove(path, speed, delegate ()
            {
                if (type == 1)
                {
                    skeleton.AnimationName = "huanhu";
                    skeleton.Reset();
                    skeleton.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteAnimation);
                }
                else
                {
                    skeleton.AnimationName = "zhanli";
                    skeleton.Reset();
                    skeleton.state.Complete += new Spine.AnimationState.CompleteDelegate(CancelAnimation);
                }
            });
        }
        else
        {
            // Path length is y+4: one cell into lane column 36, then y lane cells from y−1 down to
            // 0, then three fixed off-grid points. Example: slot 1 has y=15, so the path has 19
            // points.
            int y = (int)pathList[atIndex].y;
            path = new Vector3[y + 4];
            path[0] = GridPoint(pathList[atIndex].x - 1, pathList[atIndex].y, 1, 1);
            int index = 1;
            for (int i = y - 1; i >= 0; --i)
            {
                path[index] = GridPoint(36, i, 1, 1);
                index++;
            }
            path[index] = new Vector3(-1375, -285, -85);
            index++;
            path[index] = new Vector3(-1585, -465, -85);
            index++;
            path[index] = new Vector3(415, -1280, -85);

            skeleton.AnimationName = type == 1 ? "run" : "yidong";

            Order.instance.flushRank();
            doMove(path, speed, delegate ()
            {
                Order.instance.DestroyOrderRole(skeleton.gameObject);
            });
        }
    }

    /// <summary>
    /// Removing a freshly created delegate works because C# delegate equality compares the target
    /// and the method, so this detaches the handler added in gotoBack before doback runs.
    /// </summary>
    private void CancelAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        skeleton.state.Complete -= new Spine.AnimationState.CompleteDelegate(CancelAnimation);
        doback();
    }

    /// <summary>
    /// The handler keeps the cheer animation playing until the reported loop count reaches 2. Only
    /// then does it detach itself, start the exit walk and report the guide step as complete.
    /// </summary>
    private void CompleteAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (loopCount >= 2)
        {
            skeleton.state.Complete -= new Spine.AnimationState.CompleteDelegate(CompleteAnimation);
            doback();
            Guide.instance.CompleteGuide(); 
        }
    }

    /// <summary>
    /// Exit walk from the lane cell beside slot 0. With pathList[0].y=14, the path has 14 lane
    /// cells (y 13 down to 0) and 3 fixed points, 17 in all, ending at the spawn point from
    /// gotoPos.
    /// </summary>
    private void doback()
    {
        Order.instance.flushRank();
        skeleton.AnimationName = type == 1 ? "run" : "yidong";
        int y = (int)pathList[atIndex].y;
        Vector3[] path = new Vector3[y + 3];
        int index = 0;
        for (int i = y - 1; i >= 0; --i)
        {
            path[index] = GridPoint(36, i, 1, 1);
            index++;
        }
        path[index] = new Vector3(-1375, -285, -85);
        index++;
        path[index] = new Vector3(-1585, -465, -85);
        index++;
        path[index] = new Vector3(415, -1280, -85);
        doMove(path, speed, delegate ()
        {
            Order.instance.DestroyOrderRole(skeleton.gameObject);
        });
    }

    /// <summary>
    /// Moves a standing customer to a new slot when the queue shifts. Entering, leaving or hidden
    /// customers are skipped. Reaching slot 0 takes three steps along row 14 from the lane to the
    /// counter. Any other slot is reached in a single straight segment.
    /// </summary>
    public void resetIndex(int target)
    {
        if (reback || init || !show) return;
        if (target != atIndex)
        {
            atIndex = target;
            Vector3[] path = null;
            skeleton.AnimationName = "run";
            skeleton.loop = true;
            if (atIndex == 0)
            {
                path = new Vector3[3];
                path[0] = GridPoint(37, 14, 1, 1);
                path[1] = GridPoint(38, 14, 1, 1);
                path[2] = GridPoint(39, 14, 1, 1);
            }
            else
            {
                path = new Vector3[1];
                path[0] = GridPoint(pathList[atIndex].x, pathList[atIndex].y, 1, 1);
            }
            doMove(path, 100f, delegate ()
            {
                skeleton.AnimationName = "zhanli";
            });
        }
    }

    /// <summary>
    /// Spawns the character at the off-grid entry point, marks it as entering so that resetIndex
    /// ignores it, and walks it in. It stands and refreshes the ranking only on arrival.
    /// </summary>
    public void gotoPos(int target)
    {
        show = true;
        init = true;
        atIndex = target;
        skeleton.transform.localPosition = new Vector3(415, -1280, -85);
        skeleton.transform.localRotation = Quaternion.identity;
        skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;

        skeleton.initialSkinName = "xfz_" + style;
        skeleton.AnimationName = "run";
        skeleton.Reset();
        Vector3[] path = null;
        if (atIndex == 0)
        {
            path = new Vector3[6];
            path[0] = new Vector3(-1585, -465, -85);
            path[1] = new Vector3(-1375, -285, -85);
            path[2] = GridPoint(36, 14, 1, 1);
            path[3] = GridPoint(37, 14, 1, 1);
            path[4] = GridPoint(38, 14, 1, 1);
            path[5] = GridPoint(39, 14, 1, 1);
        }
        else
        {
            // Path length is y+6: two fixed points, then lane cells y=0 to y+1, then the cell one
            // above the slot, then the slot itself. Example: slot 2 at (37,17) gives 23 points.
            int y = (int)pathList[atIndex].y;
            path = new Vector3[y + 6];
            path[0] = new Vector3(-1585, -465, -85);
            path[1] = new Vector3(-1375, -285, -85);
            int index = 2;
            for (int i = 0; i < y + 2; i++)
            {
                path[index] = GridPoint(36, i, 1, 1);
                index++;
            }
            path[index] = GridPoint(pathList[atIndex].x, pathList[atIndex].y + 1, 1, 1);
            index++;
            path[index] = GridPoint(pathList[atIndex].x, pathList[atIndex].y, 1, 1);
        }

        doMove(path, 120f, delegate ()
        {
            init = false;
            skeleton.AnimationName = "zhanli";

            Order.instance.flushRank();
        });
    }

    /// <summary>
    /// The tween is speed-based, so speed is local units per second rather than a duration. The
    /// waypoint callback treats any index below path.Length as "turn toward that waypoint". An
    /// index at or past path.Length counts as arrival and runs callback.
    /// </summary>
    private void doMove(Vector3[] path, float speed, Const.PathDelegate callback)
    {
        setRotation(path[0]);
        skeleton.transform.
            DOLocalPath(path, speed, PathType.Linear, PathMode.Ignore, 10)
            .OnWaypointChange(delegate (int index)
            {
                if (index < path.Length)
                {
                    setRotation(path[index]);
                }
                else
                {
                    callback();
                }
            })
            .SetEase(Ease.Linear)
            .SetSpeedBased();
    }

    /// <summary>
    /// angle is the travel direction from 0 to 360. Below 180 the character is moving toward
    /// smaller x and keeps rotation 0; from 180 up it is mirrored by a 180° Y rotation. Angles in
    /// [0,90) and [270,360) mean moving toward larger y, which uses the back-view data. Example:
    /// moving toward larger x at equal y gives atan2(−dx,0)=−90, so angle=270, which means back
    /// view, mirrored. The data is swapped, and the animation reset, only when the asset name
    /// differs.
    /// </summary>
    private void setRotation(Vector3 next)
    {
        float angle = 180 - Mathf.Atan2(skeleton.transform.localPosition.x - next.x, skeleton.transform.localPosition.y - next.y) * 180 / Mathf.PI;
        if (angle >= 0 && angle < 90)
        {
            if (skeleton.skeletonDataAsset.name != "longmao_bei_SkeletonData")
            {
                skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
                skeleton.Reset();
            }
            skeleton.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (angle >= 90 && angle < 180)
        {
            if (skeleton.skeletonDataAsset.name != "longmao_SkeletonData")
            {
                skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
                skeleton.Reset();
            }
            skeleton.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (angle >= 180 && angle < 270)
        {
            if (skeleton.skeletonDataAsset.name != "longmao_SkeletonData")
            {
                skeleton.skeletonDataAsset = Worker.instance.longmao_SkeletonData;
                skeleton.Reset();
            }
            skeleton.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
        else if (angle >= 270 && angle < 360)
        {
            if (skeleton.skeletonDataAsset.name != "longmao_bei_SkeletonData")
            {
                skeleton.skeletonDataAsset = Worker.instance.longmao_bei_SkeletonData;
                skeleton.Reset();
            }
            skeleton.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
    }

    /// <summary>
    /// Runs one pass, not a loop. rd is 1 to 99, so each of the two animation switches has a
    /// 1-in-99 chance, and the wait is 3, 4 or 5 whole seconds from the integer Range.
    /// </summary>
    private IEnumerator randomAnimation()
    {
        if (!reback)
        {
            float sec = UnityEngine.Random.Range(3, 6);
            int rd = UnityEngine.Random.Range(1, 100);
            if (rd == 1 && !skeleton.AnimationName.Equals("zhanli_2"))
            {
                skeleton.AnimationName = "zhanli_2";
                skeleton.Reset();
            }
            if (rd == 2 && !skeleton.AnimationName.Equals("zhanli"))
            {
                skeleton.AnimationName = "zhanli";
                skeleton.Reset();
            }

            yield return new WaitForSeconds(sec);
        }
    }
}
