using System.Collections.Generic;

/// <summary>
/// Pet change notifications: any update of the pet list, and a pet's activation.
/// </summary>
public static class PetManager
{
    public delegate void PetsUpdated(List<Pet> pets, string source);
    public delegate void PetActivated(Pet pet, string source);

    public static event PetsUpdated OnAnyUpdate;
    public static event PetActivated OnPetActivated;

    public static void NotifyUpdate(List<Pet> pets, string source)
    {
        OnAnyUpdate?.Invoke(pets, source);
    }

    public static void NotifyActivated(Pet pet, string source)
    {
        OnPetActivated?.Invoke(pet, source);
    }
}
