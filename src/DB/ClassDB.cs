namespace DB
{
    /// <summary>
    /// Hero classes and the rest of the game's data. The data lives in the GSStaticData tables; init
    /// reads them all from the bindata bundle once the start-up bundles are in, and this class keeps
    /// no cache of its own, so Reset has nothing to clear.
    /// </summary>
    public static class ClassDB
    {
        public static void init()
        {
            UnityEngine.Debug.Log("ClassDB.init: " + GSStaticDataManager.LoadAll() + " static tables loaded");
        }

        public static void Reset()
        {
        }
    }
}
