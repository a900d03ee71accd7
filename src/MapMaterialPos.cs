/*
 * Keeps a tiled map material aligned with this object's position and size by setting the offset
 * and scale of two texture slots on the shared material. Start does nothing, and nothing here
 * calls UpdateMaterial.
 */
using UnityEngine;

[System.Serializable]
public class MapMaterialPos : MonoBehaviour
{
    public Vector2 pos;
    public float mapScale;
	
    public MapMaterialPos()
    {
        pos = new Vector2(-.413f, .33f);
        mapScale = 1.5f;
    }

    public void Start()
    {
    }

    public void UpdateMaterial()
    {
        // Percent to fraction: the default 1.5 gives 0.015 texture units per world unit.
        float scale = mapScale / 100;
        Vector2 uv;
        uv = pos + new Vector2(transform.position.x - transform.localScale.x, transform.position.y - transform.localScale.y) / 2 * scale;		
        renderer.sharedMaterial.SetTextureOffset("_MainTex", uv);
        // Because this is the shared material, every renderer that uses it sees these changes.
        renderer.sharedMaterial.mainTextureScale = scale * new Vector2(transform.localScale.x, transform.localScale.y);

        renderer.sharedMaterial.SetTextureScale("_MainTex2", 0.2f * new Vector2(transform.localScale.x, transform.localScale.y));
        // The second slot uses a fixed 0.2 factor instead of mapScale.
        uv = pos + new Vector2(transform.position.x - transform.localScale.x, transform.position.y - transform.localScale.y) / 2 * 0.2f;
        // C# % keeps the sign, so a negative offset stays in (-1, 0].
        uv.x = uv.x % 1;
        uv.y = uv.y % 1;
        renderer.sharedMaterial.SetTextureOffset("_MainTex2", uv);
    }
}
