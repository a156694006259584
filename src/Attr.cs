/// <summary>
/// Five attribute kinds, with integer values 0 to 4 in order.
/// </summary>
public enum Attr
{
    PhyAtt,
    MagAtt,
    MeleeAtt,
    RangeAtt,
    MoneyDropRate
}
