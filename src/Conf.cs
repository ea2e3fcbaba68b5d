/// <summary>
/// Maps each config table to a typed lookup. Every static method takes a row id and returns that
/// table's entity value object by passing the id unchanged to BaseEntity&lt;T&gt;.GetNew for the
/// matching entity class. Callers, such as the crop-shape helper in Tools, fetch rows through these
/// methods instead of naming the generic type themselves. The class holds no state, so the methods
/// can be called in any order, and the public constructor does nothing.
/// </summary>
public class Conf
{
    /// <summary>
    /// Like every method below, this adds no check of its own: a missing or invalid id is handled
    /// only inside GetNew, and whatever GetNew returns goes straight back to the caller.
    /// </summary>
    public static entity.BoatVo boat(int id)
    {
        return libs.core.BaseEntity<entity.BoatVo>.GetNew(id);
    }

    public static entity.BuildVo build(int id)
    {
        return libs.core.BaseEntity<entity.BuildVo>.GetNew(id);
    }

    public static entity.CropVo crop(int id)
    {
        return libs.core.BaseEntity<entity.CropVo>.GetNew(id);
    }

    public static entity.ItemVo item(int id)
    {
        return libs.core.BaseEntity<entity.ItemVo>.GetNew(id);
    }

    public static entity.LevelVo level(int id)
    {
        return libs.core.BaseEntity<entity.LevelVo>.GetNew(id);
    }

    public static entity.LotlabelVo lotlabel(int id)
    {
        return libs.core.BaseEntity<entity.LotlabelVo>.GetNew(id);
    }

    public static entity.LotteryVo lottery(int id)
    {
        return libs.core.BaseEntity<entity.LotteryVo>.GetNew(id);
    }

    public static entity.MapactiveVo mapactive(int id)
    {
        return libs.core.BaseEntity<entity.MapactiveVo>.GetNew(id);
    }

    public static entity.MsgVo msg(int id)
    {
        return libs.core.BaseEntity<entity.MsgVo>.GetNew(id);
    }

    public static entity.OpenqueueVo openqueue(int id)
    {
        return libs.core.BaseEntity<entity.OpenqueueVo>.GetNew(id);
    }

    public static entity.OrderVo order(int id)
    {
        return libs.core.BaseEntity<entity.OrderVo>.GetNew(id);
    }

    public static entity.PayVo pay(int id)
    {
        return libs.core.BaseEntity<entity.PayVo>.GetNew(id);
    }

    public static entity.RolepriceVo roleprice(int id)
    {
        return libs.core.BaseEntity<entity.RolepriceVo>.GetNew(id);
    }

    public static entity.RoleVo role(int id)
    {
        return libs.core.BaseEntity<entity.RoleVo>.GetNew(id);
    }

    public static entity.SignVo sign(int id)
    {
        return libs.core.BaseEntity<entity.SignVo>.GetNew(id);
    }

    public static entity.StoretypeVo storetype(int id)
    {
        return libs.core.BaseEntity<entity.StoretypeVo>.GetNew(id);
    }

    public static entity.StoreVo store(int id)
    {
        return libs.core.BaseEntity<entity.StoreVo>.GetNew(id);
    }

    public static entity.TaskVo task(int id)
    {
        return libs.core.BaseEntity<entity.TaskVo>.GetNew(id);
    }

    public static entity.VipVo vip(int id)
    {
        return libs.core.BaseEntity<entity.VipVo>.GetNew(id);
    }

    public Conf()
    {
    }
}
