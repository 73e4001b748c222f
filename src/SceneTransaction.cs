using System.Collections.Generic;

/// <summary>
/// Hands values from one scene to the next, e.g. the chosen level index. It is a plain object, so
/// the values outlive scene loads until Clear.
/// </summary>
public class SceneTransaction
{
    private static SceneTransaction instance;

    private Dictionary<string, object> values = new Dictionary<string, object>();

    public static SceneTransaction Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SceneTransaction();
            }
            return instance;
        }
    }

    public void Put(string key, object value)
    {
        values[key] = value;
    }

    /// <summary>
    /// A missing key, or a value that is not an int, gives defaultValue.
    /// </summary>
    public int GetInt(string key, int defaultValue)
    {
        object value;
        if (values.TryGetValue(key, out value) && value is int)
        {
            return (int)value;
        }
        return defaultValue;
    }

    public void Clear()
    {
        values.Clear();
    }
}
