using UnityEngine;

[System.Serializable] // mark this class as serializable so it apprears in the Inspector
public class MultiplayerManualSessionLine : MonoBehaviour {
	public TextMesh					line1;
	public TextMesh					line2;
	public TextMesh					line3;

	public virtual void Main() {
	}
}
