/*
 * Keeps a static handle to a single open-world area object instantiated from a Resources prefab at
 * the origin. Active tells whether that handle is set, and PositionFromLocation gives a map
 * location's position in 2D.
 */
using UnityEngine;

[System.Serializable]
public class OpenWorld
{
    [System.NonSerialized]
    public static GameObject instance;
    
    public static Vector2 PositionFromLocation(int area)
    {
        var locationPosition = Map.GetLocationPos(area);
        return new Vector2(locationPosition.x, locationPosition.y);
    }

    public static void Initialize()
    {
        instance = Object.Instantiate(Resources.Load("Area/Area_OpenWorld"), Vector3.zero, Quaternion.identity) as GameObject;
        instance.SetActive(true);
    }

    public static bool Active() => instance != null;
}
