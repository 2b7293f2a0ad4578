/// <summary>
/// The animal value a spin's mechanics record under "animalValue".
/// </summary>
public class AnimalData
{
}
