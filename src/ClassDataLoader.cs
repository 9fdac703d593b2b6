/// <summary>
/// Hero class data by class ID, over the GSCharacter table.
/// </summary>
public class ClassDataLoader
{
    public class ClassData
    {
        private GSCharacter m_Character;

        public ClassData(GSCharacter character)
        {
            m_Character = character;
        }

        /// <summary>
        /// The class's localized name; empty for an unknown class.
        /// </summary>
        public string getClassName()
        {
            return m_Character != null ? m_Character.localizedName : Core.Str.EMPTY;
        }
    }

    private static ClassDataLoader s_Loader;

    public static ClassDataLoader Load()
    {
        if (s_Loader == null)
        {
            s_Loader = new ClassDataLoader();
        }
        return s_Loader;
    }

    public ClassData Get(int classID)
    {
        return new ClassData(GSCharacter.ByClassID(classID));
    }
}
