/// <summary>
/// A pet's look at its first form (prefab Client/Pet/&lt;name&gt;), valued by its pet config id (pet.json: 510 Monkey,
/// 550 Lion, 560 Dragon), so `(PetView)petData.configId` and `(int)AIPetView` convert both ways.
/// </summary>
public enum PetView
{
    Chocobo1 = 500,
    Monkey1 = 510,
    Mecha1 = 540,
    Lion1 = 550,
    Dragon1 = 560,
}
