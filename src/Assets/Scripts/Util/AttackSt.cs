/// <summary>
/// What an attack carries to Hero.setPropEffect: the stamina it takes (attackValue), the share of it that applies
/// (attackRation, 0 = no damage) and who made it (owner, null for the map).
/// </summary>
[System.Serializable]
public struct AttackSt
{
    public float attackValue;
    public float attackRation;
    public Hero owner;

    public AttackSt(float value, float ration, Hero owner)
    {
        this.attackValue = value;
        this.attackRation = ration;
        this.owner = owner;
    }
}
