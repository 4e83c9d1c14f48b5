/// <summary>
/// Lazily creates one shared T with new T() the first time Instance is read.
/// </summary>
public class Singleton<T> where T : class, new()
{

    private static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = new T();
            return instance;
        }
    }

}
