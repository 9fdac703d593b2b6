using System.Collections.Generic;
using System.Linq;

namespace ServerObjects
{
    /// <summary>
    /// The signed-in player's profile; its pets are the current user's.
    /// </summary>
    public class PlayerProfile
    {
        public static IEnumerable<Pet> GetPets()
        {
            if (BlitzHelper.currentUser == null || BlitzHelper.currentUser.pets == null)
            {
                return Enumerable.Empty<Pet>();
            }
            return BlitzHelper.currentUser.pets.Values;
        }
    }
}
