/// <summary>
/// Named values of static data fields.
/// </summary>
public static class Constant
{
    public static class Dinos
    {
        /// <summary>
        /// A dino's dinoZooType; 3 is the village (mutation) kind that idles as "idle_village".
        /// </summary>
        public enum DINO_TYPE
        {
            MUTATION = 3
        }
    }
}
