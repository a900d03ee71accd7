/// <summary>
/// On every enable, fills the info text from ChallangeOfTheDay.instance (blank when absent, with
/// TextChanged sent only on the filled path), shows both buttons only for a logged-in session, and
/// formats the current and total received ruby counts.
/// </summary>
[System.Serializable]
public class Window_ChallangeOfTheDay : UnityEngine.MonoBehaviour
{
	public UnityEngine.TextMesh textInfo;
	public UnityEngine.GameObject leaderboardButton;
	public UnityEngine.GameObject setPlayerNameButton;
	public UnityEngine.TextMesh rubyCountInfo;
	
	public virtual void OnEnable()
	{
		if (ChallangeOfTheDay.instance)
		{
			this.textInfo.text = ChallangeOfTheDay.instance.GetWindowChallangeInfo();
			this.textInfo.gameObject.SendMessage("TextChanged");
		}
		else this.textInfo.text = string.Empty;
		
		this.leaderboardButton.SetActive(CloudSave_UserSession.IsLoggedIn());
		this.setPlayerNameButton.SetActive(CloudSave_UserSession.IsLoggedIn());
		
		this.rubyCountInfo.text = Trl.GetFormat("tChallangeWindowRubyCountInfo", Player.GetRubyCount().ToString(), Player.GetTotalReceivedRubyCount().ToString());
	}
}
