/// <summary>
/// Kinds of factor, with Null meaning none.
/// </summary>
public enum FactorType
{
    Null,
    Attack,
    GetAttacked,
    ExertDamage,
    GetDamage,
    Shield
}
